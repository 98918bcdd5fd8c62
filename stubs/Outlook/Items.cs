// Stand-in for Microsoft Outlook's object model (Outlook 2010): the items (mail, task,
// appointment, contact), user properties, attachments, recurrence and recipients.
// Not Microsoft code; written from the callers in GalvaTia, the Add-in Express stand-in and the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Outlook
{
    public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }
    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }

    public enum OlTaskStatus
    {
        olTaskNotStarted = 0, olTaskInProgress = 1, olTaskComplete = 2, olTaskWaiting = 3, olTaskDeferred = 4
    }

    public enum OlRecurrenceType
    {
        olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3,
        olRecursYearly = 5, olRecursYearNth = 6
    }

    [Flags]
    public enum OlDaysOfWeek
    {
        olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64
    }

    /// <summary>
    /// Only five of Outlook's user property types are defined here. Outlook's own types, such as
    /// olCurrency, olPercent or olKeywords, are missing, so they cannot be named.
    /// </summary>
    public enum OlUserPropertyType { olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6, olInteger = 20 }
    /// <summary>
    /// Only olByValue is defined. Outlook also has by-reference, embedded-item and OLE attachment
    /// types.
    /// </summary>
    public enum OlAttachmentType { olByValue = 1 }

    /// <summary>Stand-in extra: named field values (what the mailbox file stores).</summary>
    public abstract partial class PropertyBag
    {
        /// <summary>Outlook's "None" date.</summary>
        internal static readonly DateTime NoDate = new DateTime(4501, 1, 1);

        internal readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

        protected T Get<T>(T empty, [CallerMemberName] string name = null)
            => Fields.TryGetValue(name, out object v) ? (T)v : empty;

        protected void Set(object value, [CallerMemberName] string name = null) => Fields[name] = value;
    }

    /// <summary>Stand-in extra: what all Outlook items share.</summary>
    public abstract partial class OutlookItem : PropertyBag
    {
        internal readonly Application App;

        internal OutlookItem(Application app)
        {
            App = app;
            Attachments = new Attachments();
        }

        internal abstract OlItemType ItemType { get; }

        /// <summary>The folder holding the item; null until its first Save.</summary>
        public MAPIFolder Parent { get; internal set; }
        public string EntryID => Get("");
        public DateTime CreationTime => Get(NoDate);
        public DateTime LastModificationTime => Get(NoDate);
        public string Subject { get => Get(""); set => Set(value ?? ""); }
        public virtual string Body { get => Get(""); set => Set(value ?? ""); }
        public OlSensitivity Sensitivity { get => Get(OlSensitivity.olNormal); set => Set(value); }
        public UserProperties UserProperties { get; } = new UserProperties();
        public Attachments Attachments { get; }

        /// <summary>First save: joins its type's default folder (ItemAdd); later saves: ItemChange.</summary>
        public void Save()
        {
            DateTime now = DateTime.Now;
            Set(now, nameof(LastModificationTime));
            if (Parent == null)
            {
                Set(now, nameof(CreationTime));
                Set(Guid.NewGuid().ToString("N").ToUpperInvariant(), nameof(EntryID));
                Parent = App.HomeFolder(ItemType);
                Parent.Items.Added(this);
            }
            else Parent.Items.Changed(this);
        }

        /// <summary>Moves the item to Deleted Items; from Deleted Items it is gone for good.</summary>
        public void Delete()
        {
            MAPIFolder from = Parent;
            if (from == null) return;
            MAPIFolder bin = App.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            from.Items.Removed(this);
            if (from != bin)
            {
                Parent = bin;
                bin.Items.Added(this);
            }
            else Parent = null;
            App.Unselect(this);
        }
    }

    public class MailItem : OutlookItem
    {
        internal MailItem(Application app) : base(app) { }
        internal override OlItemType ItemType => OlItemType.olMailItem;

        public string To { get => Get(""); set => Set(value ?? ""); }
        public string CC { get => Get(""); set => Set(value ?? ""); }
        public string BCC { get => Get(""); set => Set(value ?? ""); }
        public string SenderEmailAddress { get => Get(""); set => Set(value ?? ""); }
        public string SenderName { get => Get(""); set => Set(value ?? ""); }
        public DateTime ReceivedTime { get => Get(NoDate); set => Set(value); }

        // Body and HTMLBody show the same text: each is derived from the other when not set.
        public override string Body
        {
            get
            {
                string body = base.Body, html = Get("", nameof(HTMLBody));
                if (body.Length > 0 || html.Length == 0) return body;
                string text = Regex.Replace(html, @"<br\s*/?>|</p>", "\r\n", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"<head.*?</head>|<[^>]*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return WebUtility.HtmlDecode(text).Trim();
            }
            set => base.Body = value;
        }

        public string HTMLBody
        {
            get
            {
                string html = Get(""), body = base.Body;
                if (html.Length > 0 || body.Length == 0) return html;
                return "<html><body>" + WebUtility.HtmlEncode(body).Replace("\r\n", "\n").Replace("\n", "<br>")
                       + "</body></html>";
            }
            set => Set(value ?? "");
        }

        /// <summary>The recipients named in To, CC and BCC (separated by ';').</summary>
        public Recipients Recipients => new Recipients((To + ";" + CC + ";" + BCC)
            .Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => new Recipient(s)).ToList());

        /// <summary>A new, unsaved mail addressed to this mail's sender.</summary>
        public MailItem Reply()
        {
            // Only Subject and To are set here. Outlook's Reply also puts the original message,
            // quoted, into the new body.
            return new MailItem(App) { Subject = "RE: " + Subject, To = SenderEmailAddress };
        }
    }

    public class TaskItem : OutlookItem
    {
        internal TaskItem(Application app) : base(app) { }
        internal override OlItemType ItemType => OlItemType.olTaskItem;

        public DateTime StartDate { get => Get(NoDate); set => Set(value); }
        public DateTime DueDate { get => Get(NoDate); set => Set(value); }
        public OlTaskStatus Status { get => Get(OlTaskStatus.olTaskNotStarted); set => Set(value); }
        public OlImportance Importance { get => Get(OlImportance.olImportanceNormal); set => Set(value); }
    }

    public partial class AppointmentItem : OutlookItem
    {
        RecurrencePattern pattern;

        internal AppointmentItem(Application app) : base(app)
        {
            // A new appointment starts at the next half hour and lasts 30 minutes.
            DateTime now = DateTime.Now;
            Start = now.Date.AddMinutes(Math.Ceiling(now.TimeOfDay.TotalMinutes / 30) * 30);
            End = Start.AddMinutes(30);
        }

        internal override OlItemType ItemType => OlItemType.olAppointmentItem;

        public string Location { get => Get(""); set => Set(value ?? ""); }
        public DateTime Start { get => Get(NoDate); set => Set(value); }
        public DateTime End { get => Get(NoDate); set => Set(value); }
        public bool IsRecurring => pattern != null;

        /// <summary>The same pattern on every call; asking for it makes the appointment recurring
        /// (weekly on the start's weekday, no end, until changed).</summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (pattern == null)
            {
                pattern = new RecurrencePattern(this)
                {
                    RecurrenceType = OlRecurrenceType.olRecursWeekly,
                    Interval = 1,
                    DayOfWeekMask = (OlDaysOfWeek)(1 << (int)Start.DayOfWeek),
                    DayOfMonth = Start.Day,
                    MonthOfYear = Start.Month,
                    PatternStartDate = Start.Date,
                    PatternEndDate = NoDate,
                };
            }
            return pattern;
        }

        public void ClearRecurrencePattern() => pattern = null;
    }

    public class ContactItem : OutlookItem
    {
        internal ContactItem(Application app) : base(app) { }
        internal override OlItemType ItemType => OlItemType.olContactItem;

        // Changing a name part makes FullName "First Middle Last" again, as Outlook does.
        public string FirstName { get => Get(""); set { Set(value ?? ""); ComposeFullName(); } }
        public string MiddleName { get => Get(""); set { Set(value ?? ""); ComposeFullName(); } }
        public string LastName { get => Get(""); set { Set(value ?? ""); ComposeFullName(); } }
        public string FullName { get => Get(""); set => Set(value ?? ""); }
        public string Email1Address { get => Get(""); set => Set(value ?? ""); }
        public string BusinessTelephoneNumber { get => Get(""); set => Set(value ?? ""); }
        public string BusinessFaxNumber { get => Get(""); set => Set(value ?? ""); }
        public string BusinessAddressStreet { get => Get(""); set => Set(value ?? ""); }
        public string BusinessAddressCity { get => Get(""); set => Set(value ?? ""); }
        public string BusinessAddressState { get => Get(""); set => Set(value ?? ""); }
        public string BusinessAddressPostalCode { get => Get(""); set => Set(value ?? ""); }
        public string BusinessAddressCountry { get => Get(""); set => Set(value ?? ""); }
        public string WebPage { get => Get(""); set => Set(value ?? ""); }

        void ComposeFullName()
        {
            Set(string.Join(" ", new[] { FirstName, MiddleName, LastName }.Where(s => s.Length > 0)), nameof(FullName));
        }
    }

    /// <summary>StartTime and EndTime are the appointment's Start and End (the first occurrence).</summary>
    public class RecurrencePattern : PropertyBag
    {
        readonly AppointmentItem owner;
        internal RecurrencePattern(AppointmentItem owner) { this.owner = owner; }

        public OlRecurrenceType RecurrenceType { get => Get(OlRecurrenceType.olRecursWeekly); set => Set(value); }
        public int Interval { get => Get(1); set => Set(value); }
        public OlDaysOfWeek DayOfWeekMask { get => Get((OlDaysOfWeek)0); set => Set(value); }
        public int DayOfMonth { get => Get(0); set => Set(value); }
        public int MonthOfYear { get => Get(0); set => Set(value); }
        public int Occurrences { get => Get(0); set => Set(value); }
        public DateTime PatternStartDate { get => Get(NoDate); set => Set(value); }
        public DateTime PatternEndDate { get => Get(NoDate); set => Set(value); }

        public DateTime StartTime
        {
            get => owner.Start;
            set { owner.Start = value; PatternStartDate = value.Date; }
        }

        public DateTime EndTime { get => owner.End; set => owner.End = value; }
    }

    public class UserProperties
    {
        internal readonly List<UserProperty> List = new List<UserProperty>();

        public int Count => List.Count;
        /// <summary>
        /// This stub takes only a 1-based number. Outlook's Item also accepts a property name.
        /// </summary>
        public UserProperty Item(int Index) => List[Index - 1];

        /// <summary>
        /// Custom is ignored here, and only user properties are searched. That matches Outlook's
        /// default of true, but Outlook searches the item's built-in properties instead when Custom
        /// is false.
        /// </summary>
        public UserProperty Find(string Name, object Custom = null)
            => List.Find(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Adds the property (or returns the one of that name the item already has).</summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            UserProperty p = Find(Name);
            if (p == null) List.Add(p = new UserProperty(Name, Type));
            return p;
        }
    }

    public class UserProperty
    {
        object value;

        internal UserProperty(string name, OlUserPropertyType type) { Name = name; Type = type; value = Coerce(null); }

        public string Name { get; }
        public OlUserPropertyType Type { get; }

        /// <summary>Always of the property's type (string, double, int, bool, DateTime); never null.</summary>
        public object Value { get => value; set => this.value = Coerce(value); }

        internal static Type ClrType(OlUserPropertyType type)
        {
            switch (type)
            {
                case OlUserPropertyType.olNumber: return typeof(double);
                case OlUserPropertyType.olInteger: return typeof(int);
                case OlUserPropertyType.olYesNo: return typeof(bool);
                case OlUserPropertyType.olDateTime: return typeof(DateTime);
                default: return typeof(string);
            }
        }

        object Coerce(object v)
        {
            Type t = ClrType(Type);
            if (v == null || v is DBNull)
                return t == typeof(string) ? "" : t == typeof(DateTime) ? PropertyBag.NoDate : Activator.CreateInstance(t);
            return Convert.ChangeType(v, t, CultureInfo.CurrentCulture);
        }
    }

    public class Attachments
    {
        internal readonly List<Attachment> List = new List<Attachment>();

        public int Count => List.Count;
        public Attachment Item(int Index) => List[Index - 1];

        /// <summary>Attaches a copy of the file (its bytes are read now).</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            string path = Source as string ?? throw new ArgumentException("The attachment source must be a file path.");
            var a = new Attachment(this, Path.GetFileName(path), DisplayName as string, File.ReadAllBytes(path));
            List.Add(a);
            return a;
        }
    }

    public class Attachment
    {
        readonly Attachments owner;

        internal Attachment(Attachments owner, string fileName, string displayName, byte[] data)
        {
            this.owner = owner;
            FileName = fileName;
            DisplayName = string.IsNullOrEmpty(displayName) ? fileName : displayName;
            Data = data;
        }

        public string FileName { get; }
        public string DisplayName { get; set; }
        /// <summary>Stand-in extra: the attached bytes.</summary>
        public byte[] Data { get; }

        public void SaveAsFile(string Path) => File.WriteAllBytes(Path, Data);
        public void Delete() => owner.List.Remove(this);
    }

    public class Recipients
    {
        readonly List<Recipient> list;
        internal Recipients(List<Recipient> list) { this.list = list; }
        public int Count => list.Count;
        public Recipient Item(int Index) => list[Index - 1];
    }

    public class Recipient
    {
        internal Recipient(string address) { Address = address; }
        public string Address { get; }
    }
}
