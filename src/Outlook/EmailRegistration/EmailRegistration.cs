/*
 * Static wrappers over the OutlookService.Reminder web service used to register Outlook emails.
 * Each call creates a proxy through Common.GetWebServiceProxyObject and passes the username and
 * password from GlobalVariables.Settings. The first two methods log failures and rethrow them as
 * SyvatoException; the others let service exceptions propagate unchanged.
 */
using System;
using Syvato.Client.Outlook.Common;
using Syvato.Client.Core;
using System.Data;
using Syvato.Client.Outlook.Exceptions;

namespace Syvato.Client.Outlook.EmailRegistration
{
    public class EmailRegistrationService
    {
        /// <summary>
        /// This method is used for getting all profiles that are used to register emails.
        /// </summary>
        public static DataSet GetProfilesForRegistration()
        {
            try
            {
                OutlookService.Reminder service = Common.Common.GetWebServiceProxyObject();
                return service.GetEmailRegistrationProfiles(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                // Callers see a SyvatoException that wraps the original exception.
                throw new SyvatoException("Exception From GetProfilesForRegistration ", ex);
            }
        }

        /// <summary>
        /// Returns the int from AddEmailToSyvato unchanged. Note that the service call takes
        /// senderEmail before subject, unlike this method's parameter order.
        /// </summary>
        public static int ProcessEmail(int profileId, bool processAttachment, string subject, string htmlBody, string header, string to, string cc, string bcc, string senderEmail)
        {
            try
            {
                OutlookService.Reminder service = Common.Common.GetWebServiceProxyObject();
                return service.AddEmailToSyvato(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, profileId, processAttachment, senderEmail, subject, htmlBody, header, to, cc, bcc);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From GetProfilesForRegistration ", ex);
            }
        }

        /// <summary>
        /// Always returns 0; whatever AddEmailAttachment returns is not used.
        /// </summary>
        public static int ProcessEmailAttachment(byte[] data, string fileName, int emailId)
        {
            OutlookService.Reminder service = Common.Common.GetWebServiceProxyObject();
            service.AddEmailAttachment(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, data, fileName, emailId);
            return 0;
        }

        /// <summary>
        /// The folder id returned by the service is passed to RemoteEdit.OpenSyvatoForEmail before
        /// it is returned, so registration opens that item as a side effect.
        /// </summary>
        public static string RegisterEmail(int profileId, int emailId)
        {
            OutlookService.Reminder service = Common.Common.GetWebServiceProxyObject();
            string folderId = service.RegisterEmail(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, profileId, emailId);
            RemoteEdit.OpenSyvatoForEmail(emailId, profileId,folderId);
            return folderId;
        }

        public static bool IsEmailRegistered(int emailId)
        {
            OutlookService.Reminder service = Common.Common.GetWebServiceProxyObject();
            return service.IsEmailRegistered(GlobalVariables.Settings.Username, GlobalVariables.Settings.Password, emailId);
        }
    }
}
