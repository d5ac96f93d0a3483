using System;
using System.Windows.Forms;
using Velrorex.Velrorex_helper_classes;

namespace FenneNex
{
    /// <summary>
    /// Shown instead of the login dialog while credentials are stored: names the user and offers
    /// to log out.
    /// </summary>
    public partial class CurrentUser : Form
    {
        public CurrentUser()
        {
            InitializeComponent();

            labelUserName.Text = "Logged in as " + UserManager.getUserName();
        }

        private void buttonLogout_Click(object sender, EventArgs e)
        {
            Breadcrumbs.addCrumb("logging out");

            UserManager.resetUserCredentials();
            Close();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
