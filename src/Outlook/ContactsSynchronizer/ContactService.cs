/*
 * Runs two-way synchronization between Syvato persons or clients and contacts in Outlook's default
 * Contacts folder. Contacts are linked through user properties: SyncWithSyvato marks a contact for
 * sync, and SyvatoContactId (matched to person_id) or SyvatoClientId (matched to party_id) holds
 * the Syvato id. For each Syvato row, the linked contact is updated in whichever direction is
 * newer, and a row with no linked contact becomes a new Outlook contact. Files follow their
 * record: Syvato files are attached through temporary files, and Outlook attachments with names
 * Syvato lacks are uploaded.
 */
namespace Syvato.Client.Outlook.ContactsSynchronizer
{
    using Syvato.Client.Core;
    using Syvato.Client.Outlook;
    using Syvato.Client.Outlook.Common;
    using Syvato.Client.Outlook.Exceptions;
    using Syvato.Client.Outlook.Utilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using global::Outlook;
    using Exception = System.Exception;

    /// <summary>
    /// All members are static. The only state that persists between runs is the user properties
    /// written onto the Outlook contacts themselves.
    /// </summary>
    public class ContactService
    {
        /// <summary>
        /// Fetches the DataSet of Syvato contacts and accounts for lastSyncDate. Failures are
        /// logged and rethrown as SyvatoException.
        /// </summary>
        public static DataSet GetSyvatoContactsAndAccounts(DateTime lastSyncDate)
        {
            try
            {
                Syvato.Client.Outlook.OutlookService.Reminder refWs = Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
                return refWs.GetSyvatoContactsAndAccounts(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, lastSyncDate);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetSyvatoContactsAndAccounts ", ex);
            }
        }

        /// <summary>
        /// Unlike the fetch above, this call and CreateContactOrClientInSyvato have no catch, so
        /// web-service exceptions reach the caller unwrapped.
        /// </summary>
        public static bool UpdateContactOrClientInSyvato(Syvato.Client.Outlook.OutlookService.Contact contact)
        {
            Syvato.Client.Outlook.OutlookService.Reminder refWs = Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
            return refWs.UpdateContactOrClient(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, contact);
        }

        /// <summary>
        /// Passes back the service's integer result unchanged.
        /// </summary>
        public static int CreateContactOrClientInSyvato(Syvato.Client.Outlook.OutlookService.Contact contact)
        {
            Syvato.Client.Outlook.OutlookService.Reminder refWs = Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
            return refWs.CreateContactOrClient(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, contact);
        }

        /// <summary>
        /// Find's second argument restricts the search to custom properties. The property is added
        /// with the given type only when it is missing, so repeated calls update one property
        /// instead of creating duplicates. The contact is not saved here; the calling SaveOrUpdate
        /// methods save it later.
        /// </summary>
        public static void SetContactSyncUserProperty(ContactItem contact, string propertyName,
            object value, OlUserPropertyType type)
        {
            try
            {
                UserProperty oProperty = contact.UserProperties.Find(propertyName, true);

                if (oProperty == null)
                {
                    oProperty = contact.UserProperties.Add(propertyName, type, false, false);
                }

                oProperty.Value = value;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From SetTaskSyncUserProperty ", ex);
            }
        }

