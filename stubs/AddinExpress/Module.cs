// Stand-in for the Add-in Express framework (add-in module, Outlook application and items events),
// for running GalvaTia off Windows against the Outlook stand-in. Not Add-in Express code.
// Written from the add-in's calls; the host program loads the module through OnConnection,
// OnStartupComplete and OnBeginShutdown (the names of Office's IDTExtensibility2).
using System;
using System.ComponentModel;
using OOM = global::Outlook;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);

    [Flags] public enum ADXOfficeHostApp { ohaOutlook = 0x40 }

    public enum ADXOlDefaultFolders
    {
        olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderInbox = 6,
        olFolderCalendar = 9, olFolderContacts = 10, olFolderTasks = 13
    }

    public class ADXCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ADXAddinModule : Component
    {
        private IContainer container;

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinBeginShutdown;

        public object HostApplication { get; private set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        // Office 2003 command bars collection the module works on (FindCommandBarObj searches it).
        public object CommandBarsObj { get; set; }

        public int HostMajorVersion
        {
            get
            {
                var app = HostApplication as OOM._Application;
                if (app == null || string.IsNullOrEmpty(app.Version)) return 0;
                return int.Parse(app.Version.Split('.')[0]);
            }
        }

        public virtual IContainer GetContainer()
        {
            return container ?? (container = new Container());
        }

        // COM (un)registration: nothing to register off Windows.
        public static void ADXRegister(Type t) { }
        public static void ADXUnregister(Type t) { }
        public virtual void UninstallControls() { }

        // The command bar of that name in CommandBarsObj (an explorer's Office.CommandBars), or null.
        public object FindCommandBarObj(string name)
        {
            var bars = CommandBarsObj as global::Office.CommandBars;
            if (bars == null) return null;
            try { return bars[name]; }
            catch (ArgumentException) { return null; }
        }

        public void OnConnection(object application)
        {
            HostApplication = application;
            var app = application as OOM.Application;
            foreach (var c in GetContainer().Components)
            {
                if (c is ADXOutlookAppEvents ev) ev.Connect(app);
                else if (c is AddinExpress.OL.ADXOlFormsManager fm) fm.Connect(this, app);
            }
            AddinInitialize?.Invoke(this, EventArgs.Empty);
        }

        public void OnStartupComplete()
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
            var app = HostApplication as OOM.Application;
            var explorer = app?.ActiveExplorer();
            if (explorer == null) return;
            foreach (var c in GetContainer().Components)
                if (c is AddinExpress.OL.ADXOlFormsManager fm) fm.ApplyTo(explorer);
        }

        public void OnBeginShutdown()
        {
            AddinBeginShutdown?.Invoke(this, EventArgs.Empty);
        }
    }

    // Forwards the Outlook application's explorer and inspector events once the module connects.
    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents() { }
        public ADXOutlookAppEvents(IContainer container) { container.Add(this); }

        public event ADXOlInspector_EventHandler NewInspector;
        public event ADXOlInspector_EventHandler InspectorActivate;
        public event ADXOlExplorer_EventHandler ExplorerClose;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event EventHandler CommandBarsUpdate;

        internal void Connect(OOM.Application app)
        {
            if (app == null) return;
            app.NewInspector += i => NewInspector?.Invoke(this, i, FolderName(i));
            app.InspectorActivate += i => InspectorActivate?.Invoke(this, i, FolderName(i));
            app.ExplorerClose += e => ExplorerClose?.Invoke(this, e);
            app.ExplorerSelectionChange += e =>
            {
                ExplorerSelectionChange?.Invoke(this, e);
                CommandBarsUpdate?.Invoke(this, EventArgs.Empty);
            };
        }

        // Name of the folder that holds the inspector's item ("" for an unsaved item).
        private static string FolderName(OOM.Inspector inspector)
        {
            OOM.MAPIFolder folder = null;
            switch (inspector?.CurrentItem)
            {
                case OOM.MailItem m: folder = m.Parent; break;
                case OOM.TaskItem t: folder = t.Parent; break;
                case OOM.AppointmentItem a: folder = a.Parent; break;
                case OOM.ContactItem c: folder = c.Parent; break;
            }
            return folder?.Name ?? string.Empty;
        }
    }

    // Items events of one default folder, delivered to the overridable Process* methods.
    public class ADXOutlookItemsEvents : IDisposable
    {
        private readonly ADXAddinModule module;
        private OOM.Items items;
        private Action<object> onAdd, onChange;
        private Action onRemove;

        public ADXOutlookItemsEvents(ADXAddinModule module) { this.module = module; }

        public void ConnectTo(ADXOlDefaultFolders folder, bool eventClassReleasesComObjects)
        {
            RemoveConnection();
            var app = module.HostApplication as OOM.Application
                ?? throw new InvalidOperationException("The add-in module is not connected to Outlook.");
            items = app.GetNamespace("MAPI").GetDefaultFolder((OOM.OlDefaultFolders)(int)folder).Items;
            onAdd = item => Run(() => ProcessItemAdd(item));
            onChange = item => Run(() => ProcessItemChange(item));
            onRemove = () => Run(ProcessItemRemove);
            items.ItemAdd += onAdd;
            items.ItemChange += onChange;
            items.ItemRemove += onRemove;
        }

        private void RemoveConnection()
        {
            if (items == null) return;
            items.ItemAdd -= onAdd;
            items.ItemChange -= onChange;
            items.ItemRemove -= onRemove;
            items = null;
        }

        public void Dispose() { RemoveConnection(); }

        // Outlook swallows exceptions thrown by add-in event handlers; say what happened on the console.
        private static void Run(Action a)
        {
            try { a(); }
            catch (Exception ex) { Console.WriteLine("ADXOutlookItemsEvents: " + ex); }
        }

        public virtual void ProcessItemAdd(object item) { }
        public virtual void ProcessItemChange(object item) { }
        public virtual void ProcessItemRemove() { }
        public virtual void ProcessBeforeFolderMove(object moveTo, ADXCancelEventArgs e) { }
        public virtual void ProcessBeforeItemMove(object item, object moveTo, ADXCancelEventArgs e) { }
    }
}

namespace AddinExpress.Outlook
{
    // Outlook's object-model security prompts do not exist here; the flag is kept as set.
    public class SecurityManager
    {
        public bool DisableOOMWarnings { get; set; }
    }
}

namespace AddinExpress.ToolbarControls
{
    // Hosts .NET controls on Office 2003 command bars; nothing to adapt on Outlook 2010's ribbon.
    public class ADXOutlookControlAdapter : Component
    {
        public ADXOutlookControlAdapter() { }
        public ADXOutlookControlAdapter(IContainer container) { container.Add(this); }
    }
}

namespace AddinExpress.Extensions
{
    // The add-in imports this namespace but calls nothing in it; this type only makes it exist.
    internal static class NamespaceMarker { }
}
