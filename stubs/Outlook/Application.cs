// Stand-in for Microsoft Outlook's object model (Outlook 2010, namespaces Outlook and Office),
// for running GalvaTia off Windows. Not Microsoft code: written from what the add-in, the
// Add-in Express stand-in and the host program call. An in-memory mailbox; no COM.
// This file: application, namespace, folders, item collections, explorers, inspectors, events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3 }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderInbox = 6,
        olFolderCalendar = 9, olFolderContacts = 10, olFolderTasks = 13
    }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }

    public interface _Application
    {
        string Version { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        _Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        NameSpace GetNamespace(string Type);
        object CreateItem(OlItemType ItemType);
    }

    /// <summary>The Outlook application: one mailbox, its explorers and inspectors.</summary>
    public partial class Application : _Application
    {
        // Events are posted here, so they fire after the call that caused them has returned
        // (as Outlook's do); with no context captured they are raised at once.
        readonly SynchronizationContext context;
        readonly NameSpace session;
        readonly Explorers explorers = new Explorers();
        readonly Inspectors inspectors;

        public event Action<Inspector> NewInspector;
        public event Action<Inspector> InspectorActivate;
        public event Action<Explorer> ExplorerSelectionChange;
        public event Action<Explorer> ExplorerFolderSwitch;
        public event Action<Explorer> ExplorerClose;

        public Application()
        {
            context = SynchronizationContext.Current;
            session = new NameSpace(this);
            inspectors = new Inspectors(this);
            explorers.List.Add(new Explorer(this, session.GetDefaultFolder(OlDefaultFolders.olFolderInbox)));
        }

        /// <summary>
        /// A fixed version string; Outlook reports the build that is actually installed.
        /// </summary>
        public string Version => "14.0.0.0";
        public _Explorers Explorers => explorers;
        public Inspectors Inspectors => inspectors;
        public Explorer ActiveExplorer() => explorers.List.LastOrDefault();
        public Inspector ActiveInspector() => inspectors.Active;

        public NameSpace GetNamespace(string Type)
        {
            if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Unknown namespace type: " + Type);
            return session;
        }

        public object CreateItem(OlItemType ItemType) => NewItem(ItemType);

        internal OutlookItem NewItem(OlItemType type)
        {
            // Only these four types can be created; Outlook's CreateItem also makes journal, note,
            // post and distribution list items.
            switch (type)
            {
                case OlItemType.olMailItem: return new MailItem(this);
                case OlItemType.olAppointmentItem: return new AppointmentItem(this);
                case OlItemType.olContactItem: return new ContactItem(this);
                case OlItemType.olTaskItem: return new TaskItem(this);
                default: throw new ArgumentException("Unsupported item type: " + type);
            }
        }

        internal MAPIFolder HomeFolder(OlItemType type)
        {
            switch (type)
            {
                case OlItemType.olAppointmentItem: return session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                case OlItemType.olContactItem: return session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
                case OlItemType.olTaskItem: return session.GetDefaultFolder(OlDefaultFolders.olFolderTasks);
                default: return session.GetDefaultFolder(OlDefaultFolders.olFolderInbox); // no Drafts here
            }
        }

        internal void Raise(Action action)
        {
            if (context != null) context.Post(_ => action(), null);
            else action();
        }

        internal void OnNewInspector(Inspector i) => Raise(() => NewInspector?.Invoke(i));
        internal void OnInspectorActivate(Inspector i) => Raise(() => InspectorActivate?.Invoke(i));
        internal void OnSelectionChange(Explorer e) => Raise(() => ExplorerSelectionChange?.Invoke(e));
        internal void OnFolderSwitch(Explorer e) => Raise(() => ExplorerFolderSwitch?.Invoke(e));
        internal void OnExplorerClose(Explorer e)
        {
            explorers.List.Remove(e);
            Raise(() => ExplorerClose?.Invoke(e));
        }

        // A deleted item leaves every selection (after its ItemRemove has been posted).
        internal void Unselect(OutlookItem item)
        {
            foreach (var e in explorers.List)
                if (e.Selected.Remove(item)) OnSelectionChange(e);
        }
    }

    public class NameSpace
    {
        readonly List<MAPIFolder> folders;

        internal NameSpace(Application app)
        {
            // Only these six folders exist, so GetDefaultFolder throws ArgumentException for any
            // other kind, while an Outlook mailbox also has Drafts, Sent Items, Journal and Notes
            // folders.
            folders = new List<MAPIFolder>
            {
                new MAPIFolder(app, "Inbox", OlItemType.olMailItem, OlDefaultFolders.olFolderInbox),
                new MAPIFolder(app, "Calendar", OlItemType.olAppointmentItem, OlDefaultFolders.olFolderCalendar),
                new MAPIFolder(app, "Contacts", OlItemType.olContactItem, OlDefaultFolders.olFolderContacts),
                new MAPIFolder(app, "Tasks", OlItemType.olTaskItem, OlDefaultFolders.olFolderTasks),
                new MAPIFolder(app, "Deleted Items", OlItemType.olMailItem, OlDefaultFolders.olFolderDeletedItems),
                new MAPIFolder(app, "Outbox", OlItemType.olMailItem, OlDefaultFolders.olFolderOutbox),
            };
            AllFolders = folders.AsReadOnly();
        }

        /// <summary>Stand-in extra: every folder of the mailbox, for the host.</summary>
        public IList<MAPIFolder> AllFolders { get; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return folders.Find(f => f.Kind == FolderType)
                ?? throw new ArgumentException("No such default folder: " + FolderType);
        }
    }

    public class MAPIFolder
    {
        internal readonly Application App;
        internal readonly OlDefaultFolders Kind;

        internal MAPIFolder(Application app, string name, OlItemType type, OlDefaultFolders kind)
        {
            App = app; Name = name; DefaultItemType = type; Kind = kind;
            Items = new Items(this, new List<OutlookItem>());
        }

        public string Name { get; }
        public OlItemType DefaultItemType { get; }
        public Items Items { get; }
        public bool WebViewOn { get; set; }
        public string WebViewURL { get; set; } = "";
    }

    /// <summary>A folder's items (live, with events) or a Restrict snapshot (no events).</summary>
    public class Items
    {
        readonly MAPIFolder owner;
        internal readonly List<OutlookItem> List;
        int cursor;

        internal Items(MAPIFolder owner, List<OutlookItem> list) { this.owner = owner; List = list; }

        public event Action<object> ItemAdd;
        public event Action<object> ItemChange;
        public event Action ItemRemove;

        public int Count => List.Count;
        public object Item(int Index) => List[Index - 1];
        public object GetFirst() { cursor = 0; return GetNext(); }
        public object GetNext() => cursor < List.Count ? List[cursor++] : null;

        /// <summary>Filters of the form "[Property] = value" (e.g. "[Sensitivity] = 0").</summary>
        public Items Restrict(string Filter)
        {
            // Only a single equality condition is understood; Outlook's Restrict also takes
            // comparisons such as < and >, AND/OR combinations and DASL queries, which throw
            // ArgumentException here. Enum values compare by their number, so "[Sensitivity] = 0"
            // matches items whose Sensitivity is 0.
            var m = Regex.Match(Filter ?? "", @"^\s*\[(\w+)\]\s*=\s*(.*?)\s*$");
            if (!m.Success) throw new ArgumentException("Cannot parse condition: " + Filter);
            string name = m.Groups[1].Value, wanted = m.Groups[2].Value.Trim('"', '\'');
            var hits = List.Where(item =>
            {
                var p = item.GetType().GetProperty(name);
                if (p == null) return false;
                object v = p.GetValue(item);
                string s = v is Enum ? Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)
                                     : Convert.ToString(v, CultureInfo.InvariantCulture);
                return string.Equals(s, wanted, StringComparison.OrdinalIgnoreCase);
            });
            return new Items(null, hits.ToList());
        }

        internal void Added(OutlookItem item)
        {
            List.Add(item);
            owner.App.Raise(() => ItemAdd?.Invoke(item));
        }

        internal void Changed(OutlookItem item) => owner.App.Raise(() => ItemChange?.Invoke(item));

        internal void Removed(OutlookItem item)
        {
            List.Remove(item);
            owner.App.Raise(() => ItemRemove?.Invoke());
        }
    }

    public interface _Explorers { int Count { get; } }

    public class Explorers : _Explorers
    {
        internal readonly List<Explorer> List = new List<Explorer>();
        public int Count => List.Count;
    }

    public interface _Explorer
    {
        _Application Application { get; }
        MAPIFolder CurrentFolder { get; set; }
        Selection Selection { get; }
        object CommandBars { get; }
        void AddToSelection(object Item);
        void ClearSelection();
        void Close();
    }

    public class Explorer : _Explorer
    {
        readonly Application app;
        readonly Office.CommandBars commandBars = new Office.CommandBars();
        MAPIFolder folder;
        internal readonly List<object> Selected = new List<object>();

        internal Explorer(Application app, MAPIFolder folder) { this.app = app; this.folder = folder; }

        public _Application Application => app;
        public object CommandBars => commandBars;
        public Selection Selection => new Selection(Selected.ToList());

        /// <summary>Switching folders empties the selection.</summary>
        public MAPIFolder CurrentFolder
        {
            get => folder;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (value == folder) return;
                folder = value;
                bool hadSelection = Selected.Count > 0;
                Selected.Clear();
                app.OnFolderSwitch(this);
                if (hadSelection) app.OnSelectionChange(this);
            }
        }

        public void AddToSelection(object Item)
        {
            if (Item == null) throw new ArgumentNullException(nameof(Item));
            if (Selected.Contains(Item)) return;
            Selected.Add(Item);
            app.OnSelectionChange(this);
        }

        public void ClearSelection()
        {
            Selected.Clear();
            app.OnSelectionChange(this);
        }

        /// <summary>
        /// In Outlook, closing the last explorer while no inspector is open ends the application;
        /// here the explorer only leaves the list, and ActiveExplorer then returns null.
        /// </summary>
        public void Close() => app.OnExplorerClose(this);
    }

    public class Selection
    {
        readonly List<object> items;
        internal Selection(List<object> items) { this.items = items; }
        public int Count => items.Count;
        public object Item(int Index) => items[Index - 1];
    }

    public class Inspectors
    {
        readonly Application app;
        internal readonly List<Inspector> Open = new List<Inspector>();
        readonly List<Inspector> activated = new List<Inspector>(); // oldest first

        internal Inspectors(Application app) { this.app = app; }

        public int Count => Open.Count;
        internal Inspector Active => activated.LastOrDefault();

        /// <summary>Opens an inspector on the item (not yet active: call Activate).</summary>
        public Inspector Add(object Item)
        {
            if (Item == null) throw new ArgumentNullException(nameof(Item));
            var inspector = new Inspector(this, Item);
            Open.Add(inspector);
            app.OnNewInspector(inspector);
            return inspector;
        }

        internal void Activate(Inspector i)
        {
            if (!Open.Contains(i)) throw new InvalidOperationException("The inspector is closed.");
            activated.Remove(i);
            activated.Add(i);
            app.OnInspectorActivate(i);
        }

        internal void Close(Inspector i)
        {
            Open.Remove(i);
            activated.Remove(i);
        }
    }

    public class Inspector
    {
        readonly Inspectors owner;
        internal Inspector(Inspectors owner, object item) { this.owner = owner; CurrentItem = item; }

        public object CurrentItem { get; }
        public void Activate() => owner.Activate(this);

        public void Close(OlInspectorClose SaveMode)
        {
            // Only olSave saves; olPromptForSave closes without saving or asking, where Outlook
            // would prompt the user.
            if (SaveMode == OlInspectorClose.olSave) (CurrentItem as OutlookItem)?.Save();
            owner.Close(this);
        }
    }
}

namespace Office
{
    /// <summary>Outlook 2010 explorers have ribbons; their command bar collection is empty.</summary>
    public class CommandBars
    {
        internal readonly List<CommandBar> List = new List<CommandBar>();
        public int Count => List.Count;

        public CommandBar this[object Index]
        {
            get
            {
                CommandBar bar = Index is int n ? (n >= 1 && n <= List.Count ? List[n - 1] : null)
                                                : List.Find(b => b.Name == Index as string);
                return bar ?? throw new ArgumentException("No such command bar: " + Index);
            }
        }
    }

    public class CommandBar
    {
        internal CommandBar(string name) { Name = name; }
        public string Name { get; }
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls
    {
        internal readonly List<object> List = new List<object>();
        public int Count => List.Count;
    }
}
