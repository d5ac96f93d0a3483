/*
 * Drives a simulated Outlook explorer and a local service through the base class helpers, then
 * checks which controls the panel above the reading pane shows, what the server recorded and which
 * breadcrumbs were written. Each test starts with Start or StartLoggedIn. Each call to Answer
 * comes before the click that opens the dialog it handles, so the dialog gets its choice as soon
 * as it appears.
 */
using System.IO;
using System.Linq;
using Velrorex.Velrorex_helper_classes;
using Xunit;

namespace Velrorex.Tests
{
    /// <summary>The panel on top of the reading pane and its actions.</summary>
    public class ReadingPaneTests : OutlookTest
    {
        [Fact]
        public void Selecting_a_mail_shows_the_panel_only_when_logged_in_and_the_pane_is_free()
        {
            var explorer = Start();
            explorer.SelectItem(Mail("Weekly newsletter"));
            // Before any login, selecting a mail must leave the panel hidden.
            Assert.False(Pane.Visible);

            LogIn("anna", "anna-pass", "");
            explorer.SelectItem(Mail("Office refurbishment planning"));
            Assert.True(Pane.Visible);
            Assert.True(Shows("buttonShowInfo"));

            // With the reading pane off, or an inline reply open, a selection does nothing.
            explorer.SetReadingPane(false);
            // The panel gives no visible sign here, so unchanged breadcrumbs are the proof that
            // the selection was ignored.
            string crumbs = Breadcrumbs.getCrumbs();
            explorer.SelectItem(Mail("Weekly newsletter"));
            Assert.Equal(crumbs, Breadcrumbs.getCrumbs());
            explorer.SetReadingPane(true);
            // Opening an inline reply hides the panel, and later selections must not bring it
            // back.
            explorer.Reply();
            Assert.False(Pane.Visible);
            crumbs = Breadcrumbs.getCrumbs();
            explorer.SelectItem(Mail("Invoice 2026-118"));
            Assert.Equal(crumbs, Breadcrumbs.getCrumbs());
        }

        [Fact]
        public void Show_info_shows_a_known_contact_with_its_status_rows()
        {
            StartLoggedIn();
            ShowInfo("Office refurbishment planning");

            Assert.Equal("Jan Peeters", Find(Pane, "linkLabelName").Text);
            Assert.Equal("+31 20 555 0101", Find(Pane, "labelPhone").Text);
            Assert.NotNull(((System.Windows.Forms.PictureBox)Find(Pane, "pictureBoxContact")).Image);
            Assert.True(Shows("buttonTrack") && Shows("buttonTicket") && Shows("buttonTask"));
            Assert.False(Shows("buttonAddContact"));
            // A known contact with status rows grows the panel from its compact height to
            // ExpandedHeight.
            Assert.Equal(TLMailReadingPaneTop.ExpandedHeight, Pane.Height);

            // Without the service, a failed action clears its loading label and a failed lookup is
            // reported and leaves the panel compact.
            server.Stop();
            Click(Pane, "buttonTrack");
            Assert.False(Shows("labelLoading"));
            ShowInfo("Weekly newsletter");
            // The expected text is the error prefix joined straight to the connection message with
            // no separator, so the assertion matches that exact concatenation.
            Assert.Contains("Error fetching info from TLYou are not connected to the internet.", messages);
            Assert.Equal(TLMailReadingPaneTop.CompactHeight, Pane.Height);
        }

        [Fact]
        public void Show_info_offers_to_add_an_unknown_sender_and_marks_an_address_known_as_no_contact()
        {
            StartLoggedIn();
            ShowInfo("Question about your services");
            Assert.True(Shows("buttonAddContact") && Shows("buttonTrackEmail"));
            Assert.False(Shows("buttonTrack"));

            // The newsletter address is known to the service but is not a contact, so the panel
            // shows the unknown-contact marker and Track, but no add button and no photo.
            ShowInfo("Weekly newsletter");
            Assert.True(Shows("buttonUnknownContact") && Shows("buttonTrack"));
            Assert.False(Shows("buttonAddContact") || Shows("pictureBoxContact"));
        }

        [Fact]
        public void Show_info_finds_the_recipient_of_mail_the_user_sent()
        {
            StartLoggedIn();
            // For a mail the user sent, the lookup resolves the recipient instead of the sender.
            ShowInfo("Our meeting");
            Assert.Equal("Sophie Martin", Find(Pane, "linkLabelName").Text);
        }

