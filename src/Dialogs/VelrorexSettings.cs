using System;
using System.Windows.Forms;
using Velrorex.Velrorex_helper_classes;

namespace FenneNex
{
    /// <summary>
    /// The login dialog. doFirstLogin shows the outcome itself and closes the dialog on success.
    /// </summary>
    public partial class VelrorexSettings : Form
    {
        public VelrorexSettings()
        {
            InitializeComponent();
        }

        private void buttonLogin_Click(object sender, EventArgs e)
        {
            Breadcrumbs.addCrumb("logging in");

            try
            {
                UserManager.doFirstLogin(textBoxUsername.Text, textBoxPassword.Text, textBoxMfaToken.Text, this);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }
}
