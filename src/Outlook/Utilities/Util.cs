/*
 * Static helpers for the Outlook client: writing and reading files, finding a MIME type in the
 * registry, applying localized resources to a control tree, reading and writing registry values,
 * reversible string encryption, and choosing how an add-in form is shown in the active Outlook
 * explorer. SetExplorerLayout parses the layout name and stores it on the form collection item.
 * When no instance of that form is visible, it applies the item to the explorer, first turning off
 * a folder web view that points at the add-in's HTML page. Each Outlook COM object taken on that
 * path is released in a finally block. GetEncryptedValue and GetDecriptedValue share one constant
 * key, so values round-trip only while that constant stays the same.
 */
using System;
using Syvato.Client.Outlook.Exceptions;
using Microsoft.Win32;
using System.Security.Permissions;
using System.IO;
using Syvato.Client.Core;
using AddinExpress.OL;
using Outlook;
using Application = System.Windows.Forms.Application;
using Exception = System.Exception;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.Text;
using AddinExpress.Extensions;
namespace Syvato.Client.Outlook.Utilities
{
    public class Util
    {
        /// <summary>
        /// Matched case-insensitively against a folder's WebViewURL to detect a web view that shows
        /// the add-in form page.
        /// </summary>
        private const string ADXHTMLFileName = "ADXOlFormGeneral.html";
        /// <summary>
        /// Shared by Encrypt and Decrypt; only its first eight characters are used, and changing
        /// them makes values encrypted earlier unreadable.
        /// </summary>
        const string encrypKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// This Function is use to create a temporary file from Syvato 
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="fileName"></param>
        public static void WriteByteArrayToTempFile(Byte[] buff, string fileName)
        {
            try
            {
                var fileInfo = new FileInfo(fileName);
                // Creates missing parent directories so the write does not fail on a new path; for
                // a bare file name, DirectoryName is the current directory, which already exists.
                if (!Directory.Exists(fileInfo.DirectoryName))
                    Directory.CreateDirectory(fileInfo.DirectoryName);
                // Resetting the attributes to Normal clears a read-only flag left on an earlier
                // copy, which would otherwise make WriteAllBytes fail; the file is then replaced
                // whole.
                if (File.Exists(fileName))
                    File.SetAttributes(fileName, FileAttributes.Normal);

                File.WriteAllBytes(fileName, buff);

            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                // The error is logged and then rethrown unchanged.
                throw;
            }

        }

