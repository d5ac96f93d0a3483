// Stand-in for Outlook: the host program. It registers add-ins as an installer's regasm would, loads
// the registered ones, and shows the explorer and inspector windows with their ribbon controls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace OutlookStandIn
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 2 && (args[0] == "--register" || args[0] == "--unregister"))
            {
                Register(args[1], args[0] == "--register");
                return 0;
            }
            Application.EnableVisualStyles();
            Host host = Host.Start(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mailbox.json"));
            Application.Run(host.Explorer);
            return 0;
        }

        /// <summary>Calls the [ComRegisterFunction] or [ComUnregisterFunction] methods with each type that has a ProgId.</summary>
        public static void Register(string assemblyPath, bool register)
        {
            Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            // Only types that declare [ProgId] are visited, and only their register functions are
            // called. Regasm also writes the COM class entries itself, and it registers every
            // public COM-visible class, giving a default ProgId where none is declared.
            foreach (Type type in LoadAddinAssembly(assemblyPath).GetTypes().Where(t => t.IsDefined(typeof(ProgIdAttribute), false)))
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(m => m.IsDefined(attribute, false)))
                    method.Invoke(null, new object[] { type });
        }

        /// <summary>Loads an add-in's assembly; what it references is found in the assembly's folder too.</summary>
        internal static Assembly LoadAddinAssembly(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            return Assembly.LoadFrom(path);
        }
    }

    /// <summary>One run of the host: the mailbox, the loaded add-ins and the explorer window.</summary>
    public class Host
    {
        public _Application Application { get; } = new _Application();
        public string User { get; private set; }
        public List<ADXAddinModule> Addins { get; } = new List<ADXAddinModule>();
        public ExplorerWindow Explorer { get; private set; }

        public static Host Start(string mailboxPath)
        {
            var host = new Host();
            host.LoadMailbox(mailboxPath);
            host.LoadAddins();
            foreach (ADXAddinModule addin in host.Addins)
                Callback(addin.RaiseAddinInitialize);
            host.Explorer = new ExplorerWindow(host);
            foreach (ADXAddinModule addin in host.Addins)
                Callback(addin.RaiseAddinStartupComplete);
            return host;
        }

        /// <summary>Runs an add-in callback as Office does: what it throws is written to standard error. Windows then show the new state.</summary>
        public static void Callback(Action callback)
        {
            try
            {
                callback();
            }
            catch (System.Exception e)
            {
                Console.Error.WriteLine("Add-in callback failed: " + e);
            }
            foreach (HostWindow window in System.Windows.Forms.Application.OpenForms.OfType<HostWindow>().ToList())
                window.RefreshView();
        }

        /// <summary>Raises an event of the add-ins' ADXOutlookAppEvents components.</summary>
        internal void RaiseEvent(Action<ADXOutlookAppEvents> raise)
        {
            foreach (ADXOutlookAppEvents events in Addins.SelectMany(a => a.Components<ADXOutlookAppEvents>()).ToList())
                Callback(() => raise(events));
        }

        private void LoadAddins()
        {
            foreach (RegistryKey hive in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey addins = hive.OpenSubKey(ADXAddinModule.AddinsKey))
                {
                    if (addins == null) continue;
                    foreach (string progId in addins.GetSubKeyNames())
                    {
                        using (RegistryKey key = addins.OpenSubKey(progId))
                        {
                            // Only a LoadBehavior of exactly 3 is loaded here. Office also loads
                            // add-ins with other values, such as 16, which loads the add-in once
                            // at the next start.
                            if (Convert.ToInt32(key.GetValue("LoadBehavior")) != 3) continue;
                            // A missing assembly or type throws here and ends the host's start,
                            // whereas Office keeps running without an add-in that fails to load.
                            // This stub also reads the add-in's Assembly and Type values, while
                            // Office resolves the ProgId through COM registration.
                            Type type = Program.LoadAddinAssembly((string)key.GetValue("Assembly")).GetType((string)key.GetValue("Type"), true);
                            var addin = (ADXAddinModule)Activator.CreateInstance(type);
                            addin.HostApplication = Application;
                            Addins.Add(addin);
                        }
                    }
                }
            }
        }

        private void LoadMailbox(string path)
        {
            JObject mailbox = JObject.Parse(File.ReadAllText(path));
            Application.Version = (string)mailbox["version"] ?? Application.Version;
            User = (string)mailbox["user"];
            foreach (JProperty folder in ((JObject)mailbox["folders"]).Properties())
            {
                var mapiFolder = new MAPIFolder { Name = folder.Name };
                foreach (JObject item in folder.Value)
                    mapiFolder.Items.Add(LoadItem(item, folder.Name == "Inbox"));
                Application.Folders[folder.Name] = mapiFolder;
            }
        }

        private MailItem LoadItem(JObject item, bool received)
        {
            string name = (string)item["sender_name"], address = (string)item["sender_address"];
            var mail = new MailItem
            {
                Application = Application,
                Subject = (string)item["subject"] ?? "",
                HTMLBody = (string)item["body"] ?? "",
                SenderName = name,
                SenderEmailType = (string)item["sender_type"] ?? "SMTP",
                SentOn = (DateTime?)item["sent_on"] ?? DateTime.Now,
                ReceivedByName = !received ? null : item.ContainsKey("received_by_name") ? (string)item["received_by_name"] : User,
                To = string.Join("; ", (item["to"] ?? new JArray()).Select(r => (string)r["name"] + " <" + (string)r["address"] + ">")),
            };
            if (mail.SenderEmailType == "EX")
            {
                mail.SenderEmailAddress = "/o=ExchangeLabs/ou=Exchange Administrative Group/cn=Recipients/cn=" + name;
                mail.Sender = new AddressEntry { AddressEntryUserType = OlAddressEntryUserType.olExchangeUserAddressEntry, ExchangeUser = new ExchangeUser { PrimarySmtpAddress = address } };
            }
            else
            {
                mail.SenderEmailAddress = address;
                mail.Sender = new AddressEntry { Address = address, AddressEntryUserType = OlAddressEntryUserType.olSmtpAddressEntry };
            }
            mail.Save();
            return mail;
        }
    }
}
