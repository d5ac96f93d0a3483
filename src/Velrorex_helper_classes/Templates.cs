/*
 * Fills an open Outlook mail from server-side templates and lists the templates that are
 * available. loadTemplate saves the draft and requires a non-blank To line. It posts the template
 * id with that recipient string to the server, then overwrites the subject and HTML body with the
 * HTML-decoded reply. getEmailTemplates posts an empty parameter list and turns the returned JSON
 * array into id and name pairs. Both send requests through TLHttp.post and decode the replies with
 * System.Web.Helpers.Json.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Velrorex.Velrorex_helper_classes
{
    internal class Templates
    {
        public static void loadTemplate(Outlook.Inspector inspector, String templateid)
        {
            // The cast throws InvalidCastException if the inspector shows an item other than a
            // mail, and nothing here catches it.
            Outlook.MailItem mail = (Outlook.MailItem)inspector.CurrentItem;
            string selectedMail = "";
            try { mail.Save(); }
            catch (Exception e) { MessageBox.Show("Could not save email.."); }
            try
            {
                selectedMail = mail.To;
                // A null To makes Trim throw, so that case reaches the catch below and shows the
                // same message.
                if (selectedMail.Trim().Equals(""))
                {
                    MessageBox.Show(LanguageManager.get("to_required"));
                    return;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(LanguageManager.get("to_required"));
                return;
            }
            if (!selectedMail.Trim().Equals(""))
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("id", templateid));
                // The whole To string, which may list several recipients, is sent as a single
                // email value.
                parameters.Add(new KeyValuePair<string, string>("email", selectedMail));
                try
                {
                    string templates = TLHttp.post("client-api/loadEmailTemplate.php", parameters);
                    dynamic json = System.Web.Helpers.Json.Decode(templates);
                    var subject = System.Web.HttpUtility.HtmlDecode(Convert.ToString(json.subject));
                    var content = System.Web.HttpUtility.HtmlDecode(Convert.ToString(json.content));
                    // The wrapped content replaces the existing HTMLBody entirely, so any text
                    // already in the draft is lost.
                    content = "<div style='font-family:Calibri'>" + content + "</div>";
                    mail.Subject = subject;
                    mail.HTMLBody = content;

                }
                catch (Exception e)
                {
                    MessageBox.Show("Could not load template.");
                    return;
                }

            }
            else
            {
                MessageBox.Show(LanguageManager.get("to_required"));
            }
        }
        /// <summary>
        /// Returns the pairs in the order of the JSON array.
        /// </summary>
        public static List<KeyValuePair<string, string>> getEmailTemplates()
        {


            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            try
            {
                string templates = TLHttp.post("client-api/getEmailTemplates.php", parameters);
                List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
                dynamic json = System.Web.Helpers.Json.Decode(templates);
                foreach (var template in json)
                {
                    values.Add(new KeyValuePair<string, string>(Convert.ToString(template.id), System.Web.HttpUtility.HtmlDecode(Convert.ToString(template.name))));
                }
                return values;
            }
            catch (Exception e)
            {
                // Any failure, whether from the request, from JSON decoding or from a missing id
                // or name member, becomes this one generic exception without the original cause.
                throw new Exception("could not fetch templates");
            }

        }
    }
}
