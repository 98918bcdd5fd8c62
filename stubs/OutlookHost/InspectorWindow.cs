// Stands in for Microsoft Outlook's user interface (the host program), to run GalvaTia off Windows:
// the inspector window of an opened item (its fields, attachments, Save, and the add-in's
// inspector ribbon for that kind of item). Not Microsoft code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace OutlookHost
{
    class InspectorWindow : Form
    {
        public readonly object Item;
        readonly Outlook.Inspector inspector;
        readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
        readonly ListBox attachments = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        readonly List<KeyValuePair<CheckBox, ADXRibbonCheckBox>> checkBoxes = new List<KeyValuePair<CheckBox, ADXRibbonCheckBox>>();

        // Opens the item as Outlook does: a new inspector (NewInspector), then its activation.
        public static void Open(Outlook.Application app, ADXAddinModule module, object item)
        {
            var open = System.Windows.Forms.Application.OpenForms.OfType<InspectorWindow>().FirstOrDefault(w => w.Item == item);
            if (open != null)
            {
                open.Activate();
                return;
            }
            Outlook.Inspector inspector = app.Inspectors.Add(item);
            var window = new InspectorWindow(inspector, module);
            window.Show();
            inspector.Activate();
            // The add-in sets its check boxes in the (posted) inspector events: read them after those.
            window.BeginInvoke((Action)window.RefreshRibbon);
        }

        InspectorWindow(Outlook.Inspector inspector, ADXAddinModule module)
        {
            this.inspector = inspector;
            Item = inspector.CurrentItem;
            Text = OlItem.Title(Item);
            Size = new Size(640, 640);
            StartPosition = FormStartPosition.CenterScreen;

            var tools = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, ShowItemToolTips = false };
            tools.Items.Add(new ToolStripButton("Save", null, (s, e) => { OlItem.Save(Item); Text = OlItem.Title(Item); grid.Refresh(); }));

            var ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, BackColor = Color.FromArgb(223, 233, 245), Padding = new Padding(4) };
            // Any item that is not a task, appointment or contact gets the mail read ribbon, new
            // mail being written included, whereas Outlook shows a separate compose ribbon for
            // mail being written.
            ADXRibbons kind = Item switch
            {
                Outlook.TaskItem _ => ADXRibbons.msrOutlookTask,
                Outlook.AppointmentItem _ => ADXRibbons.msrOutlookAppointment,
                Outlook.ContactItem _ => ADXRibbons.msrOutlookContact,
                _ => ADXRibbons.msrOutlookMailRead,
            };
            // The add-in's own tabs (no IdMso) for this kind of inspector.
            foreach (var tab in module.GetContainer().Components.OfType<ADXRibbonTab>()
                .Where(t => string.IsNullOrEmpty(t.IdMso) && (t.Ribbons & kind) != 0 && t.Visible))
            {
                ribbon.Controls.Add(new Label { Text = tab.Caption, AutoSize = true, Font = new Font(Font, FontStyle.Bold), Margin = new Padding(3, 6, 12, 3) });
                foreach (ADXRibbonComponent group in tab.Controls)
                {
                    ribbon.Controls.Add(new Label { Text = group.Caption + ":", AutoSize = true, ForeColor = Color.DimGray, Margin = new Padding(3, 6, 3, 3) });
                    // Only the check boxes of each group are drawn and every other kind of control
                    // is left out, and a group is shown even when it is not visible, whereas
                    // Outlook shows all of a tab's visible controls and hides groups that are not
                    // visible.
                    foreach (ADXRibbonCheckBox check in group.Controls.OfType<ADXRibbonCheckBox>())
                    {
                        var box = new CheckBox { AutoCheck = false, AutoSize = true };
                        box.Click += (s, e) => { check.DoClick(); RefreshRibbon(); };
                        checkBoxes.Add(new KeyValuePair<CheckBox, ADXRibbonCheckBox>(box, check));
                        ribbon.Controls.Add(box);
                    }
                }
            }

            var attachmentPane = new GroupBox { Text = "Attachments", Dock = DockStyle.Bottom, Height = 150 };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 120, FlowDirection = FlowDirection.TopDown };
            var add = new Button { Text = "Add file…", Width = 110 };
            var saveAs = new Button { Text = "Save as…", Width = 110 };
            add.Click += (s, e) => AddAttachment();
            saveAs.Click += (s, e) => SaveAttachment();
            buttons.Controls.AddRange(new Control[] { add, saveAs });
            attachmentPane.Controls.Add(attachments);
            attachmentPane.Controls.Add(buttons);

            Controls.Add(grid);
            Controls.Add(attachmentPane);
            Controls.Add(ribbon);
            Controls.Add(tools);
            // The item's fields appear as a property grid of the object's public properties, not
            // as Outlook's form for that kind of item.
            grid.SelectedObject = Item;
            FillAttachments();

            Activated += (s, e) =>
            {
                inspector.Activate();
                grid.Refresh();
                FillAttachments();
                BeginInvoke((Action)RefreshRibbon);
            };
            // Closing the window discards unsaved changes without asking, whereas Outlook asks
            // whether to save a changed item before closing it.
            FormClosed += (s, e) => inspector.Close(Outlook.OlInspectorClose.olDiscard);
        }

        void RefreshRibbon()
        {
            foreach (var pair in checkBoxes)
            {
                pair.Key.Text = pair.Value.Caption;
                pair.Key.Checked = pair.Value.Pressed;
                pair.Key.Enabled = pair.Value.Enabled;
                pair.Key.Visible = pair.Value.Visible;
            }
        }

        void FillAttachments()
        {
            Outlook.Attachments list = OlItem.Attachments(Item);
            attachments.Items.Clear();
            for (int i = 1; i <= list.Count; i++)
            {
                Outlook.Attachment a = list.Item(i);
                attachments.Items.Add($"{a.DisplayName}  ({a.Data?.Length ?? 0:N0} bytes)");
            }
        }

        void AddAttachment()
        {
            using (var dialog = new OpenFileDialog { Title = "Add file" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                Outlook.Attachments list = OlItem.Attachments(Item);
                list.Add(dialog.FileName, Outlook.OlAttachmentType.olByValue, list.Count + 1, Path.GetFileName(dialog.FileName));
                FillAttachments();
            }
        }

        void SaveAttachment()
        {
            if (attachments.SelectedIndex < 0)
                return;
            Outlook.Attachment a = OlItem.Attachments(Item).Item(attachments.SelectedIndex + 1);
            using (var dialog = new SaveFileDialog { Title = "Save attachment", FileName = a.FileName })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    a.SaveAsFile(dialog.FileName);
        }
    }

    // What Outlook's views show of each kind of item, and the calls that differ only by item type.
    static class OlItem
    {
        public static string[] Headers(Outlook.OlItemType type) => type switch
        {
            Outlook.OlItemType.olAppointmentItem => new[] { "Subject", "Location", "Start", "End" },
            Outlook.OlItemType.olContactItem => new[] { "Full name", "E-mail", "Business phone", "City" },
            Outlook.OlItemType.olTaskItem => new[] { "Subject", "Status", "Due date", "Importance" },
            _ => new[] { "From", "Subject", "Received", "Attachments" },
        };

        public static string[] Row(object item) => item switch
        {
            Outlook.MailItem m => new[] { m.SenderName, m.Subject, Date(m.ReceivedTime), m.Attachments.Count == 0 ? "" : m.Attachments.Count.ToString() },
            Outlook.AppointmentItem a => new[] { a.Subject, a.Location, Date(a.Start), Date(a.End) },
            Outlook.ContactItem c => new[] { c.FullName, c.Email1Address, c.BusinessTelephoneNumber, c.BusinessAddressCity },
            Outlook.TaskItem t => new[] { t.Subject, t.Status.ToString().Replace("olTask", ""), Date(t.DueDate), t.Importance.ToString().Replace("olImportance", "") },
            _ => new[] { item.ToString(), "", "", "" },
        };

        // Outlook's "no date" is 4501-01-01.
        static string Date(DateTime d) => d.Year >= 4501 ? "None" : d.ToString("g");

        // Kind, subject and date of any item (the Deleted Items view and window titles).
        public static string[] Summary(object item) => item switch
        {
            Outlook.MailItem m => new[] { "Message", m.Subject, Date(m.ReceivedTime) },
            Outlook.AppointmentItem a => new[] { "Appointment", a.Subject, Date(a.Start) },
            Outlook.ContactItem c => new[] { "Contact", c.FullName, "" },
            Outlook.TaskItem t => new[] { "Task", t.Subject, Date(t.DueDate) },
            _ => new[] { item.GetType().Name, "", "" },
        };

        public static string Title(object item) => Summary(item)[1] + " - " + Summary(item)[0];

        public static Outlook.Attachments Attachments(object item) => item switch
        {
            Outlook.MailItem m => m.Attachments,
            Outlook.AppointmentItem a => a.Attachments,
            Outlook.ContactItem c => c.Attachments,
            Outlook.TaskItem t => t.Attachments,
            _ => null,
        };

        public static void Save(object item)
        {
            switch (item)
            {
                case Outlook.MailItem m: m.Save(); break;
                case Outlook.AppointmentItem a: a.Save(); break;
                case Outlook.ContactItem c: c.Save(); break;
                case Outlook.TaskItem t: t.Save(); break;
            }
        }

        public static void Delete(object item)
        {
            switch (item)
            {
                case Outlook.MailItem m: m.Delete(); break;
                case Outlook.AppointmentItem a: a.Delete(); break;
                case Outlook.ContactItem c: c.Delete(); break;
                case Outlook.TaskItem t: t.Delete(); break;
            }
        }
    }
}
