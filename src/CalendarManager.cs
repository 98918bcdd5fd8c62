using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AddinExpress.Outlook;
using AddinExpress.MSO;
using Syvato.Client.Core;
using Syvato.Client.Outlook;
using System.IO;       

namespace GalvaTia
{
    /// <summary>
    /// Static helpers that keep Outlook appointments and Syvato calendar events in step. An
    /// appointment is linked through three user properties: SyvatoItemId holds the Syvato id,
    /// SyncWithSyvato is the opt-in flag, and SyncSessionId holds the session that last wrote the
    /// item.
    /// </summary>
    internal class Calendar
    {
        /// <summary>
        /// Save the new Outlook appointments to Syvato
        /// </summary>
        /// <param name="outlookAppoinmentList">New appoinments in Outlook</param>
        public static void SaveNewOutlookAppoinmentToSyvato(List<Outlook.AppointmentItem> outlookAppoinmentList)
        {
            // A null list does nothing.
            if (outlookAppoinmentList != null)
            {
                //Iterate through the appoinment list
                foreach (Outlook.AppointmentItem appoinmentItem in outlookAppoinmentList)
                {
                    //Convert Outlook appoinment to Syvato Calendar
                    Syvato.Client.Outlook.OutlookService.Calendar syvatoCalendar = Syvato.Client.Outlook.CalendarSynchronizer.Calendar.OutlookAppointmentToSyvatoCalendarEvent(appoinmentItem);
                    //Save the appoinment to Syvato
                    int syvatoId = Syvato.Client.Outlook.CalendarSynchronizer.CalendarService.SaveNewOutlookAppoinmentToSyvato(Syvato.Client.Outlook.GlobalVariables.Settings.Username,
                                                                                                                                    Syvato.Client.Outlook.GlobalVariables.Settings.Password,
                                                                                                                                    syvatoCalendar);
                    // An id of 0 means the event was not stored. The appointment then gets no id
                    // property and no attachments are uploaded.
                    if (syvatoId != 0)
                    {
                        //Update Outlook appoinment with the new Syvato ID
                        //Set Outlook appoinment to contain syvatoEventID userproperty
                        SetAppoinmentSyvatoIDUserProperty(appoinmentItem, syvatoId);
                        // The id is saved onto the item before the attachments are uploaded. If an
                        // upload fails, the appointment stays linked to the new Syvato event.
                        appoinmentItem.Save();

                        //Save the appoinment attachment to Syvato
                        Outlook.Attachments outlookAttachments = appoinmentItem.Attachments;

                        if (outlookAttachments != null)
                        {
                            // Outlook collections are 1-based, so the loop runs from 1 up to and
                            // including Count.
                            for (int i = 1; i <= outlookAttachments.Count; i++)
                            {
                                Outlook.Attachment outlookAttachment = outlookAttachments.Item(i);
                                Syvato.Client.Outlook.Common.Common.SaveOutlookAttachmentToSyvato(syvatoId, outlookAttachment);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Synchronize outloook appoinment and the appoinment in Syvato
        /// 
        /// Function usage: 
        /// 1. Synchronize during manual sync, Outlook item updated
        /// 2. File Save occur
        /// </summary>
        /// <param name="appoinmentItem">Outlook appoinment</param>
        /// <param name="syncSessionId">Value of sync session id</param>
        public static void UpdateAppointmentInSyvato(Outlook.AppointmentItem appoinmentItem, string syncSessionId)
        {
            //Check if the appoinment exists
            if (appoinmentItem != null)
            {
                //Check if the appoinment is syncronized
                Outlook.UserProperty syncWithSyvatoProperty = appoinmentItem.UserProperties.Find("SyncWithSyvato", true);
                Outlook.UserProperty syvatoIdProperty = appoinmentItem.UserProperties.Find("SyvatoItemId", true);
                Outlook.UserProperty syncSessionIdProperty = appoinmentItem.UserProperties.Find("SyncSessionId", true);
                //If already synced
                if (syncWithSyvatoProperty != null && syvatoIdProperty != null)
                {
                    bool sync = false;

                    // Decides whether to push. With no session id passed (e.g. on a file save),
                    // the item is always pushed. With a session id, the item is skipped only when
                    // it already carries that same session id. Changes written into Outlook by the
                    // current sync session are therefore not sent straight back to Syvato.
                    if (string.IsNullOrEmpty(syncSessionId))
                    {
                        sync = true;
                    }
                    else
                    {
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

                    // Both conditions must hold. The flag is compared as lower-case text, so a
                    // yes/no value that prints as "True" counts as enabled.
                    if (sync && syncWithSyvatoProperty.Value.ToString().ToLower() == "true")
                    {
                        //Convert to Syvato
                        Syvato.Client.Outlook.OutlookService.Calendar syvatoCalendarEvent = Syvato.Client.Outlook.CalendarSynchronizer.Calendar.OutlookAppointmentToSyvatoCalendarEvent(appoinmentItem);
                        //Set the Syvato Id
                        syvatoCalendarEvent.Id = syvatoIdProperty.Value.ToIntSafe(0);

                        // ToIntSafe gives 0 for a missing or unparsable id. Only a positive id
                        // reaches the server.
                        if (syvatoCalendarEvent.Id > 0)
                        {
                            Syvato.Client.Outlook.CalendarSynchronizer.CalendarService.UpdateOutlookAppoinmentToSyvato(GlobalVariables.Settings.Username,
                                                                                                                         GlobalVariables.Settings.Password,
                                                                                                                         syvatoCalendarEvent);

                            //Update Attachment to Syvato server
                            UpdateAppoinmentAttachmentToSyvato(appoinmentItem, GlobalVariables.Settings, syvatoCalendarEvent.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Apply Syvato appoinments to Outlook
        /// </summary>
        /// <param name="syvatoAppoinments">Syvato Appoinments</param>
        /// <param name="outlookAppoinments">Outlook Appoinments</param>
        /// <param name="outlookApp">Outlook Application</param>
        public static void AddOrUpdateSyvatoAppoinmentToOutLook(System.Data.DataTable syvatoAppointments, List<Outlook.AppointmentItem> outlookAppointments, Outlook._Application outlookApp, string syncSessionId)
        {
            if (syvatoAppointments == null || syvatoAppointments.Rows == null || syvatoAppointments.Rows.Count < 1)
            {
                return;
            }

            //Flag to track if there'll be a need to add a new item to Outlook
            bool alreadyExists = false;

            //Iterate through the Syvato appoinments table
            foreach (System.Data.DataRow row in syvatoAppointments.Rows)
            {
                // Reset for every Syvato row so one match does not suppress additions for the rows
                // after it.
                alreadyExists = false;

                //Compare Syvato Appoinments with Outlook Appoinments to check if the Syvato appointment needs to be added or updated into Outlook Appointments
                foreach (Outlook.AppointmentItem appointmentItem in outlookAppointments)
                {
                    Outlook.UserProperty syvatoIdUserProperty = appointmentItem.UserProperties.Find("SyvatoItemId", true);

                    if (syvatoIdUserProperty != null)
                    {
                        // The match compares the text form of the stored id with calendar_id, so
                        // both sides must print the same, e.g. 42 and "42".
                        if (syvatoIdUserProperty.Value.ToString() == row["calendar_id"].ToString())
                        {
                            // The row is treated as matched even when no update follows. The
                            // Outlook copy is overwritten only when Syvato's edit_time is newer
                            // than the item's last modification. A missing edit_time reads as
                            // DateTime.MinValue and never triggers an update.
                            alreadyExists = true; //Appointment exists in Outlook
                            //Check if the Outlook Appointment is already in sync with Syvato appoinments (Perform Updates if Syvato appoinment is changed)
                            if (appointmentItem.LastModificationTime < row["edit_time"].ToDateTimeSafe(DateTime.MinValue))
                            {
                                //Set SyncSessionId
                                SetAppointmentSyncSessionId(appointmentItem, syncSessionId);

                                //Update changes in Outlook
                                SaveSyvatoAppoinmentToOutlook(row, appointmentItem, false);
                            }
                            // The first Outlook item carrying this id wins. Any later item with
                            // the same id is not examined for this row.
                            break;
                        }
                    }
                }

                //If Syvato appointment doesn't already exists in Outlook - perform addition of new appointment in Outlook
                if (!alreadyExists)
                {
                    // Without an application object, rows missing from Outlook are skipped
                    // silently rather than created.
                    if (outlookApp != null)
                    {
                        // The as-cast yields null if the created item is not an appointment.
                        // Nothing is then written for that row.
                        Outlook.AppointmentItem appointmentItem = outlookApp.CreateItem(Outlook.OlItemType.olAppointmentItem) as Outlook.AppointmentItem;
                        if (appointmentItem != null)
                        {
                            //Set SyncSessionId
                            SetAppointmentSyncSessionId(appointmentItem, syncSessionId);

                            //Copying to Outlook Appointment
                            SaveSyvatoAppoinmentToOutlook(row, appointmentItem, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save the Syvato appoinment to Outlook
        /// </summary>
        /// <param name="row">DataRow</param>
        /// <param name="oAppointment">Outlook Appoinment</param>
        public static void SaveSyvatoAppoinmentToOutlook(System.Data.DataRow row, Outlook.AppointmentItem oAppointment, bool isNew)
        {
            try
            {
                /***************Setting the field of Outlook appointment using the values of the field of Syvato appointment row***************/
                oAppointment.Body = row["description"].ToString();
                oAppointment.Subject = row["title"].ToString();

                oAppointment.Location = row["location"].ToString();

                // A missing or unparsable is_private value falls back to normal sensitivity.
                oAppointment.Sensitivity = row["is_private"].ToBoolSafe(false) ? Outlook.OlSensitivity.olPrivate : Outlook.OlSensitivity.olNormal;

                // Direct casts: a DBNull or non-date value throws here. The catch below logs it
                // and rethrows it wrapped, so no later field is applied and the item is not saved.
                DateTime startDate = (DateTime)row["start_date"];
                DateTime endDate = (DateTime)row["end_date"];

                // Swaps the dates so that start never follows end. For example, start 10:00 and
                // end 09:00 become start 09:00 and end 10:00.
                if (startDate > endDate)
                {
                    DateTime temp = endDate;
                    endDate = startDate;
                    startDate = temp;
                }

                // check if this is a recurring appointment
                // dayinterval > 0 - interval days
                // weekinterval > 0 - interval weeks
                // monthinterval > 0 - interval monts
                // yearinterval > 0 - interval years
                // weekday - day of week (1 - monday, 7 - sunday)
                // monthday - day number in month
                // month - month number
                // times - count of repeats (if 0 - repeat till date)
                // till_date - repeat till date (if times > 0 - ignore the field)

                SetCalendarRecurrance(row, ref oAppointment, startDate, endDate);

                // If a recurrence pattern was applied, the times go onto the pattern. Otherwise
                // they go onto the single occurrence's Start and End.
                if (oAppointment.IsRecurring)
                {
                    oAppointment.GetRecurrencePattern().StartTime = startDate;
                    oAppointment.GetRecurrencePattern().EndTime = endDate;
                }
                else
                {
                    oAppointment.Start = startDate;
                    oAppointment.End = endDate;
                }
                
                //If it is a new Syvato Appointment then add additional properties
                if (isNew)
                {
                    //Set Syvato appointment ID
                    SetAppoinmentSyvatoIDUserProperty(oAppointment, row["calendar_id"].ToIntSafe(0));

                    //Setting the SyncWithSyvato custom property
                    SetAppointmentSyncUserProperty(oAppointment, true);

                    ///////////Writing for Attachments/////////
                    AddAttachmentsToNewOutlookAppoinment(row, oAppointment);
                }
                //Else see if the contact needs to be updated
                else
                {
                    // An existing item only has its attachments reconciled. The id and sync flag
                    // set at creation are left as they are.
                    UpdateAttachmentsToOutlookAppoinment(row, oAppointment);
                }

                // The one Save comes last. If anything above throws, none of these field changes
                // are persisted by this method.
                oAppointment.Save();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new Syvato.Client.Outlook.Exceptions.SyvatoException("Exception From SyvatoAppoinmentToOutLook ", ex);
            }
        }

        /// <summary>
        /// Place UserProperty:SyvatoItemId in Appointment to track Syvato Appoinment ID
        /// </summary>
        /// <param name="outlookAppItem"></param>
        /// <param name="_syvatoEventID"></param>
        public static void SetAppoinmentSyvatoIDUserProperty(Outlook.AppointmentItem appoinmentItem, int syvatoId)
        {
            //Find SyvatoItemId property
            Outlook.UserProperty syvatoIdProperty = appoinmentItem.UserProperties.Find("SyvatoItemId", true);
            //If SyvatoItemID property not found then create
            if (syvatoIdProperty == null)
            {
                syvatoIdProperty = appoinmentItem.UserProperties.Add("SyvatoItemId", Outlook.OlUserPropertyType.olNumber, false, false);
            }

            //Check if a change is required for the ID property
            int currSyvatoId = syvatoIdProperty.Value.ToIntSafe(0);
            // Writes only when the value differs, so an unchanged id leaves the property
            // untouched. An unparsable current value reads as 0.
            if (currSyvatoId != syvatoId)
            {
                syvatoIdProperty.Value = syvatoId;
            }
        }

        /// <summary>
        /// Place UserProperty:SyncWithSyvato in Appointment to track if it is synced with Syvato
        /// </summary>
        /// <param name="oAppointment"></param>
        public static void SetAppointmentSyncUserProperty(Outlook.AppointmentItem appoinmentItem, bool newValue)
        {
            Outlook.UserProperty syncProperty = appoinmentItem.UserProperties.Find("SyncWithSyvato", true);

            //If property not found then create
            if (syncProperty == null)
            {
                syncProperty = appoinmentItem.UserProperties.Add("SyncWithSyvato", Outlook.OlUserPropertyType.olYesNo, false, false);
            }

            //Check if a change is required
            bool currVal = syncProperty.Value.ToBoolSafe(false);

            // Same rule as the id property: the flag is written only when it changes. An
            // unreadable current value counts as false.
            if (currVal != newValue)
            {
                syncProperty.Value = newValue;
            }
        }

        /// <summary>
        /// Place UserProperty:SyncSessionId in Appointment to track the Sync Session ID
        /// This is required to prevent item remove and add actions
        /// </summary>
        /// <param name="oAppointment"></param>
        public static void SetAppointmentSyncSessionId(Outlook.AppointmentItem appoinmentItem, string newValue)
        {
            Outlook.UserProperty syncSessionIdProperty = appoinmentItem.UserProperties.Find("SyncSessionId", true);

            //If property not found then create
            if (syncSessionIdProperty == null)
            {
                syncSessionIdProperty = appoinmentItem.UserProperties.Add("SyncSessionId", Outlook.OlUserPropertyType.olText, false, false);
            }

            //Check if a change is required
            string currVal = syncSessionIdProperty.Value.ToString();

            // Writes only when the stored text differs from the new session id.
            if (currVal != newValue)
            {
                syncSessionIdProperty.Value = newValue;
            }
        }

        /// <summary>
        /// Update attachments in Syvato server from Outlook
        /// </summary>
        /// <param name="appoinmentItem"></param>
        /// <param name="settings"></param>
        /// <param name="syvatoEventID"></param>
        public static void UpdateAppoinmentAttachmentToSyvato(Outlook.AppointmentItem appoinmentItem, ApplicationSettings settings, int syvatoEventID)
        {
            // Starts as an empty table so the comparison loop below still runs safely when no file
            // list comes back. The table is disposed in the finally block.
            System.Data.DataTable dataTable = new System.Data.DataTable();
            try
            {
                //Get Outlook Attachments
                List<Outlook.Attachment> outlookAttachments = Syvato.Client.Outlook.Common.Common.GetAllAttachments(appoinmentItem);

                //Get attachments of the item
                System.Data.DataSet dataSet = Syvato.Client.Outlook.Common.Common.GetItemFilesList(syvatoEventID);

                //If dataset contains files then get filenames into datatable
                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    // Only the first table of the returned set is used.
                    dataTable = dataSet.Tables[0];
                }

                //Check if there are any attachments
                if (outlookAttachments.Count > 0)
                {
                    //Flag to get late binding sync, if additional sync process is required
                    bool alreadyExists = false;
                    //Iterate the outlook attachments
                    foreach (Outlook.Attachment attachment in outlookAttachments)
                    {
                        // Attachments named "Untitled.msg" are never uploaded.
                        if (attachment.FileName != "Untitled.msg")
                        {
                            //Iterate through the dataset/syvato attachments
                            foreach (System.Data.DataRow row in dataTable.Rows)
                            {
                                //Check if Outlook attachment already exists in Syvato
                                if (row["file_name"].ToString() == attachment.FileName)
                                {
                                    // Attachments are matched by file name only. An Outlook file
                                    // whose name already exists in Syvato is not uploaded again,
                                    // even if its content differs.
                                    alreadyExists = true;
                                    break;
                                }
                            }

                            //Add attachment to Syvato
                            if (!alreadyExists)
                            {
                                Syvato.Client.Outlook.Common.Common.SaveOutlookAttachmentToSyvato(syvatoEventID, attachment);
                            }

                            // Cleared after each attachment so the next one is checked afresh.
                            alreadyExists = false;
                        }
                    }
                }
            }
            finally
            {
                if (dataTable != null)
                {
                    dataTable.Dispose();
                }
            }
        }

        /// <summary>
        /// Apply changes to Outlook attachments from the Syvato server
        /// </summary>
        /// <param name="row">Syvato Row</param>
        /// <param name="outlookAppointment">Outlook Message</param>        
        public static void UpdateAttachmentsToOutlookAppoinment(System.Data.DataRow row, Outlook.AppointmentItem oAppointment)
        {
            try
            {
                //Get attachments of the item
                System.Data.DataSet dataSet = Syvato.Client.Outlook.Common.Common.GetItemFilesList(row["calendar_id"].ToIntSafe(0));

                List<Outlook.Attachment> outlookAttachments = Syvato.Client.Outlook.Common.Common.GetAllAttachments(oAppointment);

                //Check if there are any attachments
                if (dataSet != null)
                {
                    if (dataSet.Tables.Count > 0)
                    {
                        System.Data.DataTable dataTable = dataSet.Tables[0];

                        // The position is passed into each attach call and replaced by the value
                        // that call returns.
                        int attachmentCount = 0;
                        //Flag to get late binding sync, if additional sync process is required
                        bool alreadyExists = false;

                        //Iterate the Syvato attachments
                        foreach (System.Data.DataRow attachment in dataTable.Rows)
                        {
                            alreadyExists = false;
                            // A Syvato file with the same name replaces the Outlook attachment:
                            // the old one is deleted and the server copy is attached. Outlook
                            // attachments with no Syvato counterpart are kept.
                            foreach (Outlook.Attachment outlookAttachment in outlookAttachments)
                            {
                                //Check if Syvato attachment already exists in Outlook
                                if (outlookAttachment.FileName == attachment["file_name"].ToString())
                                {
                                    //Include the outlook attachment flag
                                    alreadyExists = true;

                                    //Delete outlook item
                                    outlookAttachment.Delete();

                                    //Add attachment
                                    attachmentCount = Syvato.Client.Outlook.Common.Common.AttachFilesToOutlookItem(oAppointment, attachmentCount, attachment);

                                    //Refresh the files after delete and adding
                                    outlookAttachments = Syvato.Client.Outlook.Common.Common.GetAllAttachments(oAppointment);
                                    // The list is re-read after the delete and re-add so later
                                    // rows compare against current attachments. The break stops
                                    // iterating the old list, which still holds the deleted
                                    // attachment.
                                    break;
                                }
                            }
                            //If no outlook attachments found then add
                            if (!alreadyExists)
                            {
                                attachmentCount = Syvato.Client.Outlook.Common.Common.AttachFilesToOutlookItem(oAppointment, attachmentCount, attachment);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                // Failures are logged and rethrown wrapped, which aborts
                // SaveSyvatoAppoinmentToOutlook before its Save.
                throw new Syvato.Client.Outlook.Exceptions.SyvatoException("Exception From UpdateAttachmentsToOutlookTask ", ex);
            }
        }

        /// <summary>
        /// Append the Syvato Attachments to the Outlook item
        /// </summary>
        /// <param name="row">Syvato Row</param>
        /// <param name="oAppointment">Outlook Message</param>   
        public static void AddAttachmentsToNewOutlookAppoinment(System.Data.DataRow row, Outlook.AppointmentItem oAppointment)
        {
            //Get attachment for the task
            int syvatoCalendarId = row["calendar_id"].ToIntSafe(0);
            // An unparsable calendar_id becomes 0, and the file list is requested for id 0.
            System.Data.DataSet dataSet = Syvato.Client.Outlook.Common.Common.GetItemFilesList(syvatoCalendarId);

            //Check if there are any attachments
            if (dataSet != null)
            {
                if (dataSet.Tables.Count > 0)
                {

                    //Get the datatable from the result
                    System.Data.DataTable dataTable = dataSet.Tables[0];

                    // Incremented before each Add, so the first attachment goes at position 1, the
                    // second at 2, and so on.
                    int attachmentCount = 0;

                    //Start iterating though the row, pick each data and append to attachment
                    foreach (System.Data.DataRow attachment in dataTable.Rows)
                    {
                        //Variable will contain the file name
                        string fileName = string.Empty;

                        //Get byte[] of file
                        byte[] contents = null;

                        contents = Syvato.Client.Outlook.Common.Common.GetItemFile(syvatoCalendarId,
                                                                                     attachment["syvato_file_id"].ToIntSafe(0),
                                                                                     out fileName);

                        //If contents found then append to attachment
                        if (contents != null)
                        {
                            //Write the bytes of the file
                            string filePath = ApplicationSettings.TempDirectory + Path.DirectorySeparatorChar + Path.GetFileName(fileName);
                            // Path.GetFileName strips any directory part of the server-supplied
                            // name, so the temp file stays inside TempDirectory. For example,
                            // "a/b/report.pdf" is written as "report.pdf". The display name keeps
                            // the full name.
                            Syvato.Client.Outlook.Utilities.Util.WriteByteArrayToTempFile(contents, filePath);

                            //Prepare item for appending - IMP: Set proper options for the attachment
                            oAppointment.Attachments.Add(filePath,
                                                         Outlook.OlAttachmentType.olByValue, ++attachmentCount, fileName);

                            // An attachment added by value is a copy, so the temp file can be
                            // removed right after Add.
                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find and Set start, end and recurrence to appoinment
        /// </summary>
        /// <param name="row"></param>
        /// <param name="oAppointment"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public static void SetCalendarRecurrance(System.Data.DataRow row, ref Outlook.AppointmentItem oAppointment, DateTime startDate, DateTime endDate)
        {
            /*
             DataRow Fields
             * dayinterval > 0 - interval days
             * weekinterval > 0 - interval weeks
             * monthinterval > 0 - interval monts
             * yearinterval > 0 - interval years
             * weekday - day of week (1 - monday, 7 - sunday)
             * monthday - day number in month
             * month - month number
             * times - count of repeats (if 0 - repeat till date)
             * till_date - repeat till date (if times > 0 - ignore the field)
             */

            if (row == null || oAppointment == null)
            {
                // A null row or item leaves the appointment unchanged.
                return;
            }

            int dayInterval = row["dayinterval"].ToIntSafe(0);
            int weekInterval = row["weekinterval"].ToIntSafe(0);
            int monthInterval = row["monthinterval"].ToIntSafe(0);
            int yearInterval = row["yearinterval"].ToIntSafe(0);

            // At least one interval must be positive. Where several are, the first in the order
            // day, week, month, year is used and the rest are ignored.
            if (dayInterval > 0 || weekInterval > 0 || monthInterval > 0 || yearInterval > 0)
            {
                //Possibility of having a valid recurrence
                int weekDay = row["weekday"].ToIntSafe(0);
                int monthDay = row["monthday"].ToIntSafe(0);
                int month = row["month"].ToIntSafe(0);
                int times = row["times"].ToIntSafe(0);
                DateTime tillDate = row["till_date"].ToDateTimeSafe(DateTime.MinValue);

                // A recurrence needs either a positive count or a till_date after the start. With
                // times = 0 and no till_date, tillDate is MinValue and the item stays
                // non-recurring.
                if (times > 0 || tillDate > startDate)
                {
                    //Recur every n days
                    if (dayInterval > 0)
                    {
                        Outlook.RecurrencePattern recurrenceInfo = oAppointment.GetRecurrencePattern();

                        //It needs to be reocurring
                        recurrenceInfo.RecurrenceType = Outlook.OlRecurrenceType.olRecursDaily;
                        recurrenceInfo.Interval = dayInterval;

                        recurrenceInfo.StartTime = startDate;
                        recurrenceInfo.EndTime = endDate;

                        // Reaching here with times <= 0 means the guard above saw tillDate >
                        // startDate. The pattern then ends on that date instead of after a count.
                        if (times <= 0)
                        {
                            //Recur till date specified
                            recurrenceInfo.PatternEndDate = tillDate;
                        }
                        else
                        {
                            //Recur n number of times
                            recurrenceInfo.Occurrences = times;
                        }
                    }
                    //Recur every n weeks
                    else if (weekInterval > 0)
                    {
                        // weekday runs from 1 (Monday) to 7 (Sunday). Any other value leaves the
                        // item without a weekly pattern.
                        if (weekDay >= 1 && weekDay <= 7)
                        {
                            Outlook.RecurrencePattern recurrenceInfo = oAppointment.GetRecurrencePattern();

                            //It needs to be reocurring
                            recurrenceInfo.RecurrenceType = Outlook.OlRecurrenceType.olRecursWeekly;
                            recurrenceInfo.Interval = weekInterval;
                            recurrenceInfo.StartTime = startDate;
                            recurrenceInfo.EndTime = endDate;

                            switch (weekDay)
                            {
                                case 1:
                                    recurrenceInfo.DayOfWeekMask = Outlook.OlDaysOfWeek.olMonday;
                                    break;
                                case 2:
                                    recurrenceInfo.DayOfWeekMask = Outlook.OlDaysOfWeek.olTuesday;
                                    break;
                                case 3:
                                    recurrenceInfo.DayOfWeekMask = Outlook.OlDaysOfWeek.olWednesday;
                                    break;
                                case 4:
                                    recurrenceInfo.DayOfWeekMask = Outlook.OlDaysOfWeek.olThursday;
                                    break;
                                case 5:
                                    recurrenceInfo.DayOfWeekMask = Outlook.OlDaysOfWeek.olFriday;
                                    break;
                                case 6:
                                    recurrenceInfo.DayOfWeekMask = Outlook.OlDaysOfWeek.olSaturday;
                                    break;
                                case 7:
                                    recurrenceInfo.DayOfWeekMask = Outlook.OlDaysOfWeek.olSunday;
                                    break;
                            }

                            if (times <= 0)
                            {
                                //Recur till date specified
                                recurrenceInfo.PatternEndDate = tillDate;
                            }
                            else
                            {
                                //Recur n number of times
                                recurrenceInfo.Occurrences = times;
                            }
                        }
                    }
                    //Recur every n months
                    else if (monthInterval > 0)
                    {
                        // monthday must be 1–31. It is not checked against the length of any
                        // particular month.
                        if (monthDay >= 1 && monthDay <= 31)
                        {
                            Outlook.RecurrencePattern recurrenceInfo = oAppointment.GetRecurrencePattern();

                            //It needs to be reocurring
                            recurrenceInfo.RecurrenceType = Outlook.OlRecurrenceType.olRecursMonthly;
                            recurrenceInfo.Interval = monthInterval;
                            recurrenceInfo.StartTime = startDate;
                            recurrenceInfo.EndTime = endDate;
                            recurrenceInfo.DayOfMonth = monthDay;

                            if (times <= 0)
                            {
                                //Recur till date specified
                                recurrenceInfo.PatternEndDate = tillDate;
                            }
                            else
                            {
                                //Recur n number of times
                                recurrenceInfo.Occurrences = times;
                            }
                        }
                    }
                    //Recur every n years
                    else if (yearInterval > 0)
                    {
                        // A yearly pattern needs both a valid month (1–12) and a valid day (1–31).
                        // Otherwise no recurrence is set.
                        if (monthDay >= 1 && monthDay <= 31 && month >= 1 && month <= 12)
                        {
                            Outlook.RecurrencePattern recurrenceInfo = oAppointment.GetRecurrencePattern();

                            //It needs to be reocurring
                            recurrenceInfo.RecurrenceType = Outlook.OlRecurrenceType.olRecursYearly;
                            recurrenceInfo.Interval = yearInterval * 12; // Outlook counts a yearly interval in months
                            recurrenceInfo.StartTime = startDate;
                            recurrenceInfo.EndTime = endDate;
                            recurrenceInfo.MonthOfYear = month;
                            recurrenceInfo.DayOfMonth = monthDay;

                            if (times <= 0)
                            {
                                //Recur till date specified
                                recurrenceInfo.PatternEndDate = tillDate;
                            }
                            else
                            {
                                //Recur n number of times
                                recurrenceInfo.Occurrences = times;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Delete a appoinment from Syvato
        /// </summary>
        /// <param name="appointmentId">Id of the Appointment in Syvato to be deleted</param>
        public static void DeleteAppointmentFromSyvato(int appointmentId)
        {
            // Non-positive ids are ignored, so unlinked items are never sent for deletion.
            if (appointmentId > 0)
            {
                Syvato.Client.Outlook.CalendarSynchronizer.CalendarService.DeleteAppointment(appointmentId);
            }
        }
    }
}
