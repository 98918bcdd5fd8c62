/*
 * Runs the ribbon's sync buttons against the session's server and checks the result on both sides.
 * Outlook folders are read through ItemsOf and server rows through Rows. Prop reads the user
 * properties that tie an item to its server id. Each test prepares Outlook items, pumps the
 * session and clicks a Sünkroniseeri button for one item kind. It then deletes or changes
 * something and checks that the next sync, or the item events, carry it to the server. The contact
 * test answers the new-contacts dialog through OnDialog, using Find to reach its grid.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syvato.Client.Core;
using Xunit;

namespace GalvaTia.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// Writes text to a file of that name in the temp folder and returns its path for
        /// attaching. An existing file of the same name is overwritten.
        /// </summary>
        private static string TempFile(string name, string text)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Reads a user property by reflection, so one helper serves appointments, tasks and
        /// contacts. It returns null when the item has no property of that name.
        /// </summary>
        private static object Prop(object item, string name)
        {
            Outlook.UserProperties properties = (Outlook.UserProperties)item.GetType().GetProperty("UserProperties").GetValue(item, null);
            Outlook.UserProperty property = properties.Find(name, true);
            return property == null ? null : property.Value;
        }

        /// <summary>
        /// Filters a server table using DataTable.Select filter syntax; no match gives an empty
        /// array.
        /// </summary>
        private static DataRow[] Rows(AddinSession s, string table, string filter)
        {
            return s.Server.Data.Tables[table].Select(filter);
        }

        [Fact]
        public void CalendarSynchronizationTakesEventsBothWaysAndRemovesDeletedOnes()
        {
            using (AddinSession s = new AddinSession())
            {
                Outlook.AppointmentItem opening = (Outlook.AppointmentItem)s.App.CreateItem(Outlook.OlItemType.olAppointmentItem);
                opening.Subject = "Projekti avakoosolek";
                opening.Start = new DateTime(2026, 12, 22, 10, 0, 0);
                opening.End = new DateTime(2026, 12, 22, 11, 0, 0);
                // The attachment is added before the save, so the first sync must send it and
                // create a Files row for the new event.
                opening.Attachments.Add(TempFile("avakoosolek.txt", "Päevakord"), Outlook.OlAttachmentType.olByValue, 1, "avakoosolek.txt");
                opening.Save();
                s.Pump();

                // The first sync runs both ways: server events come into the calendar, and the new
                // appointment goes up.
                s.ClickMenu("TabCalendar", "Sünkroniseeri", "Kalender");

                var outlook = s.ItemsOf<Outlook.AppointmentItem>(Outlook.OlDefaultFolders.olFolderCalendar);
                // Server events must arrive with their recurrence, their attachment and their
                // private sensitivity.
                Outlook.AppointmentItem weekly = outlook.Single(a => a.Subject == "Osakonna nädalakoosolek");
                Assert.True(weekly.IsRecurring);
                Assert.Equal(Outlook.OlDaysOfWeek.olWednesday, weekly.GetRecurrencePattern().DayOfWeekMask);
                Assert.Equal("eelarve-paevakord.txt", outlook.Single(a => a.Subject == "Eelarve arutelu").Attachments.Item(1).FileName);
                Assert.Equal(Outlook.OlSensitivity.olPrivate, outlook.Single(a => a.Subject == "Arsti vastuvõtt").Sensitivity);

                DataRow sent = Rows(s, "Calendar", "title = 'Projekti avakoosolek'").Single();
                // The server id of the uploaded appointment is written back as SyvatoItemId, and
                // the start time is kept.
                Assert.Equal(sent["calendar_id"], Prop(opening, "SyvatoItemId").ToIntSafe(0));
                Assert.Equal(new DateTime(2026, 12, 22, 10, 0, 0), sent["start_date"]);
                Assert.Equal("avakoosolek.txt", Rows(s, "Files", "item_id = " + sent["calendar_id"]).Single()["file_name"]);
                // The last calendar sync time is stored in the settings; it is checked only as
                // falling within the last minute.
                Assert.True(ApplicationSettings.GetSettings().OutlookLastCalendarSync > DateTime.Now.AddMinutes(-1));
                Assert.Contains("Kalender on Syvatoga sünkroniseeritud.", s.Messages.Last());

                // Deleting a synchronized appointment in Outlook, then pumping and syncing again,
                // must remove server row 104. After one event added and one removed, the owner has
                // 4 rows.
                outlook.Single(a => a.Subject == "Kohtumine: AS Näidis Ehitus").Delete();
                s.Pump();
                s.ClickMenu("TabCalendar", "Sünkroniseeri", "Kalender");

                Assert.Empty(Rows(s, "Calendar", "calendar_id = 104"));
                Assert.Equal(4, Rows(s, "Calendar", "owner = 'mari'").Length);
            }
        }

        [Fact]
        public void TaskSynchronizationTakesTasksBothWaysAndRemovesDeletedOnes()
        {
            using (AddinSession s = new AddinSession())
            {
                Outlook.TaskItem supplies = (Outlook.TaskItem)s.App.CreateItem(Outlook.OlItemType.olTaskItem);
                supplies.Subject = "Tellida kontoritarbed";
                // Waiting and high importance must arrive as codes 86 and 90.
                supplies.Status = Outlook.OlTaskStatus.olTaskWaiting;
                supplies.Importance = Outlook.OlImportance.olImportanceHigh;
                supplies.DueDate = new DateTime(2026, 12, 18);
                supplies.Attachments.Add(TempFile("tarbed.txt", "Paber, pliiatsid"), Outlook.OlAttachmentType.olByValue, 1, "tarbed.txt");
                supplies.Save();
                s.Pump();

                s.ClickMenu("TabTasks", "Sünkroniseeri", "Ülesanded");

                var outlook = s.ItemsOf<Outlook.TaskItem>(Outlook.OlDefaultFolders.olFolderTasks);
                // The server task must come in with its status, importance, due date and
                // attachment mapped to Outlook values.
                Outlook.TaskItem report = outlook.Single(t => t.Subject == "Koostada aastaaruanne");
                Assert.Equal(Outlook.OlTaskStatus.olTaskInProgress, report.Status);
                Assert.Equal(Outlook.OlImportance.olImportanceHigh, report.Importance);
                Assert.Equal(new DateTime(2026, 12, 31), report.DueDate);
                Assert.Equal("aruande-kavand.txt", report.Attachments.Item(1).FileName);

                DataRow sent = Rows(s, "Tasks", "title = 'Tellida kontoritarbed'").Single();
                Assert.Equal(86, sent["todo_status_id"]);
                Assert.Equal(90, sent["todo_priority_id"]);
                Assert.Equal("tarbed.txt", Rows(s, "Files", "item_id = " + sent["task_id"]).Single()["file_name"]);
                Assert.True(ApplicationSettings.GetSettings().OutlookLastTaskSync > DateTime.Now.AddMinutes(-1));

                // Deleting the synchronized task and syncing again must remove server row 202.
                outlook.Single(t => t.Subject == "Uuendada hankeplaani").Delete();
                s.Pump();
                s.ClickMenu("TabTasks", "Sünkroniseeri", "Ülesanded");

                Assert.Empty(Rows(s, "Tasks", "task_id = 202"));
                Assert.Contains("Ülesanded on Syvatoga sünkroniseeritud.", s.Messages.Last());
            }
        }

        [Fact]
        public void ContactSynchronizationBringsPersonsAndClientsAndCreatesChosenNewContacts()
        {
            using (AddinSession s = new AddinSession())
            {
                Outlook.ContactItem person = (Outlook.ContactItem)s.App.CreateItem(Outlook.OlItemType.olContactItem);
                person.FirstName = "Tiit";
                person.LastName = "Tamm";
                person.Email1Address = "tiit.tamm@kaskede.example";
                person.Save();
                Outlook.ContactItem client = (Outlook.ContactItem)s.App.CreateItem(Outlook.OlItemType.olContactItem);
                client.LastName = "OÜ Kaskede Kodu";
                client.BusinessAddressCity = "Viljandi";
                client.Save();
                s.Pump();
                int dialogs = 0;
                // Handles each modal dialog the sync opens. It counts calls and expects the grid
                // to list exactly the two unlinked contacts. It sets column 3 to Kliendina on the
                // company's row, whose Tag is the Outlook contact it stands for, and confirms with
                // OK.
                s.OnDialog = form =>
                {
                    dialogs++;
                    DataGridView grid = Find<DataGridView>(form);
                    Assert.Equal(2, grid.Rows.Count);
                    foreach (DataGridViewRow row in grid.Rows)
                    {
                        if (((Outlook.ContactItem)row.Tag).LastName == "OÜ Kaskede Kodu")
                        {
                            row.Cells[3].Value = "Kliendina";
                        }
                    }
                    form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                };

                s.ClickMenu("TabContacts", "Sünkroniseeri", "Kontaktid");

                var outlook = s.ItemsOf<Outlook.ContactItem>(Outlook.OlDefaultFolders.olFolderContacts);
                // The server person must arrive with id 301, its business street and its
                // attachment.
                Outlook.ContactItem kati = outlook.Single(c => c.FullName == "Kati Karu");
                Assert.Equal(301, Prop(kati, "SyvatoContactId").ToIntSafe(0));
                Assert.Equal("Pikk 12", kati.BusinessAddressStreet);
                Assert.Equal("visiitkaart.txt", kati.Attachments.Item(1).FileName);
                Outlook.ContactItem company = outlook.Single(c => c.FullName == "AS Näidis Ehitus");
                // The server client must arrive with id 401 and IsContact set to false.
                Assert.Equal(401, Prop(company, "SyvatoClientId").ToIntSafe(0));
                Assert.False(Prop(company, "IsContact").ToBoolSafe(true));

                Assert.Equal(1, dialogs);
                // After the dialog, the new person and the new client exist on the server, and
                // their ids are written back onto the two Outlook contacts.
                Assert.Equal(Rows(s, "Persons", "family_name = 'Tamm'").Single()["person_id"], Prop(person, "SyvatoContactId").ToIntSafe(0));
                Assert.Equal(Rows(s, "Clients", "full_name = 'OÜ Kaskede Kodu'").Single()["party_id"], Prop(client, "SyvatoClientId").ToIntSafe(0));
                Assert.True(ApplicationSettings.GetSettings().OutlookLastContactSync > DateTime.Now.AddMinutes(-1));

                // A second sync finds both contacts already linked, so no dialog opens, the count
                // stays 1, and no duplicate person is created.
                s.ClickMenu("TabContacts", "Sünkroniseeri", "Kontaktid");

                Assert.Equal(1, dialogs);
                Assert.Single(Rows(s, "Persons", "family_name = 'Tamm'"));
                Assert.Contains("Kontaktid on Syvatoga sünkroniseeritud.", s.Messages.Last());
            }
        }

        [Fact]
        public void SynchronizeAllDoesCalendarTasksAndContactsInOneClick()
        {
            using (AddinSession s = new AddinSession())
            {
                // Sync all on the mail tab fills all three folders in one click. It sets every
                // last-sync time and leaves exactly one combined message rather than one per kind.
                s.ClickMenu("TabMail", "Sünkroniseeri", "Kõik");

                Assert.Equal(4, s.ItemsOf<Outlook.AppointmentItem>(Outlook.OlDefaultFolders.olFolderCalendar).Count);
                Assert.Equal(3, s.ItemsOf<Outlook.TaskItem>(Outlook.OlDefaultFolders.olFolderTasks).Count);
                Assert.Equal(5, s.ItemsOf<Outlook.ContactItem>(Outlook.OlDefaultFolders.olFolderContacts).Count);
                ApplicationSettings settings = ApplicationSettings.GetSettings();
                Assert.NotEqual(DateTime.MinValue, settings.OutlookLastCalendarSync);
                Assert.NotEqual(DateTime.MinValue, settings.OutlookLastTaskSync);
                Assert.NotEqual(DateTime.MinValue, settings.OutlookLastContactSync);
                Assert.Contains("Kalender, ülesanded ja kontaktid on Syvatoga sünkroniseeritud.", s.Messages.Single());
            }
        }

        [Fact]
        public void SavingOrDeletingSynchronizedItemsUpdatesSyvatoAtOnce()
        {
            using (AddinSession s = new AddinSession())
            {
                // Syncing tasks first creates the Outlook copy of server task 201, linked by id,
                // so the later save and delete have a server row to change.
                s.ClickMenu("TabTasks", "Sünkroniseeri", "Ülesanded");
                Outlook.TaskItem report = s.ItemsOf<Outlook.TaskItem>(Outlook.OlDefaultFolders.olFolderTasks).Single(t => t.Subject == "Koostada aastaaruanne");

                // Saving the new status must reach the server through the item events alone:
                // complete becomes code 85.
                report.Status = Outlook.OlTaskStatus.olTaskComplete;
                report.Save();
                s.Pump();
                Assert.Equal(85, Rows(s, "Tasks", "task_id = 201").Single()["todo_status_id"]);

                Outlook.ContactItem liis = (Outlook.ContactItem)s.App.CreateItem(Outlook.OlItemType.olContactItem);
                liis.FirstName = "Liis";
                liis.LastName = "Lepp";
                // The contact is linked by hand to server person 303 before its first save.
                // Changing the phone number and saving again must push the number to the server.
                liis.UserProperties.Add("SyncWithSyvato", Outlook.OlUserPropertyType.olYesNo).Value = true;
                liis.UserProperties.Add("SyvatoContactId", Outlook.OlUserPropertyType.olInteger).Value = 303;
                liis.Save();
                liis.BusinessTelephoneNumber = "+372 600 9999";
                liis.Save();
                s.Pump();
                Assert.Equal("+372 600 9999", Rows(s, "Persons", "person_id = 303").Single()["main_phone_number"]);

                // The tasks folder is shown in the explorer with the task selected before it is
                // deleted. After the delete and a pump, server row 201 must be gone.
                Outlook.Explorer explorer = s.App.ActiveExplorer();
                explorer.CurrentFolder = s.Folder(Outlook.OlDefaultFolders.olFolderTasks);
                explorer.AddToSelection(report);
                s.Pump();
                report.Delete();
                s.Pump();
                Assert.Empty(Rows(s, "Tasks", "task_id = 201"));
            }
        }

        /// <summary>
        /// Searches depth-first below root, without testing root itself. Each child is checked
        /// before its own children, and the first match is returned. Null means no control of type
        /// T exists under root.
        /// </summary>
        internal static T Find<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                {
                    return (T)child;
                }
                T found = Find<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
