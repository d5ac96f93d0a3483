// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): plain managed classes with
// just the members that the add-in calls, as real properties so that late-bound reads work too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlPane { olOutlookBar = 1, olFolderList = 2, olPreview = 3, olNavigationPane = 4 }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }

    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeRemoteUserAddressEntry = 5, olSmtpAddressEntry = 30 }

    public class _Application
    {
        public string Version { get; set; } = "16.0.0.0";
        public Dictionary<string, MAPIFolder> Folders { get; } = new Dictionary<string, MAPIFolder>();
        public Explorer Explorer { get; } = new Explorer();
        public Inspector Inspector { get; set; }

        public Explorer ActiveExplorer() { return Explorer; }

        public Inspector ActiveInspector() { return Inspector; }
    }

    public class MAPIFolder
    {
        public string Name { get; set; }
        public List<MailItem> Items { get; } = new List<MailItem>();
    }

    public class Selection
    {
        internal readonly List<object> items = new List<object>();

        public int Count { get { return items.Count; } }

        [System.Runtime.CompilerServices.IndexerName("Index")]
        public object this[int index] { get { return items[index - 1]; } }

        public object Item(int index) { return items[index - 1]; }
    }

    public class Explorer
    {
        public Selection Selection { get; } = new Selection();
        public MAPIFolder CurrentFolder { get; set; }
        public bool PreviewPaneVisible { get; set; } = true;
        public MailItem ActiveInlineResponse { get; set; }

        /// <summary>
        /// Every pane except the preview reports visible here. Outlook's IsPaneVisible reports each
        /// pane's actual state.
        /// </summary>
        public bool IsPaneVisible(OlPane pane) { return pane != OlPane.olPreview || PreviewPaneVisible; }
    }

    public class Inspector
    {
        public object CurrentItem { get; set; }
        public event EventHandler Closed;

        public void Close() { Closed?.Invoke(this, EventArgs.Empty); }
    }

    public class MailItem
    {
        public _Application Application { get; set; }
        public string EntryID { get; private set; }
        public string Subject { get; set; } = "";
        public string To { get; set; } = "";
        public string HTMLBody { get; set; } = "";
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderEmailType { get; set; } = "SMTP";
        public AddressEntry Sender { get; set; }
        public string ReceivedByName { get; set; }
        public DateTime SentOn { get; set; }
        public Inspector Window { get; set; }

        public Recipients Recipients { get { return new Recipients(To); } }

        public void Save()
        {
            if (EntryID == null)
                EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        /// <summary>Moves the item to Sent Items and closes its window.</summary>
        public void Send()
        {
            Save();
            SentOn = DateTime.Now;
            ReceivedByName = null;
            Application.Folders["Sent Items"].Items.Add(this);
            Window?.Close();
        }

        /// <summary>
        /// This does nothing in this stub. In Outlook, Display opens the item in an inspector
        /// window, modal when the argument is true.
        /// </summary>
        public void Display(bool modal) { }

        public void Close(OlInspectorClose saveMode)
        {
            if (saveMode == OlInspectorClose.olSave) Save();
            Window?.Close();
        }
    }

    /// <summary>The recipients written in To: "Name &lt;address&gt;" or a bare address, separated by ';'.</summary>
    public class Recipients
    {
        private readonly List<Recipient> list;

        internal Recipients(string to)
        {
            list = (to ?? "").Split(';').Select(e => e.Trim()).Where(e => e != "").Select(e => new Recipient(e)).ToList();
        }

        public int Count { get { return list.Count; } }

        [System.Runtime.CompilerServices.IndexerName("Index")]
        public Recipient this[int index] { get { return list[index - 1]; } }

        public Recipient Item(int index) { return list[index - 1]; }

        /// <summary>True when every recipient has an address.</summary>
        public bool ResolveAll() { return list.All(r => r.Address != ""); }
    }

    public class Recipient
    {
        internal Recipient(string entry)
        {
            int open = entry.IndexOf('<');
            if (open >= 0)
            {
                Name = entry.Substring(0, open).Trim().Trim('"');
                Address = entry.Substring(open + 1).TrimEnd('>').Trim();
            }
            else
            {
                Name = entry;
                Address = entry.Contains("@") ? entry : "";
            }
        }

        public string Name { get; }
        public string Address { get; }
        public PropertyAccessor PropertyAccessor { get { return new PropertyAccessor(Address); } }
    }

    public class PropertyAccessor
    {
        internal const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        private readonly string smtpAddress;

        internal PropertyAccessor(string smtpAddress) { this.smtpAddress = smtpAddress; }

        public object GetProperty(string schemaName)
        {
            if (string.Equals(schemaName, PR_SMTP_ADDRESS, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(smtpAddress))
                return smtpAddress;
            throw new COMException("The property \"" + schemaName + "\" is unknown or cannot be found.");
        }
    }

    public class AddressEntry
    {
        public string Address { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }
        public ExchangeUser ExchangeUser { get; set; }
        public PropertyAccessor PropertyAccessor { get { return new PropertyAccessor(ExchangeUser == null ? Address : null); } }

        public ExchangeUser GetExchangeUser() { return ExchangeUser; }
    }

    public class ExchangeUser
    {
        public string PrimarySmtpAddress { get; set; }
    }
}

namespace Microsoft.Office.Core
{
    // The add-in imports this namespace; nothing of it is called.
    public enum MsoTriState { msoFalse = 0, msoTrue = -1 }
}
