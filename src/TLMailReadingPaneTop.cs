using System;
using System.Windows.Forms;
using Velrorex.Velrorex_helper_classes;

namespace Velrorex
{
    /// <summary>
    /// The Velrorex strip shown on top of the reading pane. ReadingpaneTL fills it in through
    /// AddinModule.activeReadingPane; its buttons send their action back to the add-in module.
    /// </summary>
    public partial class TLMailReadingPaneTop : AddinExpress.OL.ADXOlForm
    {
        /// <summary>Height while only the "Show Velrorex info" button or the loading text shows.</summary>
        public const int CompactHeight = 40;
        /// <summary>Height once the contact details and status rows are shown.</summary>
        public const int ExpandedHeight = 130;

        /// <summary>Address opened when the contact's name is clicked.</summary>
        private string targetUrl = "";

        public TLMailReadingPaneTop()
        {
            InitializeComponent();
            Height = CompactHeight;
            // Inside this class "AddinModule" is the inherited property, so the module class is
            // named in full.
            Velrorex.AddinModule.setActiveReadingPane(this);
        }

        /// <summary>
        /// Passes a button's action to the add-in module.
        /// </summary>
        private void runAction(string action)
        {
            Breadcrumbs.addCrumb("reading pane button: " + action);
            ((AddinModule)AddinModule).ReadingPaneMail(action);
        }

        private void buttonShowInfo_Click(object sender, EventArgs e) { runAction("load_info"); }
        private void buttonAddContact_Click(object sender, EventArgs e) { runAction("add_contact"); }
        private void buttonTrackEmail_Click(object sender, EventArgs e) { runAction("track_email"); }
        private void buttonUnknownContact_Click(object sender, EventArgs e) { runAction("add_contact"); }
        private void buttonTrack_Click(object sender, EventArgs e) { runAction("track_email"); }
        private void buttonTicket_Click(object sender, EventArgs e) { runAction("add_ticket"); }
        private void buttonTask_Click(object sender, EventArgs e) { runAction("followup_task"); }

        private void linkLabelName_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Breadcrumbs.addCrumb("reading pane: opening contact page");
            if (string.IsNullOrEmpty(targetUrl))
                return;
            try
            {
                System.Diagnostics.Process.Start(targetUrl);
            }
            catch (Exception ex)
            {
                // No handler for the address: nothing to open.
            }
        }

        public void showInitButton()
        {
            buttonShowInfo.Visible = true;
            Height = CompactHeight;
        }

        public void hideAll()
        {
            foreach (Control control in Controls)
            {
                control.Visible = false;
            }
        }

        public void showLoading()
        {
            labelLoading.Visible = true;
        }

        public void doneLoading()
        {
            labelLoading.Visible = false;
        }

        /// <summary>
        /// Shows the contact details and the status rows, each row with its button until setStatus
        /// says otherwise.
        /// </summary>
        public void showContactAndLabels()
        {
            pictureBoxContact.Visible = true;
            linkLabelName.Visible = true;
            labelPhone.Visible = true;
            labelAddress.Visible = true;
            setStatus("tracking", false);
            setStatus("ticket", false);
            setStatus("todo", false);
        }

        public void showContactInfo(string thumbUrl, string name, string phone, string address)
        {
            linkLabelName.Text = name ?? "";
            labelPhone.Text = phone ?? "";
            labelAddress.Text = address ?? "";
            pictureBoxContact.Image = null;
            if (string.IsNullOrEmpty(thumbUrl))
                return;
            try
            {
                pictureBoxContact.Load(thumbUrl);
            }
            catch (Exception ex)
            {
                // A picture that cannot be fetched leaves the box empty.
                pictureBoxContact.Image = null;
                Breadcrumbs.addCrumb("reading pane: could not load contact picture");
            }
        }

        public void setTargeturl(string url)
        {
            targetUrl = url ?? "";
        }

        public void showAddBtns()
        {
            buttonAddContact.Visible = true;
            buttonTrackEmail.Visible = true;
        }

        public void showNotFoundBtn()
        {
            buttonUnknownContact.Visible = true;
        }

        /// <summary>
        /// For "tracking", "ticket" and "todo": true shows the row's done label, false its button.
        /// Other types are ignored.
        /// </summary>
        public void setStatus(string type, bool status)
        {
            Label label;
            Button button;
            switch (type)
            {
                case "tracking": label = labelTracked; button = buttonTrack; break;
                case "ticket": label = labelTicket; button = buttonTicket; break;
                case "todo": label = labelTask; button = buttonTask; break;
                default: return;
            }
            label.Visible = status;
            button.Visible = !status;
        }

        public void hideTickets()
        {
            labelTicket.Visible = false;
            buttonTicket.Visible = false;
        }

        public void hideTasks()
        {
            labelTask.Visible = false;
            buttonTask.Visible = false;
        }

        public void hidePane()
        {
            Hide();
        }

        public void showPane()
        {
            Show();
        }

        public void increaseHeight()
        {
            Height = ExpandedHeight;
        }
    }
}
