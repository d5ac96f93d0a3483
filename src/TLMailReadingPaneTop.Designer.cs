namespace Velrorex
{
    partial class TLMailReadingPaneTop
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonShowInfo = new System.Windows.Forms.Button();
            this.labelLoading = new System.Windows.Forms.Label();
            this.pictureBoxContact = new System.Windows.Forms.PictureBox();
            this.linkLabelName = new System.Windows.Forms.LinkLabel();
            this.labelPhone = new System.Windows.Forms.Label();
            this.labelAddress = new System.Windows.Forms.Label();
            this.buttonAddContact = new System.Windows.Forms.Button();
            this.buttonTrackEmail = new System.Windows.Forms.Button();
            this.buttonUnknownContact = new System.Windows.Forms.Button();
            this.labelTracked = new System.Windows.Forms.Label();
            this.buttonTrack = new System.Windows.Forms.Button();
            this.labelTicket = new System.Windows.Forms.Label();
            this.buttonTicket = new System.Windows.Forms.Button();
            this.labelTask = new System.Windows.Forms.Label();
            this.buttonTask = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxContact)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonShowInfo
            // 
            this.buttonShowInfo.Location = new System.Drawing.Point(8, 8);
            this.buttonShowInfo.Name = "buttonShowInfo";
            this.buttonShowInfo.Size = new System.Drawing.Size(160, 24);
            this.buttonShowInfo.Text = "Show Velrorex info";
            this.buttonShowInfo.Click += new System.EventHandler(this.buttonShowInfo_Click);
            // 
            // labelLoading
            // 
            this.labelLoading.AutoSize = true;
            this.labelLoading.Location = new System.Drawing.Point(8, 12);
            this.labelLoading.Name = "labelLoading";
            this.labelLoading.Size = new System.Drawing.Size(60, 13);
            this.labelLoading.Text = "Loading...";
            this.labelLoading.Visible = false;
            // 
            // pictureBoxContact
            // 
            this.pictureBoxContact.Location = new System.Drawing.Point(8, 8);
            this.pictureBoxContact.Name = "pictureBoxContact";
            this.pictureBoxContact.Size = new System.Drawing.Size(64, 64);
            this.pictureBoxContact.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxContact.Visible = false;
            // 
            // linkLabelName
            // 
            this.linkLabelName.AutoEllipsis = true;
            this.linkLabelName.Location = new System.Drawing.Point(80, 8);
            this.linkLabelName.Name = "linkLabelName";
            this.linkLabelName.Size = new System.Drawing.Size(270, 18);
            this.linkLabelName.Visible = false;
            this.linkLabelName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelName_LinkClicked);
            // 
            // labelPhone
            // 
            this.labelPhone.AutoEllipsis = true;
            this.labelPhone.Location = new System.Drawing.Point(80, 30);
            this.labelPhone.Name = "labelPhone";
            this.labelPhone.Size = new System.Drawing.Size(270, 18);
            this.labelPhone.Visible = false;
            // 
            // labelAddress
            // 
            this.labelAddress.AutoEllipsis = true;
            this.labelAddress.Location = new System.Drawing.Point(80, 52);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new System.Drawing.Size(270, 36);
            this.labelAddress.Visible = false;
            // 
            // buttonAddContact
            // 
            this.buttonAddContact.Location = new System.Drawing.Point(8, 8);
            this.buttonAddContact.Name = "buttonAddContact";
            this.buttonAddContact.Size = new System.Drawing.Size(120, 24);
            this.buttonAddContact.Text = "Add contact";
            this.buttonAddContact.Visible = false;
            this.buttonAddContact.Click += new System.EventHandler(this.buttonAddContact_Click);
            // 
            // buttonTrackEmail
            // 
            this.buttonTrackEmail.Location = new System.Drawing.Point(136, 8);
            this.buttonTrackEmail.Name = "buttonTrackEmail";
            this.buttonTrackEmail.Size = new System.Drawing.Size(120, 24);
            this.buttonTrackEmail.Text = "Track email";
            this.buttonTrackEmail.Visible = false;
            this.buttonTrackEmail.Click += new System.EventHandler(this.buttonTrackEmail_Click);
            // 
            // buttonUnknownContact
            // 
            this.buttonUnknownContact.Location = new System.Drawing.Point(8, 8);
            this.buttonUnknownContact.Name = "buttonUnknownContact";
            this.buttonUnknownContact.Size = new System.Drawing.Size(180, 24);
            this.buttonUnknownContact.Text = "Unknown contact: add";
            this.buttonUnknownContact.Visible = false;
            this.buttonUnknownContact.Click += new System.EventHandler(this.buttonUnknownContact_Click);
            // 
            // labelTracked
            // 
            this.labelTracked.Location = new System.Drawing.Point(370, 12);
            this.labelTracked.Name = "labelTracked";
            this.labelTracked.Size = new System.Drawing.Size(140, 18);
            this.labelTracked.Text = "Email tracked";
            this.labelTracked.Visible = false;
            // 
            // buttonTrack
            // 
            this.buttonTrack.Location = new System.Drawing.Point(370, 8);
            this.buttonTrack.Name = "buttonTrack";
            this.buttonTrack.Size = new System.Drawing.Size(140, 24);
            this.buttonTrack.Text = "Track email";
            this.buttonTrack.Visible = false;
            this.buttonTrack.Click += new System.EventHandler(this.buttonTrack_Click);
            // 
            // labelTicket
            // 
            this.labelTicket.Location = new System.Drawing.Point(370, 42);
            this.labelTicket.Name = "labelTicket";
            this.labelTicket.Size = new System.Drawing.Size(140, 18);
            this.labelTicket.Text = "Ticket exists";
            this.labelTicket.Visible = false;
            // 
            // buttonTicket
            // 
            this.buttonTicket.Location = new System.Drawing.Point(370, 38);
            this.buttonTicket.Name = "buttonTicket";
            this.buttonTicket.Size = new System.Drawing.Size(140, 24);
            this.buttonTicket.Text = "Create ticket";
            this.buttonTicket.Visible = false;
            this.buttonTicket.Click += new System.EventHandler(this.buttonTicket_Click);
            // 
            // labelTask
            // 
            this.labelTask.Location = new System.Drawing.Point(370, 72);
            this.labelTask.Name = "labelTask";
            this.labelTask.Size = new System.Drawing.Size(140, 18);
            this.labelTask.Text = "Task exists";
            this.labelTask.Visible = false;
            // 
            // buttonTask
            // 
            this.buttonTask.Location = new System.Drawing.Point(370, 68);
            this.buttonTask.Name = "buttonTask";
            this.buttonTask.Size = new System.Drawing.Size(140, 24);
            this.buttonTask.Text = "Follow-up task";
            this.buttonTask.Visible = false;
            this.buttonTask.Click += new System.EventHandler(this.buttonTask_Click);
            // 
            // TLMailReadingPaneTop
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(600, 40);
            this.Controls.Add(this.buttonShowInfo);
            this.Controls.Add(this.labelLoading);
            this.Controls.Add(this.pictureBoxContact);
            this.Controls.Add(this.linkLabelName);
            this.Controls.Add(this.labelPhone);
            this.Controls.Add(this.labelAddress);
            this.Controls.Add(this.buttonAddContact);
            this.Controls.Add(this.buttonTrackEmail);
            this.Controls.Add(this.buttonUnknownContact);
            this.Controls.Add(this.labelTracked);
            this.Controls.Add(this.buttonTrack);
            this.Controls.Add(this.labelTicket);
            this.Controls.Add(this.buttonTicket);
            this.Controls.Add(this.labelTask);
            this.Controls.Add(this.buttonTask);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TLMailReadingPaneTop";
            this.ShowInTaskbar = false;
            this.Text = "Velrorex";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxContact)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonShowInfo;
        private System.Windows.Forms.Label labelLoading;
        private System.Windows.Forms.PictureBox pictureBoxContact;
        private System.Windows.Forms.LinkLabel linkLabelName;
        private System.Windows.Forms.Label labelPhone;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.Button buttonAddContact;
        private System.Windows.Forms.Button buttonTrackEmail;
        private System.Windows.Forms.Button buttonUnknownContact;
        private System.Windows.Forms.Label labelTracked;
        private System.Windows.Forms.Button buttonTrack;
        private System.Windows.Forms.Label labelTicket;
        private System.Windows.Forms.Button buttonTicket;
        private System.Windows.Forms.Label labelTask;
        private System.Windows.Forms.Button buttonTask;
    }
}
