// Stand-in for the Add-in Express ribbon components (Office 2007+ Fluent ribbon), for running
// GalvaTia off Windows. Not Add-in Express code. The components hold what the add-in sets; the host
// program draws them from module.GetContainer().Components and calls OpenMenu/DoClick.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonCreateMenu_EventHandler(object sender, ADXRibbonCreateMenuEventArgs e);

    // The ribbons (Outlook windows) a component appears on.
    [System.Flags]
    public enum ADXRibbons
    {
        msrOutlookMailRead = 1, msrOutlookMailCompose = 2, msrOutlookAppointment = 4,
        msrOutlookTask = 8, msrOutlookContact = 16, msrOutlookExplorer = 32
    }

    // What Office passes to a ribbon callback: the control's id and tag and the window it sits on.
    public interface IRibbonControl
    {
        string Id { get; }
        string Tag { get; }
        object Context { get; }
    }

    internal class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
        public string Tag { get; set; }
        public object Context { get; set; }
    }

    public class ADXRibbonControlCollection : Collection<ADXRibbonComponent> { }

    public class ADXRibbonComponent : Component
    {
        public ADXRibbonComponent() { }
        public ADXRibbonComponent(IContainer container) { container.Add(this); }

        public string Id { get; set; }
        public string IdMso { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public ADXRibbons Ribbons { get; set; }
        public ADXRibbonControlCollection Controls { get; } = new ADXRibbonControlCollection();
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }

        internal IRibbonControl Describe(string tag, object context)
        {
            return new RibbonControl { Id = Id, Tag = tag, Context = context };
        }
    }

    public class ADXRibbonTab : ADXRibbonComponent
    {
        public ADXRibbonTab() { }
        public ADXRibbonTab(IContainer container) : base(container) { }
    }

    public class ADXRibbonGroup : ADXRibbonComponent
    {
        public ADXRibbonGroup() { }
        public ADXRibbonGroup(IContainer container) : base(container) { }
    }

    public class ADXRibbonCreateMenuEventArgs : System.EventArgs
    {
        private readonly ADXRibbonMenu menu;
        internal readonly List<ADXRibbonComponent> Added = new List<ADXRibbonComponent>();

        internal ADXRibbonCreateMenuEventArgs(ADXRibbonMenu menu) { this.menu = menu; }

        // Adds a control to the menu that is being opened.
        public void AddControl(ADXRibbonComponent control)
        {
            menu.Controls.Add(control);
            Added.Add(control);
        }
    }

    public class ADXRibbonMenu : ADXRibbonComponent
    {
        public ADXRibbonMenu() { }
        public ADXRibbonMenu(IContainer container) : base(container) { }

        public bool Dynamic { get; set; }
        public event ADXRibbonCreateMenu_EventHandler OnCreate;

        // Host: the menu is being opened. A dynamic menu is built anew by OnCreate every time.
        public IList<ADXRibbonComponent> OpenMenu()
        {
            if (!Dynamic) return new List<ADXRibbonComponent>(Controls);
            var e = new ADXRibbonCreateMenuEventArgs(this);
            OnCreate?.Invoke(this, e);
            return e.Added;
        }
    }

    public class ADXRibbonButton : ADXRibbonComponent
    {
        public ADXRibbonButton() { }
        public ADXRibbonButton(IContainer container) : base(container) { }

        public int Tag { get; set; }
        public event ADXRibbonOnAction_EventHandler OnClick;

        // Host: the user clicked the button (context: the explorer or inspector it sits on).
        public void DoClick(object context = null)
        {
            if (Enabled) OnClick?.Invoke(this, Describe(Tag.ToString(), context), false);
        }
    }

    public class ADXRibbonCheckBox : ADXRibbonComponent
    {
        public ADXRibbonCheckBox() { }
        public ADXRibbonCheckBox(IContainer container) : base(container) { }

        public bool Pressed { get; set; }
        public event ADXRibbonOnAction_EventHandler OnClick;

        // Host: the user clicked the check box; it toggles and reports the new state.
        public void DoClick(object context = null)
        {
            if (!Enabled) return;
            Pressed = !Pressed;
            OnClick?.Invoke(this, Describe("", context), Pressed);
        }
    }

    public class ADXRibbonContextMenu : ADXRibbonComponent
    {
        public ADXRibbonContextMenu() { }
        public ADXRibbonContextMenu(IContainer container) : base(container) { }

        // Office context menus (idMso) this menu's controls are added to.
        public List<string> ContextMenuNames { get; } = new List<string>();
    }
}
