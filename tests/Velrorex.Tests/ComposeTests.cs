using System.Linq;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using VelrorexServer;
using Xunit;

namespace Velrorex.Tests
{
    /// <summary>Templates and Send and Track, from a compose window and from an inline reply.</summary>
    public class ComposeTests : OutlookTest
    {
        private InspectorWindow Compose(string to, string subject)
        {
            InspectorWindow compose = StartLoggedIn().NewEmail();
            // Drops the "You are logged in" message, so messages holds only what the compose
            // actions raise.
            messages.Clear();
            Type(compose, "To", to);
            Type(compose, "Subject", subject);
            return compose;
        }

        /// <summary>
        /// Counts Sent Items afresh on each read, including mails sent without tracking.
        /// </summary>
        private int Sent { get { return host.Application.Folders["Sent Items"].Items.Count; } }

        [Fact]
        public void A_template_fills_subject_and_body_for_the_recipient_and_needs_a_recipient()
        {
            InspectorWindow compose = Compose("", "Draft");
            GalleryItems(compose)[0].PerformClick();
            // Without a recipient the template is refused and the subject stays "Draft".
            Assert.Equal(new[] { "Please fill in a recipient first." }, messages);
            Assert.Equal("Draft", compose.editor.mail.Subject);

            Type(compose, "To", "Jan Peeters <jan@client.test>");
            GalleryItems(compose)[0].PerformClick();

            // The template uses the display name from "Name <address>", not the address.
            Assert.Equal("Welcome, Jan Peeters", Find(compose, "Subject").Text);
            Assert.Contains("Dear Jan Peeters,", Find(compose, "Body").Text);
        }

        [Fact]
        public void Send_and_track_to_a_contact_links_the_chosen_object_and_sends()
        {
            InspectorWindow compose = Compose("Jan Peeters <jan@client.test>", "Planning");
            // Picks the object in the list dialog that Send and Track shows; the server then
            // records it as deal-1.
            Answer(form => Choose(form, "Office refurbishment"));
            ClickRibbon(compose, "Send and Track");

            Assert.Equal("deal-1", server.TrackedMails.Single().LinkedObject);
            Assert.Equal("Planning", host.Application.Folders["Sent Items"].Items.Last().Subject);
            // Sending closes the compose window.
            Assert.True(compose.IsDisposed);
        }

        [Fact]
        public void Send_and_track_to_an_unknown_address_creates_the_contact_only_when_asked()
        {
            InspectorWindow compose = Compose("piet@new.test", "Hello");
            // Answers yes to creating a contact for the unknown address.
            Answer(form => Click(form, "buttonYes"));
            ClickRibbon(compose, "Send and Track");
            Assert.Contains(server.Contacts, c => c.Email == "piet@new.test");
            Assert.Single(server.TrackedMails);

            compose = host.Explorer.NewEmail();
            Type(compose, "To", "kees@new.test");
            Type(compose, "Subject", "Hello");
            // Answering no skips the contact and the tracking, but the mail is still sent.
            Answer(form => Click(form, "buttonNo"));
            ClickRibbon(compose, "Send and Track");
            Assert.DoesNotContain(server.Contacts, c => c.Email == "kees@new.test");
            Assert.Single(server.TrackedMails);
            // One mail from the mailbox plus the two sent here.
            Assert.Equal(3, Sent);
        }

        [Fact]
        public void Send_and_track_refuses_commas_and_empty_subjects_and_does_not_track_mail_to_a_user()
        {
            InspectorWindow compose = Compose("jan@client.test, karel@client.test", "Offer");
            ClickRibbon(compose, "Send and Track");
            Type(compose, "To", "jan@client.test");
            Type(compose, "Subject", "");
            ClickRibbon(compose, "Send and Track");
            Assert.Equal(new[] { "Please separate the recipients with a semicolon (;), not a comma.", "Please fill in a subject first." }, messages);
            // Both attempts were refused, so only the mailbox's own sent mail is there.
            Assert.Equal(1, Sent);

            Type(compose, "To", "Bram <bram@velrorex.test>");
            Type(compose, "Subject", "Lunch");
            ClickRibbon(compose, "Send and Track");
            Assert.Equal("This email is sent to a Velrorex user and is not tracked.", messages.Last());
            Assert.Empty(server.TrackedMails);
            // Mail to a Velrorex user is sent, raising the count to 2, but not tracked.
            Assert.Equal(2, Sent);
        }

        [Fact]
        public void A_recipient_without_an_address_is_tracked_by_a_name_that_is_one()
        {
            InspectorWindow compose = Compose("Jan Peeters <>", "Visit");
            ClickRibbon(compose, "Send and Track");
            // "Jan Peeters <>" has no address and its name is no address, so nothing is tracked.
            Assert.Equal(new[] { "Error getting recipients." }, messages);

            Type(compose, "To", "jan@client.test <>");
            ClickRibbon(compose, "Send and Track");

            // Here the name is itself an address, and the mail is tracked to it.
            Assert.Equal("jan@client.test", server.TrackedMails.Single().To.Single());
        }

        [Fact]
        public void Inline_send_and_track_strips_the_quoted_mail_and_sends_the_reply()
        {
            ExplorerWindow explorer = StartLoggedIn();
            // Send and Track appears on the explorer ribbon only while an inline reply is open.
            Assert.DoesNotContain(RibbonItems(explorer), i => i.Text == "Send and Track");
            explorer.SelectItem(Mail("Office refurbishment planning"));
            ClickRibbon(explorer, "Reply");
            // The reply text goes in front of the quoted original HTML, as a user typing above it
            // would.
            Type(explorer.inline, "Body", "<p>Next month works.</p>" + explorer.inline.mail.HTMLBody);

            ClickRibbon(explorer, "Send and Track");

            TrackedMail tracked = server.TrackedMails.Single();
            Assert.Equal("RE: Office refurbishment planning", tracked.Subject);
            Assert.Contains("Next month works.", tracked.Content);
            // The quoted original is stripped from the tracked content; only the reply remains.
            Assert.DoesNotContain("Can we plan", tracked.Content);
            // After sending, the inline response is closed and the button disappears again.
            Assert.Null(host.Application.ActiveExplorer().ActiveInlineResponse);
            Assert.DoesNotContain(RibbonItems(explorer), i => i.Text == "Send and Track");
            Assert.Equal("RE: Office refurbishment planning", Mail("RE: Office refurbishment planning", "Sent Items").Subject);
        }
    }
}
