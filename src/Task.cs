/*
 * Moves task data between Outlook task items and the Syvato service in both directions. The
 * Outlook-to-Syvato methods read an item's subject, body, dates, status and importance, turn
 * status and importance into the numeric codes the service uses, and call TaskService. The reverse
 * path reads DataRow columns and maps the same codes back onto Outlook enums. Three user
 * properties on each item tie the sides together: SyvatoItemId holds the service's task id,
 * SyncWithSyvato gates whether edits are sent, and SyncSessionId marks the sync run that last
 * wrote the item so UpdateTaskInSyvato can skip sending it back. Attachments are copied by file
 * name after the task fields, and most failures are logged and rethrown wrapped in
 * SyvatoException.
 */
using Common = Syvato.Client.Outlook.Common;

namespace GalvaTia
{
    using Syvato.Client.Core;
    using Syvato.Client.Outlook;
    using Syvato.Client.Outlook.Exceptions;
    using Syvato.Client.Outlook.TasksSynchronizer;
    using Syvato.Client.Outlook.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using Outlook = global::Outlook;
    /// <summary>
    /// All members are static and the class has no fields, so every call works only on its
    /// arguments and the item's user properties.
    /// </summary>
    public class Task
    {
        #region Outlook Task to Syvato

        /// <summary>
        /// Saves the new outlook task to syvato.
        /// </summary>
        /// <param name="outlookTaskList">The outlook task list.</param>
        public static void SaveNewOutlookTaskToSyvato(List<Outlook.TaskItem> outlookTaskList)
        {
            // A single try wraps the whole loop, so an exception on one item ends processing of
            // the items after it; the error is logged and rethrown as SyvatoException with the
            // original as the inner exception.
            try
            {
                foreach (Outlook.TaskItem taskItem in outlookTaskList)
                {
                    string description = taskItem.Body;
                    string subject = taskItem.Subject;
                    DateTime startDate = taskItem.StartDate;
                    DateTime toDoDate = taskItem.DueDate;
                    // Both codes start at 0 and stay 0 when the item's status or importance
                    // matches none of the branches below; that 0 is passed to the service as it
                    // is.
                    int itemSyvatoTodoStatus = 0;
                    int itemSyvatoTodoImportance = 0;
                    // Set Status to Complete 
                    if (taskItem.Status == Outlook.OlTaskStatus.olTaskComplete)
                    {
                        itemSyvatoTodoStatus = 85;
                    }
                    // Set Status to Deferred
                    else if (taskItem.Status == Outlook.OlTaskStatus.olTaskDeferred)
                    {
                        itemSyvatoTodoStatus = 84;
                    }
                    // Set Status to InProgress
                    else if (taskItem.Status == Outlook.OlTaskStatus.olTaskInProgress)
                    {
                        itemSyvatoTodoStatus = 83;
                    }
                    // Set Status to NotStarted
                    else if (taskItem.Status == Outlook.OlTaskStatus.olTaskNotStarted)
                    {
                        itemSyvatoTodoStatus = 87;
                    }
                    // Set Status to Waiting
                    else if (taskItem.Status == Outlook.OlTaskStatus.olTaskWaiting)
                    {
                        itemSyvatoTodoStatus = 86;
                    }
                    // Set Importance to Low
                    if (taskItem.Importance == Outlook.OlImportance.olImportanceLow)
                    {
                        itemSyvatoTodoImportance = 88;
                    }
                    // Set Importance to Normal
                    else if (taskItem.Importance == Outlook.OlImportance.olImportanceNormal)
                    {
                        itemSyvatoTodoImportance = 89;
                    }
                    // Set Importance to High
                    else if (taskItem.Importance == Outlook.OlImportance.olImportanceHigh)
                    {
                        itemSyvatoTodoImportance = 90;
                    }
                    // The service returns the new task's id; a result of 0 is treated as nothing
                    // created, so the item gets no SyvatoItemId and none of its attachments are
                    // sent.
                    int taskID = TaskService.SaveNewOutlookTaskToSyvato(description, subject,
                        startDate, toDoDate, itemSyvatoTodoStatus, itemSyvatoTodoImportance);
                    // Only SyvatoItemId is set here, not SyncWithSyvato, and UpdateTaskInSyvato
                    // sends later edits only when both properties exist on the item.
                    if (taskID != 0)
                    {
                        // Set UserProperty SyvatoItemID to Newly Saved Syvato Item ID.
                        SetTaskSyvatoIDUserProperty(taskItem, taskID);
                        // The save stores the new SyvatoItemId on the item, so later lookups
                        // through UserProperties.Find can link it to the Syvato task.
                        taskItem.Save();

                        #region ADD ATTACHMENTS TO NEW SYVATO TASK

                        Outlook.Attachments attachments = taskItem.Attachments;
                        if (attachments != null)
                        {
                            // Outlook collections are 1-based, so j runs from 1 up to and
                            // including Count.
                            for (int j = 1; j <= attachments.Count; j++)
                            {
                                Outlook.Attachment attachedFile = attachments.Item(j);
                                // Each attachment is uploaded on its own under the id just
                                // returned, so the task must exist in Syvato before this loop
                                // runs.
                                Common.Common.SaveOutlookAttachmentToSyvato(taskID, attachedFile);
                            }
                        }
                        #endregion
                    }
                } 
            }
            catch (Exception ex)
            {
                // Logging happens before the rethrow, so the error is recorded even if the caller
                // swallows the SyvatoException.
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From SaveNewOutlookTaskToSyvato ", ex);
            }
        }

