/*
 * Calls the synchronizer classes directly instead of going through ribbon clicks. Code mapping and
 * the session and timestamp guards run inside an AddinSession, whose server tables receive the
 * writes. The recurrence tests use no session: each converts a single hand-built row or
 * appointment. FromSyvato and ToSyvato are the harnesses for the two conversion directions. Each
 * fixes a start and a one-hour end, so only the recurrence fields vary between cases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syvato.Client.Outlook.CalendarSynchronizer;
using Syvato.Client.Outlook.TasksSynchronizer;
using Xunit;
using SyvatoCalendarEvent = Syvato.Client.Outlook.OutlookService.Calendar;

namespace GalvaTia.Tests
{
    /// <summary>The rules the synchronization rests on: codes, recurrence, sync sessions and modification times.</summary>
    public class RuleTests
    {
        [Fact]
        public void TaskStatusAndImportanceCodesMapBothWays()
        {
            using (AddinSession s = new AddinSession())
            {
                // Five statuses are paired with importances by i % 3, so the importances run low,
                // normal, high, low, normal.
                var statuses = new[] { Outlook.OlTaskStatus.olTaskNotStarted, Outlook.OlTaskStatus.olTaskInProgress, Outlook.OlTaskStatus.olTaskComplete, Outlook.OlTaskStatus.olTaskWaiting, Outlook.OlTaskStatus.olTaskDeferred };
                var importances = new[] { Outlook.OlImportance.olImportanceLow, Outlook.OlImportance.olImportanceNormal, Outlook.OlImportance.olImportanceHigh };
                List<Outlook.TaskItem> outlookTasks = new List<Outlook.TaskItem>();
                for (int i = 0; i < statuses.Length; i++)
                {
                    Outlook.TaskItem task = (Outlook.TaskItem)s.App.CreateItem(Outlook.OlItemType.olTaskItem);
                    task.Subject = "Koodid " + i;
                    task.Status = statuses[i];
                    task.Importance = importances[i % 3];
                    task.Save();
                    outlookTasks.Add(task);
                }

                // All five tasks go to the server in one call.
                Task.SaveNewOutlookTaskToSyvato(outlookTasks);

                // Each sent row is found by its title, which is unique per task, so the rows stay
                // in the order of the statuses array.
                DataRow[] sent = outlookTasks.Select(t => s.Server.Data.Tables["Tasks"].Select("title = '" + t.Subject + "'").Single()).ToArray();
                // Traced by index, the statuses map as not started 87, in progress 83, complete
                // 85, waiting 86 and deferred 84. The importances map as low 88, normal 89 and
                // high 90, repeated for the last two tasks.
                Assert.Equal(new[] { 87, 83, 85, 86, 84 }, sent.Select(r => (int)r["todo_status_id"]));
                Assert.Equal(new[] { 88, 89, 90, 88, 89 }, sent.Select(r => (int)r["todo_priority_id"]));

                // Reading back since DateTime.MinValue returns every task on the server, including
                // ones this test did not create. Each row is written into a fresh Outlook task and
                // compared with its original by subject, so the mapping must invert exactly.
                foreach (DataRow row in TaskService.GetTaskForOutLookSyncronization(DateTime.MinValue).Tables[0].Rows)
                {
                    Outlook.TaskItem copy = (Outlook.TaskItem)s.App.CreateItem(Outlook.OlItemType.olTaskItem);
                    Task.SaveSyvatoTaskToOutlook(row, copy, false);
                    // SingleOrDefault yields null for server tasks created outside this test. Of
                    // those, only the one titled Koostada aastaaruanne is checked; the rest are
                    // converted but not compared.
                    Outlook.TaskItem original = outlookTasks.SingleOrDefault(t => t.Subject == copy.Subject);
                    if (original != null)
                    {
                        Assert.Equal(original.Status, copy.Status);
                        Assert.Equal(original.Importance, copy.Importance);
                    }
                    else if (copy.Subject == "Koostada aastaaruanne")
                    {
                        Assert.Equal(Outlook.OlTaskStatus.olTaskInProgress, copy.Status);
                        Assert.Equal(Outlook.OlImportance.olImportanceHigh, copy.Importance);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a one-row table with the eight integer recurrence columns plus till_date, filled
        /// in parameter order. It applies the row to a new appointment that starts at a fixed time
        /// and lasts one hour. A null tillDate is stored as DBNull, so the row reads as one without
        /// an end date.
        /// </summary>
        private static Outlook.AppointmentItem FromSyvato(int day, int week, int month, int year, int weekday, int monthday, int monthOfYear, int times, object tillDate)
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "dayinterval", "weekinterval", "monthinterval", "yearinterval", "weekday", "monthday", "month", "times" })
            {
                table.Columns.Add(column, typeof(int));
            }
            table.Columns.Add("till_date", typeof(DateTime));
            DataRow row = table.Rows.Add(day, week, month, year, weekday, monthday, monthOfYear, times, tillDate ?? DBNull.Value);

            // No AddinSession is opened for these cases; the appointment comes from its own
            // Application instance.
            Outlook.AppointmentItem appointment = (Outlook.AppointmentItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olAppointmentItem);
            DateTime start = new DateTime(2025, 12, 10, 10, 0, 0);
            // The appointment is passed by ref, so the converter may replace it; whatever instance
            // it holds afterwards is returned.
            Calendar.SetCalendarRecurrance(row, ref appointment, start, start.AddHours(1));
            return appointment;
        }

        [Fact]
        public void SyvatoRecurrenceBecomesOutlookRecurrence()
        {
            // Day interval 2 with times 5 gives a daily pattern every 2 days that ends after 5
            // occurrences.
            Outlook.RecurrencePattern daily = FromSyvato(2, 0, 0, 0, 0, 0, 0, 5, null).GetRecurrencePattern();
            Assert.Equal(Outlook.OlRecurrenceType.olRecursDaily, daily.RecurrenceType);
            Assert.Equal(2, daily.Interval);
            Assert.Equal(5, daily.Occurrences);

            // Week interval 1 with weekday 5 yields a Friday-only mask. A till date with times 0
            // becomes the pattern end date.
            Outlook.RecurrencePattern weekly = FromSyvato(0, 1, 0, 0, 5, 0, 0, 0, new DateTime(2027, 3, 31)).GetRecurrencePattern();
            Assert.Equal(Outlook.OlRecurrenceType.olRecursWeekly, weekly.RecurrenceType);
            Assert.Equal(Outlook.OlDaysOfWeek.olFriday, weekly.DayOfWeekMask);
            Assert.Equal(new DateTime(2027, 3, 31), weekly.PatternEndDate);

            // A daily series with a till date and no count still recurs, and it ends on that date.
            Outlook.AppointmentItem pastTillDate = FromSyvato(1, 0, 0, 0, 0, 0, 0, 0, new DateTime(2025, 12, 19));
            Assert.True(pastTillDate.IsRecurring);
            Assert.Equal(new DateTime(2025, 12, 19), pastTillDate.GetRecurrencePattern().PatternEndDate);
            // When a count of 4 and a till date are both given, the pattern ends by count:
            // Occurrences is 4.
            Assert.Equal(4, FromSyvato(0, 1, 0, 0, 2, 0, 0, 4, new DateTime(2027, 3, 31)).GetRecurrencePattern().Occurrences);

            // A monthly interval with monthday 15 gives day 15 of each month, ending after 3
            // occurrences.
            Outlook.RecurrencePattern monthly = FromSyvato(0, 0, 1, 0, 0, 15, 0, 3, null).GetRecurrencePattern();
            Assert.Equal(Outlook.OlRecurrenceType.olRecursMonthly, monthly.RecurrenceType);
            Assert.Equal(15, monthly.DayOfMonth);
            Assert.Equal(3, monthly.Occurrences);

            // Year interval 1 must come out as Interval 12, the same factor ToSyvato reverses. The
            // month 12 and monthday 24 pass through unchanged.
            Outlook.RecurrencePattern yearly = FromSyvato(0, 0, 0, 1, 0, 24, 12, 2, null).GetRecurrencePattern();
            Assert.Equal(Outlook.OlRecurrenceType.olRecursYearly, yearly.RecurrenceType);
            Assert.Equal(12, yearly.Interval);
            Assert.Equal(12, yearly.MonthOfYear);
            Assert.Equal(24, yearly.DayOfMonth);

            // A weekly interval with neither a count nor a till date leaves the appointment
            // non-recurring.
            Assert.False(FromSyvato(0, 1, 0, 0, 3, 0, 0, 0, null).IsRecurring);
        }

        /// <summary>
        /// Creates a one-hour appointment and sets its recurrence type first. The callback then
        /// fills the fields that belong to that type, and the result is converted to a server
        /// calendar event.
        /// </summary>
        private static SyvatoCalendarEvent ToSyvato(Outlook.OlRecurrenceType type, Action<Outlook.RecurrencePattern> set)
        {
            Outlook.AppointmentItem appointment = (Outlook.AppointmentItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olAppointmentItem);
            appointment.Start = new DateTime(2026, 12, 10, 10, 0, 0);
            appointment.End = new DateTime(2026, 12, 10, 11, 0, 0);
            Outlook.RecurrencePattern pattern = appointment.GetRecurrencePattern();
            pattern.RecurrenceType = type;
            set(pattern);
            return Syvato.Client.Outlook.CalendarSynchronizer.Calendar.OutlookAppointmentToSyvatoCalendarEvent(appointment);
        }

        [Fact]
        public void OutlookRecurrenceBecomesSyvatoRecurrence()
        {
            // Daily interval 3 and 4 occurrences must land in DayInterval and RepeatTimes.
            SyvatoCalendarEvent daily = ToSyvato(Outlook.OlRecurrenceType.olRecursDaily, p => { p.Interval = 3; p.Occurrences = 4; });
            Assert.Equal(3, daily.DayInterval);
            Assert.Equal(4, daily.RepeatTimes);

            SyvatoCalendarEvent weekly = ToSyvato(Outlook.OlRecurrenceType.olRecursWeekly, p => { p.Interval = 1; p.DayOfWeekMask = Outlook.OlDaysOfWeek.olThursday; p.PatternEndDate = new DateTime(2027, 1, 28); });
            Assert.Equal(1, weekly.WeekInterval);
            // A Thursday-only mask becomes WeekDay 4.
            Assert.Equal(4, weekly.WeekDay);
            Assert.Equal(new DateTime(2027, 1, 28), weekly.RepeatUntil);
            // Monday and Wednesday together still yield a single WeekDay value, 1.
            Assert.Equal(1, ToSyvato(Outlook.OlRecurrenceType.olRecursWeekly, p => p.DayOfWeekMask = Outlook.OlDaysOfWeek.olMonday | Outlook.OlDaysOfWeek.olWednesday).WeekDay);

            SyvatoCalendarEvent monthly = ToSyvato(Outlook.OlRecurrenceType.olRecursMonthly, p => { p.Interval = 2; p.DayOfMonth = 10; });
            Assert.Equal(2, monthly.MonthInterval);
            Assert.Equal(10, monthly.MonthDay);

            // Interval 12 on a yearly pattern maps back to YearInterval 1, and WeekInterval stays
            // 0, so only the yearly fields are filled.
            SyvatoCalendarEvent yearly = ToSyvato(Outlook.OlRecurrenceType.olRecursYearly, p => { p.Interval = 12; p.DayOfMonth = 10; p.MonthOfYear = 12; });
            Assert.Equal(1, yearly.YearInterval);
            Assert.Equal(12, yearly.Month);
            Assert.Equal(0, yearly.WeekInterval);
        }

        [Fact]
        public void ItemsOfTheSameSyncSessionAndOlderSyvatoChangesAreLeftAlone()
        {
            using (AddinSession s = new AddinSession())
            {
                Outlook.TaskItem task = (Outlook.TaskItem)s.App.CreateItem(Outlook.OlItemType.olTaskItem);
                task.Subject = "Hankeplaan 2027, Outlooki muudatus";
                // The task looks already synchronized: it carries the switch, server id 202, and
                // S1 as the session that last wrote it.
                task.UserProperties.Add("SyncWithSyvato", Outlook.OlUserPropertyType.olYesNo).Value = true;
                task.UserProperties.Add("SyvatoItemId", Outlook.OlUserPropertyType.olNumber).Value = 202;
                task.UserProperties.Add("SyncSessionId", Outlook.OlUserPropertyType.olText).Value = "S1";
                task.Save();

                // Updating within the same session S1 writes nothing, so the server keeps its own
                // title. Under S2 the Outlook subject replaces it.
                Task.UpdateTaskInSyvato(task, "S1");
                Assert.Equal("Uuendada hankeplaani", s.Server.Data.Tables["Tasks"].Select("task_id = 202").Single()["title"]);
                Task.UpdateTaskInSyvato(task, "S2");
                Assert.Equal(task.Subject, s.Server.Data.Tables["Tasks"].Select("task_id = 202").Single()["title"]);

                // The server calendar is fetched in full. Clone copies only its schema, and
                // ImportRow adds event 102 alone, so the update call sees a one-row table.
                DataTable calendar = CalendarService.GetCalendarItemsForOutLookSyncronization("mari", "syvato", DateTime.MinValue).Tables[0];
                DataTable budget = calendar.Clone();
                budget.ImportRow(calendar.Select("calendar_id = 102").Single());
                Outlook.AppointmentItem appointment = (Outlook.AppointmentItem)s.App.CreateItem(Outlook.OlItemType.olAppointmentItem);
                appointment.Subject = "Eelarve, Outlooki versioon";
                appointment.UserProperties.Add("SyncWithSyvato", Outlook.OlUserPropertyType.olYesNo).Value = true;
                appointment.UserProperties.Add("SyvatoItemId", Outlook.OlUserPropertyType.olNumber).Value = 102;
                appointment.Save();
                var outlookAppointments = new List<Outlook.AppointmentItem> { appointment };

                // The server edit time is five minutes before the appointment's last change, so
                // the Outlook version is newer and must be kept.
                budget.Rows[0]["edit_time"] = appointment.LastModificationTime.AddMinutes(-5);
                Calendar.AddOrUpdateSyvatoAppoinmentToOutLook(budget, outlookAppointments, s.App, "S3");
                Assert.Equal("Eelarve, Outlooki versioon", appointment.Subject);

                // The server edit time is now five minutes after. The server title must replace
                // the subject, S3 must be stamped as the session id, and matching by SyvatoItemId
                // must reuse the appointment instead of adding a second one.
                budget.Rows[0]["edit_time"] = appointment.LastModificationTime.AddMinutes(5);
                Calendar.AddOrUpdateSyvatoAppoinmentToOutLook(budget, outlookAppointments, s.App, "S3");
                Assert.Equal("Eelarve arutelu", appointment.Subject);
                Assert.Equal("S3", appointment.UserProperties.Find("SyncSessionId", true).Value);
                Assert.Single(s.ItemsOf<Outlook.AppointmentItem>(Outlook.OlDefaultFolders.olFolderCalendar));
            }
        }
    }
}
