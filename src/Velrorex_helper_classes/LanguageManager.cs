/*
 * Holds the add-in's user-facing strings in two tables keyed by language code and looks them up
 * for the language saved in the application settings. isLanguageSet and setLanguage read and write
 * that saved setting, and setLanguage persists it at once. get reads the setting on every call, so
 * a new language applies to the very next lookup without rebuilding anything.
 */
using System;
using System.Collections.Generic;

namespace Velrorex.Velrorex_helper_classes
{
    /// <summary>
    /// The texts that the add-in shows, in English and Dutch. The language is kept in the settings
    /// and is set from the user's Velrorex language at the first login.
    /// </summary>
    class LanguageManager
    {
        /// <summary>
        /// The outer key is the language code, matched exactly against the saved setting; the inner
        /// key is the text key. Both tables hold the same eleven keys, and a new text belongs in
        /// "en" at least, since get falls back to that table.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>()
        {
            { "en", new Dictionary<string, string>()
                {
                    { "send_and_track", "Send and Track" },
                    { "templates", "Templates" },
                    { "settings", "Settings" },
                    { "to_no_commas", "Please separate the recipients with a semicolon (;), not a comma." },
                    { "to_required", "Please fill in a recipient first." },
                    { "subject_required", "Please fill in a subject first." },
                    { "tracking_not_saved", "The email could not be tracked in Velrorex." },
                    { "email_not_tracked", "This email is sent to a Velrorex user and is not tracked." },
                    { "login_incorrect", "The user name or password is incorrect." },
                    { "mfa_required", "Please fill in your MFA token." },
                    { "login_successful", "You are logged in to Velrorex." },
                }
            },
            { "nl", new Dictionary<string, string>()
                {
                    { "send_and_track", "Verzenden en volgen" },
                    { "templates", "Sjablonen" },
                    { "settings", "Instellingen" },
                    { "to_no_commas", "Scheid de ontvangers met een puntkomma (;), niet met een komma." },
                    { "to_required", "Vul eerst een ontvanger in." },
                    { "subject_required", "Vul eerst een onderwerp in." },
                    { "tracking_not_saved", "De e-mail kon niet in Velrorex worden gevolgd." },
                    { "email_not_tracked", "Deze e-mail gaat naar een Velrorex-gebruiker en wordt niet gevolgd." },
                    { "login_incorrect", "De gebruikersnaam of het wachtwoord is onjuist." },
                    { "mfa_required", "Vul je MFA-code in." },
                    { "login_successful", "Je bent ingelogd bij Velrorex." },
                }
            },
        };

        public static bool isLanguageSet()
        {
            // Only an empty value counts as unset. A stored code with no table here, such as "de",
            // still counts as set, and get then serves English for it.
            return Velrorex.Properties.Settings.Default.language != "";
        }

        public static void setLanguage(string lang)
        {
            // Save writes the user settings to disk, so the choice survives restarting Outlook;
            // assigning without it would last only for this session.
            Velrorex.Properties.Settings.Default.language = lang;
            Velrorex.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The text in the set language; English when the language or the key is not known.
        /// </summary>
        public static string get(string key)
        {
            Dictionary<string, string> language;
            string text;
            // Both lookups must succeed to use the saved language. For example, "nl" with
            // "templates" gives "Sjablonen". "NL" fails the first lookup, because the default
            // comparer is case-sensitive, and falls through to English.
            if (texts.TryGetValue(Velrorex.Properties.Settings.Default.language, out language) && language.TryGetValue(key, out text))
                return text;
            // A key that is missing from the English table as well throws KeyNotFoundException
            // here.
            return texts["en"][key];
        }
    }
}
