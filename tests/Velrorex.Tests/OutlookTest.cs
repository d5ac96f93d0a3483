using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Velrorex;
using Velrorex.Velrorex_helper_classes;
using VelrorexServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velrorex.Tests
{
    /// <summary>
    /// Each test gets its own server replacement on a free loopback port and the add-in registered,
    /// logged out. Message boxes are closed and their text kept; other dialogs get the queued answers.
    /// </summary>
    public abstract class OutlookTest : IDisposable
    {
        protected static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        protected readonly Server server;
        protected readonly List<string> messages = new List<string>();
        private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        private readonly HashSet<Form> seen = new HashSet<Form>();
        /// <summary>
        /// Has no Tick handler; its ticks keep waking the message loop, so Idle, and with it
        /// AnswerDialog, keeps firing while a modal dialog waits.
        /// </summary>
        private readonly Timer pump = new Timer { Interval = 20 };
        protected Host host;

        protected OutlookTest()
        {
            // Binding port 0 lets the system choose a free port; the listener is stopped at once
            // so the server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = new Server("http://127.0.0.1:" + port + "/", Path.Combine(Folder, "data.json"));
            server.Start();
            // Set before registration and before any host starts, so the add-in loaded later sees
            // this server's prefix.
            Environment.SetEnvironmentVariable("VELROREX_URL", server.Prefix);
            // Mono's Reset leaves the stored values of settings that were not read yet.
            UserManager.areCredentialsStored();
            UserManager.resetUserCredentials();
            // Registered before each test, so every Start loads the add-in.
            OutlookStandIn.Program.Main(new[] { "--register", typeof(AddinModule).Assembly.Location });
            Application.Idle += AnswerDialog;
            pump.Start();
        }

        /// <summary>
        /// Removes the handler and closes leftover forms first, so nothing from this test answers
        /// or lingers into the next one.
        /// </summary>
        public void Dispose()
        {
            Application.Idle -= AnswerDialog;
            pump.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            server.Stop();
        }

        /// <summary>Queues what to do with the next dialogs that are not message boxes.</summary>
        protected void Answer(params Action<Form>[] handlers)
        {
            foreach (Action<Form> handler in handlers)
                answers.Enqueue(handler);
        }

        private void AnswerDialog(object sender, EventArgs e)
        {
            // The newest unanswered modal form; seen stops a form from being handled again when
            // Idle fires while its answer is still running.
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
            if (form == null) return;
            seen.Add(form);
            // A form with the private msgbox_text field is treated as a message box: its text is
            // recorded and no answer is used.
            var text = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
            if (text != null)
                messages.Add(text);
            else if (answers.Count > 0)
                answers.Dequeue()(form);
            // The answer may already have disposed the form, for example by clicking a button that
            // closes it.
            if (!form.IsDisposed) form.Close();
        }

        protected ExplorerWindow Start(string mailbox = "mailbox.json")
        {
            // Each call replaces host with a new one, which rereads the mailbox file and loads the
            // registered add-ins.
            host = Host.Start(Path.Combine(Folder, mailbox));
            host.Explorer.Show();
            return host.Explorer;
        }

        protected ExplorerWindow StartLoggedIn()
        {
            Start();
            LogIn("anna", "anna-pass", "");
            Assert.True(UserManager.areCredentialsStored());
            return host.Explorer;
        }

        protected void LogIn(string user, string password, string token)
        {
            // Queued first, because the Settings click shows the login dialog modally and returns
            // only after it closes.
            Answer(form =>
            {
                Type(form, "textBoxUsername", user);
                Type(form, "textBoxPassword", password);
                Type(form, "textBoxMfaToken", token);
                Click(form, "buttonLogin");
            });
            ClickRibbon(host.Explorer, "Settings");
        }

        protected static Control Find(Control root, string name)
        {
            // Searches all nested controls; Single throws when the name matches none or several.
            return root.Controls.Find(name, true).Single();
        }

        protected static void Type(Control root, string name, string text)
        {
            Find(root, name).Text = text;
        }

        protected static void Click(Control root, string name)
        {
            ((IButtonControl)Find(root, name)).PerformClick();
        }

        protected static void Choose(Form form, string option)
        {
            var list = (ListBox)form.Controls.OfType<ListBox>().Single();
            // FindStringExact gives -1 when the option is missing, which leaves nothing selected
            // before OK is clicked.
            list.SelectedIndex = list.FindStringExact(option);
            Click(form, "buttonOk");
        }

        protected static IEnumerable<ToolStripItem> RibbonItems(HostWindow window)
        {
            return window.ribbon.Items.Cast<ToolStripItem>();
        }

        protected static void ClickRibbon(HostWindow window, string text)
        {
            // First throws if no ribbon item has this text.
            RibbonItems(window).First(i => i.Text == text).PerformClick();
        }

        protected static ToolStripItemCollection GalleryItems(HostWindow window)
        {
            // The template gallery is the ribbon's only drop-down button.
            return RibbonItems(window).OfType<ToolStripDropDownButton>().Single().DropDownItems;
        }

        protected static List<string> Gallery(HostWindow window)
        {
            return GalleryItems(window).Cast<ToolStripItem>().Select(i => i.Text.Replace("&&", "&")).ToList();
        }

        /// <summary>
        /// The reading pane the add-in keeps in a static field of AddinModule.
        /// </summary>
        protected TLMailReadingPaneTop Pane { get { return AddinModule.activeReadingPane; } }

        protected bool Shows(string name)
        {
            return Find(Pane, name).Visible;
        }

        protected MailItem Mail(string subject, string folder = "Inbox")
        {
            return host.Application.Folders[folder].Items.Single(m => m.Subject == subject);
        }

        /// <summary>Selects the mail and asks the panel for the contact's info.</summary>
        protected void ShowInfo(string subject)
        {
            host.Explorer.SelectItem(Mail(subject));
            Click(Pane, "buttonShowInfo");
        }
    }
}
