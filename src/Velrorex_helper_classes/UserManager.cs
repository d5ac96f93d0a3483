using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Helpers;

namespace Velrorex.Velrorex_helper_classes
{
    class UserManager
    {
        private static void storeCredentials(string uid, string access_key)
        {
            Velrorex.Properties.Settings.Default.uid = uid;
            Velrorex.Properties.Settings.Default.access_key = access_key;

            Velrorex.Properties.Settings.Default.Save();
        }

        public static bool areCredentialsStored()
        {
            string uid = Velrorex.Properties.Settings.Default.uid;

            // An empty uid is the only marker for "never logged in". resetUserCredentials puts the
            // settings back to their defaults.
            if (uid != "") return true;
            return false;
        }

        private static string getDeviceName()
        {
            return "Outlook " + System.Environment.MachineName;
        }


        public static bool loginUsingCurrentCredentials()
        {
            if (!UserManager.areCredentialsStored())
            {
                // As there are no credentials stored this function can't work! (first time user)
                return false;
            }

            // Try to login using the credentials we have
            string uid = Velrorex.Properties.Settings.Default.uid;
            string access_key = Velrorex.Properties.Settings.Default.access_key;


            // Build the post parameters collection
            List<KeyValuePair<string, string>> pstParams = new List<KeyValuePair<string, string>>();

            pstParams.Add(new KeyValuePair<string, string>("uid", uid));
            pstParams.Add(new KeyValuePair<string, string>("access_key", access_key));
            pstParams.Add(new KeyValuePair<string, string>("device_name", getDeviceName()));

            // Perform credentials check
            string resultObj = "";
            try
            {
                // Every exception from the request becomes a generic "not connected" exception,
                // which keeps the real fault as its inner exception.
                resultObj = TLHttp.post("client-api/deviceLogin.php", pstParams);
            }
            catch (Exception e)
            {
                throw new Exception("You are not connected.", e);
            }

            // Any response text containing "error", in any case, counts as rejected credentials.
            // Other responses count as a successful login without being parsed.
            if (resultObj.ToLower().Contains("error"))
            {
                return false;
            }


            // The credentials where valid if we arrive here! We are logged in!
            return true;
        }



        public static void resetUserCredentials()
        {
            // Reset clears every setting of the add-in, not only uid and access_key.
            Velrorex.Properties.Settings.Default.Reset();
        }


        public static dynamic getUserInfo()
        {
            // Build the post parameters collection
            List<KeyValuePair<string, string>> pstParams = new List<KeyValuePair<string, string>>();

            // Perform API call
            string resultObj = "";
            try
            {
                resultObj = TLHttp.post("client-api/getClientInfo.php", pstParams);
            }
            catch (Exception)
            {
                // On a failed request this returns an empty string instead of a parsed object. The
                // callers then hit their catch blocks and fall back to their defaults.
                return "";
            }


            // Parse JSON into dynamic
            dynamic dynamicObj = Json.Decode(resultObj);


            // Return result
            return dynamicObj;
        }


        public static string getUserName()
        {
            dynamic obj = getUserInfo();

            try
            {
                // The catch also covers the empty-string result from getUserInfo, where the member
                // lookup fails at runtime.
                return obj.real_name;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string getLanguage()
        {
            dynamic obj = getUserInfo();

            try
            {
                return obj.lang_v2;
            }
            catch (Exception)
            {
                // Falls back to English when the info call fails or the member can't be read.
                return "en";
            }
        }


        public static void doFirstLogin(String username, String password, string mfa_token, Form window)
        {
            AddinModule.getVersion();


            // Build the post parameters collection
            List<KeyValuePair<string, string>> pstParams = new List<KeyValuePair<string, string>>();

            pstParams.Add(new KeyValuePair<string, string>("username", username));
            pstParams.Add(new KeyValuePair<string, string>("password", password));
            pstParams.Add(new KeyValuePair<string, string>("request_device_key", "1"));
            pstParams.Add(new KeyValuePair<string, string>("device_name", getDeviceName()));
            pstParams.Add(new KeyValuePair<string, string>("mfa_token", mfa_token));

            // Perform API call
            string resultObj = TLHttp.post("client-api/login.php", pstParams);


            // The "error" check runs before the "mfa_token_requested" check, so a response holding
            // both words is reported as a wrong login. The match is case-insensitive and on the
            // raw text, so any response containing "error" anywhere counts as a failure.
            if (resultObj.ToLower().Contains("error"))
            {
                // Incorrect login credentials probably.
                MessageBox.Show(LanguageManager.get("login_incorrect"));
                
            }
            else if (resultObj.ToLower().Contains("mfa_token_requested"))
            {
                // A multi-factor token is required.
                MessageBox.Show(LanguageManager.get("mfa_required"));

            }
            else
            {
                // Correct login credentials!!
                // 1] Parse JSON into dynamic
                dynamic dynamicObj = Json.Decode(resultObj);

                // 2] Store access token + uid in settings
                UserManager.storeCredentials(Convert.ToString(dynamicObj.uid), Convert.ToString(dynamicObj.access_key));

                MessageBox.Show(LanguageManager.get("login_successful"));
                // The window is closed only after credentials are saved. On failure it stays open
                // so the user can retry.
                window.Close();
            }

        }

    }
}
