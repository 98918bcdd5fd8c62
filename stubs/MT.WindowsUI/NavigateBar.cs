// Replacement for the MT.WindowsUI navigation pane library (an Outlook-style navigation bar), for
// running GalvaTia off Windows. Not MT.WindowsUI code; written from GalvaTia's NavigationForm only.
// The bar shows a header with the selected button's caption, that button's RelatedControl filling
// the pane, and below it one large button per NavigateBarButton (the first DisplayedButtonCount)
// plus a strip of small image buttons for the rest.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MT.WindowsUI
{
    public class MTSplitter : Splitter { }
}

namespace MT.WindowsUI.NavigationPane
{
    public class NavigateBarButtonEventArgs : EventArgs
    {
        public NavigateBarButtonEventArgs(NavigateBarButton button) { NavigateBarButton = button; }
        public NavigateBarButton NavigateBarButton { get; }
    }

    public class NavigateBarButtonCancelEventArgs : CancelEventArgs
    {
        public NavigateBarButtonCancelEventArgs(NavigateBarButton selected, NavigateBarButton selecting)
        {
            Selected = selected;
            Selecting = selecting;
        }
        public NavigateBarButton Selected { get; }   // the button selected now
        public NavigateBarButton Selecting { get; }  // the button about to be selected
    }

    public class NavigateBarButton
    {
        public delegate void OnNavigateBarButtonSelectedEventHandler(NavigateBarButtonEventArgs e);
        public event OnNavigateBarButtonSelectedEventHandler OnNavigateBarButtonSelected;

        public string Caption { get; set; }
        public Image Image { get; set; }
        public bool Enabled { get; set; } = true;
        public string Key { get; set; }
        public Control RelatedControl { get; set; }
        public bool IsShowCaptionImage { get; set; } = true;
        public bool IsShowCaptionDescription { get; set; }

        internal void RaiseSelected() { OnNavigateBarButtonSelected?.Invoke(new NavigateBarButtonEventArgs(this)); }
    }

    public class NavigateBarButtonCollection : Collection<NavigateBarButton>
    {
        private readonly NavigateBar bar;
        internal NavigateBarButtonCollection(NavigateBar bar) { this.bar = bar; }

        public void AddRange(NavigateBarButton[] buttons) { foreach (var b in buttons) Add(b); }

