// Replaces the Syvato server's web service Reminder.asmx for running GalvaTia here (not Syvato code).
// The operations and the data: written from the add-in's proxy (Reference.cs) and the DataSet
// columns the add-in reads. Data lives in memory, loaded from a seed file (one element per row,
// one attribute per column). Ids come from one counter, every change sets edit_time.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace SyvatoServer
{
    // Wire classes: same XML shape as the add-in's proxy classes.
    [XmlType(Namespace = Server.Tns)]
    public class Calendar
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime CreateTime { get; set; }
        public bool IsPrivate { get; set; }
        public int RepeatTimes { get; set; }
        public DateTime RepeatUntil { get; set; }
        public int DayInterval { get; set; }
        public int WeekInterval { get; set; }
        public int WeekDay { get; set; }
        public int MonthInterval { get; set; }
        public int MonthDay { get; set; }
        public int YearInterval { get; set; }
        public int Month { get; set; }
    }

    [XmlType(Namespace = Server.Tns)]
    public class Contact
    {
        public int Id { get; set; }
        public bool IsPerson { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string AddressStreet { get; set; }
        public string AddressStateProvince { get; set; }
        public string AddressPostCode { get; set; }
        public string AddressCountry { get; set; }
        public string AddressCity { get; set; }
        public string Comments { get; set; }
        public string WebPage { get; set; }
    }

    [XmlType(Namespace = Server.Tns)]
    public class RemoteFile
    {
        public byte[] Data { get; set; }
        public string Filename { get; set; }
    }

    /// <summary>The 24 operations of Reminder.asmx, each with userName and pwdHash first (checked by the server).</summary>
    public class Reminder
    {
        const string Address = "main_email_address main_phone_number main_fax_number web_site country region region2 index_string street numbers";
        const string CalendarColumns = "calendar_id edit_time title description location is_private start_date end_date dayinterval weekinterval monthinterval yearinterval weekday monthday month times till_date";
        const string TaskColumns = "task_id edit_time title description planned_start_date todo_due_date todo_priority_id todo_status_id";
        const string DelegationColumns = "Task_ID task_purpose Title Creator create_time End_Date fullcounter item_id modules_id process_task_id process_id is_delegate main_file_id related_item_id related_item_type_id";

        /// <summary>All data. Tables: Users, EmailProfiles, ProcessStates, Calendar, Tasks, Persons, Clients,
        /// Delegations, Files, Emails (columns as in the constructor).</summary>
        public DataSet Data { get; } = new DataSet("SyvatoData");
        /// <summary>A detail for the log line of the current call.</summary>
        internal string Note;
        int nextId;

        public Reminder(Stream seed)
        {
            Table("Users", "user_name pwd_hash full_name");
            Table("EmailProfiles", "profile_id:int name");
            Table("ProcessStates", "state_id:int name");
            Table("Calendar", "calendar_id:int owner create_time:date edit_time:date title description location is_private:bool start_date:date end_date:date "
                + "dayinterval:int weekinterval:int monthinterval:int yearinterval:int weekday:int monthday:int month:int times:int till_date:date");
            Table("Tasks", "task_id:int owner edit_time:date title description planned_start_date:date todo_due_date:date todo_priority_id:int todo_status_id:int");
            Table("Persons", "person_id:int edit_time:date first_name family_name fullname " + Address + " comments");
            Table("Clients", "party_id:int edit_time:date full_name " + Address + " comments");
            Table("Delegations", "Task_ID:int assignee task_purpose:int Title Creator create_time:date End_Date:date fullcounter item_id:int modules_id:int process_task_id:int process_id:int is_delegate:bool main_file_id:int related_item_id:int related_item_type_id:int done:bool state_id:int comment edit_time:date");
            Table("Files", "syvato_file_id:int item_id:int file_name data:bytes edit_time:date");
            Table("Emails", "email_id:int owner profile_id:int process_attachment:bool sender_email subject html_body header to cc bcc registered:bool location edit_time:date");

            Data.ReadXml(seed, XmlReadMode.IgnoreSchema);

            // Seed rows without edit_time were "changed" at load, a missing flag is false;
            // the counter starts above every number in the data.
            DateTime now = DateTime.Now;
            foreach (DataTable t in Data.Tables)
                foreach (DataRow r in t.Rows)
                    foreach (DataColumn c in t.Columns)
                    {
                        if (c.ColumnName == "edit_time" && r.IsNull(c)) r[c] = now;
                        if (c.DataType == typeof(bool) && r.IsNull(c)) r[c] = false;
                        if (c.DataType == typeof(int) && !r.IsNull(c)) nextId = Math.Max(nextId, (int)r[c]);
                    }
            nextId++;
        }

        void Table(string name, string spec)
        {
            var t = Data.Tables.Add(name);
            foreach (string col in spec.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = col.Split(':');
                Type type = p.Length == 1 ? typeof(string)
                    : p[1] == "int" ? typeof(int) : p[1] == "date" ? typeof(DateTime) : p[1] == "bool" ? typeof(bool) : typeof(byte[]);
                var c = t.Columns.Add(p[0], type);
                c.ColumnMapping = MappingType.Attribute;
                if (type == typeof(bool)) c.DefaultValue = false;
            }
        }

        internal void CheckUser(string userName, string pwdHash)
        {
            if (!Rows("Users").Any(r => (string)r["user_name"] == userName && (string)r["pwd_hash"] == pwdHash))
                throw new SoapFault("Wrong user name or password");
        }

        // ---------------- Calendar ----------------

        public DataSet GetCalendarItemsForOutlookSynchronization(string userName, string pwdHash, DateTime lastSyncDate)
            => Result(("Calendar", "Calendar", r => Own(r, userName) && (DateTime)r["edit_time"] > lastSyncDate, CalendarColumns));

        public int SaveNewOutlookAppoinmentToSyvato(string userName, string pwdHash, Calendar calendarEvent)
        {
            if (calendarEvent == null) throw new SoapFault("calendarEvent is missing");
            DataRow r = NewRow("Calendar", "calendar_id", userName);
            r["create_time"] = calendarEvent.CreateTime > DateTime.MinValue ? calendarEvent.CreateTime : DateTime.Now;
            SetCalendar(r, calendarEvent);
            return Added(r, "calendar event");
        }

        public void UpdateOutlookAppoinmentToSyvato(string userName, string pwdHash, Calendar calendarEvent)
        {
            if (calendarEvent == null) throw new SoapFault("calendarEvent is missing");
            DataRow r = Find("Calendar", "calendar_id", calendarEvent.Id, userName)
                ?? throw new SoapFault("Unknown calendar event " + calendarEvent.Id);
            SetCalendar(r, calendarEvent);
            Note = $"calendar event {calendarEvent.Id} '{calendarEvent.Title}' updated";
        }

        public void DeleteCalendarEvent(string userName, string pwdHash, int calendarEventId)
            => Delete(Find("Calendar", "calendar_id", calendarEventId, userName), "calendar event", calendarEventId);

        void SetCalendar(DataRow r, Calendar c)
        {
            r["title"] = Val(c.Title);
            r["description"] = Val(c.Description);
            r["location"] = Val(c.Location);
            r["is_private"] = c.IsPrivate;
            r["start_date"] = c.StartDate;
            r["end_date"] = c.EndDate;
            r["dayinterval"] = c.DayInterval;
            r["weekinterval"] = c.WeekInterval;
            r["monthinterval"] = c.MonthInterval;
            r["yearinterval"] = c.YearInterval;
            r["weekday"] = c.WeekDay;
            r["monthday"] = c.MonthDay;
            r["month"] = c.Month;
            r["times"] = c.RepeatTimes;
            r["till_date"] = Date(c.RepeatUntil);
            r["edit_time"] = DateTime.Now;
        }

        // ---------------- Tasks ----------------

        public int AddOutlookTaskToSyvato(string userName, string pwdHash, string description, string title, DateTime startDate, DateTime endDate, int taskStatus, int taskPriority)
        {
            DataRow r = NewRow("Tasks", "task_id", userName);
            SetTask(r, description, title, startDate, endDate, taskStatus, taskPriority);
            return Added(r, "task");
        }

        public DataSet GetTaskForOutlookSynchronization(string userName, string pwdHash, DateTime lastSyncDate)
            => Result(("Tasks", "Tasks", r => Own(r, userName) && (DateTime)r["edit_time"] > lastSyncDate, TaskColumns));

        public void UpdateOutlookTaskToSyvato(string userName, string pwdHash, string description, string title, DateTime startDate, DateTime endDate, int taskStatus, int taskPriority, int taskId)
        {
            DataRow r = Find("Tasks", "task_id", taskId, userName) ?? throw new SoapFault("Unknown task " + taskId);
            SetTask(r, description, title, startDate, endDate, taskStatus, taskPriority);
            Note = $"task {taskId} '{title}' updated";
        }

        public void DeleteTask(string userName, string pwdHash, int taskId)
            => Delete(Find("Tasks", "task_id", taskId, userName), "task", taskId);

        void SetTask(DataRow r, string description, string title, DateTime start, DateTime end, int status, int priority)
        {
            r["description"] = Val(description);
            r["title"] = Val(title);
            r["planned_start_date"] = Date(start);
            r["todo_due_date"] = Date(end);
            r["todo_status_id"] = status > 0 ? (object)status : DBNull.Value;      // 83..87
            r["todo_priority_id"] = priority > 0 ? (object)priority : DBNull.Value; // 88..90
            r["edit_time"] = DateTime.Now;
        }

        // ---------------- E-mail registration ----------------

        public DataSet GetEmailRegistrationProfiles(string userName, string pwdHash)
            => Result(("Profiles", "EmailProfiles", r => true, "profile_id name"));

        public int AddEmailToSyvato(string userName, string pwdHash, int profileId, bool processAttachment, string senderEmail,
            string subject, string htmlBody, string header, string to, string cc, string bcc)
        {
            Profile(profileId);
            DataRow r = NewRow("Emails", "email_id", userName);
            r["profile_id"] = profileId;
            r["process_attachment"] = processAttachment;
            r["sender_email"] = Val(senderEmail);
            r["subject"] = Val(subject);
            r["html_body"] = Val(htmlBody);
            r["header"] = Val(header);
            r["to"] = Val(to);
            r["cc"] = Val(cc);
            r["bcc"] = Val(bcc);
            r["edit_time"] = DateTime.Now;
            return Added(r, "e-mail '" + subject + "'");
        }

        public void AddEmailAttachment(string userName, string pwdHash, byte[] data, string fileName, int emailId)
        {
            if (Find("Emails", "email_id", emailId, userName) == null) throw new SoapFault("Unknown e-mail " + emailId);
            AddFile(emailId, fileName, data);
        }

        public string RegisterEmail(string userName, string pwdHash, int profileId, int emailId)
        {
            DataRow profile = Profile(profileId);
            DataRow r = Find("Emails", "email_id", emailId, userName) ?? throw new SoapFault("Unknown e-mail " + emailId);
            r["profile_id"] = profileId;
            r["registered"] = true;
            r["location"] = "/Registry/" + profile["name"] + "/" + emailId;
            r["edit_time"] = DateTime.Now;
            Note = $"e-mail {emailId} registered with {Rows("Files").Count(f => (int)f["item_id"] == emailId)} attachment(s)";
            return (string)r["location"];
        }

        public bool IsEmailRegistered(string userName, string pwdHash, int emailId)
            => Find("Emails", "email_id", emailId, userName)?["registered"] is true;

        DataRow Profile(int profileId)
            => Find("EmailProfiles", "profile_id", profileId, null) ?? throw new SoapFault("Unknown registration profile " + profileId);

        // ---------------- Delegated tasks ----------------

        public DataSet GetAllDelegationForOutlookSync(string userName, string pwdHash)
            => Result(("Delegations", "Delegations", r => (string)r["assignee"] == userName && !(bool)r["done"], DelegationColumns));

        public DataSet GetProcessState(string userName, string pwdHash)
            => Result(("ProcessStates", "ProcessStates", r => true, "state_id name"));

        public bool ApproveTask(string userName, string pwdHash, int processTaskId, int statusId, string comment)
        {
            DataRow r = OpenDelegation("process_task_id", processTaskId, userName);
            DataRow state = Find("ProcessStates", "state_id", statusId, null);
            if (r == null || state == null)
            {
                Note = r == null ? "no open process task " + processTaskId : "unknown state " + statusId;
                return false;
            }
            r["state_id"] = statusId;
            r["comment"] = Val(comment);
            r["done"] = true;
            r["edit_time"] = DateTime.Now;
            Note = $"process task {processTaskId} '{r["Title"]}': {state["name"]}, comment '{comment}'";
            return true;
        }

        public bool MarkTaskAsDone(string userName, string pwdHash, int taskId)
        {
            DataRow r = OpenDelegation("Task_ID", taskId, userName);
            if (r == null) { Note = "no open delegated task " + taskId; return false; }
            r["done"] = true;
            r["edit_time"] = DateTime.Now;
            Note = $"delegated task {taskId} '{r["Title"]}' done";
            return true;
        }

        DataRow OpenDelegation(string idColumn, int id, string userName)
            => Rows("Delegations").FirstOrDefault(r => !r.IsNull(idColumn) && (int)r[idColumn] == id && (string)r["assignee"] == userName && !(bool)r["done"]);

        // ---------------- Files ----------------

        public RemoteFile DownloadFileRE(string userName, string pwdHash, int fileId, int itemId)
        {
            DataRow f = File(itemId, fileId);
            return new RemoteFile { Data = (byte[])f["data"], Filename = (string)f["file_name"] };
        }

        public byte[] GetItemFile(string userName, string pwdHash, int itemId, int fileId, out string fileName)
        {
            DataRow f = File(itemId, fileId);
            fileName = (string)f["file_name"];
            return (byte[])f["data"];
        }

        public DataSet GetItemFilesByItemID(string userName, string pwdHash, int itemId)
            => Result(("Files", "Files", r => (int)r["item_id"] == itemId, "syvato_file_id item_id file_name"));

        public void AddItemFile(string userName, string pwdHash, byte[] file, int itemId, string fileName)
        {
            bool known = Rows("Calendar").Any(r => (int)r["calendar_id"] == itemId) || Rows("Tasks").Any(r => (int)r["task_id"] == itemId)
                || Rows("Persons").Any(r => (int)r["person_id"] == itemId) || Rows("Clients").Any(r => (int)r["party_id"] == itemId)
                || Rows("Emails").Any(r => (int)r["email_id"] == itemId) || Rows("Delegations").Any(r => !r.IsNull("item_id") && (int)r["item_id"] == itemId);
            if (!known) throw new SoapFault("Unknown item " + itemId);
            AddFile(itemId, fileName, file);
        }

        DataRow File(int itemId, int fileId)
            => Rows("Files").FirstOrDefault(r => (int)r["syvato_file_id"] == fileId && (int)r["item_id"] == itemId)
               ?? throw new SoapFault($"Unknown file {fileId} of item {itemId}");

        void AddFile(int itemId, string fileName, byte[] data)
        {
            if (string.IsNullOrEmpty(fileName)) throw new SoapFault("fileName is missing");
            DataRow r = Data.Tables["Files"].NewRow();
            r["syvato_file_id"] = nextId++;
            r["item_id"] = itemId;
            r["file_name"] = fileName;
            r["data"] = data ?? new byte[0];
            r["edit_time"] = DateTime.Now;
            Data.Tables["Files"].Rows.Add(r);
            Note = $"file {r["syvato_file_id"]} '{fileName}' ({((byte[])r["data"]).Length} bytes) stored on item {itemId}";
        }

        // ---------------- Contacts (persons) and accounts (clients) ----------------

        public DataSet GetSyvatoContactsAndAccounts(string userName, string pwdHash, DateTime lastSyncDate)
            => Result(("Contacts", "Persons", r => (DateTime)r["edit_time"] > lastSyncDate, "person_id first_name family_name fullname edit_time " + Address),
                      ("Clients", "Clients", r => (DateTime)r["edit_time"] > lastSyncDate, "party_id full_name edit_time " + Address));

        public bool UpdateContactOrClient(string userName, string pwdHash, Contact contact)
        {
            if (contact == null) throw new SoapFault("contact is missing");
            DataRow r = contact.IsPerson ? Find("Persons", "person_id", contact.Id, null) : Find("Clients", "party_id", contact.Id, null);
            if (r == null) { Note = (contact.IsPerson ? "no person " : "no client ") + contact.Id; return false; }
            SetContact(r, contact);
            Note = $"{(contact.IsPerson ? "person" : "client")} {contact.Id} updated";
            return true;
        }

        public int CreateContactOrClient(string userName, string pwdHash, Contact contact)
        {
            if (contact == null) throw new SoapFault("contact is missing");
            DataRow r = contact.IsPerson ? NewRow("Persons", "person_id", null) : NewRow("Clients", "party_id", null);
            SetContact(r, contact);
            return Added(r, contact.IsPerson ? "person" : "client");
        }

        void SetContact(DataRow r, Contact c)
        {
            string name = !string.IsNullOrEmpty(c.FullName) ? c.FullName : (c.FirstName + " " + c.LastName).Trim();
            if (c.IsPerson)
            {
                r["first_name"] = Val(c.FirstName);
                r["family_name"] = Val(c.LastName);
                r["fullname"] = name;
            }
            else r["full_name"] = name;
            r["main_email_address"] = Val(c.Email);
            r["main_phone_number"] = Val(c.Phone);
            r["main_fax_number"] = Val(c.Fax);
            r["web_site"] = Val(c.WebPage);
            r["country"] = Val(c.AddressCountry);
            r["region"] = Val(c.AddressStateProvince);
            r["region2"] = Val(c.AddressCity);
            r["index_string"] = Val(c.AddressPostCode);
            r["street"] = Val(c.AddressStreet); // Outlook's street line already holds the house number
            r["numbers"] = DBNull.Value;
            r["comments"] = Val(c.Comments);
            r["edit_time"] = DateTime.Now;
        }

        // ---------------- helpers ----------------

        IEnumerable<DataRow> Rows(string table) => Data.Tables[table].Rows.Cast<DataRow>();

        static bool Own(DataRow r, string userName) => (string)r["owner"] == userName;

        static object Val(string s) => (object)s ?? DBNull.Value;

        static object Date(DateTime d) => d > DateTime.MinValue ? (object)d : DBNull.Value;

        /// <summary>The row with this id (and this owner, when the table has owners), or null.</summary>
        DataRow Find(string table, string idColumn, int id, string owner)
            => Rows(table).FirstOrDefault(r => (int)r[idColumn] == id && (owner == null || !r.Table.Columns.Contains("owner") || Own(r, owner)));

        DataRow NewRow(string table, string idColumn, string owner)
        {
            DataRow r = Data.Tables[table].NewRow();
            r[idColumn] = nextId++;
            if (owner != null) r["owner"] = owner;
            return r;
        }

        int Added(DataRow r, string what)
        {
            r.Table.Rows.Add(r);
            int id = (int)r[0];
            Note = $"new {what} {id}";
            return id;
        }

        void Delete(DataRow r, string what, int id)
        {
            if (r == null) { Note = $"no {what} {id}, nothing deleted"; return; }
            foreach (DataRow f in Rows("Files").Where(f => (int)f["item_id"] == id).ToList())
                f.Table.Rows.Remove(f);
            r.Table.Rows.Remove(r);
            Note = $"{what} {id} deleted";
        }

        /// <summary>A DataSet with one table per part: the chosen rows of a data table, only the named columns, typed.</summary>
        DataSet Result(params (string name, string source, Func<DataRow, bool> where, string columns)[] parts)
        {
            var ds = new DataSet("NewDataSet");
            foreach (var p in parts)
            {
                DataTable src = Data.Tables[p.source];
                string[] cols = p.columns.Split(' ');
                DataTable t = ds.Tables.Add(p.name);
                foreach (string c in cols)
                    t.Columns.Add(c, src.Columns[c].DataType).DateTimeMode = src.Columns[c].DateTimeMode;
                foreach (DataRow r in src.Rows.Cast<DataRow>().Where(p.where))
                    t.Rows.Add(cols.Select(c => r[c]).ToArray());
            }
            ds.AcceptChanges(); // as a filled DataSet: rows unchanged
            return ds;
        }
    }
}
