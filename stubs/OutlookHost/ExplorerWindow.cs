// Stands in for Microsoft Outlook's user interface (the host program), to run GalvaTia off Windows:
// the explorer window (folders, items, the add-in's ribbon tabs and mail context menu, and the
// To-Do bar and bottom sub-pane regions where the add-in's forms are shown). Not Microsoft code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.OL;

namespace OutlookHost
{
    class ExplorerWindow : Form, IADXOlRegionHost
    {
        const string MailContextMenu = "Outlook.Explorer.ContextMenuMailItem";

        readonly Outlook.Application app;
        readonly ADXAddinModule module;
        readonly Outlook.Explorer explorer;
        readonly Outlook.MAPIFolder deletedItems;
        readonly ListBox folders = new ListBox { Dock = DockStyle.Left, Width = 160, IntegralHeight = false };
        readonly ToolStrip ribbon = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, ShowItemToolTips = false };
        readonly ListView list = new ListView
        {
            Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = true, HideSelection = false
        };
        readonly SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        readonly Panel toDoBar = new Panel { Dock = DockStyle.Right, Width = 340, Visible = false };
        readonly Dictionary<Form, Control> shownForms = new Dictionary<Form, Control>();
        bool filling, selectionPending;

        public ExplorerWindow(Outlook.Application app, ADXAddinModule module)
        {
            this.app = app;
            this.module = module;
            explorer = app.ActiveExplorer();
            Text = "Outlook — GalvaTia host";
            Size = new Size(1300, 820);

            var tools = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, ShowItemToolTips = false };
            tools.Items.Add(new ToolStripButton("New", null, (s, e) => NewItem()));
            tools.Items.Add(new ToolStripButton("Open", null, (s, e) => OpenSelected()));
            tools.Items.Add(new ToolStripButton("Delete", null, (s, e) => DeleteSelected()));
            ribbon.BackColor = Color.FromArgb(223, 233, 245);

            split.Panel1.Controls.Add(list);
            split.Panel2Collapsed = true;
            Controls.Add(split);
            Controls.Add(toDoBar);
            Controls.Add(folders);
            Controls.Add(ribbon);
            Controls.Add(tools);
            Load += (s, e) => split.SplitterDistance = split.Height * 55 / 100;

