using System;
using System.Windows.Forms;
using AddinExpress.Outlook;
using AddinExpress.MSO;
using Syvato.Client.Core;
using Syvato.Client.Outlook;
using Syvato.Client.Outlook.OutlookService;

namespace GalvaTia
{
    /// <summary>
    /// Item events for the calendar folder. Edits and removals are forwarded, while add and move
    /// are left empty.
    /// </summary>
    public class OutlookItemsEventsForCalendar : AddinExpress.MSO.ADXOutlookItemsEvents
    {
        private SecurityManager securityManager1 = new SecurityManager();
        
        public OutlookItemsEventsForCalendar(ADXAddinModule module)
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
        }

        /// <summary>
        /// ProcessItemChange Event
        /// </summary>
        /// <param name="item">in parameter</param>
        public override void ProcessItemChange(object item)
        {
            //Disable security for OOM Warnings
            securityManager1.DisableOOMWarnings = true;

            try
            {
                //Cast as Outlook.AppointmentItem type - to support only Calendar synchronization
                Outlook.AppointmentItem appoinmentItem = item as Outlook.AppointmentItem;
                //Update only if calendar
                if (appoinmentItem != null)
                {
                    Outlook.UserProperty syncWithSyvatoProperty = appoinmentItem.UserProperties.Find("SyncWithSyvato", true);
                    // An appointment without the flag passes this check as well as one flagged
                    // true.
                    if(syncWithSyvatoProperty == null || syncWithSyvatoProperty.Value.ToString().ToLower() == "true")
                    {                        
                        //Update in Syvato
                        Calendar.UpdateAppointmentInSyvato(appoinmentItem, string.Empty);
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
            //Disable security for OOM Warnings
            securityManager1.DisableOOMWarnings = true;

            // The finally block restores OOM warnings whether or not any delete fails.
            try
            {
                //Remove the item in Syvato also
                if (AddinModule.selectedItemIdList != null)
                {
                    // The remove event carries no item, so the ids to delete come from
                    // AddinModule.selectedItemIdList.
                    for (int i = 0; i < AddinModule.selectedItemIdList.Count; i++)
                    {
                        //Delete each Appointment corresponding to SyvatoId in ids
                        if (AddinModule.selectedItemIdList[i] > 0)
                        {
                            // Each delete has its own try, so one failure is logged and the
                            // remaining ids are still processed.
                            try
                            {
                                Calendar.DeleteAppointmentFromSyvato(AddinModule.selectedItemIdList[i]);
                            }
                            catch (Exception ex)
                            {
                                CommonMethods.LogError(ex);
                            }
                        }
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
