/*
 * Wraps the remote reminder web service for task, approval and delegation synchronization. Each
 * method builds a fresh proxy through Common.GetWebServiceProxyObject and sends the username and
 * password read from GlobalVariables.Settings at call time, so a credential change applies on the
 * next call. Task start and end dates pass through CommonMethods.FixOutlookEmptyDate before
 * sending. Most methods log a failure and rethrow it wrapped in SyvatoException, with the method
 * name in the message and the original as inner exception; the delegation fetch and the delete
 * differ, as noted at each.
 */
using System;
using Syvato.Client.Outlook.Exceptions;
using System.Windows.Forms;
using Syvato.Client.Core;
using System.Data;
namespace Syvato.Client.Outlook.TasksSynchronizer
{
    /// <summary>
    /// Holds no state; every member is static.
    /// </summary>
    public class TaskService
    {
        /// <summary>
        /// Returns whatever integer the service's AddOutlookTaskToSyvato call yields for the new
        /// task.
        /// </summary>
        public static int SaveNewOutlookTaskToSyvato(string description, string title, DateTime startDate, DateTime endDate, int taskStatus, int taskPriority)
        {
            try
            {
                OutlookService.Reminder objService= Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();

                return objService.AddOutlookTaskToSyvato(GlobalVariables.Settings.Username,GlobalVariables.Settings.Password,description,title,
                                        CommonMethods.FixOutlookEmptyDate(startDate), CommonMethods.FixOutlookEmptyDate(endDate), taskStatus, taskPriority);
            }
            catch (Exception ex)
            {
                // Logging happens before wrapping, so the original exception is recorded even if a
                // caller discards the wrapper.
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From SaveNewOutlookTaskToSyvato ",ex);
            }
        }

        /// <summary>
        /// lastSyncDate is sent unchanged, unlike the task dates in the save and update calls,
        /// which go through FixOutlookEmptyDate.
        /// </summary>
        public static DataSet GetTaskForOutLookSyncronization(DateTime lastSyncDate)
        {
            try
            {
                OutlookService.Reminder objService= Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
                return objService.GetTaskForOutlookSynchronization(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, lastSyncDate);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetTaskForOutLookSyncronization ", ex);
            }
        }

        /// <summary>
        /// The existing task is identified by taskId; nothing is returned, so success is known only
        /// by the absence of an exception.
        /// </summary>
        public static void UpdateOutlookTaskToSyvato(string description, string title, DateTime startDate, DateTime endDate, int taskStatus, int taskPriority, int taskId)
        {
            try
            {
                OutlookService.Reminder objService= Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
                objService.UpdateOutlookTaskToSyvato(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, description, title, CommonMethods.FixOutlookEmptyDate(startDate), CommonMethods.FixOutlookEmptyDate(endDate), taskStatus, taskPriority, taskId);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From UpdateOutlookTaskToSyvato ", ex);
            }
        }

        public static DataSet GetDelegateForOutLookSyncronization()
        {
            try
            {
                OutlookService.Reminder objService= Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
                return objService.GetAllDelegationForOutlookSync(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                // A bare throw rethrows the original exception with its stack, so callers see the
                // proxy or service exception itself, not SyvatoException.
                throw;
            }
        }

        public static DataSet GetApprovalStatus()
        {
            try
            {
                OutlookService.Reminder objService= Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
                return objService.GetProcessState(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetApprovalStatus ", ex);
            }
        }

        /// <summary>
        /// The service's boolean answer is passed back as is; a false reply is not an error, only
        /// exceptions are wrapped.
        /// </summary>
        public static bool ApproveTask(int processTaskId, int statusId, string comment)
        {
            try
            {
                OutlookService.Reminder objService= Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
                return objService.ApproveTask(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, processTaskId, statusId, comment);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From ApproveTask ", ex);
            }
        }

        public static bool MarkTaskAsDone(int taskId)
        {
            try
            {
                OutlookService.Reminder objService= Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
                return objService.MarkTaskAsDone(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, taskId);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From MarkTaskAsDone ", ex);
            }
        }

        /// <summary>
        /// Has no try block, so a failure here is neither logged nor wrapped and reaches the caller
        /// exactly as thrown.
        /// </summary>
        public static void DeleteTask(int taskId)
        {
            OutlookService.Reminder objService= Syvato.Client.Outlook.Common.Common.GetWebServiceProxyObject();
            objService.DeleteTask(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, taskId);
        }
    }
}
