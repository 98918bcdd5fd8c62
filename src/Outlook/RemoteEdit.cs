/*
 * Builds Syvato server URLs from the configured ServerUrl and opens them through the operating
 * system shell. Each Open method first reads GlobalVariables.Settings; a null result runs
 * HandleMissingSettings instead, and no window is opened. Query parameters are appended to
 * ServerUrl exactly as given. OpenBrowserWindow makes a second start attempt, and then wraps the
 * first failure in a SyvatoException. ProcessURL splits a syvato: URL into its last path segment
 * and the part before it.
 */
using System;
using System.Diagnostics;
using System.Web.Services.Protocols;
using Syvato.Client.Core;
using System.Windows.Forms;

namespace Syvato.Client.Outlook
{
    public class RemoteEdit
    {
        #region Public Methods

        public static void ProcessURL(string url)
        {
            try
            {
                if (url != null && url.Length > 0)
                {
                    // The scheme check ignores case, so a URL starting with "SYVATO:" also
                    // matches.
                    if (url.StartsWith("syvato:", StringComparison.OrdinalIgnoreCase)) // Syvato item ajax URL
                    {
                        // wait for syvato client to close

                        System.Threading.Thread.Sleep(250);


                        //   break url into 2 parts:            

                        string[] arUrl = url.Split('?');

                        //    1) parse verb and URL
                        int lastslashIdx = arUrl[0].LastIndexOf('/');
                        string verbName = arUrl[0].Substring(lastslashIdx + 1).Trim();
                        string realUrl = arUrl[0].Substring(0, lastslashIdx);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged, then rethrown as a SyvatoException with the original
                // exception as its inner exception.
                CommonMethods.LogError(ex);
                throw new Exceptions.SyvatoException("ProcessURL Exception", ex);
            }
        }

        public static void OpenBrowserWindow(string url)
        {
            try
            {
                using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
                {
                    proc.StartInfo.FileName = url;
                    // Shell execution lets the operating system open the URL with its registered
                    // handler.
                    proc.StartInfo.UseShellExecute = true;

                    //  start Syvato browser-window or bring already opened 
                    //  Syvato window to front
                    proc.Start();
                }
            }
            catch (Exception ex)
            {
                // The retry leaves UseShellExecute at its default; if it also fails, the thrown
                // exception wraps the first failure, ex, not the second.
                try
                {
                    using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
                    {
                        proc.EnableRaisingEvents = false;
                        proc.StartInfo.FileName = url;
                        proc.Start();
                    }
                }
                catch
                {
                    throw new Exceptions.SyvatoException("OpenSyvato Exception", ex);
                }
            }
        }

        public static void OpenSyvato(int itemTypeId, int itemId, string anchor)
        {
            ApplicationSettings s = GlobalVariables.Settings;
            if (s == null)
            {
                GlobalVariables.HandleMissingSettings();
            }
            else
            {
                //   URL construction
                string url = s.ServerUrl;

                // If the URL is empty or either id is zero or negative, the method returns without
                // doing anything.
                if (url != null && url.Length > 0 && itemId > 0 && itemTypeId > 0)
                {
                    // With ServerUrl S, itemTypeId 3, itemId 42 and anchor "notes", the result is
                    // S + "?type=3&itm=42#notes".
                    url += "?type=" + itemTypeId + "&itm=" + itemId;

                    if (!string.IsNullOrEmpty(anchor))
                    {
                        url += "#" + anchor;
                    }

                    OpenBrowserWindow(url);
                }
            }
        }

        public static void OpenSyvatoForEmail(int emailid, int profileId, string locationUrl)
        {
            ApplicationSettings s = GlobalVariables.Settings;
            if (s == null)
            {
                GlobalVariables.HandleMissingSettings();
            }
            else
            {
                //   URL construction
                string url = s.ServerUrl;

                if (url != null && url.Length > 0)
                {
                    // An emailid of zero or less opens ServerUrl with no query; locationUrl is
                    // inserted verbatim.
                    if (emailid > 0)
                    {
                        url += "?processEmailRegistration=true&itm=" + emailid + "&locationurl=" + locationUrl + "&profileId=" + profileId;
                    }

                    OpenBrowserWindow(url);
                }
            }
        }

        public static void OpenSyvatoForDelegate(int itemTypeId, int itemId, bool isDelegate, int processId)
        {
            ApplicationSettings s = GlobalVariables.Settings;
            if (s == null)
            {
                GlobalVariables.HandleMissingSettings();
            }
            else
            {
                //   URL construction
                string url = s.ServerUrl;

                if (!string.IsNullOrEmpty(url) && itemTypeId > 0 && itemId > 0 && processId > 0)
                {
                    // With itemTypeId 3, itemId 42, isDelegate true and processId 9, the query
                    // becomes "?type=3&itm=42&proc=1&proc_id=9".
                    url += "?type=" + itemTypeId + "&itm=" + itemId + "&proc=" + (isDelegate ? "1" : "0") + "&proc_id=" + processId;

                    OpenBrowserWindow(url);
                }
            }
        }

        public static string ComposeURL(int item_id, int itemType)
        {
            ApplicationSettings s = GlobalVariables.Settings;
            if (s == null)
            {
                GlobalVariables.HandleMissingSettings();
                // An empty string tells the caller that no settings were available.
                return string.Empty;
            }
            // Unlike the Open methods, this checks neither ServerUrl nor the ids. The parameters
            // come in the order item_id, itemType: item_id 7 with itemType 2 gives ServerUrl +
            // "?type=2&itm=7".
            string url = s.ServerUrl + "?type=" + itemType +  "&itm=" + item_id;
            return url;
        }
        #endregion Public Methods
    }

}
