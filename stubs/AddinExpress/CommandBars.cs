// Stand-in for the Add-in Express command-bar components (Office 2003 toolbars and context menus),
// for running GalvaTia off Windows. Not Add-in Express code. Outlook 2010 shows ribbons, so these
// hold what the add-in sets (captions, tags, child controls, click handlers) and are not drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public delegate void ADXClick_EventHandler(object sender);
    public delegate void ADXChange_EventHandler(object sender);

    public enum ADXMsoBarProtection { adxMsoBarNoProtection = 0, adxMsoBarNoChangeVisible = 0x20 }
    public enum ADXMsoButtonStyle { adxMsoButtonCaption = 2, adxMsoButtonIconAndCaption = 3 }
    public enum ADXOLItemTypeAction { ADXOLItemTypeValidate = 1 }

    // Outlook item types an explorer command bar or control is shown for (bit = 1 << OlItemType).
    [Flags]
    public enum ADXOlExplorerItemTypes
    {
        olMailItem = 1, olAppointmentItem = 2, olContactItem = 4, olTaskItem = 8,
        olJournalItem = 16, olNoteItem = 32, olPostItem = 64, olDistributionListItem = 128
    }

    // Outlook item types an inspector command bar or control is shown for.
    [Flags]
    public enum ADXOlInspectorItemTypes { olMail = 1, olAppointment = 2, olContact = 4, olTask = 8 }

    public class ADXBaseControlCollection : List<ADXCommandBarControl>
    {
        public new ADXCommandBarControl Add(ADXCommandBarControl control)
        {
            base.Add(control);
            return control;
        }

        // Adds a new control of the given ADXCommandBarControl type at the 1-based position
        // 'before' (0: at the end), as Office's CommandBarControls.Add does.
        public ADXCommandBarControl Add(Type controlType, string controlTag, int id, int before, bool temporary)
        {
            if (before < 0 || before > Count + 1)
                throw new ArgumentOutOfRangeException(nameof(before), "No control at position " + before + ".");
            var control = (ADXCommandBarControl)Activator.CreateInstance(controlType);
            control.ControlTag = controlTag;
            control.Temporary = temporary;
            Insert(before == 0 ? Count : before - 1, control);
            return control;
        }

        public ADXCommandBarControl GetControlByControlTag(string controlTag, bool recursive)
        {
            foreach (var c in this)
            {
                if (c.ControlTag == controlTag) return c;
                if (recursive && c is ADXCommandBarPopup p)
                {
                    var found = p.Controls.GetControlByControlTag(controlTag, true);
                    if (found != null) return found;
                }
            }
            return null;
        }
    }

    public class ADXCommandBarControlCollection : ADXBaseControlCollection { }

    public class ADXCommandBar : Component
    {
        public ADXCommandBar() { }
        public ADXCommandBar(IContainer container) { container.Add(this); }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public object CommandBarObj { get; set; }
        public bool Visible { get; set; } = true;
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public ADXMsoBarProtection Protection { get; set; }
        public ADXCommandBarControlCollection Controls { get; } = new ADXCommandBarControlCollection();

        // Binds this component to the Office command bar in CommandBarObj; here the component's
        // own Controls are the bar's controls, so there is nothing to copy.
        public void UpdateCommandBarObj(ADXAddinModule module) { }
    }

    public class ADXOlExplorerCommandBar : ADXCommandBar
    {
        public ADXOlExplorerCommandBar() { }
        public ADXOlExplorerCommandBar(IContainer container) : base(container) { }
        public ADXOlExplorerItemTypes ItemTypes { get; set; }
    }

    public class ADXOlInspectorCommandBar : ADXCommandBar
    {
        public ADXOlInspectorCommandBar() { }
        public ADXOlInspectorCommandBar(IContainer container) : base(container) { }
        public ADXOlInspectorItemTypes ItemTypes { get; set; }
    }

    public class ADXContextMenu : ADXCommandBar
    {
        public ADXContextMenu() { }
        public ADXContextMenu(IContainer container) : base(container) { }
        public ADXOfficeHostApp SupportedApp { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        // Whether the menu is also built into Office 2007+ ribbon context menus.
        public bool UseForRibbon { get; set; } = true;
    }

    public class ADXCommandBarControl : Component
    {
        public ADXCommandBarControl() { }
        public ADXCommandBarControl(IContainer container) { container.Add(this); }

        public string Caption { get; set; }
        public string ControlTag { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool BeginGroup { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public int Width { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXOlExplorerItemTypes OlExplorerItemTypes { get; set; }
        public ADXOlInspectorItemTypes OlInspectorItemTypes { get; set; }
        public ADXOLItemTypeAction OlItemTypeAction { get; set; }

        public ADXCommandBarButton AsButton => this as ADXCommandBarButton;
        public ADXCommandBarComboBox AsComboBox => this as ADXCommandBarComboBox;
        public ADXCommandBarDropDownList AsDropDownList => this as ADXCommandBarDropDownList;
        public ADXCommandBarEdit AsEdit => this as ADXCommandBarEdit;
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton() { }
        public ADXCommandBarButton(IContainer container) : base(container) { }

        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        /// <summary>
        /// Nothing in this stub raises Click; in Add-in Express it fires when the user clicks the
        /// button.
        /// </summary>
        public event ADXClick_EventHandler Click;
    }

    public class ADXCommandBarPopup : ADXCommandBarControl
    {
        public ADXCommandBarPopup() { }
        public ADXCommandBarPopup(IContainer container) : base(container) { }
        public ADXCommandBarControlCollection Controls { get; } = new ADXCommandBarControlCollection();
    }

    // A .NET control (here the add-in's check boxes) placed on an Office 2003 command bar.
    public class ADXCommandBarAdvancedControl : ADXCommandBarControl
    {
        public ADXCommandBarAdvancedControl() { }
        public ADXCommandBarAdvancedControl(IContainer container) : base(container) { }
        public Control Control { get; set; }
    }

    public class ADXCommandBarEdit : ADXCommandBarControl
    {
        public ADXCommandBarEdit() { }
        public ADXCommandBarEdit(IContainer container) : base(container) { }
        /// <summary>
        /// No code here raises Change, here or on the combo box and drop-down list below; in Add-in
        /// Express the event fires when the user changes the control's value.
        /// </summary>
        public event ADXChange_EventHandler Change;
    }

    public class ADXCommandBarComboBox : ADXCommandBarControl
    {
        public ADXCommandBarComboBox() { }
        public ADXCommandBarComboBox(IContainer container) : base(container) { }
        public event ADXChange_EventHandler Change;
    }

    public class ADXCommandBarDropDownList : ADXCommandBarControl
    {
        public ADXCommandBarDropDownList() { }
        public ADXCommandBarDropDownList(IContainer container) : base(container) { }
        public event ADXChange_EventHandler Change;
    }
}
