/*
 * Adds the add-in's Outlook ribbon controls and reading-pane form, and handles their clicks and
 * the Outlook explorer events. InitializeComponent builds every component into the shared
 * components container and wires the events: ribbon clicks for tracking, templates and settings;
 * inline-reply open and close; and selection or folder changes. Those changes go to
 * CurrentExplorer_Event. It decides whether the top reading-pane form is shown, and stores whether
 * the selected mail is outgoing in the static current_selection_outgoing_email that
 * ReadingPaneMail passes on. Each handler releases the Outlook COM objects it fetched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using AddinExpress.MSO;
using AddinExpress.OL;
using FenneNex;
using Velrorex.Velrorex_helper_classes;
using Velrorex.Incoming_Email_tracking;
using System.Collections.Generic;

namespace Velrorex {
    /// <summary>
    ///   Add-in Express Add-in Module
    /// </summary>
    public partial class AddinModule {
        #region Designer generated code
        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;

        /// <summary>
        /// Ribbon tab merged into the built-in compose tab (IdMso TabNewMailMessage), so its group
        /// appears inside the new-mail window rather than as a separate tab.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonTab Composewindowplugins;
        private System.Windows.Forms.ImageList imageList1;
        private AddinExpress.MSO.ADXOlExplorerMainMenu adxOlExplorerMainMenu1;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup1;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup2;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup3;
        private AddinExpress.OL.ADXOlFormsManager adxOlFormsManager1;
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsCollectionItem1;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton2;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        /// <summary>
        /// Starts empty here; populateTemplates fills it with one button per template after login.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonGallery adxRibbonGallery1;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton1;
        private AddinExpress.MSO.ADXRibbonTab MainWindowPlugins;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup2;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton3;
        /// <summary>
        /// Explorer-ribbon tab shown under the compose-tools context, which is how the tracking
        /// button reaches inline replies in the main window.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonTab inlineComposeWindowPlugins;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup3;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton4;
        /// <summary>
        /// Form region placed above the reading pane for mail and post items in folders named
        /// Inbox, with no caching, hiding, minimizing or splitter.
        /// </summary>
        private AddinExpress.OL.ADXOlFormsCollectionItem ReadingPaneTL;
        /// <summary>
        /// Owns every designer component and every template button created at runtime, so disposing
        /// it disposes them all.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Registers both AddinInitialize and AddinStartupComplete to onOutlookStart, so that
        /// handler runs twice per start.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.Composewindowplugins = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonButton1 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonGallery1 = new AddinExpress.MSO.ADXRibbonGallery(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.adxOlExplorerMainMenu1 = new AddinExpress.MSO.ADXOlExplorerMainMenu(this.components);
            this.adxCommandBarPopup1 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCommandBarPopup2 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCommandBarPopup3 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxOlFormsManager1 = new AddinExpress.OL.ADXOlFormsManager(this.components);
            this.ReadingPaneTL = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlFormsCollectionItem1 = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxRibbonButton2 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.MainWindowPlugins = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonButton3 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.inlineComposeWindowPlugins = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup3 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonButton4 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxOutlookEvents.ExplorerInlineResponse += new AddinExpress.MSO.ADXOlExplorerInlineResponse_EventHandler(this.adxOutlookEvents_ExplorerInlineResponse);
            this.adxOutlookEvents.ExplorerInlineResponseClose += new System.EventHandler(this.adxOutlookEvents_ExplorerInlineResponseClose);
            this.adxOutlookEvents.ExplorerSelectionChange += delegate { this.CurrentExplorer_Event(); };
            this.adxOutlookEvents.ExplorerFolderSwitch += delegate { this.CurrentExplorer_Event(); };
            this.Composewindowplugins.Controls.Add(this.adxRibbonGroup1);
            this.Composewindowplugins.Id = "adxRibbonTab_6b095688f46e4b448d321c977a1c3317";
            this.Composewindowplugins.IdMso = "TabNewMailMessage";
            this.Composewindowplugins.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            this.adxRibbonGroup1.Caption = "Velrorex";
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonButton1);
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonGallery1);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_703802d4c77f405abe75f66fca3ce9ae";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.InsertBeforeIdMso = "GroupClipboard";
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            this.adxRibbonButton1.Caption = "Send and Track";
            this.adxRibbonButton1.Id = "adxRibbonButton_e114ae8f68c84c1595fd593e87268709";
            this.adxRibbonButton1.Image = 0;
            this.adxRibbonButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            this.adxRibbonButton1.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.trackAction);
            this.adxRibbonGallery1.Caption = "Templates";
            this.adxRibbonGallery1.Id = "adxRibbonGallery_4f037afe8327448f998fb7d0044b33d7";
            this.adxRibbonGallery1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGallery1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "favicon.ico");
            this.adxOlExplorerMainMenu1.CommandBarName = "Menu Bar";
            this.adxOlExplorerMainMenu1.CommandBarTag = "677fb8c1-71fc-4563-b02d-7172fe8417cc";
            this.adxOlExplorerMainMenu1.UpdateCounter = 2;
            this.adxOlExplorerMainMenu1.UseForRibbon = true;
            this.adxCommandBarPopup1.ControlTag = "d6b20a71-f7f4-4702-8e52-ee13bd323696";
            this.adxCommandBarPopup2.ControlTag = "68806811-18a1-45dc-b4d3-1bcf85fa38c5";
            this.adxCommandBarPopup3.ControlTag = "1bb462f2-e9f0-436a-8095-6204577fe9eb";
            this.adxOlFormsManager1.Items.Add(this.ReadingPaneTL);
            this.adxOlFormsManager1.SetOwner(this);
            this.ReadingPaneTL.Cached = AddinExpress.OL.ADXOlCachingStrategy.None;
            this.ReadingPaneTL.ExplorerItemTypes = ((AddinExpress.OL.ADXOlExplorerItemTypes)((AddinExpress.OL.ADXOlExplorerItemTypes.olMailItem | AddinExpress.OL.ADXOlExplorerItemTypes.olPostItem)));
            this.ReadingPaneTL.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.TopReadingPane;
            this.ReadingPaneTL.FolderNames.AddRange(new string[] {
            "Inbox"});
            this.ReadingPaneTL.FormClassName = "Velrorex.TLMailReadingPaneTop";
            this.ReadingPaneTL.IsHiddenStateAllowed = false;
            this.ReadingPaneTL.IsMinimizedStateAllowed = false;
            this.ReadingPaneTL.Splitter = AddinExpress.OL.ADXOlSplitterBehavior.None;
            this.adxRibbonButton2.Caption = "adxRibbonButton2";
            this.adxRibbonButton2.Id = "adxRibbonButton_0e60e06931ae492c9ed4b866949d14c1";
            this.adxRibbonButton2.ImageList = this.imageList1;
            this.adxRibbonButton2.ImageTransparentColor = System.Drawing.Color.Silver;
            this.adxRibbonButton2.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookExplorer | AddinExpress.MSO.ADXRibbons.msrOutlookMailRead)));
            this.MainWindowPlugins.Caption = "VELROREX";
            this.MainWindowPlugins.Controls.Add(this.adxRibbonGroup2);
            this.MainWindowPlugins.Id = "adxRibbonTab_1fd75e9e1f554aa1b1ab93df99c3c72f";
            this.MainWindowPlugins.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonGroup2.Caption = "Velrorex";
            this.adxRibbonGroup2.Controls.Add(this.adxRibbonButton3);
            this.adxRibbonGroup2.Id = "adxRibbonGroup_db63dbd93ed94cb2af7f74b79e2d1432";
            this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton3.Caption = "Settings";
            this.adxRibbonButton3.Id = "adxRibbonButton_d33ceadb4ff24f06afe076c1a43a9ee3";
            this.adxRibbonButton3.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton3.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton3.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.showSettingsFromMenu);
            this.inlineComposeWindowPlugins.Caption = "adxRibbonTab1";
            this.inlineComposeWindowPlugins.Context = "Outlook.TabComposeTools";
            this.inlineComposeWindowPlugins.Controls.Add(this.adxRibbonGroup3);
            this.inlineComposeWindowPlugins.Id = "adxRibbonTab_adb35521a7c24714b04541cc924a236d";
            this.inlineComposeWindowPlugins.IdMso = "TabMessage";
            this.inlineComposeWindowPlugins.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonGroup3.Caption = "Velrorex";
            this.adxRibbonGroup3.Controls.Add(this.adxRibbonButton4);
            this.adxRibbonGroup3.Id = "adxRibbonGroup_6b2ee2fcd1274c1eb19f7cde2341cc0a";
            this.adxRibbonGroup3.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup3.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton4.Caption = "Send and Track";
            this.adxRibbonButton4.Id = "adxRibbonButton_f97ed4b53eca42c3bc75257ec38096c2";
            this.adxRibbonButton4.Image = 0;
            this.adxRibbonButton4.ImageList = this.imageList1;
            this.adxRibbonButton4.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton4.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton4.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.inlineTrackAction);
            // 
            // AddinModule
            // 
            this.AddinName = "Velrorex Dev";
            this.HandleShortcuts = true;
            this.Images = this.imageList1;
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.onOutlookStart);
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.onOutlookStart);

        }
        #endregion

        /// <summary>
        /// Required by COM registration function
        /// </summary>
        public override IContainer GetContainer() {
            // Created on demand because COM registration can call this before InitializeComponent
            // has run.
            if (components == null)
                components = new Container();
            return components;
        }

        private void showSettingsFromMenu(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            showSettings();
        }

        /// <summary>
        /// Runs for each gallery button built by populateTemplates, whose Id is "template_" plus
        /// the template key; for example "template_42" yields the id "42", which is loaded into the
        /// active inspector.
        /// </summary>
        private void loadTemplate(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("loading template");

            Outlook.Inspector inspector = OutlookApp.ActiveInspector();

            string template_id = control.Id;
            template_id = template_id.Replace("template_", string.Empty);

            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("template with id"+template_id);
            
            Velrorex.Velrorex_helper_classes.Templates.loadTemplate(inspector, template_id);
        }


        /// <summary>
        /// Reads current_selection_outgoing_email as last set by CurrentExplorer_Event; any
        /// exception from the action is shown to the user instead of propagating.
        /// </summary>
        public void ReadingPaneMail(string action)
        {
            Outlook.Explorer explorer = OutlookApp.ActiveExplorer();
            try
            {
                Velrorex.Incoming_Email_tracking.ReadingpaneTL.doAction(action, explorer, current_selection_outgoing_email);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }      

        /// <summary>
        /// Handles the button in a separate compose window, so it passes the active inspector, no
        /// explorer, and mode 0.
        /// </summary>
        private void trackAction(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("tracking outgoing email (start)");

            Outlook.Inspector inspector = OutlookApp.ActiveInspector();
            Outlook.Explorer explorer = null;
            try
            {
                OutgoingMessageTracker.trackMessage(inspector, explorer, 0);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "An exception was thrown in the code..."); 
            }
            finally
            {
                // Releases only the runtime wrappers obtained here; the finally block runs whether
                // tracking succeeded or the error box was shown.
                if (inspector != null) Marshal.ReleaseComObject(inspector);
                if (explorer != null) Marshal.ReleaseComObject(explorer);
            }
        }

        /// <summary>
        /// Inline-reply counterpart of trackAction: it passes the active explorer, no inspector,
        /// and mode 1.
        /// </summary>
        private void inlineTrackAction(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("tracking outgoing email (start, inline)");

            Outlook.Explorer explorer = OutlookApp.ActiveExplorer();
            Outlook.Inspector inspector = null;
            try
            {
                OutgoingMessageTracker.trackMessage(inspector, explorer, 1);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "An exception was thrown in the code...");
            }
            finally
            {
                if (inspector != null) Marshal.ReleaseComObject(inspector);
                if (explorer != null) Marshal.ReleaseComObject(explorer);
            }
        }

        /// <summary>
        /// While an inline reply is open, CurrentExplorer_Event returns early, so the reading-pane
        /// form stays hidden until the reply closes.
        /// </summary>
        void adxOutlookEvents_ExplorerInlineResponse(object sender, object itemObject)
        {
            inline_replies_active = true;
            ReadingpaneTL.hideEntireWindow();
        }

        void adxOutlookEvents_ExplorerInlineResponseClose(object sender, EventArgs e)
        {
            inline_replies_active = false;
            
        }

        /// <summary>
        /// Shared handler for selection and folder changes. The three early returns each release
        /// the explorer and folder before leaving: when the preview pane is hidden, during an
        /// inline reply, or (after hiding the form) when no credentials are stored.
        /// </summary>
        private void CurrentExplorer_Event()
        {
            

            Outlook.Explorer explorer = OutlookApp.ActiveExplorer();
            Outlook.MAPIFolder current_folder = explorer.CurrentFolder;


            if (!explorer.IsPaneVisible(Outlook.OlPane.olPreview))
            {
                if (current_folder != null) Marshal.ReleaseComObject(current_folder);
                Marshal.ReleaseComObject(explorer);
                return;
            }

            if (inline_replies_active)
            {
                if (current_folder != null) Marshal.ReleaseComObject(current_folder);
                Marshal.ReleaseComObject(explorer);
                return;
            }

            if (!Velrorex.Velrorex_helper_classes.UserManager.areCredentialsStored())
            {
                ReadingpaneTL.hideEntireWindow();
                if (current_folder != null) Marshal.ReleaseComObject(current_folder);
                Marshal.ReleaseComObject(explorer);
                return;
            }




            object obj = null;
            bool failed = false;
            try
            {
                // Only the first selected item decides the form's state; Outlook selections are
                // 1-based.
                if (explorer.Selection.Count > 0)
                {
                    obj = explorer.Selection[1];
                    if (obj is Outlook.MailItem)
                    {
                        current_selection_outgoing_email = ReadingpaneTL.isOutgoingMail((Outlook.MailItem)obj);
                        if (current_selection_outgoing_email)
                        {
                            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("selected new (outgoing) email");
                        }
                        else
                        {
                            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("selected new (incoming) email");
                        }

                        // The form is reset to its initial button each time a mail is selected;
                        // the return still passes through the finally block.
                        ReadingpaneTL.hideAll();
                        ReadingpaneTL.showInitButton();
                        ReadingpaneTL.showEntireWindow();
                        return;
                    }
                    else
                    {
                        // Non-mail items, an empty selection and any COM exception all end with
                        // the form hidden.
                        failed = true;
                    }
                }
                else
                {
                    failed = true;
                }
            }
            catch(Exception)
            {
                failed = true;
            }
            finally
            {
                // The selected item and folder are released on every path through the try,
                // including the early return.
                if (explorer != null) Marshal.ReleaseComObject(explorer);
                if (obj != null) Marshal.ReleaseComObject(obj);
                if (current_folder != null) Marshal.ReleaseComObject(current_folder);
            }
            if (failed)
            {
                ReadingpaneTL.hideEntireWindow();
            }
       }

    }
}
