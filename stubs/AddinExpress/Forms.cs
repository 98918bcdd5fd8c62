// Stand-in for the Add-in Express Outlook forms (ADXOlFormsManager and its items: .NET forms
// embedded in regions of the Outlook explorer), for running GalvaTia off Windows. Not Add-in
// Express code. The host program embeds the forms by setting ADXOlFormsManager.RegionHost.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using AddinExpress.MSO;
using OOM = global::Outlook;

namespace AddinExpress.OL
{
    // Outlook item types a form is shown for: bit (1 << OlItemType) of the current folder's DefaultItemType.
    [Flags]
    public enum ADXOlExplorerItemTypes
    {
        olMailItem = 1, olAppointmentItem = 2, olContactItem = 4, olTaskItem = 8,
        olJournalItem = 16, olNoteItem = 32, olPostItem = 64, olDistributionListItem = 128
    }

    // The explorer region a form is shown in (explLayoutNone: not shown).
    public enum ADXOlExplorerLayout { explLayoutNone = 0, ADXOlLayoutOutlookToDoBar, BottomSubpane, explLayoutAdvancedForm }

    // Implemented by the host program: puts a form into (or takes it out of) an explorer region.
    public interface IADXOlRegionHost
    {
        void Show(ADXOlForm form, ADXOlExplorerLayout layout);
        void Hide(ADXOlForm form);
    }

    public class ADXForm : Form { }

    public class ADXOlForm : ADXForm { }

    public class ADXOlFormsCollection : Collection<ADXOlFormsCollectionItem>
    {
        private readonly ADXOlFormsManager manager;
        internal ADXOlFormsCollection(ADXOlFormsManager manager) { this.manager = manager; }

        protected override void InsertItem(int index, ADXOlFormsCollectionItem item)
        {
            item.Manager = manager;
            base.InsertItem(index, item);
        }
    }

    public class ADXOlFormsManager : Component
    {
        public ADXOlFormsManager() { Items = new ADXOlFormsCollection(this); }
        public ADXOlFormsManager(IContainer container) : this() { container.Add(this); }

        // Where forms are shown; with none set a form opens as an ordinary top-level window.
        public static IADXOlRegionHost RegionHost { get; set; }

        public ADXOlFormsCollection Items { get; }
        internal ADXAddinModule Owner { get; private set; }

        public void SetOwner(ADXAddinModule module) { Owner = module; }

        internal void Connect(ADXAddinModule module, OOM.Application app)
        {
            if (Owner == null) Owner = module;
            if (app == null) return;
            app.ExplorerFolderSwitch += explorer =>
            {
                try { ApplyTo(explorer); }
                catch (Exception ex) { Console.WriteLine("ADXOlFormsManager: " + (ex.InnerException ?? ex)); }
            };
            app.ExplorerClose += explorer => { foreach (var item in Items) item.Close(explorer); };
        }

        internal void ApplyTo(object explorer)
        {
            foreach (var item in Items) item.ApplyTo(explorer);
        }
    }

    public class ADXOlFormsCollectionItem : Component
    {
        private readonly Dictionary<object, ADXOlForm> forms = new Dictionary<object, ADXOlForm>();

        public ADXOlFormsCollectionItem() { }
        public ADXOlFormsCollectionItem(IContainer container) { container.Add(this); }

        public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }
        public ADXOlExplorerLayout ExplorerLayout { get; set; }
        public string FormClassName { get; set; }
        internal ADXOlFormsManager Manager { get; set; }

        public int FormInstanceCount { get { Prune(); return forms.Count; } }

        public ADXOlForm FormInstances(int index)
        {
            Prune();
            return new List<ADXOlForm>(forms.Values)[index];
        }

        // The form of the active explorer, or null when none has been created there.
        public ADXOlForm GetCurrentForm()
        {
            var explorer = (Manager?.Owner?.HostApplication as OOM._Application)?.ActiveExplorer();
            Prune();
            return explorer != null && forms.TryGetValue(explorer, out var form) ? form : null;
        }

        // Shows the form in the explorer if its current folder holds this item's types and a layout
        // is set (creating the form the first time); hides it otherwise.
        public void ApplyTo(object explorer)
        {
            var folder = (explorer as OOM._Explorer)?.CurrentFolder;
            bool matches = folder != null && ExplorerLayout != ADXOlExplorerLayout.explLayoutNone
                && (ExplorerItemTypes & (ADXOlExplorerItemTypes)(1 << (int)folder.DefaultItemType)) != 0;
            Prune();
            forms.TryGetValue(explorer, out var form);
            if (matches)
            {
                if (form == null) forms[explorer] = form = CreateForm();
                if (ADXOlFormsManager.RegionHost != null) ADXOlFormsManager.RegionHost.Show(form, ExplorerLayout);
                else form.Show();
            }
            else if (form != null)
            {
                if (ADXOlFormsManager.RegionHost != null) ADXOlFormsManager.RegionHost.Hide(form);
                else form.Hide();
            }
        }

        internal void Close(object explorer)
        {
            if (!forms.TryGetValue(explorer, out var form)) return;
            forms.Remove(explorer);
            if (form.IsDisposed) return;
            ADXOlFormsManager.RegionHost?.Hide(form);
            form.Dispose();
        }

        private ADXOlForm CreateForm()
        {
            var type = Manager?.Owner?.GetType().Assembly.GetType(FormClassName)
                ?? throw new InvalidOperationException("Form class not found: " + FormClassName);
            return (ADXOlForm)Activator.CreateInstance(type);
        }

        private void Prune()
        {
            foreach (var key in new List<object>(forms.Keys))
                if (forms[key].IsDisposed) forms.Remove(key);
        }
    }
}
