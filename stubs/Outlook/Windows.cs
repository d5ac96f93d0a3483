// Stand-in for Outlook: the host's windows. The explorer shows the folders, the item list and the
// reading pane with the add-ins' form region on top; the inspector is the compose window. Both show a
// ribbon strip with the host's own commands and the add-ins' ribbon controls.
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.OL;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public abstract class HostWindow : Form
    {
        protected readonly Host host;
        internal readonly ToolStrip ribbon = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };

        protected HostWindow(Host host)
        {
            this.host = host;
            Size = new Size(1000, 640);
            Controls.Add(ribbon);
        }

        /// <summary>Shows the current state: the ribbon is built again, so that captions are read anew.</summary>
        internal virtual void RefreshView()
        {
            ribbon.Items.Clear();
            AddHostCommands();
            foreach (ADXRibbonTab tab in host.Addins.SelectMany(a => a.Components<ADXRibbonTab>()))
            {
                // Any tab with a Context shows while an inline response is open, whichever context
                // it names, and never in the compose window. Office shows a contextual tab only
                // when its own context is active.
                if ((tab.Ribbons & Ribbon) == 0 || (tab.Context != null && !ContextActive)) continue;
                ribbon.Items.Add(new ToolStripSeparator());
                ribbon.Items.Add(new ToolStripLabel((tab.IdMso ?? tab.Caption) + ":") { Font = new Font(ribbon.Font, FontStyle.Bold) });
                // Controls other than buttons and galleries are skipped. Visible and Enabled are
                // not read, so hidden or disabled buttons still show and can be clicked. Office
                // shows every control kind and honours both properties.
                foreach (ADXRibbonControl control in tab.Controls.SelectMany(group => group.Controls))
                {
                    if (control is ADXRibbonButton)
                    {
                        ribbon.Items.Add(RibbonItem(new ToolStripButton(), (ADXRibbonButton)control));
                    }
                    else if (control is ADXRibbonGallery)
                    {
                        var gallery = new ToolStripDropDownButton(control.Caption) { Name = control.Id };
                        // Only the gallery's buttons are listed, while an Office gallery also
                        // shows its grid of items.
                        foreach (ADXRibbonButton button in control.Controls.OfType<ADXRibbonButton>())
                            gallery.DropDownItems.Add(RibbonItem(new ToolStripMenuItem(), button));
                        ribbon.Items.Add(gallery);
                    }
                }
            }
        }

        private ToolStripItem RibbonItem(ToolStripItem item, ADXRibbonButton button)
        {
            item.Text = button.Caption.Replace("&", "&&");
            item.Name = button.Id;
            item.Click += delegate { Host.Callback(button.Click); };
            return item;
        }

        protected void AddCommand(string text, EventHandler click)
        {
            ribbon.Items.Add(new ToolStripButton(text, null, click) { Name = text });
        }

        protected abstract ADXRibbons Ribbon { get; }

        protected virtual bool ContextActive { get { return false; } }

        protected abstract void AddHostCommands();

        internal static string PlainText(string html)
        {
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html ?? "", @"<br\s*/?>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));
        }

    }

    /// <summary>The fields of a mail being written; what is typed goes straight into the item.</summary>
    public class MailEditor : Panel
    {
        internal MailItem mail;
        internal readonly TextBox to, subject, body;
        private bool refreshing;

        public MailEditor()
        {
            Dock = DockStyle.Fill;
            to = Field("To", 40);
            subject = Field("Subject", 68);
            body = Field("Body", 96, true);
            to.TextChanged += delegate { if (!refreshing) mail.To = to.Text; };
            subject.TextChanged += delegate { if (!refreshing) mail.Subject = subject.Text; };
            // The body box shows HTMLBody as raw markup and stores what is typed with no HTML
            // around it. Outlook's editor keeps HTMLBody a full HTML document.
            body.TextChanged += delegate { if (!refreshing) mail.HTMLBody = body.Text; };
        }

        private TextBox Field(string label, int top, bool multiline = false)
        {
            Controls.Add(new Label { Text = label, Location = new Point(8, top + 3), AutoSize = true });
            var box = new TextBox { Name = label, Location = new Point(80, top), Width = 500, Multiline = multiline, Height = multiline ? 200 : 22, ScrollBars = multiline ? ScrollBars.Vertical : ScrollBars.None };
            Controls.Add(box);
            return box;
        }

        /// <summary>Shows the item's fields again, as the add-in may have changed them.</summary>
        internal void RefreshFields()
        {
            if (mail == null) return;
            refreshing = true;
            to.Text = mail.To;
            subject.Text = mail.Subject;
            body.Text = mail.HTMLBody;
            refreshing = false;
        }
    }

    public class ExplorerWindow : HostWindow
    {
        internal readonly ListBox itemList = new ListBox { Dock = DockStyle.Left, Width = 300, IntegralHeight = false, FormattingEnabled = true };
        internal readonly Panel readingPane = new Panel { Dock = DockStyle.Fill };
        private readonly TextBox itemText = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        internal readonly MailEditor inline = new MailEditor { Visible = false };
        private ADXOlForm[] forms = new ADXOlForm[0];
        private Explorer explorer;

        public ExplorerWindow(Host host) : base(host)
        {
            explorer = host.Application.ActiveExplorer();
            Text = "Outlook - " + host.User;
            var send = new Button { Name = "Send", Text = "Send", Location = new Point(80, 8) };
            send.Click += delegate { inline.mail.Send(); };
            var discard = new Button { Name = "Discard", Text = "Discard", Location = new Point(160, 8) };
            discard.Click += delegate { CloseInline(); };
            inline.Controls.AddRange(new Control[] { send, discard });
            readingPane.Controls.Add(itemText);
            readingPane.Controls.Add(inline);
            Controls.Add(readingPane);
            Controls.Add(itemList);
            ribbon.SendToBack();
            itemList.SelectedIndexChanged += delegate { SelectItem(itemList.SelectedItem as MailItem); };
            itemList.Format += (sender, e) => { var mail = (MailItem)e.ListItem; e.Value = (mail.SenderName ?? mail.To) + ": " + mail.Subject; };
            ShowFolder("Inbox");
            RefreshView();
        }

        protected override ADXRibbons Ribbon { get { return ADXRibbons.msrOutlookExplorer; } }

        protected override bool ContextActive { get { return explorer.ActiveInlineResponse != null; } }

        protected override void AddHostCommands()
        {
            foreach (string folder in host.Application.Folders.Keys)
                AddCommand(folder, delegate { ShowFolder(folder); });
            AddCommand("Reading pane " + (explorer.PreviewPaneVisible ? "off" : "on"), delegate { SetReadingPane(!explorer.PreviewPaneVisible); });
            AddCommand("New Email", delegate { NewEmail(); });
            AddCommand("Reply", delegate { Reply(); });
        }

        internal void ShowFolder(string name)
        {
            CloseInline();
            explorer.CurrentFolder = host.Application.Folders[name];
            explorer.Selection.items.Clear();
            foreach (ADXOlForm form in forms)
                form.Dispose();
            // The forms of a folder are made anew each time it is shown, as with the caching strategy None.
            forms = host.Addins.SelectMany(a => a.Components<ADXOlFormsManager>()).SelectMany(m => m.CreateForms(name)).ToArray();
            // Every form is docked at the top of the reading pane, whatever layout it names.
            // Outlook places each form in the region of the explorer that its layout chooses.
            foreach (ADXOlForm form in forms)
            {
                form.TopLevel = false;
                form.Dock = DockStyle.Top;
                readingPane.Controls.Add(form);
                form.Show();
            }
            itemList.Items.Clear();
            itemList.Items.AddRange(explorer.CurrentFolder.Items.ToArray());
            itemText.Text = "";
            host.RaiseEvent(e => e.RaiseFolderSwitch());
        }

        internal void SelectItem(MailItem mail)
        {
            if (itemList.SelectedItem != mail) itemList.SelectedItem = mail;
            explorer.Selection.items.Clear();
            if (mail != null) explorer.Selection.items.Add(mail);
            itemText.Text = mail == null ? "" : "From: " + mail.SenderName + " <" + mail.SenderEmailAddress + ">\r\nTo: " + mail.To + "\r\nSubject: " + mail.Subject + "\r\n\r\n" + PlainText(mail.HTMLBody);
            host.RaiseEvent(e => e.RaiseSelectionChange());
        }

        internal void SetReadingPane(bool visible)
        {
            explorer.PreviewPaneVisible = visible;
            readingPane.Visible = visible;
            RefreshView();
        }

        internal InspectorWindow NewEmail()
        {
            // No NewInspector event is raised for this window, unlike Outlook, which raises it
            // before the inspector is shown.
            var window = new InspectorWindow(host, new MailItem { Application = host.Application });
            window.Show();
            return window;
        }

        /// <summary>Opens a reply to the selected mail as an inline response in the reading pane.</summary>
        internal void Reply()
        {
            var original = explorer.Selection.Count > 0 ? (MailItem)explorer.Selection[1] : null;
            if (original == null || explorer.ActiveInlineResponse != null) return;
            string address = original.SenderEmailType == "EX" ? original.Sender.GetExchangeUser().PrimarySmtpAddress : original.SenderEmailAddress;
            var reply = new MailItem
            {
                Application = host.Application,
                To = original.SenderName + " <" + address + ">",
                Subject = "RE: " + original.Subject,
                HTMLBody = "<p></p><hr><p><b>From:</b> " + original.SenderName + "<br><b>Sent:</b> " + original.SentOn + "<br><b>Subject:</b> " + original.Subject + "</p><blockquote>" + original.HTMLBody + "</blockquote>",
                Window = new Inspector(),
            };
            reply.Window.Closed += delegate { CloseInline(); };
            explorer.ActiveInlineResponse = reply;
            inline.mail = reply;
            inline.RefreshFields();
            inline.Visible = true;
            inline.BringToFront();
            host.RaiseEvent(e => e.RaiseInlineResponse(reply));
        }

        internal override void RefreshView()
        {
            inline.RefreshFields();
            base.RefreshView();
        }

        private void CloseInline()
        {
            if (explorer.ActiveInlineResponse == null) return;
            explorer.ActiveInlineResponse = null;
            inline.Visible = false;
            host.RaiseEvent(e => e.RaiseInlineResponseClose());
        }
    }

    public class InspectorWindow : HostWindow
    {
        internal readonly MailEditor editor = new MailEditor();

        public InspectorWindow(Host host, MailItem mail) : base(host)
        {
            Text = "Untitled - Message";
            editor.mail = mail;
            Controls.Add(editor);
            ribbon.BringToFront();
            mail.Window = new Inspector { CurrentItem = mail };
            mail.Window.Closed += delegate { Close(); };
            host.Application.Inspector = mail.Window;
            FormClosed += delegate { if (host.Application.Inspector == mail.Window) host.Application.Inspector = null; };
            RefreshView();
        }

        protected override ADXRibbons Ribbon { get { return ADXRibbons.msrOutlookMailCompose; } }

        protected override void AddHostCommands()
        {
            AddCommand("Send", delegate { editor.mail.Send(); });
        }

        internal override void RefreshView()
        {
            editor.RefreshFields();
            base.RefreshView();
        }
    }
}
