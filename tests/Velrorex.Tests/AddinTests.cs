using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using OutlookStandIn;
using Velrorex.Velrorex_helper_classes;
using Xunit;

namespace Velrorex.Tests
{
    /// <summary>Registration, start, login and logout.</summary>
    public class AddinTests : OutlookTest
    {
        [Fact]
        public void Register_writes_the_key_that_loads_the_add_in_and_unregister_removes_it()
        {
            // The base constructor has already run --register, so this key exists before the first
            // Start.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Office\Outlook\Addins\MyOutlookAddin1.AddinModule"))
                Assert.Equal(3, key.GetValue("LoadBehavior"));
            Start();
            Assert.IsType<AddinModule>(host.Addins.Single());
            Assert.Contains(RibbonItems(host.Explorer), i => i.Text == "Settings");

            OutlookStandIn.Program.Main(new[] { "--unregister", typeof(AddinModule).Assembly.Location });

            Start();
            Assert.Empty(host.Addins);
            Assert.DoesNotContain(RibbonItems(host.Explorer), i => i.Text == "Settings");
        }

        [Fact]
        public void Log_in_stores_the_credentials_and_fills_the_templates()
        {
            Start();
            // An empty token: this user logs in without the MFA step.
            LogIn("anna", "anna-pass", "");

            Assert.Equal(new[] { "You are logged in to Velrorex." }, messages);
            Assert.True(UserManager.areCredentialsStored());
            Assert.Equal("en", Properties.Settings.Default.language);
            // Gallery turns the escaped "&&" back into "&", so the template name compares as
            // written.
            Assert.Equal(new[] { "Welcome", "Offer & follow-up" }, Gallery(host.Explorer.NewEmail()));
        }

        [Fact]
        public void Log_in_refuses_a_wrong_password_and_asks_the_MFA_token()
        {
            Start();
            bool stayedOpen = false;
            // One queued handler drives the whole exchange inside the login dialog, and the
            // message boxes its clicks raise are captured by the same Idle handler while the
            // dialog stays open.
            Answer(form =>
            {
                Type(form, "textBoxUsername", "bram");
                Type(form, "textBoxPassword", "wrong");
                Click(form, "buttonLogin");
                Type(form, "textBoxPassword", "bram-pass");
                Click(form, "buttonLogin");
                // Read after the correct password without a token, when the dialog must still be
                // open and asking for the token.
                stayedOpen = form.Visible;
                Type(form, "textBoxMfaToken", "246810");
                Click(form, "buttonLogin");
            });
            ClickRibbon(host.Explorer, "Settings");

            Assert.True(stayedOpen);
            Assert.Equal(new[] { "The user name or password is incorrect.", "Please fill in your MFA token.", "You are logged in to Velrorex." }, messages);
            // After bram logs in, the ribbon button reads "Instellingen" instead of "Settings".
            Assert.Contains(RibbonItems(host.Explorer), i => i.Text == "Instellingen");
        }

        [Fact]
        public void A_restart_logs_in_again_with_the_stored_device_key()
        {
            Start();
            LogIn("bram", "bram-pass", "246810");
            // Rereads the persisted settings, so the restart only sees what the login actually
            // saved.
            Properties.Settings.Default.Reload();

            // The new module's HTTP client has no session: the first call gets 401 and logs in with the device key.
            Start();

            // One session from the password login and one from the device-key login after the
            // restart.
            Assert.Equal(2, server.Lines.Count(l => l.StartsWith("session started")));
            Assert.Contains(RibbonItems(host.Explorer), i => i.Text == "Instellingen");
            var compose = host.Explorer.NewEmail();
            Assert.Contains(RibbonItems(compose), i => i.Text == "Verzenden en volgen");
            Assert.Equal(2, Gallery(compose).Count);
        }

        [Fact]
        public void A_rejected_device_key_logs_the_user_out()
        {
            StartLoggedIn();
            // The server does not accept this key, so the restart's device-key login fails.
            Properties.Settings.Default.access_key = "revoked";

            Start();

            Assert.Contains("Authentication in Velrorex failed.", messages);
            Assert.False(UserManager.areCredentialsStored());
            // A later request reaches its caller as the authentication failure, not as a network error.
            Assert.Throws<NotLoggedInException>(() => TLHttp.post("client-api/getEmailTemplates.php", new List<KeyValuePair<string, string>>()));
        }

        [Fact]
        public void Settings_shows_the_current_user_whose_log_out_clears_the_login()
        {
            StartLoggedIn();
            string shown = null;
            // The label is read before the log-out click, while the dialog is still filled in.
            Answer(form => { shown = Find(form, "labelUserName").Text; Click(form, "buttonLogout"); });
            ClickRibbon(host.Explorer, "Settings");

            Assert.Contains("Anna Baker", shown);
            Assert.False(UserManager.areCredentialsStored());
            Assert.False(LanguageManager.isLanguageSet());

            Type opened = null;
            // After log-out, the same Settings button must open the login form again.
            Answer(form => opened = form.GetType());
            ClickRibbon(host.Explorer, "Settings");
            Assert.Equal(typeof(FenneNex.VelrorexSettings), opened);
        }

        [Fact]
        public void An_unhandled_exception_is_reported_with_the_breadcrumbs()
        {
            StartLoggedIn();
            host.Explorer.SelectItem(Mail("Weekly newsletter"));
            // Reads the delegate behind AppDomain.UnhandledException by reflection, so the
            // add-in's handler can be invoked directly without ending the test process.
            var handlers = (UnhandledExceptionEventHandler)typeof(AppDomain).GetField("UnhandledException", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            System.Exception error;
            // Thrown and caught so the exception carries a stack trace like a real one.
            try { throw new InvalidOperationException("escaped"); }
            catch (System.Exception e) { error = e; }

            handlers(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(error, false));

            // The breadcrumb comes from selecting the newsletter mail just before the error.
            Assert.Contains(server.ErrorReports, r => r.Message == "escaped" && r.Breadcrumbs.Contains("selected new (incoming) email"));
            Assert.Contains("Something went wrong inside of the Velrorex plugin. The developer team has been notified.", messages);
        }
    }
}
