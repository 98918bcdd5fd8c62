using System;

using AddinExpress.MSO;
using AddinExpress.Outlook;
using System.Windows.Forms;

using Syvato.Client.Core;
using Syvato.Client.Outlook;
using Syvato.Client.Outlook.Common;
using Syvato.Client.Outlook.OutlookService;
using System.Web.Services.Protocols;

namespace GalvaTia
{
    internal class Contact
    {
        /// <summary>
        /// Update a contact in Syvato map with a Outlook Contact
        /// </summary>
        /// <param name="contact">Outlook Contact</param>
        public static void UpdateContactInSyvato(Outlook.ContactItem contact, string syncSessionId)
        {
            //Check if Contact exists
            if (contact != null)
            {
                Outlook.UserProperty syncWithSyvatoProperty = contact.UserProperties.Find("SyncWithSyvato", true);
                Outlook.UserProperty syvatoContactIdProperty = contact.UserProperties.Find("SyvatoContactId", true);
                Outlook.UserProperty syvatoClientIdProperty = contact.UserProperties.Find("SyvatoClientId", true);
                Outlook.UserProperty syncSessionIdProperty = contact.UserProperties.Find("SyncSessionId", true);
                
                //If already synced
                if (syncWithSyvatoProperty != null)
                {
                    // An empty session id always syncs, as with a manual edit. Otherwise the item
                    // syncs only when its stored SyncSessionId differs from the current one. For
                    // example, session "A" with stored "A" is skipped, so an item already handled
                    // in this session is not pushed again.
                    bool sync = false;

                    if (string.IsNullOrEmpty(syncSessionId))
                    {
                        sync = true;
                    }
                    else
                    {
                        // An item that has never been stamped with a session id always syncs.
                        if (syncSessionIdProperty == null)
                        {
                            sync = true;
                        }
                        else
                        {
                            String syncIdVal = syncSessionIdProperty.Value.ToString();
                            if (syncSessionId != syncIdVal)
                            {
                                sync = true;
                            }
                        }
                    }

                    //Check to update with Syvato
                    if (sync && syncWithSyvatoProperty.Value.ToString().ToLower() == "true")
                    {
                        //Convert to Syvato type
                        Syvato.Client.Outlook.OutlookService.Contact syvatoContact = GetSyvatoContact(contact, true);
                        // GetSyvatoContact returns null only for a null item.
                        if (syvatoContact != null)
                        {
                            //Update contact to Syvato
                            Syvato.Client.Outlook.ContactsSynchronizer.ContactService.UpdateContactOrClientInSyvato(syvatoContact);

                            //Update contact attachment to Syvato
                            Syvato.Client.Outlook.ContactsSynchronizer.ContactService.UpdateContactAttachmentToSyvato(contact, syvatoContact.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the SyvatoContact from Outlook Contact
        /// </summary>
        /// <param name="outlookContact">Outlook Contact</param>
        /// <returns></returns>
        public static Syvato.Client.Outlook.OutlookService.Contact GetSyvatoContact(Outlook.ContactItem outlookContact, bool isPerson)
        {
            //Check if contact
            if (outlookContact == null)
            {
                return null;
            }

            //Try getting syvato contact id else client id
            Outlook.UserProperty syvatoContactIdProperty = outlookContact.UserProperties.Find("SyvatoContactId", true);
            Outlook.UserProperty syvatoClientIdProperty = outlookContact.UserProperties.Find("SyvatoClientId", true);

            //Copy to Syvato translator type Contact
            Syvato.Client.Outlook.OutlookService.Contact syvatoContact = new Syvato.Client.Outlook.OutlookService.Contact();

            // SyvatoContactId takes precedence. An item carrying both ids is treated as a person
            // with the contact id.
            if (syvatoContactIdProperty != null)
            {
                syvatoContact.Id = syvatoContactIdProperty.Value.ToIntSafe(0);
                syvatoContact.IsPerson = true;
            }
            else if (syvatoClientIdProperty != null)
            {
                syvatoContact.Id = syvatoClientIdProperty.Value.ToIntSafe(0);
                syvatoContact.IsPerson = false;
            }
            else
            {
                // With no stored id, Id stays 0 and the caller's isPerson decides the kind.
                syvatoContact.Id = 0;
                syvatoContact.IsPerson = isPerson;
            }

            // A middle name is folded into FirstName with one space: "Ann" and "Marie" give "Ann
            // Marie". A null or empty middle name leaves FirstName as is.
            syvatoContact.FirstName = outlookContact.FirstName;
            if (!string.IsNullOrEmpty(outlookContact.MiddleName))
            {
                syvatoContact.FirstName += " " + outlookContact.MiddleName;
            }

            syvatoContact.LastName = outlookContact.LastName;
            syvatoContact.FullName = outlookContact.FullName;
            // Only the first e-mail and the business phone, fax and address fields are copied.
            // Home and other addresses are not.
            syvatoContact.Email = outlookContact.Email1Address;
            syvatoContact.Phone = outlookContact.BusinessTelephoneNumber;
            syvatoContact.Fax = outlookContact.BusinessFaxNumber;
            syvatoContact.AddressStreet = outlookContact.BusinessAddressStreet;
            syvatoContact.AddressStateProvince = outlookContact.BusinessAddressState;
            syvatoContact.AddressPostCode = outlookContact.BusinessAddressPostalCode;
            syvatoContact.AddressCountry = outlookContact.BusinessAddressCountry;
            syvatoContact.AddressCity = outlookContact.BusinessAddressCity;
            syvatoContact.Comments = outlookContact.Body;
            syvatoContact.WebPage = outlookContact.WebPage;
            
            return syvatoContact;
        }    

        /// <summary>
        /// Place UserProperty:SyvatoItemId in ContactItem to track Syvato Appoinment ID
        /// </summary>
        /// <param name="item"></param>
        /// <param name="_syvatoEventID"></param>
        public static void SetSyvatoIDUserProperty(Outlook.ContactItem item, int syvatoId)
        {
            //Find SyvatoItemId property
            Outlook.UserProperty syvatoIdProperty = item.UserProperties.Find("SyvatoItemId", true);
            //If SyvatoItemID property not found then create
            if (syvatoIdProperty == null)
            {
                // The property is stored as a number and is not added to the folder's fields. It
                // is named SyvatoItemId, not the SyvatoContactId read by GetSyvatoContact.
                syvatoIdProperty = item.UserProperties.Add("SyvatoItemId", Outlook.OlUserPropertyType.olNumber, false, false);
            }

            //Check if a change is required for the ID property
            int currSyvatoId = syvatoIdProperty.Value.ToIntSafe(0);
            // Only a differing id is written back to the item.
            if (currSyvatoId != syvatoId)
            {
                syvatoIdProperty.Value = syvatoId;
            }
        }

        /// <summary>
        /// Place UserProperty:SyncWithSyvato in ContactItem to track if it is synced with Syvato
        /// </summary>
        /// <param name="item"></param>
        public static void SetSyncUserProperty(Outlook.ContactItem item, bool newValue)
        {
            Outlook.UserProperty syncProperty = item.UserProperties.Find("SyncWithSyvato", true);
            //If property not found then create
            if (syncProperty == null)
            {
                // Created as a Yes/No property, so its value reads back as "True" or "False".
                syncProperty = item.UserProperties.Add("SyncWithSyvato", Outlook.OlUserPropertyType.olYesNo, false, false);
            }

            //Check if a change is required
            bool currVal = syncProperty.Value.ToBoolSafe(false);
            // Only a differing flag is written back.
            if (currVal != newValue)
            {
                syncProperty.Value = newValue;
            }
        }

        /// <summary>
        /// Place UserProperty:SyncSessionId in ContactItem to track the Sync Session ID
        /// Used for preventing item remove and add in sync process
        /// </summary>
        /// <param name="item"></param>
        public static void SetSyncSessionId(Outlook.ContactItem item, string newValue)
        {
            Outlook.UserProperty syncSessionIdProperty = item.UserProperties.Find("SyncSessionId", true);
            //If property not found then create
            if (syncSessionIdProperty == null)
            {
                // Stored as text so the session id can be compared as a string in
                // UpdateContactInSyvato.
                syncSessionIdProperty = item.UserProperties.Add("SyncSessionId", Outlook.OlUserPropertyType.olText, false, false);
            }

            //Check if a change is required
            string currVal = syncSessionIdProperty.Value.ToString();
            // Only a differing session id is written back.
            if (currVal != newValue)
            {
                syncSessionIdProperty.Value = newValue;
            }
        }

    }

    /// <summary>
    /// Item events for the contacts folder. Only edits are forwarded; add, remove and move are
    /// deliberately left empty.
    /// </summary>
    public class OutlookItemsEventsClassForContacts : AddinExpress.MSO.ADXOutlookItemsEvents
    {
        /// <summary>
        /// Switched on only for the duration of an event handler.
        /// </summary>
        private AddinExpress.Outlook.SecurityManager securityManager1 = new AddinExpress.Outlook.SecurityManager();

        // One-parameter constructor
        // - it is called when you add an event handler
        public OutlookItemsEventsClassForContacts(ADXAddinModule module)
            : base(module)
        {
        }

        /// <summary>
        /// ProcessItemAdd to Overtake the default AddItem Event 
        /// Do not put code in this event
        /// </summary>
        /// <param name="item">in parameter</param>
        public override void ProcessItemAdd(object item)
        {
            //Do not put any code in this function
        }

        /// <summary>
        /// ProcessItemChange
        /// </summary>
        /// <param name="item">in parameter</param>
        public override void ProcessItemChange(object item)
        {
            //Disable security for OOM Warnings
            securityManager1.DisableOOMWarnings = true;

            // The finally block restores OOM warnings even when the update throws. Exceptions are
            // not caught here.
            try
            {
                //Cast as Outlook.ContactItem type - to support only contact synchronization
                Outlook.ContactItem contact = item as Outlook.ContactItem;

                //Update only if the item is contact
                if (contact != null)
                {
                    Outlook.UserProperty syncWithSyvatoProperty = contact.UserProperties.Find("SyncWithSyvato", true);
                    // A contact without the flag passes this check. UpdateContactInSyvato still
                    // only acts when the flag exists and is true.
                    if (syncWithSyvatoProperty == null || syncWithSyvatoProperty.Value.ToString().ToLower() == "true")
                    { 
                        //Update in Syvato
                        Contact.UpdateContactInSyvato(contact, string.Empty);
                    }
                }
            }
            finally
            {
                //Enable security
                securityManager1.DisableOOMWarnings = false;
            }
        }

        /// <summary>
        /// ProcessItemRemove Event
        /// </summary>
        public override void ProcessItemRemove()
        {
            //Do not put any code in this function
        }

        /// <summary>
        /// ProcessBeforeFolderMove Event
        /// </summary>
        /// <param name="moveTo">in parameter</param>
        /// <param name="e">in parameter</param>
        public override void ProcessBeforeFolderMove(object moveTo, ADXCancelEventArgs e)
        {

        }

        /// <summary>
        /// ProcessBeforeItemMove Event
        /// </summary>
        /// <param name="item">in parameter</param>
        /// <param name="moveTo">in parameter</param>
        /// <param name="e">in parameter</param>
        public override void ProcessBeforeItemMove(object item, object moveTo, ADXCancelEventArgs e)
        {
            
        }
    }
}
