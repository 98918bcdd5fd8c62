/*
 * Process-wide static state shared by the client: lazily loaded application settings, the UI
 * culture derived from them, a resource manager for translated strings and two flags. Assigning
 * Settings or calling LoadSettingsFromRegistry stores the settings and then refreshes the UI
 * culture from their UiLangCode, so the culture always follows the most recently stored settings.
 * HandleMissingSettings uses the ConfigActive flag so its prompt and reload run only until the
 * flag is set. The message-box helpers swallow every exception, so reporting an error can never
 * throw back into the caller.
 */
using System;
using Syvato.Client.Core;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syvato.Client.Outlook
{
    internal class GlobalVariables
    {
        /// <summary>
        /// Culture used at startup and whenever the stored UiLangCode is not a valid culture name.
        /// </summary>
        private const string DEFAULT_LANG_CODE = "et-EE";

        private static ApplicationSettings m_settings;

        public static ApplicationSettings Settings
        {
            get
            {
                // The first read triggers a load; if loading throws, null is returned and
                // m_settings stays null, so the next read tries again.
                if (m_settings == null)
                {
                    try
                    {
                        LoadSettingsFromRegistry();
                    }
                    catch
                    {
                        return null;
                    }
                }
                return m_settings;
            }
            set
            {
                m_settings = value;

                // A null value leaves the current UI culture unchanged, because
                // InitUiLanguageBasedOnSettings ignores null settings.
                InitUiLanguageBasedOnSettings();
            }
        }

        public static bool DisableAutoUpdate
        {
            get { return m_disableAutoUpdate; }
            set { m_disableAutoUpdate = value; }
        }

        public static bool ConfigActive
        {
            get { return m_configActive; }
            set { m_configActive = value; }
        }

        public static System.Globalization.CultureInfo UiLanguage
        {
            get { return m_uiLanguage; }
            set { m_uiLanguage = value; }
        }

        public static ComponentResourceManager TranslationBuffer
        {
            get { return m_translationBuffer; }
            set { m_translationBuffer = value; }
        }

        //   ---- METHODS

        public static void HandleMissingSettings()
        {
            // Once ConfigActive is true, later calls do nothing, so the user sees the
            // missing-settings message at most once.
            if (!ConfigActive)
            {
                DisplayInformationMessage(TranslationBuffer.GetString("errmsgMissingSettings"));

                try
                {
                    Settings = Core.ApplicationSettings.GetSettings(true);
                }
                catch
                {
                    // If loading fails, empty settings are stored so that later reads of Settings
                    // return an object instead of null; going through the setter also re-runs the
                    // language initialisation.
                    Settings = new ApplicationSettings();
                }

                ConfigActive = true;
            }
        }

        public static void LoadSettingsFromRegistry()
        {
            // Exceptions from GetSettings propagate from here; the Settings getter is what catches
            // them.
            m_settings = ApplicationSettings.GetSettings();

            InitUiLanguageBasedOnSettings();
        }

        public static void InitUiLanguageBasedOnSettings()
        {
            // Null settings or an empty code keep the current culture; a name the CultureInfo
            // constructor rejects falls back to DEFAULT_LANG_CODE.
            if (m_settings != null)
            {
                if (!string.IsNullOrEmpty(m_settings.UiLangCode))
                {
                    try
                    {
                        m_uiLanguage = new System.Globalization.CultureInfo(m_settings.UiLangCode);
                    }
                    catch
                    {
                        m_uiLanguage = new System.Globalization.CultureInfo(DEFAULT_LANG_CODE);
                    }
                }
            }
        }

        public static void DisplayErrorMessage(string message)
        {
            try
            {
                // Null or empty messages show nothing.
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message, TranslationBuffer.GetString("appErrorMessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch
            {
            }
        }
     
        public static void DisplayInformationMessage(string message)
        {
            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message, TranslationBuffer.GetString("appTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch
            {
            }
        }

        public static void DisplayGeneralErrorMessage(Exception ex)
        {
            try
            {
                if (ex != null)
                {
                    // The translated prefix and ex.Message are joined with no separator in
                    // between.
                    DisplayErrorMessage(TranslationBuffer.GetString("errmsgGeneralError") + ex.Message);
                }
            }
            catch
            {
            }
        }

        private static bool m_disableAutoUpdate = false;
        private static bool m_configActive = false;
        private static System.Globalization.CultureInfo m_uiLanguage = new System.Globalization.CultureInfo(DEFAULT_LANG_CODE);

        /// <summary>
        /// GetString(name) on this manager resolves against the thread's current UI culture, not
        /// against UiLanguage.
        /// </summary>
        private static System.ComponentModel.ComponentResourceManager m_translationBuffer = new System.ComponentModel.ComponentResourceManager(typeof(GeneralResources));
    }
}
