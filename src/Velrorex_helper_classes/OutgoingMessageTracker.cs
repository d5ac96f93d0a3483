/*
 * Takes the mail item being composed, either from an inspector window or from the explorer's
 * inline reply, saves it, and checks that it has a To line without commas, at least one recipient
 * address and a subject. It posts the recipients, subject and HTML body to the tracking endpoint
 * through TLHttp.post. It then acts on the returned action, which may mean a second post after a
 * dialog, and finally sends the item. A validation failure shows a message and returns without
 * sending, and so does an unrecognised action. A failed tracking post still lets the email be
 * sent.
 */
using AddinExpress.OL;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Web;
using System.Web.Helpers;
using System.Windows.Forms;
using Velrorex.Velrorex_helper_classes;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Velrorex.Velrorex_helper_classes
{
    class OutgoingMessageTracker
    {

        /// <summary>
        /// The inspector wins when both windows are given. try_remove_replies is sent as text in
        /// every post, so 1 becomes "1".
        /// </summary>
        public static void trackMessage(Outlook.Inspector inspector, Outlook.Explorer explorer, int try_remove_replies)
        {

                 Outlook.MailItem saved_mailitem = null;
                try
                {
                    if(inspector != null)
                    {
                        // The cast throws if the current item is not a MailItem, and the catch
                        // below then shows the message and returns.
                        saved_mailitem = (Outlook.MailItem) inspector.CurrentItem;
                    } else if(explorer != null)
                    {
                        // The late-bound property read yields null through "as" when it is not a
                        // MailItem. The Save call below then throws on null, and the email is
                        // reported as not saved.
                        saved_mailitem = explorer.GetType().InvokeMember("ActiveInlineResponse", System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                            null, explorer, null) as Outlook.MailItem;
                    } else
                    {
                        throw new Exception("Email content not found");
                    }
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show("Could not inspect email. Error Message: " + exc.Message);
                    return;
                }

                try
                {
                    // Any save failure aborts before validation, so nothing is posted or sent.
                    saved_mailitem.Save();
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show("Could not save email..");
                    return;
                }

                string to = "";
                try
                {
                    // A null To makes Contains throw, which lands in the catch and reports
                    // to_required. A To that is only whitespace is rejected by the Trim check.
                    saved_mailitem.Recipients.ResolveAll();
                    to = saved_mailitem.To;
                    if (to.Contains(","))
                    {
                        System.Windows.Forms.MessageBox.Show(LanguageManager.get("to_no_commas"));
                        return;
                    } else if (to.Trim().Equals(""))
                    {
                        System.Windows.Forms.MessageBox.Show(LanguageManager.get("to_required"));
                        return;
                    }
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(LanguageManager.get("to_required")); 
                    return;
                }

                var full_to = "";
                var to_count = 0;
                try
                {
                    to_count = saved_mailitem.Recipients.Count;
                } catch(Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show("Error getting recipient count."); 
                    return;
                }
                try
                {
                    // A separator goes in before every recipient after the first, even one that
                    // adds no address. For three recipients where the second has no usable
                    // address, the result is "a@x;;c@y".
                    for (var i = 0; i < to_count; i++)
                    {
                        if (i > 0)
                        {
                            full_to += ";";
                        }
                        try
                        {
                            var receip = saved_mailitem.Recipients.Item(i + 1);
                            Microsoft.Office.Interop.Outlook.PropertyAccessor accessor = receip.PropertyAccessor;
                            // The tag is the MAPI SMTP address property. X7 pads to at least seven
                            // hex digits, so this eight-digit value gives the URL suffix
                            // "0x39FE001E".
                            int PR_SMTP_ADDRESS_TAG = 0x39FE001E;
                            string email = accessor.GetProperty(
                            "http://schemas.microsoft.com/mapi/proptag/0x" +
                            PR_SMTP_ADDRESS_TAG.ToString("X7")).ToString();
                            full_to += email;
                        } catch(Exception exc4)
                        {
                            // The display name is used only when it contains "@" and is under 60
                            // characters, and otherwise the recipient adds nothing. If reading
                            // Name throws, the outer empty catch ends the loop and keeps the
                            // addresses gathered so far.
                            var name_prop = saved_mailitem.Recipients.Item(i + 1).Name;
                            if (name_prop.Contains("@") && name_prop.Length < 60)
                            {
                                full_to += name_prop;
                            }

                        }

                    }
                }
                catch (Exception exc)
                {

                }
                // With the separators trimmed, this is empty when no recipient contributed an
                // address.
                if (full_to.Trim(';') == "")
                {
                    System.Windows.Forms.MessageBox.Show("Error getting recipients.");
                    return;
                }

                var subject = saved_mailitem.Subject;
                var html_content = saved_mailitem.HTMLBody;
                
                try
                {
                    // A null subject makes Equals throw, and the catch shows the same
                    // subject_required message.
                    if (subject.Equals(""))
                    {
                        System.Windows.Forms.MessageBox.Show(LanguageManager.get("subject_required"));
                        return;
                    } 
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(LanguageManager.get("subject_required"));
                    return;
                }

                // The first post always sends force_create_new as "0". The later posts repeat
                // these fields and change or add one.
                var post_data = new List<KeyValuePair<string, string>>();
                post_data.Add(new KeyValuePair<string, string>("full_to", full_to));
                post_data.Add(new KeyValuePair<string, string>("subject", subject));
                post_data.Add(new KeyValuePair<string, string>("htmlcontent", html_content));
                post_data.Add(new KeyValuePair<string, string>("force_create_new", "0"));
                post_data.Add(new KeyValuePair<string, string>("try_remove_replies", try_remove_replies + ""));
                var result = "";
                var track_failed = false;
                var allow_send = true;
                var was_replying_or_forwarding = false;
                var askRelatedObject = new AskRelatedObject();
                var action = "";
                try
                {
                    // Json.Decode returns a dynamic object. A true "fail" field skips all action
                    // handling, but the email is still sent. For "related_objects", the options
                    // are loaded into the dialog here, before it is shown further down.
                    result = TLHttp.post("client-api/trackGmailEmail.php", post_data);
                    var json_result = Json.Decode(result);
                    if (json_result.fail == true)
                    {
                        was_replying_or_forwarding = true;
                    } else
                    {
                        action = Convert.ToString(json_result.action);
                        if (action.Equals("related_objects"))
                        {
                            askRelatedObject.setOptions(json_result.data);
                        }
                    }

                }
                catch (Exception exc)
                {
                    // Any failure to post or parse lands here, and allow_send stays true, so the
                    // untracked email is still sent.
                    System.Windows.Forms.MessageBox.Show(LanguageManager.get("tracking_not_saved"));
                    track_failed = true;
                    
                }

                if (!track_failed && !was_replying_or_forwarding)
                {
                    // The action only matters when the first post succeeded and "fail" was not
                    // true.
                    if (action.Equals("warning"))
                    {
                        System.Windows.Forms.MessageBox.Show(LanguageManager.get("email_not_tracked"));
                    } else if (action.Equals("ask_create_new"))
                    {
                        var askCreateNew = new AskCreateNew();
                        try {
                            // Dialog exceptions are ignored, and result_force_tracking is then
                            // read as the dialog left it.
                            askCreateNew.ShowDialog();
                        } catch(Exception exc)
                        {

                        }
                        // Only if the user agreed is the same email posted again with
                        // force_create_new set to "1". If that post fails, the user is told and
                        // sending continues.
                        if (askCreateNew.result_force_tracking)
                        {
                            var post_data_2 = new List<KeyValuePair<string, string>>();
                            post_data_2.Add(new KeyValuePair<string, string>("full_to", full_to));
                            post_data_2.Add(new KeyValuePair<string, string>("subject", subject));
                            post_data_2.Add(new KeyValuePair<string, string>("htmlcontent", html_content));
                            post_data_2.Add(new KeyValuePair<string, string>("force_create_new", "1"));
                            post_data_2.Add(new KeyValuePair<string, string>("try_remove_replies", try_remove_replies + ""));
                            try
                            {
                                TLHttp.post("client-api/trackGmailEmail.php", post_data_2);
                            } catch(Exception exc)
                            {
                                System.Windows.Forms.MessageBox.Show(LanguageManager.get("tracking_not_saved"));
                            }
                        }
                    }
                    else if (action.Equals("related_objects"))
                    {
                        // The selection is posted whatever way the dialog was closed. This third
                        // post adds track_with_related_object and keeps force_create_new at "0".
                        askRelatedObject.ShowDialog();
                        var post_data_3 = new List<KeyValuePair<string, string>>();
                        post_data_3.Add(new KeyValuePair<string, string>("full_to", full_to));
                        post_data_3.Add(new KeyValuePair<string, string>("subject", subject));
                        post_data_3.Add(new KeyValuePair<string, string>("htmlcontent", html_content));
                        post_data_3.Add(new KeyValuePair<string, string>("force_create_new", "0"));
                        post_data_3.Add(new KeyValuePair<string, string>("track_with_related_object", askRelatedObject.getSelectedOption()));
                        post_data_3.Add(new KeyValuePair<string, string>("try_remove_replies", try_remove_replies + ""));

                        try
                        {
                            TLHttp.post("client-api/trackGmailEmail.php", post_data_3);
                        }
                        catch (Exception exc)
                        {
                            System.Windows.Forms.MessageBox.Show(LanguageManager.get("tracking_not_saved"));
                        }
                    } else
                    {
                        // Any action other than the three handled above is the only path that
                        // blocks sending.
                        allow_send = false;
                        System.Windows.Forms.MessageBox.Show("Unhandled Exception. Your email was not tracked or sent.");
                    }
                    
                }

                if (allow_send)
                {

                    try
                    {
                        // When Send fails, the fallback shows the item, waits briefly, closes it
                        // with a save, and then tries Send again through late binding. Each step
                        // ignores its own failure except the last.
                        saved_mailitem.Send();
                    }
                    catch (Exception exc)
                    {
                        // If closed already..
                        try {
                             saved_mailitem.Display(false);
                        } catch
                        {

                        }

                        Thread.Sleep(100);

                        try
                        {
                            saved_mailitem.Close(Outlook.OlInspectorClose.olSave);
                        }
                        catch
                        {

                        }

                        // Other inspector
                        try
                        {
                            saved_mailitem.GetType().InvokeMember("Send", System.Reflection.BindingFlags.InvokeMethod, null, saved_mailitem, null);
                        }
                        catch
                        {
                            // The message carries the first Send failure's text, not the
                            // late-bound one's.
                            System.Windows.Forms.MessageBox.Show("Could not send email. (late binding)" + exc.Message);
                        }
                        
                    }
                }

        }

    }
}