        [Fact]
        public void Track_email_asks_which_object_to_link_and_then_shows_the_mail_tracked()
        {
            StartLoggedIn();
            ShowInfo("Office refurbishment planning");
            // The dialog's choice decides the linked object, and picking the company here is
            // expected to record company-1.
            Answer(form => Choose(form, "Peeters Bouw B.V."));
            Click(Pane, "buttonTrack");

            Assert.Equal("company-1", server.TrackedMails.Single().LinkedObject);
            Assert.True(Shows("labelTracked"));
            Assert.False(Shows("buttonTrack"));
        }

        [Fact]
        public void Track_email_without_a_contact_links_the_object_that_the_search_finds()
        {
            StartLoggedIn();
            ShowInfo("Question about your services");
            Answer(form =>
            {
                // Searching for "zonen" narrows the list, and OK accepts the object it selects,
                // which the server records as company-2.
                Type(form, "textBoxSearch", "zonen");
                Click(form, "buttonSearch");
                Click(form, "buttonOk");
            });
            Click(Pane, "buttonTrackEmail");

            Assert.Equal("company-2", server.TrackedMails.Single().LinkedObject);
        }

        [Fact]
        public void Create_ticket_and_follow_up_task_ask_for_the_user()
        {
            StartLoggedIn();
            ShowInfo("Office refurbishment planning");
            Answer(form => Choose(form, "Bram de Vries"));
            Click(Pane, "buttonTicket");
            // The user picked in the dialog is the one the server stores: Bram de Vries maps to id
            // 2 and Anna Baker to id 1.
            Assert.Equal(2, server.Tickets.Single().UserId);
            Assert.True(Shows("labelTicket"));

            Answer(form => Choose(form, "Anna Baker"));
            Click(Pane, "buttonTask");
            Assert.Equal(1, server.Tasks.Single().UserId);
            Assert.True(Shows("labelTask"));
        }

        [Fact]
        public void Add_contact_creates_the_sender_as_a_contact()
        {
            StartLoggedIn();
            ShowInfo("Question about your services");
            Click(Pane, "buttonAddContact");

            Assert.Equal("Lisa Vermeer", server.Contacts.Single(c => c.Email == "lisa@newcorp.test").Name);
            Assert.Equal("Lisa Vermeer", Find(Pane, "linkLabelName").Text);
        }

        [Fact]
        public void The_same_action_on_the_same_mail_within_two_seconds_runs_once()
        {
            StartLoggedIn();
            ShowInfo("Office refurbishment planning");
            var module = (AddinModule)host.Addins.Single();
            // Calling ReadingPaneMail directly puts all three requests inside the two-second
            // window. The repeated load_info is dropped, while add_contact is a different action
            // and still runs.
            module.ReadingPaneMail("load_info");
            module.ReadingPaneMail("load_info");
            module.ReadingPaneMail("add_contact");

            string[] crumbs = Breadcrumbs.getCrumbs().Split('\n');
            // Only crumbs from the last load_info button press onward count, filtered to the lines
            // that launched an action; exactly two are expected, ending with add_contact.
            string[] launched = crumbs.Skip(crumbs.ToList().FindLastIndex(c => c.EndsWith("reading pane button: load_info"))).Where(c => c.Contains("launching actual action")).ToArray();
            Assert.Equal(2, launched.Length);
            Assert.EndsWith("add_contact", launched[1]);
        }

        [Theory]
        [InlineData("16.0.0.0")]
        [InlineData("14.0.0.0")]
        public void The_address_of_an_Exchange_sender_is_found_in_each_Outlook_version(string version)
        {
            // Copies the mailbox fixture with its version string replaced, so the same mails load
            // under another Outlook version.
            File.WriteAllText(Path.Combine(Folder, "mailbox-" + version + ".json"), File.ReadAllText(Path.Combine(Folder, "mailbox.json")).Replace("16.0.0.0", version));
            Start("mailbox-" + version + ".json");
            LogIn("anna", "anna-pass", "");
            // Version 14.0 is Outlook 2010, so the flag must be set only for that run.
            Assert.Equal(version == "14.0.0.0", AddinModule.isOutlook2010OrOlder);

            // The invoice comes from an Exchange sender and the second mail does not; both must
            // resolve to their contacts in either version.
            ShowInfo("Invoice 2026-118");
            Assert.Equal("Karel Dijkstra", Find(Pane, "linkLabelName").Text);
            ShowInfo("Office refurbishment planning");
            Assert.Equal("Jan Peeters", Find(Pane, "linkLabelName").Text);
        }
    }
}