        /// <summary>
        /// Updates the task in syvato.
        /// </summary>
        /// <param name="taskItem">The task item.</param>
        /// <param name="syncSessionId">The sync session id.</param>
        public static void UpdateTaskInSyvato(Outlook.TaskItem taskItem, string syncSessionId)
        {
            // ID exists only if the item already sent to Syvato.
            if (taskItem != null)
            {
                // Find returns null when the item has no such property, and each of the three
                // lookups is null-checked before its value is read.
                Outlook.UserProperty objUserpropertySync = taskItem.UserProperties.Find("SyncWithSyvato", true);
                // Get the Syvato Item ID
                Outlook.UserProperty objUserPropertyItemID = taskItem.UserProperties.Find("SyvatoItemId", true);
                Outlook.UserProperty objUserPropertySyncSessionID =
                    taskItem.UserProperties.Find("SyncSessionId", true);
                // An item missing either SyncWithSyvato or SyvatoItemId, such as one never sent to
                // Syvato, is skipped without error.
                if (objUserpropertySync != null && objUserPropertyItemID != null)
                {
                    // An empty syncSessionId, which the item change handler passes, always sends;
                    // otherwise the item is sent unless its SyncSessionId equals the given one.
                    // Example: AddOrUpdateSyvatoTasksToOutlook stamps "S1" on an item it writes,
                    // so a later call with "S1" skips that item, while a call with "S2" or with an
                    // empty string sends it.
                    bool sendThisTask = false;
                    if (string.IsNullOrEmpty(syncSessionId))
                    {
                        sendThisTask = true;
                    }
                    else if (objUserPropertySyncSessionID == null)
                    {
                        sendThisTask = true;
                    }
                    else
                    {
                        string strSyncSessionID = objUserPropertySyncSessionID.Value.ToString();
                        if (syncSessionId != strSyncSessionID)
                        {
                            sendThisTask = true;
                        }
                    }
                    if (sendThisTask)
                    {
                        // The flag is compared as lower-case text, so a Yes/No value of true
                        // converts to "True" and matches; false or any other value stops the
                        // update here.
                        if (objUserpropertySync.Value.ToString().ToLower() == "true")
                        {
                            string description = taskItem.Body;
                            string subject = taskItem.Subject;
                            DateTime startDate = taskItem.StartDate;
                            DateTime dueDate = taskItem.DueDate;

                            int itemSyvatoTodoStatus = 0;
                            int itemSyvatoTodoImportance = 0;
                            // Set Status to Complete 
                            if (taskItem.Status == Outlook.OlTaskStatus.olTaskComplete)
                            {
                                itemSyvatoTodoStatus = 85;
                            }
                            // Set Status to Deferred
                            else if (taskItem.Status == Outlook.OlTaskStatus.olTaskDeferred)
                            {
                                itemSyvatoTodoStatus = 84;
                            }
                            // Set Status to InProgress
                            else if (taskItem.Status == Outlook.OlTaskStatus.olTaskInProgress)
                            {
                                itemSyvatoTodoStatus = 83;
                            }
                            // Set Status to NotStarted
                            else if (taskItem.Status == Outlook.OlTaskStatus.olTaskNotStarted)
                            {
                                itemSyvatoTodoStatus = 87;
                            }
                            // Set Status to Waiting
                            else if (taskItem.Status == Outlook.OlTaskStatus.olTaskWaiting)
                            {
                                itemSyvatoTodoStatus = 86;
                            }

                            // Set Importance to Low
                            if (taskItem.Importance == Outlook.OlImportance.olImportanceLow)
                            {
                                itemSyvatoTodoImportance = 88;
                            }
                            // Set Importance to Normal
                            else if (taskItem.Importance == Outlook.OlImportance.olImportanceNormal)
                            {
                                itemSyvatoTodoImportance = 89;
                            }
                            // Set Importance to High
                            else if (taskItem.Importance == Outlook.OlImportance.olImportanceHigh)
                            {
                                itemSyvatoTodoImportance = 90;
                            }
                            // The stored SyvatoItemId is converted to int and tells TaskService
                            // which existing Syvato task to overwrite with these fields.
                            int itemSyvatoTaskID = Convert.ToInt32(objUserPropertyItemID.Value);
                            TaskService.UpdateOutlookTaskToSyvato(description, subject, startDate, dueDate,
                                itemSyvatoTodoStatus, itemSyvatoTodoImportance, itemSyvatoTaskID);
                            #region UPDATE ATTACHMENTS IN SYVATO
                            // Attachments are handled after the task fields; only Outlook
                            // attachments whose file names are not already on the Syvato task are
                            // uploaded.
                            UpdateTaskAttachmentToSyvato(taskItem, GlobalVariables.Settings, itemSyvatoTaskID);
                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds new or updates syvato tasks to Outlook.
        /// </summary>
        /// <param name="syvatoTasks">The syvato tasks.</param>
        /// <param name="outlookTasks">The outlook tasks.</param>
        /// <param name="outlookApp">The outlook app.</param>
        /// <param name="syncSessionId">The sync session id.</param>
        public static void AddOrUpdateSyvatoTasksToOutlook(DataTable syvatoTasks, List<Outlook.TaskItem> outlookTasks,
            Outlook._Application outlookApp, string syncSessionId)
        {
            // A null or empty table makes this a no-op; when rows exist, outlookTasks must be
            // non-null because it is iterated for every row.
            if (syvatoTasks != null && syvatoTasks.Rows != null && syvatoTasks.Rows.Count > 0)
            {
                bool taskExists = false;
                if (syvatoTasks != null && syvatoTasks.Rows != null)
                {
                    // For each row the Outlook items are searched one by one for a matching
                    // SyvatoItemId, so the work grows with rows times items, and the first match
                    // ends the search.
                    foreach (DataRow row in syvatoTasks.Rows)
                    {
                        taskExists = false;
                        foreach (Outlook.TaskItem taskItem in outlookTasks)
                        {
                            Outlook.UserProperty objUserPropertyItemID =
                                taskItem.UserProperties.Find("SyvatoItemId", true);
                            if (objUserPropertyItemID != null)
                            {
                                // Ids are compared as text: the property value's ToString must
                                // equal the task_id column's ToString.
                                if (objUserPropertyItemID.Value.ToString() == row["task_id"].ToString())
                                {
                                    taskExists = true;

                                    // An existing item is overwritten only when the row's
                                    // edit_time is later than the item's LastModificationTime;
                                    // edit_time is converted with DateTime.MinValue as the
                                    // fallback argument. Example: item modified at 10:00 and row
                                    // edited at 10:05 gives an update, while a row edited at 09:55
                                    // leaves the item alone.
                                    if (taskItem.LastModificationTime  < CommonMethods.ToDateTimeSafe(row["edit_time"], DateTime.MinValue))
                                    {
                                        // The session id is stamped before the save, so a later
                                        // UpdateTaskInSyvato call with this same session id treats
                                        // the item as written by this run and does not send it
                                        // back.
                                        SetTaskSyncSessionId(taskItem, syncSessionId);
                                        SaveSyvatoTaskToOutlook(row, taskItem, false);
                                    }
                                    break;
                                }
                            }
                        }
                        // Rows with no matching item become new Outlook tasks; if outlookApp is
                        // null such rows are skipped without notice. New items here get no
                        // SyncSessionId.
                        if (taskExists == false)
                        {
                            if (outlookApp != null)
                            {
                                // CreateItem is cast with as, so a result that is not a TaskItem
                                // is skipped rather than throwing.
                                Outlook.TaskItem taskItem =
                                    outlookApp.CreateItem(Outlook.OlItemType.olTaskItem) as Outlook.TaskItem;
                                if (taskItem != null)
                                {
                                    SaveSyvatoTaskToOutlook(row, taskItem, true);
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Saves the syvato task to outlook.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="oTask">The outlook task.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        public static void SaveSyvatoTaskToOutlook(DataRow row, Outlook.TaskItem oTask, bool isNew)
        {
            try
            {
                // All fields are set first and the item is saved once at the end. Empty date
                // columns leave the item's current dates untouched; non-empty ones go through
                // ToDateTimeSafe with DateTime.MinValue as the fallback argument.
                oTask.Body = row["description"].ToString();
                if (!string.IsNullOrEmpty(row["planned_start_date"].ToString()))
                {
                    oTask.StartDate = CommonMethods.ToDateTimeSafe(row["planned_start_date"], DateTime.MinValue);
                }
                if (!string.IsNullOrEmpty(row["todo_due_date"].ToString()))
                {
                    oTask.DueDate = CommonMethods.ToDateTimeSafe(row["todo_due_date"], DateTime.MinValue);
                }
                oTask.Subject = row["title"].ToString();
                if (!string.IsNullOrEmpty(row["todo_priority_id"].ToString()))
                {
                    // Priority text other than 88, 89 or 90 leaves Importance as it was.
                    if (row["todo_priority_id"].ToString() == "88")
                    { oTask.Importance = Outlook.OlImportance.olImportanceLow; }
                    else if (row["todo_priority_id"].ToString() == "89")
                    { oTask.Importance = Outlook.OlImportance.olImportanceNormal; }
                    else if (row["todo_priority_id"].ToString() == "90")
                    { oTask.Importance = Outlook.OlImportance.olImportanceHigh; }
                }
                if (!string.IsNullOrEmpty(row["todo_status_id"].ToString()))
                {
                    // Status codes are matched as text; any code not listed here leaves Status
                    // unchanged.
                    if (row["todo_status_id"].ToString() == "87")
                    { oTask.Status = Outlook.OlTaskStatus.olTaskNotStarted; }
                    else if (row["todo_status_id"].ToString() == "85")
                    { oTask.Status = Outlook.OlTaskStatus.olTaskComplete; }
                    else if (row["todo_status_id"].ToString() == "83")
                    { oTask.Status = Outlook.OlTaskStatus.olTaskInProgress; }
                    else if (row["todo_status_id"].ToString() == "86")
                    { oTask.Status = Outlook.OlTaskStatus.olTaskWaiting; }
                    else if (row["todo_status_id"].ToString() == "84")
                    { oTask.Status = Outlook.OlTaskStatus.olTaskDeferred; }
                }

                // New items are linked before their first save: SyvatoItemId comes from task_id
                // and SyncWithSyvato is set to true, so later edits in Outlook are sent to Syvato.
                // A task_id that Convert.ToInt32 cannot parse throws and is wrapped below.
                if (isNew)
                {
                    SetTaskSyvatoIDUserProperty(oTask, Convert.ToInt32(row["task_id"].ToString()));
                    SetTaskSyncUserProperty(oTask, true);
                    #region ADD ATTACHMENTS TO NEW OUTLOOK TASK
                    AddAttachmentsToNewOutlookTask(row, oTask);
                    #endregion
                }
                else
                {
                    #region UPDATE ATTACHMENTS TO OUTLOOK TASK
                    // Existing items keep their user properties; only their attachments are
                    // reconciled with the Syvato file list.
                    UpdateAttachmentsToOutlookTask(row, oTask);
                    #endregion
                }
                // One Save stores the fields, the user properties and the attachment changes made
                // above together.
                oTask.Save();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From SyvatoTaskToOutLook ", ex);
            }
        }

        /// <summary>
        /// Sets the task syvato ID user property.
        /// </summary>
        /// <param name="taskItem">The task item.</param>
        /// <param name="syvatoTaskID">The syvato task ID.</param>
        public static void SetTaskSyvatoIDUserProperty(Outlook.TaskItem taskItem, int syvatoTaskID)
        {
            try
            {
                // The existing SyvatoItemId property is reused, or a number-typed one is added.
                // This method does not save the item, so the caller must call Save for the value
                // to persist.
                Outlook.UserProperty objUserProperty =
                    taskItem.UserProperties.Find("SyvatoItemId", true);
                if (objUserProperty == null)
                {
                    objUserProperty = taskItem.UserProperties.Add("SyvatoItemId",
                        Outlook.OlUserPropertyType.olNumber, false, false);
                }
                // Overwrites any earlier id, so calling it twice with different ids leaves only
                // the last one.
                objUserProperty.Value = syvatoTaskID;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From SetTaskSyvatoIDUserProperty ", ex);
            }
        }

        /// <summary>
        /// Sets the task sync user property.
        /// </summary>
        /// <param name="taskItem">The task item.</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        public static void SetTaskSyncUserProperty(Outlook.TaskItem taskItem, bool newValue)
        {
            // Same find-or-add pattern with a Yes/No property, but errors here are not caught or
            // wrapped.
            Outlook.UserProperty objUserProperty =
                taskItem.UserProperties.Find("SyncWithSyvato", true);
            if (objUserProperty == null)
            {
                objUserProperty = taskItem.UserProperties.Add("SyncWithSyvato",
                    Outlook.OlUserPropertyType.olYesNo, false, false);
            }
            // The current value is read with false as the fallback argument, and the property is
            // written only when it differs from newValue.
            bool currentFlag = CommonMethods.ToBoolSafe(objUserProperty.Value, false);
            if (currentFlag != newValue)
            {
                objUserProperty.Value = newValue;
            }
        }

        /// <summary>
        /// Sets the task sync session id.
        /// </summary>
        /// <param name="taskItem">The task item.</param>
        /// <param name="newValue">The new value.</param>
        public static void SetTaskSyncSessionId(Outlook.TaskItem taskItem, string newValue)
        {
            // Find-or-add with a text property; as with the other setters, the item is not saved
            // here.
            Outlook.UserProperty objUserProperty =
                taskItem.UserProperties.Find("SyncSessionId", true);
            if (objUserProperty == null)
            {
                objUserProperty = taskItem.UserProperties.Add("SyncSessionId",
                    Outlook.OlUserPropertyType.olText, false, false);
            }
            // The value is written only when its text differs from newValue, so repeated calls
            // with the same session id change nothing.
            string currentValue = objUserProperty.Value.ToString();
            if (currentValue != newValue)
            {
                objUserProperty.Value = newValue;
            }
        }

        /// <summary>
        /// Adds the attachments to new outlook task.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="oTask">The outlook task.</param>
        private static void AddAttachmentsToNewOutlookTask(DataRow row, Outlook.TaskItem oTask)
        {
            try
            {
                // task_id is converted with 0 as the fallback argument and used both to list the
                // files and to download each one.
                int iTaskID = CommonMethods.ToIntSafe(row["task_id"], 0);
                DataSet itemFiles = Common.Common.GetItemFilesList(iTaskID);
                if (itemFiles != null)
                {
                    if (itemFiles.Tables.Count > 0)
                    {
                        // Add file names to Item (Task)
                        DataTable files = itemFiles.Tables[0];
                        // cnt counts only files whose bytes came back and is passed as the
                        // Position argument of Attachments.Add, so positions run 1, 2, 3 in
                        // download order even when some downloads return null.
                        int cnt = 0;
                        foreach (DataRow fileRow in files.Rows)
                        {
                            string fileName = string.Empty;
                            byte[] fileData = null;
                            // GetItemFile returns the bytes and reports the file name through the
                            // out parameter; a null result skips that file without error.
                            fileData = Common.Common.GetItemFile(iTaskID, 
                                CommonMethods.ToIntSafe(fileRow["syvato_file_id"], 0),
                                out fileName);
                            if (fileData != null)
                            {
                                cnt++;
                                // Path.GetFileName keeps only the last part of the returned name,
                                // so the temporary file is always placed directly in the temp
                                // directory.
                                string fullFileName = ApplicationSettings.TempDirectory + Path.DirectorySeparatorChar +
                                                      Path.GetFileName(fileName);
                                Util.WriteByteArrayToTempFile(fileData, fullFileName);
                                // The attachment is added by value, which copies the file into the
                                // item, so the temporary file is deleted right after.
                                oTask.Attachments.Add(fullFileName, Outlook.OlAttachmentType.olByValue, cnt, fileName);
                                // Delete File
                                if (File.Exists(fullFileName))
                                {
                                    File.Delete(fullFileName);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From AddAttachmentsToNewOutlookTask ", ex);
            }
        }

        /// <summary>
        /// Updates the task attachment to syvato.
        /// </summary>
        /// <param name="taskItem">The task item.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="syvatoTaskID">The syvato task ID.</param>
        public static void UpdateTaskAttachmentToSyvato(Outlook.TaskItem taskItem, ApplicationSettings settings,
            int syvatoTaskID)
        {
            if (taskItem != null)
            {
                if (settings != null)
                {
                    // An empty table is created first so the matching loop below has no rows to
                    // scan when the service returns no files, and the finally block disposes
                    // whichever table syvatoFiles ends up holding.
                    DataTable syvatoFiles = new DataTable();
                    try
                    {
                        List<Outlook.Attachment> outlookAttachments = Common.Common.GetAllAttachments(taskItem);

                        DataSet outData = Common.Common.GetItemFilesList(syvatoTaskID);
                        // Only a first table with at least one row replaces the empty one.
                        if (outData != null && outData.Tables[0].Rows.Count > 0)
                        {
                            syvatoFiles = outData.Tables[0];
                        }

                        if (outlookAttachments.Count > 0)
                        {
                            bool isFound = false;
                            // Matching is by exact file name. Example: Syvato holds a.pdf while
                            // Outlook holds a.pdf and b.docx, so only b.docx is uploaded.
                            foreach (Outlook.Attachment attachedFile in outlookAttachments)
                            {
                                // Check if attachment is in the Syvato item list
                                foreach (DataRow row in syvatoFiles.Rows)
                                {
                                    // Set flag to true if found
                                    if (row["file_name"].ToString() == attachedFile.FileName)
                                    {
                                        isFound = true;
                                        break;
                                    }
                                }
                                // If not found, add to list of attachments for an item
                                if (!isFound)
                                {
                                    // Uploads use the existing Syvato task id, so new files are
                                    // added to that task rather than creating a new one.
                                    Common.Common.SaveOutlookAttachmentToSyvato(syvatoTaskID, attachedFile);
                                }
                                // Reset flag
                                isFound = false;
                            }
                        }
                    }
                    finally
                    {
                        if (syvatoFiles != null)
                        {
                            syvatoFiles.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the attachments of the outlook task.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="oTask">The outlook task.</param>
        public static void UpdateAttachmentsToOutlookTask(DataRow row, Outlook.TaskItem oTask)
        {
            try
            {
                // This is the reverse of UpdateTaskAttachmentToSyvato: a Syvato file whose name
                // matches an Outlook attachment replaces it, other Syvato files are added, and
                // Outlook attachments with no Syvato counterpart are left in place.
                DataSet itemFiles = Common.Common.GetItemFilesList(CommonMethods.ToIntSafe(row["task_id"], 0));
                List<Outlook.Attachment> outlookAttachments = Common.Common.GetAllAttachments(oTask);


                if (itemFiles != null)
                {
                    if (itemFiles.Tables.Count > 0)
                    {
                        // Add file names to Item (Task)
                        DataTable files = itemFiles.Tables[0];
                        // cnt is passed into each AttachFilesToOutlookItem call and replaced by
                        // its return value, so every attach continues from the previous one.
                        int cnt = 0;
                        bool isFound = false;
                        foreach (DataRow fileRow in files.Rows)
                        {
                            // Look for the Syvato document in outlook attachments
                            foreach (Outlook.Attachment oAttachment in outlookAttachments)
                            {
                                if (oAttachment.FileName == fileRow["file_name"].ToString())
                                {
                                    isFound = true;
                                    // Delete previous attachment and save the new one
                                    oAttachment.Delete();
                                    // After the delete, the new file is attached and the
                                    // attachment list is fetched again, so later rows are compared
                                    // against the item's current attachments; break then leaves
                                    // the loop over the old list.
                                    cnt = Common.Common.AttachFilesToOutlookItem(oTask, cnt, fileRow);
                                    // Refresh outlook attachments
                                    outlookAttachments = Common.Common.GetAllAttachments(oTask);
                                    break;
                                }
                            }
                            // no match found for the syvato attached file in outlook item
                            if (!isFound)
                            {
                                // Files with no name match in Outlook are added using the same
                                // running cnt.
                                cnt = Common.Common.AttachFilesToOutlookItem(oTask, cnt, fileRow);
                            }
                            // reset flag
                            isFound = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown wrapped, which SaveSyvatoTaskToOutlook catches
                // and wraps once more.
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From UpdateAttachmentsToOutlookTask ", ex);
            }
        }


        #endregion

        #region Outlook Task delete from Syvato

        /// <summary>
        /// Deletes the task from syvato.
        /// </summary>
        /// <param name="taskId">The task id.</param>
        public static void DeleteTaskFromSyvato(int taskId)
        {
            // Ids of zero or below are ignored, so no service call is made for items that were
            // never given a Syvato id.
            if (taskId > 0)
            {
                TaskService.DeleteTask(taskId);
            }
        }
        #endregion
    }
}
