/*
 * Tests registry persistence in ApplicationSettings, the safe conversion helpers, Outlook's
 * empty-date handling and item URL composition, all without starting an add-in session. Registry
 * state is reset through AddinSession.ClearSettings, and the static GlobalVariables.Settings is
 * restored in a finally block.
 */
using System;
using Syvato.Client.Core;
using Syvato.Client.Outlook;
using Xunit;

namespace GalvaTia.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SettingsAreNullWithoutKeyAndCreatedWithDefaultsOnRequest()
        {
            AddinSession.ClearSettings();
            // With no registry key, GetSettings() returns null; only GetSettings(true) creates the
            // key with defaults.
            Assert.Null(ApplicationSettings.GetSettings());

            ApplicationSettings created = ApplicationSettings.GetSettings(true);
            Assert.Equal(Syvato.Client.Outlook.Properties.Settings.Default.GalvaTia_OutlookService_Reminder, created.ServiceUrl);
            Assert.Equal(DateTime.MinValue, created.OutlookLastTaskSync);
            // A later read without the create flag still finds the key, which shows that creation
            // wrote it to the registry.
            Assert.Equal(created.ServiceUrl, ApplicationSettings.GetSettings().ServiceUrl);
        }

        [Fact]
        public void SyncDatesAreSavedAndReadBack()
        {
            AddinSession.ClearSettings();
            ApplicationSettings settings = ApplicationSettings.GetSettings(true);
            // The 123 milliseconds are part of the value, so the equality checks below require the
            // saved dates to keep them.
            settings.OutlookLastCalendarSync = new DateTime(2026, 12, 1, 10, 15, 30, 123);
            settings.OutlookLastTaskSync = new DateTime(2026, 12, 2, 8, 0, 0);
            settings.OutlookLastContactSync = new DateTime(2026, 12, 3, 23, 59, 59);
            settings.SaveSyncDates();

            ApplicationSettings read = ApplicationSettings.GetSettings();
            Assert.Equal(settings.OutlookLastCalendarSync, read.OutlookLastCalendarSync);
            Assert.Equal(settings.OutlookLastTaskSync, read.OutlookLastTaskSync);
            Assert.Equal(settings.OutlookLastContactSync, read.OutlookLastContactSync);
        }

        [Fact]
        public void ConversionsFallBackToTheDefaultForMissingOrUnparsableValues()
        {
            Assert.Equal(42, "42".ToIntSafe(0));
            Assert.Equal(7, CommonMethods.ToIntSafe(7L, 0));
            Assert.Equal(-1, DBNull.Value.ToIntSafe(-1));
            Assert.Equal(-1, CommonMethods.ToIntSafe(null, -1));
            // "12abc" gives the default rather than a partial 12.
            Assert.Equal(-1, "12abc".ToIntSafe(-1));

            Assert.True("True".ToBoolSafe(false));
            Assert.True(CommonMethods.ToBoolSafe("yes", true));
            Assert.False(DBNull.Value.ToBoolSafe(false));

            DateTime fallback = new DateTime(2000, 1, 1);
            DateTime date = new DateTime(2026, 12, 10, 14, 0, 0);
            Assert.Equal(date, ((object)date).ToDateTimeSafe(fallback));
            Assert.Equal(fallback, "no date".ToDateTimeSafe(fallback));
            Assert.Equal(fallback, DBNull.Value.ToDateTimeSafe(fallback));
        }

        [Fact]
        public void OutlooksNoneDateBecomesMinValue()
        {
            // 1 January 4501 is the date Outlook stores for "none".
            Assert.Equal(DateTime.MinValue, CommonMethods.FixOutlookEmptyDate(new DateTime(4501, 1, 1)));
            DateTime date = new DateTime(2026, 12, 10, 9, 30, 0);
            Assert.Equal(date, CommonMethods.FixOutlookEmptyDate(date));
        }

        [Fact]
        public void ItemUrlsStartAtTheSyvatoWebAddress()
        {
            // With this ServerUrl, ComposeURL(5, 7) must give "?type=7&itm=5", so the second
            // argument becomes type and the first becomes itm.
            GlobalVariables.Settings = new ApplicationSettings { ServerUrl = "https://syvato.example/main.aspx" };
            try
            {
                Assert.Equal("https://syvato.example/main.aspx?type=7&itm=5", RemoteEdit.ComposeURL(5, 7));
            }
            finally
            {
                // Reset so that other tests do not see this ServerUrl.
                GlobalVariables.Settings = null;
            }
        }
    }
}
