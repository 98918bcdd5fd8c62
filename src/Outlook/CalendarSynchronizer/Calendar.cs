/*
 * Converts one Outlook appointment into the web service's Calendar record that is sent to Syvato.
 * Plain fields are copied across, and the three dates go through FixOutlookEmptyDate. For a
 * recurring item, the recurrence pattern is read once and mapped onto the interval fields that
 * belong to its recurrence type.
 */
using Syvato.Client.Core;
using Syvato.Client.Outlook.OutlookService;

namespace Syvato.Client.Outlook.CalendarSynchronizer
{
    using Outlook = global::Outlook;

    class Calendar
    {
        /// <summary>
        /// Returns null for a null item. Otherwise it returns a new Calendar whose recurrence
        /// fields keep their defaults unless the item recurs.
        /// </summary>
        public static Syvato.Client.Outlook.OutlookService.Calendar OutlookAppointmentToSyvatoCalendarEvent(Outlook.AppointmentItem appointmentItem)
        {
            if (appointmentItem == null)
                return null;

            Syvato.Client.Outlook.OutlookService.Calendar calendarEvent = new Syvato.Client.Outlook.OutlookService.Calendar();

            calendarEvent.Description = appointmentItem.Body;
            calendarEvent.CreateTime = CommonMethods.FixOutlookEmptyDate(appointmentItem.CreationTime);
            calendarEvent.EndDate = CommonMethods.FixOutlookEmptyDate(appointmentItem.End);
            calendarEvent.StartDate = CommonMethods.FixOutlookEmptyDate(appointmentItem.Start);
            calendarEvent.Title = appointmentItem.Subject;
            calendarEvent.Location = appointmentItem.Location;
            // Only olPrivate counts as private, so every other sensitivity level maps to false.
            calendarEvent.IsPrivate = (appointmentItem.Sensitivity == Outlook.OlSensitivity.olPrivate);

            if (appointmentItem.IsRecurring)
            {
                Outlook.RecurrencePattern recurrencePattern = appointmentItem.GetRecurrencePattern();
                // The repeat count and end date are copied for every recurrence type, before the
                // type-specific branches below run.
                calendarEvent.RepeatTimes = recurrencePattern.Occurrences;
                calendarEvent.RepeatUntil = recurrencePattern.PatternEndDate;

                // Only daily, weekly, monthly and yearly patterns set an interval field. Any other
                // recurrence type keeps just the repeat count and end date.
                if (recurrencePattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursDaily)
                {
                    calendarEvent.DayInterval = recurrencePattern.Interval;
                }
                else if (recurrencePattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursWeekly)
                {
                    calendarEvent.WeekInterval = recurrencePattern.Interval;
                    // Syvato keeps one weekday: of several days in the mask, the first (from Sunday) is taken
                    switch (recurrencePattern.DayOfWeekMask & (Outlook.OlDaysOfWeek)(-(int)recurrencePattern.DayOfWeekMask))
                    {
                        // The cases map Monday to 1 through Sunday to 7, unlike Outlook's mask,
                        // which starts at Sunday.
                        case Outlook.OlDaysOfWeek.olMonday:
                            calendarEvent.WeekDay = 1;
                            break;
                        case Outlook.OlDaysOfWeek.olTuesday:
                            calendarEvent.WeekDay = 2;
                            break;
                        case Outlook.OlDaysOfWeek.olWednesday:
                            calendarEvent.WeekDay = 3;
                            break;
                        case Outlook.OlDaysOfWeek.olThursday:
                            calendarEvent.WeekDay = 4;
                            break;
                        case Outlook.OlDaysOfWeek.olFriday:
                            calendarEvent.WeekDay = 5;
                            break;
                        case Outlook.OlDaysOfWeek.olSaturday:
                            calendarEvent.WeekDay = 6;
                            break;
                        case Outlook.OlDaysOfWeek.olSunday:
                            calendarEvent.WeekDay = 7;
                            break;
                    }
                }
                else if (recurrencePattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursMonthly)
                {
                    // For monthly patterns, Outlook's Interval already counts months, so it is
                    // copied without conversion.
                    calendarEvent.MonthInterval = recurrencePattern.Interval;
                    calendarEvent.MonthDay = recurrencePattern.DayOfMonth;
                }
                else if(recurrencePattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursYearly)
                {
                    // For example, an Interval of 12 gives YearInterval 1, and 24 gives 2.
                    calendarEvent.YearInterval = recurrencePattern.Interval / 12; // Outlook counts a yearly interval in months
                    calendarEvent.MonthDay = recurrencePattern.DayOfMonth;
                    calendarEvent.Month = recurrencePattern.MonthOfYear;
                }

            }

            return calendarEvent;
        }
    }
}
