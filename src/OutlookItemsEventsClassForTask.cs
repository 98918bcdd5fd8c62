namespace GalvaTia
{
    using Syvato.Client.Core;
    using System;
    using AddinExpress.MSO;
    using AddinExpress.Outlook;
    using Outlook = global::Outlook;

    /// <summary>
    /// Handling Outlook Events; fires when task events occur in Outlook
    /// </summary>
    public class OutlookItemsEventsClassForTask : ADXOutlookItemsEvents
    {
        /// <summary>
        /// One SecurityManager per handler instance, switched on only while a handler runs.
        /// </summary>
        SecurityManager securityManager1 = new SecurityManager();
        public OutlookItemsEventsClassForTask(ADXAddinModule module) : base(module)
        { 
        }

        #region Event Methods

        /// <summary>
        /// Processes the item add.
        /// </summary>
        /// <param name="item">The item.</param>
        public override void ProcessItemAdd(object item)
        {
        }

        /// <summary>
        /// Processes the item change.
        /// </summary>
        /// <param name="item">The item.</param>
        public override void ProcessItemChange(object item)
        {
            // Reset in finally so warnings are not left disabled when the sync call throws.
            securityManager1.DisableOOMWarnings = true;
            try
            {
                Outlook.TaskItem otask = item as Outlook.TaskItem;
                if (otask != null)
                {
                    // A missing SyncWithSyvato passes this check. UpdateTaskInSyvato itself still
                    // skips tasks lacking that property or SyvatoItemId.
                    Outlook.UserProperty userpropertySync =
                        otask.UserProperties.Find("SyncWithSyvato", true);
                    // This user property is set to true by default.
                    if (userpropertySync == null || userpropertySync.Value.ToString().ToLower() == "true")
                    {
                        // An empty session id makes UpdateTaskInSyvato send regardless of the
                        // task's SyncSessionId.
                        Task.UpdateTaskInSyvato(otask, string.Empty);
                    }
                }
            }
            finally
            {
                securityManager1.DisableOOMWarnings = false;
            }
        }

        /// <summary>
        /// Processes the item remove.
        /// </summary>
        public override void ProcessItemRemove()
        {
            securityManager1.DisableOOMWarnings = true;
            try
            {
                // The removed item is not passed to this handler, so it deletes the ids held in
                // AddinModule.selectedItemIdList. A failed delete is logged and the loop continues
                // with the next id.
                if (AddinModule.selectedItemIdList != null)
                {
                    for (int i = 0; i < AddinModule.selectedItemIdList.Count; i++)
                    {
                        try
                        {
                            Task.DeleteTaskFromSyvato(AddinModule.selectedItemIdList[i]);
                        }
                        catch (Exception ex)
                        {
                            CommonMethods.LogError(ex);
                        }
                    }
                }
            }
            finally
            {
                securityManager1.DisableOOMWarnings = false;
            }
        }


        /// <summary>
        /// Processes the before folder move.
        /// </summary>
        /// <param name="moveTo">The move to.</param>
        /// <param name="e">The AddinExpress.MSO.ADXCancelEventArgs instance containing the event data.</param>
        public override void ProcessBeforeFolderMove(object moveTo, ADXCancelEventArgs e)
        {
        }

        /// <summary>
        /// Processes the before item move.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="moveTo">The move to.</param>
        /// <param name="e">The AddinExpress.MSO.ADXCancelEventArgs instance containing the event data.</param>
        public override void ProcessBeforeItemMove(object item, object moveTo, ADXCancelEventArgs e)
        {
        }
        #endregion

    }
}
