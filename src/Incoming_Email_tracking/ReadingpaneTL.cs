/*
 * Drives the add-in's reading-pane panel for the mail selected in an Outlook explorer. An action
 * string decides which message fields are gathered; HitServer posts them, with the sender and
 * recipient addresses and a hashed message id, to a server endpoint, and the JSON reply decides
 * which panel buttons, contact details and status flags are shown. doAction is the entry point: it
 * drops quick repeats, resets the panel, bumps a shared counter and calls doActionInternal, which
 * routes each action to HitServer. Static fields hold the last action's time, entry id and type,
 * plus the counter HitServer uses to drop replies that belong to an older action. When the server
 * asks for more input, a dialog is shown and HitServer calls itself with the chosen value added.
 * Every visible change goes through AddinModule.activeReadingPane.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Microsoft.Win32;
using AddinExpress.OL;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using Velrorex.Velrorex_helper_classes;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Web.Helpers;

namespace Velrorex.Incoming_Email_tracking
{
    class ReadingpaneTL
    {
        /// <summary>
        /// Unix time in whole seconds of the last accepted action. With the entry id and type below
        /// it, doAction uses it to ignore a repeated request.
        /// </summary>
        static int last_action_executed_time = 0;
        static String last_action_entry_id = "";
        static String last_action_type = "";
        /// <summary>
        /// Bumped once per accepted action and captured as action_count. HitServer compares the two
        /// after its request returns and drops the reply if a newer action has started since.
        /// </summary>
        static int current_action_counter = 0;

        /// <summary>
        /// Reads the first selected mail, ignores the same action on the same message within two
        /// seconds, records this action, clears and shows the panel, then runs the action
        /// synchronously. Any failure before the action runs returns quietly; failures inside it
        /// are passed to AddinModule.logTLerror.
        /// </summary>
        public static void doAction(String action, Outlook.Explorer explorer, Boolean is_outgoing_email)
        {
            Velrorex_helper_classes.Breadcrumbs.addCrumb("initing action: " + action);

            int now = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
            Outlook.MailItem mail = null;
            try {
                // getOpenMessage throws when nothing is selected or the first selected item is not
                // a MailItem, so the catch below ends the action with no feedback.
                mail = getOpenMessage(explorer);
            }
            catch (Exception e)
            {
                return;
            }
            // Repeat window example: if the last run was at 1000 and now is 1002, then 1002 >=
            // 1002 and the call is skipped; at 1003 it runs. All three of time, entry id and
            // action must match for a call to be skipped.
            if (last_action_executed_time + 2 >= now && mail.EntryID == last_action_entry_id && last_action_type == action)
            {
                return;
            }
            // The guard fields are updated before the panel reset. If the reset throws, a retry of
            // the same action within two seconds is still ignored.
            last_action_executed_time = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
            last_action_entry_id = mail.EntryID;
            last_action_type = action;
            try{
                hideAll();
                showEntireWindow();
            }
            catch(Exception e)
            {
                return;
            }

            Velrorex_helper_classes.Breadcrumbs.addCrumb("launching actual action on separate thread: " + action);
            // The counter wraps after 100. A value of 100 becomes 101, which exceeds the limit, so
            // it resets to 0; captured values therefore range from 0 to 100.
            current_action_counter++;
            if (current_action_counter > 100)
            {
                current_action_counter = 0;
            }
            try{
                doActionInternal(mail, action, explorer, current_action_counter, is_outgoing_email);
            }catch(Exception e)
            {
                AddinModule.logTLerror(e);
            }
        }

        /// <summary>
        /// Routes the action name to its handler. Every branch except load_info shows the loading
        /// indicator and adds its own form fields before HitServer runs. Errors are shown in a
        /// message box. The explorer reference is then released with ReleaseComObject, so callers
        /// should not rely on it afterwards. Early returns in doAction never reach this release.
        /// </summary>
        static void doActionInternal(Outlook.MailItem mail, String action, Outlook.Explorer explorer, int action_count, Boolean is_outgoing_email)
        {
            Velrorex_helper_classes.Breadcrumbs.addCrumb("exectuing action on separate thread: " + action);

            List<KeyValuePair<String, String>> extra_values = new List<KeyValuePair<string, string>>();
            try
            {
                if (action == "load_info")
                {
                    fetchInfo(mail, action_count, is_outgoing_email);
                }
                else if (action == "track_email")
                {
                    showLoading();
                    extra_values.Add(new KeyValuePair<string, string>("deep_search_all", "1"));

                    // GetProperty reads the Outlook property by late binding, so each result is an
                    // object that needs a cast.
                    extra_values.Add(new KeyValuePair<String, String>("tracking_subject", (String)GetProperty(mail, "Subject")));
                    extra_values.Add(new KeyValuePair<String, String>("tracking_content", (String)GetProperty(mail, "HTMLBody")));
                    System.DateTime sentOn = (System.DateTime)GetProperty(mail, "SentOn");
                    // The format gives a zero-padded day, month, four-digit year, 24-hour hour,
                    // minute and second, separated by spaces.
                    String stringsentOn = sentOn.ToString("dd MM yyyy HH mm ss");
                    extra_values.Add(new KeyValuePair<String, String>("date_received_formatted", stringsentOn));
                    HitServer(mail, extra_values, action_count, is_outgoing_email);
                }
                else if (action == "followup_task")
                {
                    showLoading();
                    extra_values.Add(new KeyValuePair<String, String>("todo_content", (String)GetProperty(mail, "HTMLBody")));
                    HitServer(mail, extra_values, action_count, is_outgoing_email);
                }
                else if (action == "add_contact")
                {
                    showLoading();
                    String recipientName = (String)GetProperty(mail, "SenderName");
                    // For outgoing mail the contact to add is the recipient, not the sender.
                    if (is_outgoing_email)
                    {
                        recipientName = RecipientAddressFinder.getRecipientName(mail);
                    }
                    extra_values.Add(new KeyValuePair<String, String>("new_contact_name", recipientName));
                    HitServer(mail, extra_values, action_count, is_outgoing_email);
                }
                else if (action == "add_ticket")
                {
                    showLoading();
                    extra_values.Add(new KeyValuePair<String, String>("ticket_subject", (String)GetProperty(mail, "Subject")));
                    extra_values.Add(new KeyValuePair<String, String>("ticket_content", (String)GetProperty(mail, "HTMLBody")));
                    HitServer(mail, extra_values, action_count, is_outgoing_email);
                }
                else{
                    // Any action name not matched above only shows this box and makes no request.
                    MessageBox.Show("Unknown action..");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("error (flag 5) : " + e.Message);
            }
            Velrorex_helper_classes.Breadcrumbs.addCrumb("action handled + closing thread: " + action);
            if(explorer != null)
            System.Runtime.InteropServices.Marshal.ReleaseComObject(explorer);
        }

        /// <summary>
        /// A mail with no ReceivedByName counts as outgoing; any other value, even an empty string,
        /// counts as incoming.
        /// </summary>
        public static Boolean isOutgoingMail(Outlook.MailItem mail)
        {
            if (mail.ReceivedByName == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Posts the base fields with no extra values. When HitServer returns without throwing,
        /// including its early returns, the pane height is increased; a thrown error shows a
        /// message and skips that step.
        /// </summary>
        public static void fetchInfo(Outlook.MailItem mail, int action_count, Boolean is_outgoing_email)
        {
            Velrorex_helper_classes.Breadcrumbs.addCrumb("starting fetchinfo");
            try
            {
                List<KeyValuePair<String, String>> extra_values = new List<KeyValuePair<string, string>>();

                HitServer(mail, extra_values, action_count, is_outgoing_email);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error fetching info from TL" + e.Message);
                return;
            }
            AddinModule.activeReadingPane.increaseHeight();
        }

        /// <summary>
        /// Builds the form from sender, recipient, message id and direction, adds extra_values,
        /// posts it, and turns the decoded reply into panel changes. If the reply asks for a
        /// choice, the matching dialog opens and this method calls itself with the answer added to
        /// extra_values. The same action_count is passed on, so the stale-reply check still applies
        /// to each retry.
        /// </summary>
        static void HitServer(Outlook.MailItem mail, List<KeyValuePair<String, String>> extra_values, int action_count, Boolean is_outgoing_email)
        {
            Velrorex_helper_classes.Breadcrumbs.addCrumb("starting hitserver");

            String fromemail = "UNKNOWN_SENDER";
            String toemail = "";
            try
            {
                // A failed recipient lookup is allowed and leaves to_email empty. A failed sender
                // lookup below ends the request with a message.
                toemail = RecipientAddressFinder.GetSMTPAddressForRecipients(mail);
            }
            catch(Exception e)
            {
                toemail = "";
            }
            try{
                fromemail = SenderAddressFinder.getSenderEmail(mail);
            }
            catch(Exception e)
            {
                toemail = "";
                MessageBox.Show("Could not find email address. "+e.Message);
                return;
            }

            Velrorex_helper_classes.Breadcrumbs.addCrumb("got sender address");

            String recipient_name = RecipientAddressFinder.getRecipientName(mail);

            // For outgoing mail from_email is replaced by the recipient address when one was
            // found. The server then receives the other party's address in that field; an empty
            // recipient keeps the sender address.
            if(is_outgoing_email && toemail != "")
            {
                fromemail = toemail;
            }

            String unique_message_id = "";
            try{
                // If the message id cannot be derived, the request is dropped with no message.
                unique_message_id = Convert.ToString(getUniqueMessageId(mail));
            }
            catch(Exception e)
            {
                return;
            }

            List<KeyValuePair<String, String>> formValues = new List<KeyValuePair<String, String>>();
            formValues.Add(new KeyValuePair<String, String>("from_email", fromemail));
            formValues.Add(new KeyValuePair<String, String>("to_email", toemail)); 
            formValues.Add(new KeyValuePair<String, String>("to_name", recipient_name));
            formValues.Add(new KeyValuePair<String, String>("message_id_int", unique_message_id));
            formValues.Add(new KeyValuePair<String, String>("disable_internal_user_lookup", "1"));
            if (is_outgoing_email)
            {
                formValues.Add(new KeyValuePair<String, String>("hint_direction", "outgoing"));
            }
            else
            {
                formValues.Add(new KeyValuePair<String, String>("hint_direction", "incoming"));
            }
            // Extra values come after the base fields. On a recursive call this list already holds
            // every earlier answer, so answers build up across retries.
            for (var i = 0; i < extra_values.Count; i++)
            {
                formValues.Add(extra_values[i]);
            }
            Velrorex_helper_classes.Breadcrumbs.addCrumb("initing request");
            var apiURL = "api/OutlookInit.php"; 
            String result;
            dynamic value;
            Boolean foundContact;
            String url;
            String name;
            String phone;
            String street;
            String tl_action;
            Boolean match;
            AskRelatedObject relatedObjects;
            SearchTLObject searchObj;
            String selectedType;
            String selectedID;
            AskUser askUser;
            try{ 
                result = TLHttp.post(apiURL, formValues);
                // A stale reply returns before doneLoading, so the loading indicator stays under
                // the control of the newer action.
                if(current_action_counter != action_count)
                {
                    return;
                }
                Velrorex_helper_classes.Breadcrumbs.addCrumb("request done");

                // The decoded reply is dynamic, so a missing or wrongly typed member only fails
                // when it is read.
                value = Json.Decode(result);
                Velrorex_helper_classes.Breadcrumbs.addCrumb("request json decoded");

                doneLoading();
                foundContact = false;
                // fail == false means state describes the contact lookup. Otherwise action names a
                // question the server needs answered.
                if (value.fail == false)
                {
                    match = false;
                    // Reading found_contact is wrapped so that any failure to read it leaves match
                    // false and falls through to the explicitly-unknown check.
                    try{
                        match = value.state.found_contact;
                    }
                    catch(Exception e)
                    {
                        
                    }
                    // The contact buttons are shown before the details are read, so an error
                    // reading thumb, name, phone, address or corc_url still leaves the buttons
                    // visible, shown with a message box.
                    if (match)
                    {
                        foundContact = true;
                        showContactButtons();
                        try
                        {
                            url = value.state.thumb;
                            name = value.state.name;
                            phone = value.state.phone;
                            street = value.state.address;

                            String urlOfContact = value.state.corc_url;
                            AddinModule.activeReadingPane.setTargeturl(urlOfContact);

                            showContactInfo(url, name, phone, street);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                        }
                    }
                    else
                    {
                        match = false;
                        try{
                            match = value.state.explicity_unknown;
                        }
                        catch(Exception e)
                        {

                        }
                        // An explicitly unknown contact shows the not-found button and, like a
                        // found contact, sets foundContact so that the status flags below are
                        // still applied. Only the add button path skips them.
                        if (match)
                        {
                            showNotFoundBtn();
                            foundContact = true;
                        }else
                        {
                            showAddButton();
                        }
                    }
                    if (foundContact)
                    {
                        setStatus("tracking", value.state.mail_tracked);
                        // Ticket and task statuses are set only when the account has them;
                        // otherwise those sections are hidden.
                        if (value.state.has_tickets)
                        {
                            setStatus("ticket", value.state.mail_ticket_found);
                        }
                        else
                        {
                            hideTickets();
                        }
                        if (value.state.has_tasks)
                        {
                            setStatus("todo", value.state.mail_task_found);
                        }
                        else
                        {
                            hideTasks();
                        }
                    }

                }
                else
                {
                    // An action value matching none of the three names ends the request with only
                    // the loading indicator cleared.
                    tl_action = value.action;
                    if (tl_action.CompareTo("related_objects") == 0)
                    {
                        relatedObjects = new AskRelatedObject();
                        relatedObjects.setOptions(value.data);
                        relatedObjects.ShowDialog();
                        // The chosen option is sent as track_with_related_object, and the request
                        // is repeated with the same action_count.
                        extra_values.Add(new KeyValuePair<String, String>("track_with_related_object", relatedObjects.getSelectedOption()));
                        HitServer(mail, extra_values, action_count, is_outgoing_email);
                        return;
                    }
                    else if (tl_action.CompareTo("search_objects") == 0)
                    {
                        searchObj = new SearchTLObject();
                        searchObj.ShowDialog();
                        selectedID = searchObj.selected_id;
                        selectedType = searchObj.selected_type;

                        // The explicit object is sent as type and id joined by a hyphen, for
                        // example a type "deal" with id "42" gives "deal-42".
                        extra_values.Add(new KeyValuePair<String, String>("explicit_object", selectedType + "-" + selectedID));
                        HitServer(mail, extra_values, action_count, is_outgoing_email);
                        return;
                    }
                    else if (tl_action.CompareTo("pick_user") == 0)
                    {
                        askUser = new AskUser();
                        askUser.setOptions(value.users);
                        askUser.ShowDialog();
                        extra_values.Add(new KeyValuePair<String, String>("user_id", askUser.getSelectedOption()));
                        HitServer(mail, extra_values, action_count, is_outgoing_email);
                        return;
                    }
                }
            }
            catch (Exception e){
                // The caller reports the failure; the loading label is cleared first.
                doneLoading();
                throw;
            }
            Velrorex_helper_classes.Breadcrumbs.addCrumb("response handled");
        }

        /// <summary>
        /// This wrapper and those below pass straight through to AddinModule.activeReadingPane, the
        /// single panel every result of this class is drawn on.
        /// </summary>
        private static void hideTickets()
        {
            AddinModule.activeReadingPane.hideTickets();
        }

        private static void hideTasks()
        {
            AddinModule.activeReadingPane.hideTasks();
        }

        private static void setStatus(String type, Boolean status)
        {
            AddinModule.activeReadingPane.setStatus(type, status);
        }

        private static void showContactInfo(String url, String name, String phone, String address)
        {
            AddinModule.activeReadingPane.showContactInfo(url, name, phone, address);
        }

        private static void showAddButton()
        {
            AddinModule.activeReadingPane.showAddBtns();
        }

        private static void showNotFoundBtn()
        {
            AddinModule.activeReadingPane.showNotFoundBtn();
        }

        private static void showContactButtons()
        {
            AddinModule.activeReadingPane.showContactAndLabels();
        }

        public static void hideAll()
        {
            AddinModule.activeReadingPane.hideAll();
        }

        public static void showInitButton()
        {
            AddinModule.activeReadingPane.showInitButton();
        }

        public static void showLoading()
        {
            AddinModule.activeReadingPane.showLoading();
        }
        
        public static void doneLoading()
        {
            AddinModule.activeReadingPane.doneLoading();
        }

        public static void hideEntireWindow()
        {
            AddinModule.activeReadingPane.hidePane();
        }
        
        public static void showEntireWindow()
        {
            AddinModule.activeReadingPane.showPane();
        }

        /// <summary>
        /// Returns the first selected item as a MailItem and throws for an empty selection or a
        /// non-mail item, so callers never receive null.
        /// </summary>
        private static Outlook.MailItem getOpenMessage(Outlook.Explorer explorer)
        {

            Outlook.Selection selection = explorer.Selection;

            Outlook.MailItem mail = null;

            if (selection.Count > 0)
            {
                // Outlook collections are 1-based, so Item(1) is the first selected item.
                object item = selection.Item(1);
                mail = item as Outlook.MailItem;
                if (mail == null)
                {
                    throw new Exception("Mail could not be read");
                }
                return mail;
            }
            throw new Exception("Mail could not be read");
        }

        /// <summary>
        /// Derives a stable 64-bit id from EntryID. The hex EntryID is turned into bytes, the bytes
        /// into Base64 text, and that text is SHA-256 hashed as UTF-16 and folded into an Int64
        /// before its absolute value is taken. The same message therefore always maps to the same
        /// number.
        /// </summary>
        private static Int64 getUniqueMessageId(Outlook.MailItem mail)
        {
            String EntryID = (String)GetProperty(mail, "EntryID");
            var bytes = System.Convert.ToBase64String(StringToByteArray(EntryID));
            Int64 integerHash = GetInt64HashCode(bytes);
            integerHash = Math.Abs(integerHash);
            return integerHash;
        }

        /// <summary>
        /// An empty or null string gives 0. Any other string is folded from its SHA-256 digest, so
        /// equal input always gives equal output.
        /// </summary>
        private static Int64 GetInt64HashCode(string strText)
        {
            Int64 hashCode = 0;
            if (!string.IsNullOrEmpty(strText))
            {
                //Unicode Encode Covering all characterset
                byte[] byteContents = Encoding.Unicode.GetBytes(strText);
                
                System.Security.Cryptography.SHA256 hash = new System.Security.Cryptography.SHA256CryptoServiceProvider();
                byte[] hashText = hash.ComputeHash(byteContents);
                hash.Dispose();
                
                //32Byte hashText separate
                //hashCodeStart = 0~7  8Byte
                //hashCodeMedium = 8~15  8Byte
                //hashCodeEnd = 24~31  8Byte
                //and Fold
                Int64 hashCodeStart = BitConverter.ToInt64(hashText, 0);
                // BitConverter reads each 8-byte slice in the machine's byte order. Bytes 16 to 23
                // of the digest are not part of the fold.
                Int64 hashCodeMedium = BitConverter.ToInt64(hashText, 8);
                Int64 hashCodeEnd = BitConverter.ToInt64(hashText, 24);
                hashCode = (hashCodeStart ^ hashCodeMedium ^ hashCodeEnd);
            }
            return (hashCode);
        }

        /// <summary>
        /// Reads two hex characters at every even index. For example, "0A1F" gives the bytes 0x0A
        /// and 0x1F. An odd-length string makes the last Substring throw, and any non-hex character
        /// makes Convert.ToByte throw.
        /// </summary>
        private static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// Reads a property by name through reflection on the runtime type, which for Outlook COM
        /// items gives a late-bound property read. The raw object returned must be cast by the
        /// caller.
        /// </summary>
        private static Object GetProperty(Object obj, string sProperty)
        {
            return obj.GetType().InvokeMember(sProperty, System.Reflection.BindingFlags.GetProperty, null, obj, null);
        }
    }
}