        protected override void InsertItem(int index, NavigateBarButton item) { base.InsertItem(index, item); bar.ButtonsChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); bar.ButtonsChanged(); }
        protected override void ClearItems() { base.ClearItems(); bar.ButtonsChanged(); }
    }

    public class NavigateBar : Control
    {
        public delegate void OnNavigateBarButtonEventHandler(NavigateBarButton tNavigateBarButton);
        public delegate void OnNavigateBarButtonSelectingEventHandler(NavigateBarButtonCancelEventArgs e);

        public event OnNavigateBarButtonEventHandler OnNavigateBarButtonSelected;
        public event OnNavigateBarButtonSelectingEventHandler OnNavigateBarButtonSelecting;
        public event EventHandler OnNavigateBarColorChanged;

        private readonly Panel header = new Panel { Dock = DockStyle.Top, Height = 28 };
        private readonly Label headerText = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft,
            Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly PictureBox headerImage = new PictureBox { Dock = DockStyle.Left, Width = 28, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly Button collapseButton = new Button { Dock = DockStyle.Right, Width = 28, Text = "«", FlatStyle = FlatStyle.Flat };
        private readonly Panel content = new Panel { Dock = DockStyle.Fill };
        private readonly Panel buttonStack = new Panel { Dock = DockStyle.Bottom };
        private readonly FlowLayoutPanel overflow = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30, WrapContents = false };
        private NavigateBarButton selected;
        private bool alwaysUseSystemColors, collapsed, isCollapsible = true;
        private int displayedButtonCount = int.MaxValue, expandedWidth;

        // settingsFile: where the original kept the user's button order; not read here.
        public NavigateBar(string settingsFile)
        {
            NavigateBarButtons = new NavigateBarButtonCollection(this);
            collapseButton.Click += (s, e) => SetCollapsed(!collapsed);
            header.Controls.Add(headerText);
            header.Controls.Add(headerImage);
            header.Controls.Add(collapseButton);
            Controls.Add(content);   // added first: docked last, so it fills what the others leave
            Controls.Add(header);
            Controls.Add(buttonStack);
            Controls.Add(overflow);
            ApplyColors();
        }

        public NavigateBarButtonCollection NavigateBarButtons { get; }

        public NavigateBarButton SelectedButton
        {
            get { return selected; }
            set { SelectButton(value); }
        }

        public bool IsCollapsible
        {
            get { return isCollapsible; }
            set { isCollapsible = value; if (!value) SetCollapsed(false); Rebuild(); }
        }

        // When collapsed, selecting a button opens the pane again to show its control.
        public bool IsCollapseScreenShowOnButtonSelect { get; set; } = true;

        public int DisplayedButtonCount
        {
            get { return Math.Min(displayedButtonCount, NavigateBarButtons.Count); }
            set { displayedButtonCount = Math.Max(0, value); Rebuild(); }
        }

        public bool AlwaysUseSystemColors
        {
            get { return alwaysUseSystemColors; }
            set
            {
                if (alwaysUseSystemColors == value) return;
                alwaysUseSystemColors = value;
                ApplyColors();
                OnNavigateBarColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void ButtonsChanged()
        {
            if (selected != null && !NavigateBarButtons.Contains(selected)) selected = null;
            if (selected == null && NavigateBarButtons.Count > 0) selected = NavigateBarButtons[0];
            Rebuild();
        }

        // Collapsed (by the header's « button): only the small image buttons show, in a narrow bar.
        private void SetCollapsed(bool value)
        {
            if (collapsed == value || (value && !isCollapsible)) return;
            collapsed = value;
            if (collapsed) { expandedWidth = Width; Width = 36; } else Width = expandedWidth;
            Rebuild();
        }

        // Selection by the user (a click) or by code: Selecting can cancel it; then the bar's and the
        // button's Selected events follow.
        private void SelectButton(NavigateBarButton button)
        {
            if (button == null || button == selected || !button.Enabled || !NavigateBarButtons.Contains(button)) return;
            var e = new NavigateBarButtonCancelEventArgs(selected, button);
            OnNavigateBarButtonSelecting?.Invoke(e);
            if (e.Cancel) return;
            selected = button;
            if (collapsed && IsCollapseScreenShowOnButtonSelect) SetCollapsed(false);
            else Rebuild();
            OnNavigateBarButtonSelected?.Invoke(button);
            button.RaiseSelected();
        }

        private void Rebuild()
        {
            SuspendLayout();
            collapseButton.Visible = isCollapsible;
            collapseButton.Text = collapsed ? "»" : "«";
            headerText.Text = collapsed ? "" : selected?.Caption;
            headerImage.Image = !collapsed && selected != null && selected.IsShowCaptionImage ? selected.Image : null;
            headerImage.Visible = headerImage.Image != null;

            var related = selected?.RelatedControl;
            if (content.Controls.Count != 1 || content.Controls[0] != related)
            {
                content.Controls.Clear();
                if (related != null) { related.Dock = DockStyle.Fill; content.Controls.Add(related); }
            }
            content.Visible = !collapsed;

            while (buttonStack.Controls.Count > 0) buttonStack.Controls[0].Dispose();
            while (overflow.Controls.Count > 0) overflow.Controls[0].Dispose();
            int large = collapsed ? 0 : DisplayedButtonCount;
            for (int i = 0; i < NavigateBarButtons.Count; i++)
            {
                var b = NavigateBarButtons[i];
                var btn = i < large
                    ? new Button { Text = b.Caption, Image = b.Image, Dock = DockStyle.Top, Height = 32,
                                   ImageAlign = ContentAlignment.MiddleLeft, TextImageRelation = TextImageRelation.ImageBeforeText }
                    : new Button { Image = b.Image, Text = b.Image == null ? b.Caption : "", Size = new Size(28, 24), AutoSize = b.Image == null };
                btn.FlatStyle = FlatStyle.Flat;
                btn.Enabled = b.Enabled;
                btn.BackColor = b == selected ? SelectedColor : ButtonColor;
                btn.Click += (s, e) => SelectButton(b);
                if (i < large) { buttonStack.Controls.Add(btn); btn.BringToFront(); } // keep the buttons' order top-down
                else overflow.Controls.Add(btn);
            }
            buttonStack.Height = large * 32;
            buttonStack.Visible = large > 0;
            overflow.Visible = NavigateBarButtons.Count > large;
            ResumeLayout(true);
        }

        private Color ButtonColor => alwaysUseSystemColors ? SystemColors.Control : Color.FromArgb(227, 239, 255);
        private Color SelectedColor => alwaysUseSystemColors ? SystemColors.ControlLight : Color.FromArgb(255, 213, 140);

        private void ApplyColors()
        {
            header.BackColor = alwaysUseSystemColors ? SystemColors.ControlDark : Color.FromArgb(101, 147, 207);
            headerText.ForeColor = alwaysUseSystemColors ? SystemColors.ControlLightLight : Color.White;
            BackColor = overflow.BackColor = ButtonColor;
            Rebuild();
        }
    }
}
