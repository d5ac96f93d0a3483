using System;
using System.Collections.Generic;
using System.Web.Helpers;
using System.Windows.Forms;
using Velrorex.Velrorex_helper_classes;

namespace Velrorex
{
    /// <summary>
    /// Lets the user search Velrorex for the contact or object to link an email to.
    /// </summary>
    public partial class SearchTLObject : Form
    {
        /// <summary>
        /// The type and id of the chosen result; "" until OK is clicked with a result selected.
        /// </summary>
        public string selected_type = "";
        public string selected_id = "";

        // The (type, id) of each listed result, by list position.
        private readonly List<KeyValuePair<string, string>> results = new List<KeyValuePair<string, string>>();

        public SearchTLObject()
        {
            InitializeComponent();
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            Breadcrumbs.addCrumb("searching objects");

            results.Clear();
            listBoxResults.Items.Clear();

            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("term", textBoxSearch.Text));

            try
            {
                dynamic json = Json.Decode(TLHttp.post("client-api/searchObjects.php", parameters));
                foreach (var row in json)
                {
                    // A JSON null reaches Convert.ToString(string) and comes back as null, hence the ?? "".
                    string type = Convert.ToString(row.type) ?? "";
                    results.Add(new KeyValuePair<string, string>(type, Convert.ToString(row.id) ?? ""));
                    listBoxResults.Items.Add(Convert.ToString(row.name) + " (" + type + ")");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Could not search in Velrorex.");
            }

            if (listBoxResults.Items.Count > 0)
                listBoxResults.SelectedIndex = 0;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            Breadcrumbs.addCrumb("search result chosen");

            int index = listBoxResults.SelectedIndex;
            if (index >= 0)
            {
                selected_type = results[index].Key;
                selected_id = results[index].Value;
            }
            Close();
        }
    }
}