        /// <summary>
        /// Synchronize Contacts with Outlook collection
        /// </summary>
        public static void SynchronizeContactsWithOutlook
            (_Application OutlookApp,
             DataTable contacts,
             List<ContactItem> outlookContactsToSyncWithSyvato,
             string syncSessionId)
        {
            // A null table does nothing. For each person row, the loop scans the given Outlook
            // contacts for one whose SyvatoContactId matches person_id, so n rows against m
            // contacts cost up to n×m property lookups.
            if (contacts != null)
            {
                foreach (DataRow contact in contacts.Rows)
                {
                    bool foundMatched = false;

                    foreach (ContactItem oContact in outlookContactsToSyncWithSyvato)
                    {
                        UserProperty syvatoContactId = oContact.UserProperties.Find("SyvatoContactId", true);

                        if (syvatoContactId != null)
                        {
                            // The comparison is by string, so an integer property value of 42
                            // matches a person_id of 42 whatever the column's type.
                            if (syvatoContactId.Value.ToString() == contact["person_id"].ToString())
                            {
                                foundMatched = true;

                                //If Syvato is updated it will sync with Outlook
                                if (oContact.LastModificationTime < Syvato.Client.Core.CommonMethods.ToDateTimeSafe
                                    (contact["edit_time"], DateTime.MinValue))
                                {
                                    // The session id is stamped before SaveOrUpdateOutlookContact,
                                    // so that method's Save stores it together with the Syvato
                                    // data.
                                    GalvaTia.Contact.SetSyncSessionId(oContact, syncSessionId);
                                    SaveOrUpdateOutlookContact(OutlookApp, contact, oContact, false);
                                }
                                //If Outlook is updased it will sync with syvato
                                else if (oContact.LastModificationTime > GlobalVariables.Settings.OutlookLastContactSync)
                                {
                                    Syvato.Client.Outlook.OutlookService.Contact syvatoContact = GalvaTia.Contact.GetSyvatoContact(oContact, true);
                                    if (syvatoContact != null)
                                    {
                                        UpdateContactOrClientInSyvato(syvatoContact);
                                        UpdateContactAttachmentToSyvato(oContact, syvatoContact.Id);
                                    }
                                }

                                // Stops at the first match, so a second contact carrying the same
                                // SyvatoContactId is never examined for this row.
                                break;
                            }
                        }
                    }

                    if (!foundMatched)
                    {
                        // CreateItem returns an unsaved contact. With isNew set to true,
                        // SaveOrUpdateOutlookContact writes the linking properties and saves it
                        // into the default Contacts folder.
                        ContactItem oContactInstance = (ContactItem)OutlookApp.CreateItem(
                            OlItemType.olContactItem);

                        SaveOrUpdateOutlookContact(OutlookApp, contact, oContactInstance, true);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SynchronizeContactsWithOutlook for client rows, matching SyvatoClientId against
        /// party_id and writing through SaveOrUpdateOutlookClient. Unlike the person path, it
        /// stamps no sync session id and calls GetSyvatoContact with false.
        /// </summary>
        public static void SynchronizeClientsWithOutlook(_Application OutlookApp,
            DataTable clients, List<ContactItem> outlookContactsToSyncWithSyvato,
            string syncSessionId)
        {
            if (clients != null)
            {
                foreach (DataRow client in clients.Rows)
                {
                    bool foundMatched = false;

                    foreach (ContactItem oContact in outlookContactsToSyncWithSyvato)
                    {
                        UserProperty syvatoClientId = oContact.UserProperties.Find("SyvatoClientId", true);

                        if (syvatoClientId != null)
                        {
                            if (syvatoClientId.Value.ToString() == client["party_id"].ToString())
                            {
                                foundMatched = true;

                                //If Syvato is updated it will sync with Outlook
                                if (oContact.LastModificationTime < Syvato.Client.Core.CommonMethods.ToDateTimeSafe
                                    (client["edit_time"], DateTime.MinValue))
                                {
                                    SaveOrUpdateOutlookClient(OutlookApp, client, oContact, false);
                                }
                                //If Outlook is updased it will sync with syvato
                                else if (oContact.LastModificationTime > GlobalVariables.Settings.OutlookLastContactSync)
                                {
                                    Syvato.Client.Outlook.OutlookService.Contact syvatoClient = GalvaTia.Contact.GetSyvatoContact(oContact, false);
                                    if (syvatoClient != null)
                                    {
                                        UpdateContactOrClientInSyvato(syvatoClient);
                                        UpdateContactAttachmentToSyvato(oContact, syvatoClient.Id);
                                    }
                                }

                                break;
                            }
                        }
                    }

                    if (!foundMatched)
                    {
                        ContactItem oContactInstance = (ContactItem)OutlookApp.CreateItem(
                            OlItemType.olContactItem);

                        SaveOrUpdateOutlookClient(OutlookApp, client, oContactInstance, true);
                    }
                }
            }
        }

        /// <summary>
        /// Get All Conatacts of Outlook marked as sync with syvato
        /// </summary>
        /// <returns>All Contacts marked as sync with syvato</returns>
        public static List<ContactItem> GetAllOutlookContacts(_Application OutlookApp)
        {
            // Returns every non-private contact whose SyncWithSyvato property reads "true",
            // ignoring case. Contacts without that property are left out, and no contact is
            // modified.
            try
            {
                NameSpace outlookNs = OutlookApp.GetNamespace("MAPI");
                MAPIFolder contactsFolder = outlookNs.GetDefaultFolder
                    (OlDefaultFolders.olFolderContacts);

                // Restricting to Sensitivity 0, Outlook's normal level, drops private, personal
                // and confidential items before enumeration.
                Items contactsItems = contactsFolder.Items.Restrict
                     ("[Sensitivity] = 0");

                List<ContactItem> allSyncContacts = new List<ContactItem>();

                // Enumerate the Contacts collection.
                object outlookItem = contactsItems.GetFirst();

                // GetFirst and GetNext walk the restricted items until null comes back. Entries
                // that are not ContactItem, such as distribution lists, fail the as cast and are
                // skipped.
                while (outlookItem != null)
                {
                    ContactItem contactInstance = outlookItem as ContactItem;
                    if (contactInstance != null)
                    {
                        UserProperty syncWithSyvato = contactInstance.UserProperties.Find("SyncWithSyvato", true);
                        if (syncWithSyvato != null)
                        {
                            // An olYesNo value is a bool whose ToString gives "True", hence the
                            // lower-casing before the comparison.
                            if (syncWithSyvato.Value.ToString().ToLower() == "true")
                            {
                                allSyncContacts.Add(contactInstance);
                            }
                        }
                    }

                    //Next Contact
                    outlookItem = contactsItems.GetNext();
                }

                return allSyncContacts;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetNewOutlookContacts ", ex);
            }
        }

        /// <summary>
        /// Get New Conatacts of Outlook not marked as sync with syvato before
        /// </summary>
        /// <returns>New Contacts in outlook for sync with syvato</returns>
        public static List<ContactItem> GetNewOutlookContacts(_Application OutlookApp)
        {
            // Collects contacts that are eligible for sync but not yet linked to a Syvato id.
            // There are two cases: SyncWithSyvato is true and neither id is set, or none of the
            // three properties exists and the contact was created after OutlookLastContactSync.
            try
            {
                NameSpace outlookNs = OutlookApp.GetNamespace("MAPI");
                MAPIFolder contactsFolder = outlookNs.GetDefaultFolder
                    (OlDefaultFolders.olFolderContacts);

                Items contactsItems = contactsFolder.Items.Restrict("[Sensitivity] = 0");   //Exclude Private Items

                List<ContactItem> newContacts = new List<ContactItem>();

                // Enumerate the Contacts collection.
                object outlookItem = contactsItems.GetFirst();

                while (outlookItem != null)
                {
                    ContactItem contactInstance = outlookItem as ContactItem;
                    if (contactInstance != null)
                    {
                        UserProperty syncWithSyvato = contactInstance.UserProperties.Find("SyncWithSyvato", true);
                        UserProperty syvatoClientId = contactInstance.UserProperties.Find("SyvatoClientId", true);
                        UserProperty syvatoContactId = contactInstance.UserProperties.Find("SyvatoContactId", true);

                        //Previously marked as sync with syvato through new outlook
                        if (syncWithSyvato != null && syvatoClientId == null && syvatoContactId == null)
                        {
                            // A contact whose SyncWithSyvato is false enters this branch and is
                            // skipped, so the creation-time case below never applies to it.
                            if (syncWithSyvato.Value.ToString().ToLower() == "true")
                            {
                                newContacts.Add(contactInstance);
                            }
                        }
                            //Not Previously marked as sync with syvato and created first time through outlook
                        else if (syncWithSyvato == null && syvatoClientId == null &&
                              syvatoContactId == null && contactInstance.CreationTime > GlobalVariables.Settings.OutlookLastContactSync)
                        {
                            // Only this second case changes the contact. It passes the contact to
                            // GalvaTia.Contact.SetSyncUserProperty with true and saves it.
                            newContacts.Add(contactInstance);
                            GalvaTia.Contact.SetSyncUserProperty(contactInstance, true);
                            contactInstance.Save();
                        }
                    }

                    //Next Contact
                    outlookItem = contactsItems.GetNext();
                }

                return newContacts;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetNewOutlookContacts ", ex);
            }
        }

        /// <summary>
        /// Copies a Syvato person row onto the contact and saves it. Every exception, including
        /// failures while attaching or saving, is logged and swallowed here. A failing row
        /// therefore does not stop the synchronization loop, and the caller gets no signal.
        /// </summary>
        public static void SaveOrUpdateOutlookContact(_Application OutlookApp, DataRow syvatoContact, ContactItem oContact, bool isNew)
        {
            try
            { 
                int syvatoItemId = CommonMethods.ToIntSafe(syvatoContact["person_id"], 0);
                
                // First and last names are always overwritten, with an empty string when the
                // column is DBNull. FullName is replaced only when the row's fullname is
                // non-empty.
                oContact.FirstName = syvatoContact["first_name"].ToString();
                oContact.LastName = syvatoContact["family_name"].ToString();

                if (!string.IsNullOrEmpty(syvatoContact["fullname"].ToString()))
                {
                    oContact.FullName = syvatoContact["fullname"].ToString();
                }

                SetContactData(ref oContact, syvatoContact);
                // For a new contact, this writes IsContact true, SyncWithSyvato true and
                // SyvatoContactId set to person_id, which are the properties the matching loops
                // look for. An existing contact only has its attachments refreshed.
                if (isNew)
                {
                    SetContactSyncUserProperty(oContact, "IsContact", true, OlUserPropertyType.olYesNo);
                    SetContactSyncUserProperty(oContact, "SyncWithSyvato", true, OlUserPropertyType.olYesNo);
                    SetContactSyncUserProperty(oContact, "SyvatoContactId", syvatoItemId, OlUserPropertyType.olInteger);

                    AddAttachmentsToNewOutlookContact(syvatoItemId, oContact);
                }
                else
                {
                    UpdateAttachmentsToOutlookContact(syvatoItemId, oContact);
                }

                // The contact is saved once here, so names, fields, properties and attachments all
                // go into one save. AddAttachmentsToNewOutlookContact does not save on its own.
                oContact.Save();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
        }

        /// <summary>
        /// Follows the same flow as SaveOrUpdateOutlookContact for a client row keyed by party_id.
        /// IsContact is written as false for a new contact.
        /// </summary>
        public static void SaveOrUpdateOutlookClient(_Application OutlookApp, DataRow syvatoClient, ContactItem oContact, bool isNew)
        {
            try
            {
                int syvatoItemId = CommonMethods.ToIntSafe(syvatoClient["party_id"], 0);
                string fullName = syvatoClient["full_name"].ToString();
                // A client has a single name, so it is kept in one name part. If the name already
                // equals the first, middle or last name, that part stays and the others are
                // cleared; otherwise it becomes the last name. For example, FirstName "Riverside"
                // with full_name "Riverside" keeps FirstName and blanks the other two. An empty
                // full_name leaves all name parts untouched.
                if (!string.IsNullOrEmpty(fullName))
                {
                    if (oContact.FirstName == fullName)
                    {
                        oContact.MiddleName = string.Empty;
                        oContact.LastName = string.Empty;
                    }
                    else if (oContact.MiddleName == fullName)
                    {
                        oContact.FirstName = string.Empty;
                        oContact.LastName = string.Empty;
                    }
                    else if (oContact.LastName == fullName)
                    {
                        oContact.FirstName = string.Empty;
                        oContact.MiddleName = string.Empty;
                    }
                    else
                    {
                        oContact.FirstName = string.Empty;
                        oContact.MiddleName = string.Empty;
                        oContact.LastName = fullName;
                    }

                    oContact.FullName = fullName;
                }

                SetContactData(ref oContact, syvatoClient);

                if (isNew)
                {
                    SetContactSyncUserProperty(oContact, "IsContact", false, OlUserPropertyType.olYesNo);
                    SetContactSyncUserProperty(oContact, "SyncWithSyvato", true, OlUserPropertyType.olYesNo);
                    SetContactSyncUserProperty(oContact, "SyvatoClientId", syvatoItemId, OlUserPropertyType.olInteger);

                    AddAttachmentsToNewOutlookContact(syvatoItemId, oContact);
                }
                else
                {
                    UpdateAttachmentsToOutlookContact(syvatoItemId, oContact);
                }

                oContact.Save();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
        }

        /// <summary>
        /// Copies columns into the contact's business fields, mapping region to State and region2
        /// to City. A column that is empty or DBNull is skipped, so the existing Outlook value is
        /// kept rather than blanked. Every column named here must exist in the row, because the
        /// DataRow indexer throws for a missing one.
        /// </summary>
        private static void SetContactData(ref ContactItem oContact, DataRow syvatoData)
        {
            if (!string.IsNullOrEmpty(syvatoData["main_email_address"].ToString()))
            {
                oContact.Email1Address = syvatoData["main_email_address"].ToString();
            }

            if (!string.IsNullOrEmpty(syvatoData["main_phone_number"].ToString()))
            {
                oContact.BusinessTelephoneNumber = syvatoData["main_phone_number"].ToString();
            }

            if (!string.IsNullOrEmpty(syvatoData["main_fax_number"].ToString()))
            {
                oContact.BusinessFaxNumber = syvatoData["main_fax_number"].ToString();
            }

            if (!string.IsNullOrEmpty(syvatoData["web_site"].ToString()))
            {
                oContact.WebPage = syvatoData["web_site"].ToString();
            }

            if (!string.IsNullOrEmpty(syvatoData["country"].ToString()))
            {
                oContact.BusinessAddressCountry = syvatoData["country"].ToString();
            }

            if (!string.IsNullOrEmpty(syvatoData["region"].ToString()))
            {
                oContact.BusinessAddressState = syvatoData["region"].ToString();
            }

            if (!string.IsNullOrEmpty(syvatoData["region2"].ToString()))
            {
                oContact.BusinessAddressCity = syvatoData["region2"].ToString();
            }

            if (!string.IsNullOrEmpty(syvatoData["index_string"].ToString()))
            {
                oContact.BusinessAddressPostalCode = syvatoData["index_string"].ToString();
            }

            if (!string.IsNullOrEmpty(syvatoData["street"].ToString()))
            {
                oContact.BusinessAddressStreet = syvatoData["street"].ToString();
            }

            // numbers is appended to street with a space, so "Main Street" and "12" give "Main
            // Street 12". Without a street, the number alone is stored.
            if (!string.IsNullOrEmpty(syvatoData["numbers"].ToString()))
            {
                if (!string.IsNullOrEmpty(syvatoData["street"].ToString()))
                {
                    oContact.BusinessAddressStreet = oContact.BusinessAddressStreet + " " + syvatoData["numbers"].ToString();
                }
                else
                {
                    oContact.BusinessAddressStreet = syvatoData["numbers"].ToString();
                }
            }

        }

        /// <summary>
        /// Add all attachments to new outlook contact which is not previously linked with
        /// any syvato item
        /// </summary>
        /// <param name="syvatoItemId">Syvato Item Id</param>
        /// <param name="oContact">New Outlook Contact which is not previously linked with any syvato item</param>
        private static void AddAttachmentsToNewOutlookContact(int syvatoItemId,
             ContactItem oContact)
        {
            // Downloads every file listed in Tables[0] and attaches each one by value at positions
            // 1, 2, 3 and so on. A download that returns null is skipped without using up a
            // position. Any failure stops the remaining files and is rethrown wrapped. The calling
            // SaveOrUpdate method then logs it and skips its own Save.
            try
            {
                DataSet syvatoFiles = Syvato.Client.Outlook.Common.Common.GetItemFilesList(syvatoItemId);

                if (syvatoFiles != null)
                {
                    if (syvatoFiles.Tables.Count > 0)
                    {
                        DataTable syvatoItemFilesTable = syvatoFiles.Tables[0];

                        int attachmentCount = 0;
                        foreach (DataRow itemFileRow in syvatoItemFilesTable.Rows)
                        {
                            string fileName = string.Empty;
                            byte[] file = null;

                            //Get Binary File
                            file = Syvato.Client.Outlook.Common.Common.GetItemFile(syvatoItemId,
                                Convert.ToInt32(itemFileRow["syvato_file_id"]),
                                out fileName);

                            if (file != null)
                            {
                                // Add copies the file into the contact, so the temp file is
                                // deleted straight afterwards.
                                string filePath = GetTempFilePath(ApplicationSettings.TempDirectory, fileName);
                                attachmentCount++;

                                Util.WriteByteArrayToTempFile(file, filePath);

                                oContact.Attachments.Add
                                    (filePath, OlAttachmentType.olByValue, attachmentCount, fileName);

                                //Delete a temporary Attachment file
                                if (System.IO.File.Exists(filePath))
                                {
                                    System.IO.File.Delete(filePath);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From AddAttachmentsToNewOutlookContact ", ex);
            }
        }

        /// <summary>
        /// Get all attachments of an outlook contact
        /// </summary>
        public static ArrayList GetAllAttachmentsOutlookContact(ContactItem oContact)
        {
            // oContact is dereferenced before the try, so a null contact raises an unwrapped
            // NullReferenceException. The list is a snapshot taken at call time: later deletions
            // or additions do not appear in it.
            Attachments attachments = oContact.Attachments;
            ArrayList oAttachments = new ArrayList();

            try
            {
                for (int i = 1; i <= attachments.Count; i++)
                {
                    Attachment attachment = attachments.Item(i);
                    oAttachments.Add(attachment);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetAllAttachmentsOutlookContact ", ex);
            }

            return oAttachments;
        }

        /// <summary>
        /// Update all attachments to outlook contact, if it has been previously linked with any
        /// syvato item
        /// </summary>
        /// <param name="syvatoItemId"> Syvato Contact Id</param>
        /// <param name="oContact">Outlook Contact which has been previously linked with any syvato item (Person) </param>
        private static void UpdateAttachmentsToOutlookContact(int syvatoItemId,
            ContactItem oContact)
        {
            // For each Syvato file row, an Outlook attachment whose FileName equals file_name is
            // deleted, and the file is downloaded and attached again. With no match, the file is
            // simply attached. Outlook attachments that Syvato does not list are left in place.
            try
            {
                ApplicationSettings settings = GlobalVariables.Settings;

                DataSet syvatoFiles = Syvato.Client.Outlook.Common.Common.GetItemFilesList(syvatoItemId);
                ArrayList outlookItemAttachments = GetAllAttachmentsOutlookContact(oContact);

                if (syvatoFiles != null)
                {
                    if (syvatoFiles.Tables.Count > 0)
                    {
                        DataTable syvatoItemFilesTable = syvatoFiles.Tables[0];

                        // attachmentCount starts at 0 and is passed through every call, so
                        // positions restart at 1 instead of following the attachments already on
                        // the contact.
                        int attachmentCount = 0;
                        bool found = false;

                        foreach (DataRow itemFileRow in syvatoItemFilesTable.Rows)
                        {
                            foreach (Attachment attachment in outlookItemAttachments)
                            {
                                if (attachment.FileName == itemFileRow["file_name"].ToString())
                                {
                                    found = true;

                                    attachment.Delete();

                                    // AttachFileToOutlookContact saves the contact after each
                                    // file, so the deletion above is stored together with the new
                                    // attachment.
                                    attachmentCount = AttachFileToOutlookContact(oContact, settings, attachmentCount, syvatoItemId, itemFileRow);

                                    // The list is fetched again because the old snapshot still
                                    // holds the deleted Attachment. The break ends the inner loop
                                    // before that object is touched again.
                                    outlookItemAttachments = GetAllAttachmentsOutlookContact(oContact);

                                    break;
                                }
                            }

                            //if attachment is new
                            if (!found)
                            {
                                attachmentCount = AttachFileToOutlookContact(oContact, settings, attachmentCount, syvatoItemId, itemFileRow);
                            }

                            // found is declared outside the loop. Without this reset, one match
                            // would stop every later new file from being attached.
                            found = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From UpdateAttachmentsToOutlookContact ", ex);
            }
        }

        /// <summary>
        /// Attach file to outlook contact
        /// </summary>
        private static int AttachFileToOutlookContact(ContactItem oContact, ApplicationSettings settings,
             int attachmentCount, int syvatoItemId, DataRow itemFileRow)
        {
            // Downloads one file, attaches it at the next position and saves the contact. It
            // returns attachmentCount plus one when bytes arrived and returns it unchanged when
            // the download returned null.
            try
            {
                string fileName = string.Empty;
                byte[] file = null;

                //Get Binary File
                file = Syvato.Client.Outlook.Common.Common.GetItemFile(syvatoItemId,
                    Convert.ToInt32(itemFileRow["syvato_file_id"]),
                    out fileName);

                if (file != null)
                {
                    string filePath = GetTempFilePath(ApplicationSettings.TempDirectory, fileName);
                    attachmentCount++;

                    Util.WriteByteArrayToTempFile(file, filePath);

                    oContact.Attachments.Add
                        (filePath, OlAttachmentType.olByValue, attachmentCount, fileName);

                    oContact.Save();

                    //Delete a temporary Attachment file
                    if (System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Delete(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From AttachFileToOutlookContact ", ex);
            }

            return attachmentCount;
        }

        /// <summary>
        /// Applies the same rule as the GetTempFilePath in Common: only the final segment of the
        /// name is kept, and an empty, "." or ".." result throws ArgumentException.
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
        /// Uploads each Outlook attachment whose FileName is missing from Syvato's file_name values
        /// for the item. An attachment that Syvato already has by name is not sent again, even if
        /// its content changed.
        /// </summary>
        public static void UpdateContactAttachmentToSyvato(ContactItem oContact, int syvatoItemId)
        {
            ArrayList oAttachments = GetAllAttachmentsOutlookContact(oContact);
            // Starting from an empty table makes a null or table-less response mean "no Syvato
            // files", so every attachment gets uploaded.
            DataTable syvatoFilesTable = new DataTable();

            DataSet syvatoFiles = Syvato.Client.Outlook.Common.Common.GetItemFilesList(syvatoItemId);

            if (syvatoFiles != null && syvatoFiles.Tables.Count > 0)
            {
                syvatoFilesTable = syvatoFiles.Tables[0];
            }

            if (oAttachments.Count > 0)
            {
                bool foundMatched = false;

                // Matching uses the exact, case-sensitive name, so "Plan.pdf" and "plan.pdf" count
                // as different files.
                foreach (Attachment attachment in oAttachments)
                {
                    foreach (DataRow dr in syvatoFilesTable.Rows)
                    {
                        if (dr["file_name"].ToString() == attachment.FileName)
                        {
                            foundMatched = true;
                            break;
                        }
                    }

                    if (!foundMatched)
                    {
                        // There is no catch here. An upload failure propagates, stopping the
                        // remaining uploads and ending the calling synchronization loop.
                        Syvato.Client.Outlook.Common.Common.SaveOutlookAttachmentToSyvato(syvatoItemId, attachment);
                    }

                    foundMatched = false;
                }
            }
        }
    }
}
