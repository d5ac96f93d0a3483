// Stand-in for Add-in Express (AddinExpress.MSO, AddinExpress.OL): the module, ribbon controls, Outlook
// events and forms manager that the add-in uses, with just the members it calls. The host program in
// this project raises the events and shows the controls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXOlExplorerInlineResponse_EventHandler(object sender, object itemObject);

    [Flags]
    public enum ADXRibbons { msrOutlookMailRead = 1, msrOutlookMailCompose = 2, msrOutlookExplorer = 4 }

    public enum ADXOfficeHostApp { ohaOutlook }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    /// <summary>A component that adds itself to the container it is given.</summary>
    public class ADXComponent : Component
    {
        public ADXComponent(IContainer container) { container?.Add(this); }
    }

    public class ADXAddinModule : Component
    {
        internal const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";

        public object HostApplication { get; set; }
        public string AddinName { get; set; }
        public bool HandleShortcuts { get; set; }
        public ImageList Images { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;

        public virtual IContainer GetContainer() { return null; }

        /// <summary>
        /// This is empty in this stub, so ADXUnregister removes only the registry key. In Add-in
        /// Express it removes the add-in's command bar controls from the host.
        /// </summary>
        public virtual void UninstallControls() { }

        internal IEnumerable<T> Components<T>() { return GetContainer().Components.OfType<T>(); }

        internal void RaiseAddinInitialize() { AddinInitialize?.Invoke(this, EventArgs.Empty); }

        internal void RaiseAddinStartupComplete() { AddinStartupComplete?.Invoke(this, EventArgs.Empty); }

        internal static string ProgId(Type t) { return ((ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute))).Value; }

        private static RegistryKey Hive(ADXAddinModule module) { return module.RegisterForAllUsers ? Registry.LocalMachine : Registry.CurrentUser; }

        /// <summary>Writes the add-in's key that Outlook reads at start.</summary>
        public static void ADXRegister(Type t)
        {
            var module = (ADXAddinModule)Activator.CreateInstance(t);
            // Only the Outlook Addins key is written: under HKLM when RegisterForAllUsers is set
            // and HKCU otherwise. Add-in Express registration also registers the module as a COM
            // class, which Office needs to create the add-in from its ProgId, and this stub does
            // not.
            using (RegistryKey key = Hive(module).CreateSubKey(AddinsKey + ProgId(t)))
            {
                key.SetValue("FriendlyName", module.AddinName);
                key.SetValue("LoadBehavior", 3);
                key.SetValue("Assembly", t.Assembly.Location);
                key.SetValue("Type", t.FullName);
            }
        }

        public static void ADXUnregister(Type t)
        {
            var module = (ADXAddinModule)Activator.CreateInstance(t);
            module.UninstallControls();
            Hive(module).DeleteSubKeyTree(AddinsKey + ProgId(t), false);
        }
    }

    public class ADXOutlookAppEvents : ADXComponent
    {
        public ADXOutlookAppEvents(IContainer container) : base(container) { }

        public event ADXOlExplorerInlineResponse_EventHandler ExplorerInlineResponse;
        public event EventHandler ExplorerInlineResponseClose;
        public event EventHandler ExplorerSelectionChange;
        public event EventHandler ExplorerFolderSwitch;

        internal void RaiseInlineResponse(object item) { ExplorerInlineResponse?.Invoke(this, item); }

        internal void RaiseInlineResponseClose() { ExplorerInlineResponseClose?.Invoke(this, EventArgs.Empty); }

        internal void RaiseSelectionChange() { ExplorerSelectionChange?.Invoke(this, EventArgs.Empty); }

        internal void RaiseFolderSwitch() { ExplorerFolderSwitch?.Invoke(this, EventArgs.Empty); }
    }

    public class ADXRibbonControls : Collection<ADXRibbonControl>
    {
        public void BeginUpdate() { }

        public void EndUpdate() { }
    }

    public class ADXRibbonControl : ADXComponent, IRibbonControl
    {
        public ADXRibbonControl(IContainer container) : base(container) { }

        public string Caption { get; set; }
        public string Id { get; set; }
        public string IdMso { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container) { }

        /// <summary>The contextual tab set this tab belongs to; shown only while that context is active.</summary>
        public string Context { get; set; }
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }

        public string InsertBeforeIdMso { get; set; }
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container) { }

        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public event ADXRibbonOnAction_EventHandler OnClick;

        internal void Click() { OnClick?.Invoke(this, this, false); }
    }

    public class ADXRibbonGallery : ADXRibbonControl
    {
        public ADXRibbonGallery(IContainer container) : base(container) { }
    }

    public class ADXOlExplorerMainMenu : ADXComponent
    {
        public ADXOlExplorerMainMenu(IContainer container) : base(container) { }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public int UpdateCounter { get; set; }
        public bool UseForRibbon { get; set; }
    }

    public class ADXCommandBarPopup : ADXComponent
    {
        public ADXCommandBarPopup(IContainer container) : base(container) { }

        public string ControlTag { get; set; }
    }
}

namespace AddinExpress.OL
{
    using AddinExpress.MSO;

    public enum ADXOlCachingStrategy { None, OneInstanceForAllFolders }

    [Flags]
    public enum ADXOlExplorerItemTypes { olMailItem = 1, olPostItem = 2 }

    public enum ADXOlExplorerLayout { TopReadingPane, BottomReadingPane }

    public enum ADXOlSplitterBehavior { None, Standard }

    public class ADXOlForm : Form
    {
        public ADXAddinModule AddinModule { get; set; }
    }

    public class ADXOlFormsCollectionItem : ADXComponent
    {
        public ADXOlFormsCollectionItem(IContainer container) : base(container) { }

        public ADXOlCachingStrategy Cached { get; set; }
        public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }
        public ADXOlExplorerLayout ExplorerLayout { get; set; }
        public List<string> FolderNames { get; } = new List<string>();
        public string FormClassName { get; set; }
        public bool IsHiddenStateAllowed { get; set; }
        public bool IsMinimizedStateAllowed { get; set; }
        public ADXOlSplitterBehavior Splitter { get; set; }
    }

    public class ADXOlFormsManager : ADXComponent
    {
        public ADXOlFormsManager(IContainer container) : base(container) { }

        internal ADXAddinModule Owner { get; private set; }
        public List<ADXOlFormsCollectionItem> Items { get; } = new List<ADXOlFormsCollectionItem>();

        public void SetOwner(ADXAddinModule owner) { Owner = owner; }

        /// <summary>Creates the forms of the items that are shown for this folder, named from the owner's assembly.</summary>
        internal IEnumerable<ADXOlForm> CreateForms(string folderName)
        {
            foreach (ADXOlFormsCollectionItem item in Items.Where(i => i.FolderNames.Contains(folderName)))
            {
                var form = (ADXOlForm)Activator.CreateInstance(Owner.GetType().Assembly.GetType(item.FormClassName, true));
                form.AddinModule = Owner;
                yield return form;
            }
        }
    }
}
