using System;
using System.Windows.Forms;
using Velrorex.Velrorex_helper_classes;

namespace Velrorex
{
    /// <summary>
    /// Asked when no recipient of an outgoing email is known in Velrorex.
    /// </summary>
    public partial class AskCreateNew : Form
    {
        /// <summary>
        /// True once the user chose Yes: create the contact and track the email.
        /// </summary>
        public bool result_force_tracking = false;

        public AskCreateNew()
        {
            InitializeComponent();
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            Breadcrumbs.addCrumb("create new contact: yes");

            result_force_tracking = true;
            Close();
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            Breadcrumbs.addCrumb("create new contact: no");

            Close();
        }
    }
}
