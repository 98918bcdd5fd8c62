/*
 * Moves files between the Syvato web service and Outlook items. Every service call goes through
 * GetWebServiceProxyObject, which builds a fresh Reminder proxy from GlobalVariables.Settings, and
 * each request carries the stored username and password. A download is written to a temporary file
 * under ApplicationSettings.TempDirectory, attached by value to a task, appointment, contact or
 * mail item, and then deleted. An upload goes the other way: the Outlook attachment is saved to a
 * per-call temp folder, read back as bytes and sent with AddItemFile. Service and COM failures are
 * logged and rethrown as SyvatoException, with the cause as the inner exception.
 */
namespace Syvato.Client.Outlook.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Net;
    using Syvato.Client.Outlook.Exceptions;
    using Syvato.Client.Outlook.Utilities;
    using Syvato.Client.Core;
    using global::Outlook;
    using Exception = System.Exception;

    /// <summary>
    /// Holds no fields. Each method builds its own proxy, so no connection or credential object
    /// outlives a call.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Returns the service's RemoteFile for a file. DownloadFileRE takes the file id before the
        /// item id, which is the reverse of this method's parameter order.
        /// </summary>
        public static Syvato.Client.Outlook.OutlookService.RemoteFile GetMainFile(int itemId, int fileId)
        {
            try
            {
                Syvato.Client.Outlook.OutlookService.Reminder refWs = GetWebServiceProxyObject();

                return refWs.DownloadFileRE(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, fileId, itemId);
            }
            catch (Exception ex)
            {
                // Any failure, including one while the proxy is built, is logged and wrapped, so
                // callers only ever catch SyvatoException.
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetFileForOutlookSync ", ex);
            }
        }

        /// <summary>
        /// Returns the raw bytes of one file of an item. The service fills fileName through the out
        /// parameter, and callers reuse that name for the temp file and for the attachment's
        /// display name.
        /// </summary>
        public static byte[] GetItemFile(int itemId, int fileId, out string fileName)
        {
            try
            {
                Syvato.Client.Outlook.OutlookService.Reminder refWs = GetWebServiceProxyObject();
                return refWs.GetItemFile(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, itemId, fileId, out fileName);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetFileForOutlookSync ", ex);
            }
        }

        /// <summary>
        /// Returns the service's DataSet listing an item's files. Callers in ContactService read
        /// Tables[0] and its syvato_file_id and file_name columns.
        /// </summary>
        public static System.Data.DataSet GetItemFilesList(int itemId)
        {
            try
            {
                Syvato.Client.Outlook.OutlookService.Reminder refWs = GetWebServiceProxyObject();
                return refWs.GetItemFilesByItemID(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password,
                    itemId);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetItemFilesByItemID ", ex);
            }
        }

        /// <summary>
        /// Get all attachments of an outlook item
        /// </summary>
        public static List<Attachment> GetAllAttachments(object outlookItem)
        {
            // The result is never null. A null item, an item of an unrecognised type, or an item
            // with no attachments all give an empty list.
            List<Attachment> oAttachments = new List<Attachment>();
            if (outlookItem != null)
            {
                Attachments attachments = null;
                if (outlookItem is TaskItem)
                {
                    attachments = ((TaskItem)outlookItem).Attachments;
                }
                else if (outlookItem is AppointmentItem)
                {
                    attachments = ((AppointmentItem)outlookItem).Attachments;
                }
                else if (outlookItem is global::Outlook.ContactItem)
                {
                    attachments = ((global::Outlook.ContactItem)outlookItem).Attachments;
                }
                else if (outlookItem is MailItem)
                {
                    attachments = ((MailItem)outlookItem).Attachments;
                }

                if (attachments != null && attachments.Count > 0)
                {
                    try
                    {
                        // Outlook's Attachments collection is 1-based, so the loop runs from 1 to
                        // Count inclusive.
                        for (int i = 1; i <= attachments.Count; i++)
                        {
                            Attachment attachment = attachments.Item(i);
                            oAttachments.Add(attachment);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex);
                        throw new SyvatoException("Exception From GetAllAttachments ", ex);
                    }
                }
                 
            }
            return oAttachments;
        }

        /// <summary>
        /// Attach file to outlook item
        /// </summary>
        public static int AttachFilesToOutlookItem(object outlookItem,
             int attachmentCount, DataRow itemFileRow)
        {
            // Downloads the file described by itemFileRow and attaches it. It returns
            // attachmentCount plus one when bytes came back, and returns it unchanged when the
            // service returned null. Callers pass the result into the next call, so each file
            // takes the next position. For example, a call with 2 and a successful download adds
            // the file at position 3 and returns 3.
            try
            {
                string fileName = string.Empty;
                byte[] file = null;

                // Both ids are read with 0 as the fallback passed to ToIntSafe, and nothing
                // rejects 0 before the download.
                int syvatoFileId = CommonMethods.ToIntSafe(itemFileRow["syvato_file_id"], 0);
                int syvatoItemId = CommonMethods.ToIntSafe(itemFileRow["item_id"], 0);

                //Get Binary File
                file = GetItemFile(syvatoItemId,
                    syvatoFileId,
                    out fileName);

                if (file != null)
                {
                    // Only the last segment of the service-supplied name is kept, so the temp file
                    // lands directly in TempDirectory. An empty, "." or ".." name throws
                    // ArgumentException, which the outer catch wraps.
                    string filePath = GetTempFilePath(ApplicationSettings.TempDirectory, fileName);
                    // The count is incremented before Add, so the first file gets position 1 in
                    // Outlook's 1-based ordering.
                    attachmentCount++;

                    Util.WriteByteArrayToTempFile(file, filePath);
                    
                    try
                    {
                        if (outlookItem is TaskItem)
                        {
                            TaskItem oTask = outlookItem as TaskItem;
                            if (oTask != null)
                            {
                                oTask.Attachments.Add
                                    (filePath, OlAttachmentType.olByValue, attachmentCount, fileName);

                                oTask.Save();
                            }
                        }
                        else if (outlookItem is AppointmentItem)
                        {
                            AppointmentItem oAppointment = outlookItem as AppointmentItem;
                            if (oAppointment != null)
                            {
                                oAppointment.Attachments.Add
                                    (filePath, OlAttachmentType.olByValue, attachmentCount, fileName);

                                oAppointment.Save();
                            }
                        }
                        else if (outlookItem is global::Outlook.ContactItem)
                        {
                            global::Outlook.ContactItem oContact = outlookItem as global::Outlook.ContactItem;
                            if (oContact != null)
                            {
                                oContact.Attachments.Add
                                    (filePath, OlAttachmentType.olByValue, attachmentCount, fileName);

                                oContact.Save();
                            }
                        }
                        else if (outlookItem is MailItem)
                        {
                            MailItem oMail = outlookItem as MailItem;
                            if (oMail != null)
                            {
                                oMail.Attachments.Add
                                    (filePath, OlAttachmentType.olByValue, attachmentCount, fileName);

                                oMail.Save();
                            }
                        }
                    }
                    finally
                    {
                        //Delete a temporary Attachment file
                        if (System.IO.File.Exists(filePath))
                        {
                            // The delete sits in finally, so the temp file is removed even when
                            // Add or Save throws. An attachment added by value holds its own copy
                            // of the content.
                            System.IO.File.Delete(filePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From AttachFileToOutlookItem ", ex);
            }
            return attachmentCount;
        }

        /// <summary>
        /// Uploads one Outlook attachment to a Syvato item. The attachment is written to disk with
        /// SaveAsFile, read back as bytes, and sent under its own FileName.
        /// </summary>
        public static void SaveOutlookAttachmentToSyvato(int syvatoItemId, Attachment attachment)
        {
            // A folder named after the current DateTime.Ticks separates this call's file from
            // other files with the same name. It also lets the whole folder be removed recursively
            // afterwards.
            string attachmentFolder = ApplicationSettings.TempDirectory + Path.DirectorySeparatorChar + DateTime.Now.Ticks;
            if (!Directory.Exists(attachmentFolder))
            {
                Directory.CreateDirectory(attachmentFolder);
            }

            try
            {
                string attachmentFullPath = GetTempFilePath(attachmentFolder, attachment.FileName);
                attachment.SaveAsFile(attachmentFullPath);

                byte[] file = Util.ReadFile(attachmentFullPath);
                string attachmentContentType = Util.GetContentType(attachmentFullPath);

                SyncOutlookAttatchmentToSyvato(file, syvatoItemId, attachment.FileName);
            }
            finally
            {
                // The recursive delete in finally removes the saved copy whether or not the upload
                // succeeded. An upload failure still propagates to the caller.
                if (Directory.Exists(attachmentFolder))
                {
                    Directory.Delete(attachmentFolder, true);
                }
            }
        }

        /// <summary>
        /// Path.GetFileName drops everything up to the last separator, so "docs\report.pdf" becomes
        /// "report.pdf". A null or empty result, ".", or ".." is rejected with ArgumentException.
        /// </summary>
        private static string GetTempFilePath(string directory, string fileName)
        {
            string name = Path.GetFileName(fileName);
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
            {
                throw new ArgumentException("Invalid file name: " + fileName);
            }

            return directory + Path.DirectorySeparatorChar + name;
        }

        /// <summary>
        /// Nothing from AddItemFile is handed back to the caller. A failed upload surfaces only as
        /// a SyvatoException.
        /// </summary>
        public static void SyncOutlookAttatchmentToSyvato(byte[] file, int itemID, string fileName)
        {
            try
            {
                Syvato.Client.Outlook.OutlookService.Reminder refWs = GetWebServiceProxyObject();

                refWs.AddItemFile
                    (GlobalVariables.Settings.Username, GlobalVariables.Settings.Password,
                            file, itemID, fileName);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From SyncOutlookAttatchmentToSyvato ", ex);
            }
        }

        /// <summary>
        /// Builds a new proxy on every call, so a change to GlobalVariables.Settings applies from
        /// the next request. By default it uses ServiceUrl with credentials passed in each method
        /// call. AuthenticationMode 1 instead switches to ServiceUrlAD, sends the process's default
        /// network credentials, and can use the system proxy.
        /// </summary>
        public static Syvato.Client.Outlook.OutlookService.Reminder GetWebServiceProxyObject()
        {
            Syvato.Client.Outlook.OutlookService.Reminder refWs
                 = new Syvato.Client.Outlook.OutlookService.Reminder();

            refWs.Url = GlobalVariables.Settings.ServiceUrl;

            if (GlobalVariables.Settings.AuthenticationMode == 1)
            {
                refWs.Url = GlobalVariables.Settings.ServiceUrlAD;
                // After the first successful challenge, PreAuthenticate sends the credentials with
                // later requests without waiting for another 401.
                refWs.PreAuthenticate = true;
                refWs.Credentials = CredentialCache.DefaultCredentials;
                if (GlobalVariables.Settings.UseInternetExplorerProxySettings)
                {
                    refWs.Proxy = WebRequest.GetSystemWebProxy();
                }
            }

            // This setting applies to the whole process, not to this proxy. It stops .NET from
            // sending "Expect: 100-continue" and waiting for an interim reply before posting a
            // request body.
            ServicePointManager.Expect100Continue = false;

            GlobalVariables.Settings.DisableCertificateValidationIfRequested();

            return refWs;
        }
    }
}
