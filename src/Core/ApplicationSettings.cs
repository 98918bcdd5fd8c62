/*
 * Loads and stores the Outlook client's settings as string values under one key in the current
 * user's registry hive. GetSettings starts from the constructor defaults and overwrites each one
 * that has a stored value, so a partly filled key still gives a complete object. When the key is
 * absent, GetSettings either returns null or writes the defaults, sync dates included, and returns
 * them. SaveSyncDates writes the sync dates on their own, so callers can update them without
 * rewriting the credentials. The certificate flag is only read here and takes effect once
 * DisableCertificateValidationIfRequested is called.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using Microsoft.Win32;

namespace Syvato.Client.Core
{
    /// <summary>
    /// Settings of the Outlook client, kept in the current user's registry
    /// (HKCU\Software\Syvato\OutlookClient), one string value per property.
    /// </summary>
    public class ApplicationSettings
    {
        private const string RegistryKeyName = @"Software\Syvato\OutlookClient";

        /// <summary>
        /// Has no public accessor: only GetSettings fills it, from the registry, and only
        /// DisableCertificateValidationIfRequested reads it.
        /// </summary>
        private bool disableCertificateValidation;

        public string Username { get; set; }
        public string Password { get; set; }
        public string ServerUrl { get; set; }
        public string ServiceUrl { get; set; }
        public string ServiceUrlAD { get; set; }
        public int AuthenticationMode { get; set; }
        public bool UseInternetExplorerProxySettings { get; set; }
        public string UiLangCode { get; set; }
        public DateTime OutlookLastCalendarSync { get; set; }
        public DateTime OutlookLastTaskSync { get; set; }
        public DateTime OutlookLastContactSync { get; set; }

        public ApplicationSettings()
        {
            Username = string.Empty;
            Password = string.Empty;
            ServerUrl = string.Empty;
            ServiceUrl = Syvato.Client.Outlook.Properties.Settings.Default.GalvaTia_OutlookService_Reminder;
            ServiceUrlAD = string.Empty;
            UiLangCode = string.Empty;
            // DateTime.MinValue stands for never synchronized; ReadDate also returns it when a
            // stored date is missing or cannot be parsed.
            OutlookLastCalendarSync = DateTime.MinValue;
            OutlookLastTaskSync = DateTime.MinValue;
            OutlookLastContactSync = DateTime.MinValue;
        }

        /// <summary>
        /// Folder for temporary files (attachments on their way, downloaded files, the log).
        /// </summary>
        public static string TempDirectory
        {
            get
            {
                // The folder is checked and created on every read of the property, so callers such
                // as the log writer get an existing folder even after it has been deleted.
                string directory = Path.Combine(Path.GetTempPath(), "GalvaTia");
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                return directory;
            }
        }

        /// <summary>
        /// Reads the settings from the registry; null when they have never been stored.
        /// </summary>
        public static ApplicationSettings GetSettings()
        {
            return GetSettings(false);
        }

        /// <summary>
        /// Reads the settings from the registry; when they are missing and createMissing is set,
        /// stores the default settings and returns them.
        /// </summary>
        public static ApplicationSettings GetSettings(bool createMissing)
        {
            ApplicationSettings settings = new ApplicationSettings();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyName))
            {
                if (key != null)
                {
                    // Each value missing from the key keeps the default the constructor set.
                    settings.Username = Read(key, "Username", settings.Username);
                    settings.Password = Read(key, "Password", settings.Password);
                    settings.ServerUrl = Read(key, "ServerUrl", settings.ServerUrl);
                    settings.ServiceUrl = Read(key, "ServiceUrl", settings.ServiceUrl);
                    settings.ServiceUrlAD = Read(key, "ServiceUrlAD", settings.ServiceUrlAD);
                    // Numbers and flags are read with null as fallback so that the Safe
                    // conversions supply the default; a stored "abc", for example, gives
                    // AuthenticationMode 0.
                    settings.AuthenticationMode = Read(key, "AuthenticationMode", null).ToIntSafe(0);
                    // Read turns any registry type into text, so a DWORD 1 becomes "1", which
                    // Convert.ToBoolean rejects, giving false; only "True" or "False" in any case
                    // count, which matches what bool.ToString writes below.
                    settings.UseInternetExplorerProxySettings = Read(key, "UseInternetExplorerProxySettings", null).ToBoolSafe(false);
                    settings.disableCertificateValidation = Read(key, "DisableCertificateValidation", null).ToBoolSafe(false);
                    settings.UiLangCode = Read(key, "UiLangCode", settings.UiLangCode);
                    settings.OutlookLastCalendarSync = ReadDate(key, "OutlookLastCalendarSync");
                    settings.OutlookLastTaskSync = ReadDate(key, "OutlookLastTaskSync");
                    settings.OutlookLastContactSync = ReadDate(key, "OutlookLastContactSync");
                    return settings;
                }
            }
            if (!createMissing)
            {
                return null;
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
            {
                key.SetValue("Username", settings.Username);
                key.SetValue("Password", settings.Password);
                key.SetValue("ServerUrl", settings.ServerUrl);
                key.SetValue("ServiceUrl", settings.ServiceUrl);
                key.SetValue("ServiceUrlAD", settings.ServiceUrlAD);
                key.SetValue("AuthenticationMode", settings.AuthenticationMode.ToString(CultureInfo.InvariantCulture));
                key.SetValue("UseInternetExplorerProxySettings", settings.UseInternetExplorerProxySettings.ToString());
                key.SetValue("DisableCertificateValidation", settings.disableCertificateValidation.ToString());
                key.SetValue("UiLangCode", settings.UiLangCode);
            }
            // The MinValue dates are written in round-trip form so that later reads parse them
            // back.
            settings.SaveSyncDates();
            return settings;
        }

        /// <summary>
        /// Stores the dates of the last calendar, task and contact synchronization.
        /// </summary>
        public void SaveSyncDates()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
            {
                // The "o" pattern together with RoundtripKind in ReadDate keeps the DateTimeKind,
                // so a UTC time comes back as UTC instead of being shifted to local time.
                key.SetValue("OutlookLastCalendarSync", OutlookLastCalendarSync.ToString("o", CultureInfo.InvariantCulture));
                key.SetValue("OutlookLastTaskSync", OutlookLastTaskSync.ToString("o", CultureInfo.InvariantCulture));
                key.SetValue("OutlookLastContactSync", OutlookLastContactSync.ToString("o", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Accepts any server certificate, but only when the settings ask for it.
        /// </summary>
        public void DisableCertificateValidationIfRequested()
        {
            if (disableCertificateValidation)
            {
                // The callback is set on the process-wide ServicePointManager, so it applies to
                // every later HTTPS request in the process; nothing in this class puts the
                // previous callback back.
                ServicePointManager.ServerCertificateValidationCallback = delegate { return true; };
            }
        }

        private static string Read(RegistryKey key, string name, string defaultValue)
        {
            object value = key.GetValue(name);
            return value != null ? value.ToString() : defaultValue;
        }

        private static DateTime ReadDate(RegistryKey key, string name)
        {
            DateTime date;
            // A missing value passes null to TryParse, which returns false, so the result is
            // MinValue.
            if (DateTime.TryParse(Read(key, name, null), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
            {
                return date;
            }
            return DateTime.MinValue;
        }
    }
}