        /// <summary>
        /// Retries the read once per second while the file cannot be read, for example while
        /// another process holds it. timeoutSeconds is the number of attempts: with 3, a file that
        /// never opens is tried three times with a one-second sleep after each failure, and null
        /// comes back after about three seconds. A value of zero or less returns null without any
        /// read.
        /// </summary>
        public static byte[] ReadUntilSucceed(string filename, int timeoutSeconds)
        {
            try
            {
                // Null, empty and missing paths return null at once instead of waiting out the
                // retries.
                if (string.IsNullOrEmpty(filename))
                    return null;

                if (!File.Exists(filename))
                    return null;

                while (timeoutSeconds > 0)
                {
                    try
                    {
                        return (File.ReadAllBytes(filename));
                    }
                    catch
                    {
                        timeoutSeconds--;
                        Thread.Sleep(1000);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any other error is logged and reported as null, so callers cannot tell a failure
                // from a missing file.
                CommonMethods.LogError(ex);
                return null;
            }
        }



        /// <summary>
        /// This function is use to apply localization from the resource manager
        /// </summary>
        /// <param name="resourceManager"></param>
        /// <param name="parentControl"></param>
        public static void ApplyLocalization(ComponentResourceManager resourceManager, Control parentControl)
        {
            // Works depth-first: children are localized before their parent, and each control's
            // resources are looked up under its Name, so controls that share a Name receive the
            // same resources.
            foreach (Control c in parentControl.Controls)
            {
                ApplyLocalization(resourceManager, c);
            }
            resourceManager.ApplyResources(parentControl, parentControl.Name);
        }

        public static string GetContentType(string filepath)
        {
            try
            {

                RegistryPermission rPermission = new RegistryPermission(RegistryPermissionAccess.Read, @"\\HKEY_CLASSES_ROOT");
                RegistryKey rClasesRoot = Registry.ClassesRoot;
                var fileInfo = new FileInfo(filepath);
                // Extension keeps the leading dot and is lowercased, so C:\docs\Report.PDF gives
                // .pdf, which matches a registry Extension value of .pdf or .PDF.
                var fileType = fileInfo.Extension.ToLower();
                // Each subkey name under this key is a MIME type; the scan returns the first one
                // whose Extension value matches, in the order GetSubKeyNames lists them. If the
                // key is absent, subkey is null, the loop throws, and the catch returns Unknown
                // Type.
                using (RegistryKey subkey = rClasesRoot.OpenSubKey(@"MIME\Database\Content Type"))
                {
                    foreach (var isubkey in subkey.GetSubKeyNames())
                    {
                        using (RegistryKey mimekey = rClasesRoot.OpenSubKey(@"MIME\Database\Content Type\" + isubkey))
                        {
                            if (mimekey != null)
                            {
                                object mimeValue = mimekey.GetValue("Extension");
                                if (mimeValue != null)
                                {
                                    if (mimeValue.ToString().ToLower() == fileType)
                                        return isubkey;
                                }
                            }
                        }
                    }
                }
                // No match returns the same Unknown Type string as an error does, so callers
                // cannot tell the two apart.
                return "Unknown Type";

            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                return "Unknown Type";
            }
        }

        public static byte[] ReadFile(string fileName)
        {
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, Convert.ToInt32(fs.Length));
                    return buffer;
                }

            }
            catch (Exception ex)
            {
                // The original exception is folded into the message text and not kept as an inner
                // exception; a missing or locked file also ends here.
                throw new SyvatoException("Exception from Read File " + ex);
            }
        }



        public static void SetExplorerLayout(ADXOlFormsCollectionItem Item,string explorerLayoutText, _Application OutlookApp)
        {
            // Fetched before the try so the finally can release it whatever path the method takes.
            Explorer explorer = OutlookApp.ActiveExplorer();
            try
            {
                ADXOlExplorerLayout explorerLayout = Util.ConvertToADXOlExplorerLayout(explorerLayoutText);
                // Unknown layout text returns without any change. Otherwise the layout is stored
                // on Item even when a form instance is visible, but it is applied to the explorer
                // only when no instance is.
                if (explorerLayout != ADXOlExplorerLayout.explLayoutNone)
                {
                    string failureMessage = string.Empty;
                    Util.ExistsExplorerAdvancedFormRegion(explorer, explorerLayout, ref failureMessage);
                    Item.ExplorerLayout = explorerLayout;
                    if (!Util.ExistsVisibleForm(Item))
                    {
                        if (explorerLayout == ADXOlExplorerLayout.explLayoutAdvancedForm)
                        {
                            // The advanced-form layout always refreshes the current folder before
                            // the item is applied.
                            Util.RefreshCurrentFolder(explorer);
                            Item.ApplyTo(explorer);
                        }
                        else
                        {
                           
                            MAPIFolder currentFolder = explorer.CurrentFolder;
                            bool useAlternateLayout = false;
                            try
                            {
                                // The web view counts only when it is on and its URL contains the
                                // add-in page name in any letter case. Such a view is cleared and
                                // the folder refreshed before applying; otherwise the item is
                                // applied directly.
                                useAlternateLayout = currentFolder.WebViewOn && (Util.IndexOfString(currentFolder.WebViewURL, ADXHTMLFileName) >= 0);
                                if (useAlternateLayout)
                                {
                                    Util.ClearFolderWebViewProperties(currentFolder);
                                    Util.RefreshCurrentFolder(explorer);
                                    Item.ApplyTo(explorer);
                                }
                                else
                                {
                                    Item.ApplyTo(explorer);
                                }
                            }
                            finally
                            {
                                // The folder reference is released as soon as the check is done,
                                // even if ApplyTo throws.
                                if (currentFolder != null && System.Runtime.InteropServices.Marshal.IsComObject(currentFolder))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(currentFolder);
                                    currentFolder = null;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the explorer on every path, including when parsing or applying throws.
                if (explorer != null && System.Runtime.InteropServices.Marshal.IsComObject(explorer))
                {

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(explorer);
                    explorer = null;
                }
            }

        }




        public static int IndexOfString(string source, string str)
        {
            // Culture-invariant and case-insensitive, returning -1 when str is absent; for
            // example, IndexOfString of C:\x\adxolformgeneral.HTML and ADXHTMLFileName is 5.
            return CultureInfo.InvariantCulture.CompareInfo.IndexOf(source, str, CompareOptions.IgnoreCase);
        }

        /// <summary>
        /// This function is used to set value in Registry for the outlook client using the key and subkey
        /// </summary>
        /// <param name="key"></param>
        /// <param name="subKey"></param>
        public static void SetRegistryValue(string key, string subKey, string subKeyValue)
        {


            try
            {
                RegistryKey rKey = null;

                if (Registry.CurrentUser.GetValue(key) != null)
                    rKey = (RegistryKey)Registry.CurrentUser.GetValue(key);
                else
                    rKey = Registry.CurrentUser.CreateSubKey(key);
                // CreateSubKey returns the key opened for writing, creating it under
                // HKEY_CURRENT_USER if needed, which SetValue requires; the value is stored as a
                // string.
                rKey.SetValue(subKey, subKeyValue);
                rKey.Close();





            }

            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                // The error is logged, then rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// This function is used to get value from Registry for the outlook client using the key and subkey
        /// </summary>
        /// <param name="key"></param>
        /// <param name="subKey"></param>
        public static string GetRegistryValue(string key, string subKey)
        {
            RegistryKey rKey = null;
            try
            {
                // The key is opened read-only under HKEY_CURRENT_USER. A missing key throws
                // SyvatoException, a missing value yields null, and a value that is not a string
                // makes the cast throw. With no catch, these reach the caller unwrapped while
                // finally still closes the key.
                rKey = Registry.CurrentUser.OpenSubKey(key);
                if (rKey != null)
                    return (string)rKey.GetValue(subKey);
                else
                    throw new SyvatoException("Key Not Found in Registry For OutlookClient");
            }
            finally
            {
                if (rKey != null) rKey.Close();
            }
        }

        /// <summary>
        /// This function is used to get value from Registry for the outlook client using the key and subkey
        /// </summary>
        /// <param name="key"></param>
        /// <param name="subKey"></param>
        public static string GetLocalRegistryValue(string key, string subKey)
        {

            RegistryKey rKey = null;
            try
            {

                // The same lookup as GetRegistryValue, but under HKEY_LOCAL_MACHINE, read-only.
                rKey = Registry.LocalMachine.OpenSubKey(key);
                if (rKey != null)
                    return (string)rKey.GetValue(subKey);
                else
                    throw new SyvatoException("Key Not Found in Registry For OutlookClient");
            }
            catch (Exception ex)
            {
                // Every failure, including the not-found exception thrown just above, is rewrapped
                // as a new SyvatoException whose message carries the full text of the original; no
                // inner exception is kept.
                throw (new SyvatoException("Exception from GetLocalRegistryValue :" + ex.ToString()));
            }
            finally
            {
                if (rKey != null) rKey.Close();
            }
        }

        public static string GetEncryptedValue(string str)
        {
            // The result is Base64 text from Encrypt, which GetDecriptedValue turns back into the
            // original string.
            return Encrypt(str, encrypKey);
        }


        public static string GetDecriptedValue(string str)
        {
            return Decrypt(str, encrypKey);
        }

        #region Private Methods


        private static bool ExistsVisibleForm(ADXOlFormsCollectionItem Item)
        {
            // Returns true as soon as any instance of the item's form is visible, and false when
            // the item has no instances.
            for (int i = 0; i < Item.FormInstanceCount; i++)
            {
                if (((ADXForm)Item.FormInstances(i)).Visible)
                {
                    return true;
                }
            }
            return false;
        }

        private static void SetFolderWebViewProperties(MAPIFolder Folder, string WebViewURL, bool WebViewOn)
        {
            // A null folder is ignored.
            if (Folder != null)
            {
                Folder.WebViewURL = WebViewURL;
                Folder.WebViewOn = WebViewOn;
            }
        }
        private static void ClearFolderWebViewProperties(MAPIFolder Folder)
        {
            SetFolderWebViewProperties(Folder, string.Empty, false);
        }
        

        private static void SetExplorerFolder(Explorer Explorer, MAPIFolder Folder)
        {
        }

        /// <summary>
        /// Pumps pending window messages with DoEvents between passing the Outbox and then the
        /// original folder to SetExplorerFolder. All four COM references taken here, including the
        /// Application, are released in finally, even when a call throws.
        /// </summary>
        private static void RefreshCurrentFolder(Explorer Explorer)
        {
            _Application outlookApp = Explorer.Application;
            MAPIFolder currentFolder = Explorer.CurrentFolder;
            NameSpace nameSpace = outlookApp.GetNamespace("MAPI");
            MAPIFolder outbox = nameSpace.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
            try
            {
                SetExplorerFolder(Explorer, outbox);
                System.Windows.Forms.Application.DoEvents();
                SetExplorerFolder(Explorer, currentFolder);
            }
            finally
            {
                if (nameSpace != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(nameSpace);
                    nameSpace = null;
                }
                if (currentFolder != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(currentFolder);
                    currentFolder = null;
                }
                if (outbox != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(outbox);
                    outbox = null;
                }
                if (outlookApp != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(outlookApp);
                    outlookApp = null;
                }
            }
        }



        private static ADXOlExplorerLayout ConvertToADXOlExplorerLayout(string explorerLayoutText)
        {
            ADXOlExplorerLayout result = 0;

            try
            {
                // Enum.Parse is case-sensitive here: explLayoutAdvancedForm parses, but
                // advancedform does not. Null or unknown text falls back to explLayoutNone, which
                // makes SetExplorerLayout do nothing.
                result = (ADXOlExplorerLayout)Enum.Parse(typeof(ADXOlExplorerLayout), explorerLayoutText);
            }
            catch
            {
                result = ADXOlExplorerLayout.explLayoutNone;
            }
            return result;

        }

        private static bool ExistsExplorerAdvancedFormRegion(Explorer Explorer, ADXOlExplorerLayout ExplorerLayout, ref string failureMessage)
        {
            // True only for the advanced-form layout.
            return ExplorerLayout == ADXOlExplorerLayout.explLayoutAdvancedForm;
        }







        /// <summary>
        ///  Encrypt plain text
        /// </summary>
        /// <param name="strText">Text to be encrypted</param>
        /// <param name="strEncrKey">Encryption key to be used</param>
        /// <returns>Encrypted text</returns>
        static string Encrypt(string strText, string strEncrKey)
        {
            byte[] key = new byte[0];

            // Encrypt and Decrypt must use the same IV bytes for ciphertext to round-trip.
            byte[] IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            try
            {

                // The DES key is the UTF-8 bytes of the key's first eight characters. A key
                // shorter than eight characters, or one whose first eight characters encode to
                // more than eight bytes, fails and is reported as SyvatoException.
                key = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));

                // The provider's default mode and padding fill the plaintext out to a multiple of
                // eight bytes: a 5-byte input gives 8 cipher bytes, or 12 Base64 characters, and
                // an 8-byte input gives 16 bytes, or 24 characters.
                DESCryptoServiceProvider objDESCrypto = new DESCryptoServiceProvider();
                byte[] byteText = System.Text.Encoding.UTF8.GetBytes(strText);

                MemoryStream objMemoryStream = new MemoryStream();
                CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objDESCrypto.CreateEncryptor(key, IV), CryptoStreamMode.Write);

                objCryptoStream.Write(byteText, 0, byteText.Length);
                // FlushFinalBlock writes the padded last block; without it, the final bytes would
                // be missing from the stream.
                objCryptoStream.FlushFinalBlock();

                return Convert.ToBase64String(objMemoryStream.ToArray());
            }
            catch (Exception ex)
            {
                throw new SyvatoException("Error in Encrypt Text", ex);
            }
        }

        /// <summary>
        /// Decrypt text
        /// </summary>
        /// <param name="strText">Encypted Text to be decrypted</param>
        /// <param name="sDecrKey">Decryption key</param>
        /// <returns>Decrypted text</returns>
        static string Decrypt(string strText, string sDecrKey)
        {
            byte[] key = new byte[0];

            byte[] IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            // Runs before the try, so a null strText throws NullReferenceException unwrapped; the
            // array is replaced by the Base64 decode below.
            byte[] inputByteArray = new byte[strText.Length + 1];


            try
            {
                key = System.Text.Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Text that is not valid Base64 fails here. Ciphertext made with another key
                // either fails the padding check at FlushFinalBlock or decodes to garbled text;
                // errors are reported as SyvatoException.
                inputByteArray = Convert.FromBase64String(strText);

                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, IV), CryptoStreamMode.Write);

                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                Encoding encoding = System.Text.Encoding.UTF8;
                return encoding.GetString(ms.ToArray());
            }
            catch (Exception ex)
            {
                throw new SyvatoException("Error in Decrypt password", ex);
            }
        }
        #endregion
    }
}
