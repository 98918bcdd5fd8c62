/*
 * Static wrappers around the Reminder web-service proxy that fetch, create, update and delete
 * Syvato calendar events. Every call builds a fresh proxy through Common.GetWebServiceProxyObject
 * and forwards its arguments unchanged. On failure, the fetch logs and wraps the error in
 * SyvatoException, save and update log and rethrow the original exception, and delete neither
 * catches nor logs.
 */
using System;
using System.Data;
using Syvato.Client.Outlook.OutlookService;
using Syvato.Client.Outlook.Exceptions;
using Syvato.Client.Core;

namespace Syvato.Client.Outlook.CalendarSynchronizer
{
    public class CalendarService
    {
        /// <summary>
        /// Returns the DataSet the service builds, passing lastSyncDate through exactly as given.
        /// </summary>
        public static DataSet GetCalendarItemsForOutLookSyncronization(string userName, string pwdHash, DateTime lastSyncDate )
        {
            try
            {              
                Reminder service = Common.Common.GetWebServiceProxyObject();
                return service.GetCalendarItemsForOutlookSynchronization( userName, pwdHash, lastSyncDate );
            }
            catch (Exception ex)
            {                
                CommonMethods.LogError(ex);
                // The original exception is kept as the inner exception, so callers catching
                // SyvatoException can still inspect it.
                throw new SyvatoException("Exception From GetCalendarItemsForOutLookSyncronization ", ex);
            }
        }

        public static int SaveNewOutlookAppoinmentToSyvato(string username, string pwdHash, Syvato.Client.Outlook.OutlookService.Calendar calendarEvent)
        {
            try
            {
                Reminder service = Common.Common.GetWebServiceProxyObject();
                // Returns whatever integer the service reports for the saved appointment.
                return service.SaveNewOutlookAppoinmentToSyvato(username, pwdHash, calendarEvent);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                // The bare throw rethrows after logging and keeps the original stack trace.
                throw;
            }
        }

        public static void UpdateOutlookAppoinmentToSyvato(string username, string pwdHash, Syvato.Client.Outlook.OutlookService.Calendar calendarEvent)
        {
            try
            {
                Reminder service = Common.Common.GetWebServiceProxyObject();
                service.UpdateOutlookAppoinmentToSyvato(username, pwdHash, calendarEvent);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw;
            }
        }

        public static void DeleteAppointment(int appointmentId)
        {
            // Ids of zero or below are skipped without any service call or error.
            if(appointmentId > 0)
            {
                Reminder service = Common.Common.GetWebServiceProxyObject();
                // Credentials come from GlobalVariables.Settings rather than from parameters,
                // unlike the other methods here.
                service.DeleteCalendarEvent( GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, appointmentId );
            }            
        }
    }
}
