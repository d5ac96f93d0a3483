/*
 * Defines the add-in module's runtime behaviour: startup, login follow-up, the template gallery
 * and error reporting. onOutlookStart reads the host version, hooks unhandled exceptions once, and
 * calls afterLogin if credentials are stored; showSettings also calls afterLogin once a login is
 * in place. afterLogin sets the language, rebuilds the template gallery through populateTemplates
 * and translates the ribbon captions. Unhandled exceptions are reported through logTLerror, which
 * posts the message, stack trace, app version and breadcrumbs to the server.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using AddinExpress.OL;
using Velrorex.Velrorex_helper_classes;
using FenneNex;

namespace Velrorex {
    /// <summary>
    ///   Add-in Express Add-in Module
    /// </summary>
    [ProgId("MyOutlookAddin1.AddinModule")]
    [Guid("31F62B72-CD8C-409F-9D5A-CD13F3D9D63C")]

    public partial class AddinModule : ADXAddinModule
    {

        /// <summary>
        /// Sent as X_OUTLOOK_APP_VERSION with every error report.
        /// </summary>
        private static string TLappVersion = "1.4.0";
        /// <summary>
        /// Set in onOutlookStart from the host's major version; SenderAddressFinder uses it to
        /// choose the late-bound or the typed lookup.
        /// </summary>
        public static bool isOutlook2010OrOlder = false;

        /// <summary>
        /// Raw Outlook version string, empty until onOutlookStart runs; returned by getVersion.
        /// </summary>
        static string Version = "";

        /// <summary>
        /// Written by CurrentExplorer_Event for the selected mail and read by ReadingPaneMail.
        /// </summary>
        public static bool current_selection_outgoing_email = false;

        /// <summary>
        /// Assigned through setActiveReadingPane, whose cast throws if given anything but a
        /// TLMailReadingPaneTop.
        /// </summary>
        public static TLMailReadingPaneTop activeReadingPane;

        private string TLLanguage;
        private bool doing_setup;
        /// <summary>
        /// True between the explorer's inline-response and inline-response-close events.
        /// </summary>
        private bool inline_replies_active;
        /// <summary>
        /// Because onOutlookStart runs for two events, this flag keeps the exception handler from
        /// being attached twice.
        /// </summary>
        private bool unhandled_exceptions_hooked;

        public AddinModule()
        {
            // Components must exist before TLHttp is initialised and before any host event can
            // reach the handlers.
            InitializeComponent();
            
            TLHttp.init();
        }

        public static void setActiveReadingPane(object obj)
        {
            activeReadingPane = (TLMailReadingPaneTop)obj;
        }

        /// <summary>
        /// Upon installation this method will register the module a COM AddIn.
        /// </summary>

      
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        /// <summary>
        /// Upon uninstallation this method will unregister the module as a COM AddIn.
        /// </summary>
        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }


        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// Null when the host is not Outlook, because of the as-cast.
        /// </summary>
        public Outlook._Application OutlookApp
        {
            get
            {
                return this.HostApplication as Outlook._Application;
            }
        }

        /// <summary>
        /// Shows the current-user dialog when logged in and the settings dialog otherwise.
        /// Credentials are checked again after the modal dialog closes, so afterLogin runs only if
        /// they are stored at that point.
        /// </summary>
        public void showSettings()
        {
            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("showing settings");
            

            if (Velrorex.Velrorex_helper_classes.UserManager.areCredentialsStored())
            {
                CurrentUser dialog = new CurrentUser();
                dialog.ShowDialog();
            }
            else
            {
                VelrorexSettings dialog = new VelrorexSettings();
                dialog.ShowDialog();
            }

            if (Velrorex.Velrorex_helper_classes.UserManager.areCredentialsStored())
                afterLogin();
        }


        /// <summary>
        /// Runs on AddinInitialize and on AddinStartupComplete: reads the host's version, hooks the
        /// error report to unhandled exceptions once, and logs in again with stored credentials.
        /// </summary>
        private void onOutlookStart(object sender, EventArgs e)
        {
            Version = OutlookApp.Version;
            // Only the part before the first dot is parsed; for example "14.0" gives 14, so the
            // flag is true, while "15.0" gives false.
            isOutlook2010OrOlder = int.Parse(Version.Split('.')[0]) <= 14;

            if (!unhandled_exceptions_hooked)
            {
                AppDomain.CurrentDomain.UnhandledException += OnDispatcherUnhandledException;
                unhandled_exceptions_hooked = true;
            }

            if (Velrorex.Velrorex_helper_classes.UserManager.areCredentialsStored())
                afterLogin();
        }

        public static string getVersion()
        {
            return Version;
        }

        /// <summary>
        /// Takes the user's language only if none is set yet, then rebuilds the templates and
        /// relabels three controls in that language.
        /// </summary>
        public void afterLogin()
        {
            if(!Velrorex.Velrorex_helper_classes.LanguageManager.isLanguageSet())
                Velrorex.Velrorex_helper_classes.LanguageManager.setLanguage(Velrorex.Velrorex_helper_classes.UserManager.getLanguage());

            // populate templates
            populateTemplates();

            // translate
            this.adxRibbonButton1.Caption = Velrorex.Velrorex_helper_classes.LanguageManager.get("send_and_track");
            this.adxRibbonGallery1.Caption = Velrorex.Velrorex_helper_classes.LanguageManager.get("templates");
            adxRibbonButton3.Caption = Velrorex.Velrorex_helper_classes.LanguageManager.get("settings");
        }

        /// <summary>
        /// Stops a nested call from rebuilding the gallery while it is still being filled; it is
        /// reset on every exit path.
        /// </summary>
        private bool busy_populating = false;
        public void populateTemplates()
        {
            if (busy_populating)
                return;
            busy_populating = true;

            Breadcrumbs.addCrumb("begin populating templates");


            // ADX
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> templates = null;

            try
            {
                // If fetching fails, the gallery keeps its current buttons and the method returns
                // without logging.
                templates = Velrorex.Velrorex_helper_classes.Templates.getEmailTemplates();
            }
            catch (Exception)
            {
                busy_populating = false;
                return;
            }

            try
            {
                // The old buttons are disposed one by one; the collection itself stays in use.
                for (int i = this.adxRibbonGallery1.Controls.Count - 1; i >= 0; i--)
                    this.adxRibbonGallery1.Controls[i].Dispose();
                this.adxRibbonGallery1.Controls.Clear();
                this.adxRibbonGallery1.Controls.BeginUpdate();

                foreach (KeyValuePair<string, string> template in templates)
                {
                    // Created in components, so each button is disposed with the module or by the
                    // next rebuild.
                    AddinExpress.MSO.ADXRibbonButton newButton = new AddinExpress.MSO.ADXRibbonButton(this.components);

                    newButton.Caption = template.Value;
                    // The "template_" prefix is what loadTemplate strips to recover the key.
                    newButton.Id = "template_" + template.Key;
                    newButton.Ribbons = ADXRibbons.msrOutlookMailCompose;

                    newButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.loadTemplate);

                    this.adxRibbonGallery1.Controls.Add(newButton);
                }

                this.adxRibbonGallery1.Controls.EndUpdate();

                Breadcrumbs.addCrumb("finished populating templates");
            }
            finally
            {
                busy_populating = false;
            }
            

        }



        /// <summary>
        /// Reports the exception to the server first and then tells the user; it does not stop the
        /// process from terminating.
        /// </summary>
        void OnDispatcherUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {

            System.Exception ex = (System.Exception)e.ExceptionObject;
            logTLerror(ex);
            MessageBox.Show("Something went wrong inside of the Velrorex plugin. The developer team has been notified.");
        }

        /// <summary>
        /// Builds four name/value pairs and posts them; any exception from the post is swallowed,
        /// so reporting an error never raises another.
        /// </summary>
        public static void logTLerror(System.Exception ex)
        {
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> parameters = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

            parameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("errormsg", ex.Message));

            parameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("stacktrace", ex.StackTrace));

            parameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("X_OUTLOOK_APP_VERSION", TLappVersion));

            parameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("breadcrumbs", Velrorex.Velrorex_helper_classes.Breadcrumbs.getCrumbs()));
            try
            {
                Velrorex.Velrorex_helper_classes.TLHttp.post("client-api/log_outlook_error.php", parameters);
            }
            catch (Exception)
            {
            }
        }
    }
}
