/*
 * Static helpers: an error log appended in the client's temp folder, a mapping of Outlook's
 * year-4501 empty date to DateTime.MinValue, and extension conversions that return a given default
 * instead of throwing.
 */
using System;
using System.Globalization;
using System.IO;

namespace Syvato.Client.Core
{
    public static class CommonMethods
    {
        private static readonly DateTime OutlookEmptyDate = new DateTime(4501, 1, 1);

        /// <summary>
        /// Appends the time and the exception to the client's log file.
        /// </summary>
        public static void LogError(Exception ex)
        {
            try
            {
                // Any failure while writing the log, such as an unwritable temp folder, is
                // swallowed, so logging cannot throw into the caller.
                File.AppendAllText(Path.Combine(ApplicationSettings.TempDirectory, "GalvaTia.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + ex + Environment.NewLine);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Outlook shows a missing date as "None" and stores it as 4501-01-01.
        /// </summary>
        public static DateTime FixOutlookEmptyDate(DateTime date)
        {
            // Only the date part is compared, so the empty date at any time of day maps to
            // MinValue; every other date passes through unchanged.
            return date.Date == OutlookEmptyDate ? DateTime.MinValue : date;
        }

        public static int ToIntSafe(this object value, int defaultValue)
        {
            try
            {
                // A string such as "12.5" makes Convert.ToInt32 throw FormatException, and a
                // number above int.MaxValue throws OverflowException; both give defaultValue.
                return value == null || value is DBNull ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static bool ToBoolSafe(this object value, bool defaultValue)
        {
            try
            {
                return value == null || value is DBNull ? defaultValue : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static DateTime ToDateTimeSafe(this object value, DateTime defaultValue)
        {
            try
            {
                // Unlike the two converters above, this one parses with the current culture, so
                // the same day-and-month text can read differently under different regional
                // settings.
                return value == null || value is DBNull ? defaultValue : Convert.ToDateTime(value, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
