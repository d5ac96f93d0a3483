/*
 * Holds the one shared HttpClient and posts form data to the service, returning the response body
 * as a string. init reads the base URL, sets up a handler with a cookie container and builds the
 * client. post uses that client, so until init has run it fails and reports a lost connection. On
 * a 401 or 403, post logs in again through UserManager and retries once. A failed re-login clears
 * the credentials and throws NotLoggedInException unchanged, and most other failures become a "not
 * connected" exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Windows.Forms;
namespace Velrorex.Velrorex_helper_classes
{
    class TLHttp
    {

        private static String baseURL = "https://app.velrorex.example/";
        /// <summary>
        /// Null until init runs. Every post shares this client and its cookie container.
        /// </summary>
        static HttpClient client;

        public static void init()
        {
            // The VELROREX_URL environment variable replaces the default base only when it is set.
            // Request paths are appended to it directly, so it must end with "/".
            baseURL = Environment.GetEnvironmentVariable("VELROREX_URL") ?? baseURL;

            // These ServicePointManager settings apply to the whole process, not just this client.
            ServicePointManager.DefaultConnectionLimit = 20;
            ServicePointManager.Expect100Continue = false;

            HttpClientHandler handler = new HttpClientHandler()
            {
                AllowAutoRedirect = true,
                UseCookies = true,
                CookieContainer = new CookieContainer(),
            };

            handler.Proxy = null;

            client = new HttpClient(handler);

            client.DefaultRequestHeaders.Add("User-Agent", "FenneNex");
            client.DefaultRequestHeaders.Add("Accept", "*/*");

        }

        /// <summary>
        /// The call blocks on .Result, so it runs synchronously on the caller's thread.
        /// </summary>
        public static string post(String url, List<KeyValuePair<string, string>> values)
        {

            Velrorex.Velrorex_helper_classes.Breadcrumbs.addCrumb("request going out to : " + url);


            // Each pair becomes a string part named by its key. A null value makes StringContent
            // throw before the try, so that exception reaches the caller without being wrapped.
            var content = new MultipartFormDataContent();

            foreach (var kvp in values)
            {
                content.Add(new StringContent(kvp.Value), kvp.Key);
            }

            try
            {
                var response = client.PostAsync(baseURL + url, content).Result;

                // The first content object is disposed here, so the retry builds a new one from
                // the same values.
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    response.Dispose();
                    content.Dispose();
                    // Try to login again, retry request
                    var relogin = false;
                    try
                    {
                        relogin = UserManager.loginUsingCurrentCredentials();
                    }
                    catch (Exception exc)
                    {
                        // This exception is caught by the outer handler and wrapped again with the
                        // same message.
                        throw new Exception("You are not connected to the internet.", exc);
                    }
                    if (!relogin)
                    {

                        MessageBox.Show("Authentication in Velrorex failed.");
                        UserManager.resetUserCredentials();
                        throw new NotLoggedInException("Authentication failed!");

                    }
                    else
                    {
                        var content2 = new MultipartFormDataContent();

                        foreach (var kvp in values)
                        {
                            content2.Add(new StringContent(kvp.Value), kvp.Key);
                        }
                        try
                        {
                            // The retry's status is not checked, so its body is returned even if
                            // it is another 401.
                            var response2 = client.PostAsync(baseURL + url, content2).Result;
                            
                            var results2 = response2.Content.ReadAsStringAsync().Result;
                            response2.Dispose();
                            content2.Dispose();
                            return results2;
                        }
                        catch (Exception exc)
                        {
                            throw new Exception("You are not connected to the internet.");
                        }
                    }


                }
                try
                {
                    // Status codes other than 401 and 403 are not checked here. A 500 response,
                    // for example, returns its error body as the result.
                    var results = response.Content.ReadAsStringAsync().Result;
                    response.Dispose();
                    content.Dispose();
                    return results;
                }
                catch (Exception exc)
                {
                    throw new Exception("Request went wrong.");
                }
            }
            catch (NotLoggedInException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // Any other exception from this block, including those thrown above, reaches the
                // caller with this message and the exception as its cause.
                throw new Exception("You are not connected to the internet.", exc);
            }

        }


    }
}
