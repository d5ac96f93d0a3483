/*
 * Helpers that read names and SMTP addresses from Outlook mail items. RecipientAddressFinder reads
 * only the first recipient. SenderAddressFinder chooses between a typed lookup and a
 * reflection-based one, depending on AddinModule.isOutlook2010OrOlder, which onOutlookStart sets.
 * Both lookups resolve Exchange ("EX") senders through the address entry and return SMTP senders'
 * addresses directly.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using AddinExpress.MSO;
using Newtonsoft.Json;
using Newtonsoft;

namespace Velrorex.Incoming_Email_tracking
{
    internal class RecipientAddressFinder
    {
        /// <summary>
        /// Throws when the mail has no recipients; otherwise it reads the first recipient's SMTP
        /// address through its PropertyAccessor.
        /// </summary>
        public static string GetSMTPAddressForRecipients(Outlook.MailItem mail)
        {
            Outlook.Recipients oRecips = mail.Recipients;
            if( oRecips.Count == 0 )
            {
                throw new Exception("did not find any recipient for outgoing email.");
            }

            // Outlook collections are 1-based; only the first recipient's address is returned.
            Microsoft.Office.Interop.Outlook.Recipient recip = oRecips[1];
            Microsoft.Office.Interop.Outlook.PropertyAccessor pa = recip.PropertyAccessor;

            string sSMTPAddress = pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString();

            return sSMTPAddress;
        }

        /// <summary>
        /// The loop always breaks on its first pass, so this returns the first recipient's name, or
        /// an empty string when there are none or reading fails. Spaces and apostrophes are trimmed
        /// at both ends, so "'Ann Lee'" becomes "Ann Lee".
        /// </summary>
        public static string getRecipientName(Outlook.MailItem mail)
        {
            string name = "";
            try
            {
                for (var i = 0; i < mail.Recipients.Count; i++)
                {
                    name = mail.Recipients[i + 1].Name;
                    break;
                }
            }
            catch (Exception)
            {
            }
            char[] charsToTrim = { ' ', '\'' };
            string fixed_name = name.TrimEnd(charsToTrim);
            fixed_name = fixed_name.TrimStart(charsToTrim);

            return fixed_name;
        }

    }

    internal class SenderAddressFinder
    {
        // gets SMTP address
        public static string getSenderEmail(Outlook.MailItem mail)
        {
            string email = "";


            if (AddinModule.isOutlook2010OrOlder)
            {
                email = GetSenderSMTPAddress2010(mail);
            }
            else
            {
                email = GetSenderSMTPAddress2013andlater(mail);
            }
            return email;
        }

        private static string GetSenderSMTPAddress2013andlater(Microsoft.Office.Interop.Outlook.MailItem mail)
        {

            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("getting sender address");
            const string PR_SMTP_ADDRESS =
                "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

            if (mail == null)
            {
                throw new ArgumentNullException();
            }

            // Only Exchange-type senders need resolving; for others SenderEmailAddress is already
            // an SMTP address.
            if (mail.SenderEmailType == "EX")
            {
                Microsoft.Office.Interop.Outlook.AddressEntry sender = mail.Sender;

                if (sender == null)
                {
                    throw new Exception("Could not get email address");
                }

                // Only ExchangeUsers have proper SMTP addresses:-
                if ((sender.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry || sender.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry))
                {

                    Microsoft.Office.Interop.Outlook.ExchangeUser exchUser = sender.GetExchangeUser();
                    if (exchUser != null)
                    {
                        return exchUser.PrimarySmtpAddress;
                    }
                    else
                    {
                        throw new Exception("Could not get email address");
                    }

                }
                else
                {
                    // Address entries that are not Exchange users are read through the property
                    // named by PR_SMTP_ADDRESS; the as-cast yields null if the value is not a
                    // string.
                    return sender.PropertyAccessor.GetProperty(PR_SMTP_ADDRESS) as string;
                }
            }
            else
            {
                return mail.SenderEmailAddress;
            }
        }



        /// <summary>
        /// Same logic as the typed lookup, but every mail property is read late-bound through
        /// GetProperty.
        /// </summary>
        private static string GetSenderSMTPAddress2010(Outlook.MailItem mail)
        {
            if (mail == null) { throw new ArgumentNullException(); }
            if ((string)GetProperty(mail, "SenderEmailType") == "EX")
            {
                Microsoft.Office.Interop.Outlook.AddressEntry sender = (Microsoft.Office.Interop.Outlook.AddressEntry)GetProperty(mail, "Sender");

                Microsoft.Office.Interop.Outlook.ExchangeUser exchUser = sender.GetExchangeUser();
                // An entry that is no Exchange user, such as a distribution list, gives null here.
                if (exchUser == null)
                    return sender.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E") as string;
                return exchUser.PrimarySmtpAddress;
            }
            else
            {
                return (string)GetProperty(mail, "SenderEmailAddress");
            }
        }

        /// <summary>
        /// Reads a property by name through reflection; a misspelled name fails at run time rather
        /// than at compile time.
        /// </summary>
        private static object GetProperty(object obj, string sProperty)
        {
            return obj.GetType().InvokeMember(sProperty, System.Reflection.BindingFlags.GetProperty, null, obj, null);
        }
    }
}
