using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velrorex.Velrorex_helper_classes;

namespace Velrorex
{
    /// <summary>
    /// Lets the user pick one of the options the server offers, each {id, name}. AskUser shows the
    /// same list with its own texts.
    /// </summary>
    public partial class AskRelatedObject : Form
    {
        // The id of each listed name, by list position.
        private readonly List<string> optionIds = new List<string>();

        public AskRelatedObject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the names of a decoded JSON array of {id, name}, with the first one selected.
        /// </summary>
        public void setOptions(dynamic options)
        {
            optionIds.Clear();
            listBoxOptions.Items.Clear();

            // A JSON null reaches Convert.ToString(string) and comes back as null, hence the ?? "".
            foreach (var option in options)
            {
                optionIds.Add(Convert.ToString(option.id) ?? "");
                listBoxOptions.Items.Add(Convert.ToString(option.name) ?? "");
            }

            if (listBoxOptions.Items.Count > 0)
                listBoxOptions.SelectedIndex = 0;
        }

        /// <summary>
        /// The id of the chosen option, or "" when none is chosen.
        /// </summary>
        public string getSelectedOption()
        {
            int index = listBoxOptions.SelectedIndex;
            return index < 0 ? "" : optionIds[index];
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            Breadcrumbs.addCrumb("option chosen: " + getSelectedOption());

            Close();
        }
    }
}