            var ns = app.GetNamespace("MAPI");
            deletedItems = ns.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems);
            // Only these five default folders are listed, with no folder tree and no other
            // folders, whereas Outlook's navigation pane shows the mailbox's whole folder
            // hierarchy.
            foreach (var id in new[] { Outlook.OlDefaultFolders.olFolderInbox, Outlook.OlDefaultFolders.olFolderCalendar,
                Outlook.OlDefaultFolders.olFolderContacts, Outlook.OlDefaultFolders.olFolderTasks,
                Outlook.OlDefaultFolders.olFolderDeletedItems })
            {
                Outlook.MAPIFolder folder = ns.GetDefaultFolder(id);
                folders.Items.Add(new FolderEntry(folder));
                // Outlook's view follows its folder's contents.
                folder.Items.ItemAdd += item => FolderChanged(folder);
                folder.Items.ItemChange += item => FolderChanged(folder);
                folder.Items.ItemRemove += () => FolderChanged(folder);
            }
            folders.SelectedIndexChanged += (s, e) => SwitchFolder(((FolderEntry)folders.SelectedItem).Folder);
            folders.SelectedItem = folders.Items.Cast<FolderEntry>().FirstOrDefault(f => f.Folder == explorer.CurrentFolder)
                ?? folders.Items[0];

            list.SelectedIndexChanged += (s, e) => SelectionChanged();
            list.DoubleClick += (s, e) => OpenSelected();
            list.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowContextMenu(e.Location); };
        }

        class FolderEntry
        {
            public readonly Outlook.MAPIFolder Folder;
            public FolderEntry(Outlook.MAPIFolder folder) { Folder = folder; }
            public override string ToString() => Folder.Name;
        }

        void SwitchFolder(Outlook.MAPIFolder folder)
        {
            if (explorer.CurrentFolder != folder)
                explorer.CurrentFolder = folder;
            list.Columns.Clear();
            // Deleted Items holds every kind of item: it shows what they all have.
            foreach (string header in folder == deletedItems ? new[] { "Type", "Subject", "Date" } : OlItem.Headers(folder.DefaultItemType))
                list.Columns.Add(header, header == "Subject" ? 300 : 150);
            FillList();
            SyncSelection();
            BuildRibbon(folder);
        }

        void FolderChanged(Outlook.MAPIFolder folder)
        {
            if (folder == explorer.CurrentFolder)
                FillList();
        }

        // The folder's items, keeping the selection of the items that are still there.
        void FillList()
        {
            var selected = SelectedItems();
            Outlook.Items items = explorer.CurrentFolder.Items;
            Func<object, string[]> row = explorer.CurrentFolder == deletedItems ? OlItem.Summary : (Func<object, string[]>)OlItem.Row;
            filling = true;
            list.BeginUpdate();
            list.Items.Clear();
            for (int i = 1; i <= items.Count; i++)
            {
                object item = items.Item(i);
                list.Items.Add(new ListViewItem(row(item)) { Tag = item, Selected = selected.Contains(item) });
            }
            list.EndUpdate();
            filling = false;
            if (SelectedItems().Count != selected.Count)
                SyncSelection();
        }

        List<object> SelectedItems() => list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToList();

        // The list raises one event per changed row; the explorer gets the selection once.
        void SelectionChanged()
        {
            if (filling || selectionPending)
                return;
            selectionPending = true;
            BeginInvoke((Action)(() => { if (selectionPending) SyncSelection(); }));
        }

        void SyncSelection()
        {
            selectionPending = false;
            explorer.ClearSelection();
            foreach (object item in SelectedItems())
                explorer.AddToSelection(item);
        }

        void NewItem()
        {
            InspectorWindow.Open(app, module, app.CreateItem(explorer.CurrentFolder.DefaultItemType));
        }

        void OpenSelected()
        {
            foreach (object item in SelectedItems())
                InspectorWindow.Open(app, module, item);
        }

        void DeleteSelected()
        {
            if (selectionPending)
                SyncSelection();
            foreach (object item in SelectedItems())
                OlItem.Delete(item);
        }

        // The add-in's ribbon tab for the folder's kind of items (Outlook's built-in tab it extends).
        void BuildRibbon(Outlook.MAPIFolder folder)
        {
            string idMso = folder.DefaultItemType switch
            {
                Outlook.OlItemType.olAppointmentItem => "TabCalendar",
                Outlook.OlItemType.olContactItem => "TabContacts",
                Outlook.OlItemType.olTaskItem => "TabTasks",
                _ => "TabMail",
            };
            ribbon.Items.Clear();
            // Only the add-in's tabs whose IdMso names the built-in tab are drawn, so none of
            // Outlook's own commands on that tab appear, whereas Outlook merges the add-in's
            // groups into its built-in tab next to its own groups.
            foreach (var tab in module.GetContainer().Components.OfType<ADXRibbonTab>().Where(t => t.IdMso == idMso && t.Visible))
            {
                ribbon.Items.Add(new ToolStripLabel(tab.Caption) { Font = new Font(ribbon.Font, FontStyle.Bold) });
                foreach (ADXRibbonComponent group in tab.Controls)
                {
                    if (!group.Visible)
                        continue;
                    ribbon.Items.Add(new ToolStripSeparator());
                    ribbon.Items.Add(new ToolStripLabel(group.Caption + ":") { ForeColor = Color.DimGray });
                    foreach (ADXRibbonComponent control in group.Controls)
                        if (control.Visible)
                            ribbon.Items.Add(RibbonItem(control, false));
                }
            }
        }

        // A ribbon control as a tool strip item; a menu gets its items from OpenMenu() each time it opens.
        static ToolStripItem RibbonItem(ADXRibbonComponent control, bool inMenu)
        {
            ToolStripItem item;
            if (control is ADXRibbonMenu menu)
            {
                ToolStripDropDownItem dropDown = inMenu ? new ToolStripMenuItem(menu.Caption) : (ToolStripDropDownItem)new ToolStripDropDownButton(menu.Caption);
                dropDown.DropDownItems.Add(Empty());
                dropDown.DropDownOpening += (s, e) => FillMenu(dropDown, menu);
                item = dropDown;
            }
            else if (control is ADXRibbonButton button)
            {
                item = inMenu ? new ToolStripMenuItem(button.Caption) : (ToolStripItem)new ToolStripButton(button.Caption);
                item.Click += (s, e) => button.DoClick();
            }
            else
                item = new ToolStripLabel(control.Caption);
            item.Enabled = control.Enabled;
            return item;
        }

        static void FillMenu(ToolStripDropDownItem dropDown, ADXRibbonMenu menu)
        {
            dropDown.DropDownItems.Clear();
            foreach (ADXRibbonComponent control in menu.OpenMenu())
                if (control.Visible)
                    dropDown.DropDownItems.Add(RibbonItem(control, true));
            if (dropDown.DropDownItems.Count == 0)
                dropDown.DropDownItems.Add(Empty());
        }

        static ToolStripItem Empty() => new ToolStripMenuItem("(empty)") { Enabled = false };

        // Right-click on mails: the add-in's context menu for mail items.
        void ShowContextMenu(Point at)
        {
            if (selectionPending)
                SyncSelection();
            if (!SelectedItems().Any(i => i is Outlook.MailItem))
                return;
            // The menu holds only the add-in's items for mail, without Outlook's own commands such
            // as Reply or Delete, and it opens only when a mail is among the selected items.
            var strip = new ContextMenuStrip();
            foreach (var contextMenu in module.GetContainer().Components.OfType<ADXRibbonContextMenu>()
                .Where(m => m.ContextMenuNames.Contains(MailContextMenu)))
            {
                foreach (ADXRibbonComponent control in contextMenu.Controls)
                    if (control.Visible)
                        strip.Items.Add(RibbonItem(control, true));
            }
            if (strip.Items.Count > 0)
                strip.Show(list, at);
        }

        // IADXOlRegionHost: the add-in's forms embedded in the explorer's regions.
        public void Show(ADXOlForm form, ADXOlExplorerLayout layout)
        {
            // Every layout other than the To-Do bar goes into the one bottom sub-pane, whereas
            // Outlook gives each ADXOlExplorerLayout its own region of the explorer.
            Control region = layout == ADXOlExplorerLayout.ADXOlLayoutOutlookToDoBar ? toDoBar : (Control)split.Panel2;
            if (form.Parent != region)
            {
                form.TopLevel = false;
                form.FormBorderStyle = FormBorderStyle.None;
                form.Dock = DockStyle.Fill;
                region.Controls.Add(form);
            }
            shownForms[form] = region;
            UpdateRegions();
            form.Visible = true;
            form.BringToFront();
        }

        public void Hide(ADXOlForm form)
        {
            form.Visible = false;
            shownForms.Remove(form);
            UpdateRegions();
        }

        void UpdateRegions()
        {
            toDoBar.Visible = shownForms.ContainsValue(toDoBar);
            split.Panel2Collapsed = !shownForms.ContainsValue(split.Panel2);
        }
    }
}
