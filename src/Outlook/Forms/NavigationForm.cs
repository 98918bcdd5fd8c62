/*
 * Hosts a NavigateBar in an Outlook add-in form, with a single button whose related control is a
 * Delegates control. The constructor runs the designer setup, which attaches the Load handler. It
 * then builds the bar in code, docked left at 200 pixels, with its settings file taken from beside
 * the assembly. When the form loads, the bar is switched to fill the form, and selecting a button
 * copies the selected caption into the form's title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using MT.WindowsUI.NavigationPane;
using MT.WindowsUI;
using Syvato.Client.Outlook.Controls;
using AddinExpress.OL;
namespace Syvato.Client.Outlook.Forms
{
    public class NavigationForm : AddinExpress.OL.ADXOlForm
    {
        /// <summary>
        /// Created in InitNavigateBar, not in InitializeComponent, so it exists only once the
        /// constructor has finished; the Load handler relies on that.
        /// </summary>
        private NavigateBar outlookNavigatePane;
        private NavigateBarButton nvbDelegates;
        private System.ComponentModel.IContainer components = null;
        private MTSplitter splitterNavigateMenu  = null;
        private System.Windows.Forms.ToolStrip toolStrip = null;
        private System.Windows.Forms.StatusStrip statusStrip = null;
        private System.Windows.Forms.MenuStrip menuStrip = null;
        /// <summary>
        /// InitializeComponent must run first because it attaches the Load handler; InitNavigateBar
        /// then adds the bar that Load reconfigures.
        /// </summary>
        public NavigationForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            InitNavigateBar();
        }




        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose call; the finalizer
            // path leaves managed objects alone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NavigationForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(312, 282);
            this.Name = "NavigationForm";
            this.Text = "NavigationForm";
            this.Load += new System.EventHandler(this.NavigationForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void nvbDelegates_OnNavigateBarButtonSelected(NavigateBarButtonEventArgs e)
        {
            this.Text = "Mail button pressed";
        }

        private void outlookNavigatePane_HandleCreated(object sender, EventArgs e)
        {

        }

        private void outlookNavigatePane_OnNavigateBarColorChanged(object sender, EventArgs e)
        {

        }

        private void outlookNavigatePane_OnNavigateBarButtonSelecting(NavigateBarButtonCancelEventArgs e)
        {

        }

        /// <summary>
        /// Reads the bar's current SelectedButton rather than the argument; if nothing is selected,
        /// the title stays as it was.
        /// </summary>
        private void outlookNavigatePane_OnNavigateBarButtonSelected(NavigateBarButton tNavigateBarButton)
        {
            if (this.outlookNavigatePane == null)
                return;

            if (this.outlookNavigatePane.SelectedButton != null)
                this.Text = this.outlookNavigatePane.SelectedButton.Caption;


        }


        private  void InitNavigateBar()
        {


            // The settings path is the assembly's directory plus NavigateBarSettings.xml, so it
            // follows where the add-in is installed, not the process's current directory.
            this.outlookNavigatePane = new NavigateBar(System.IO.Path.GetDirectoryName(typeof(NavigationForm).Assembly.Location) + "\\NavigateBarSettings.xml");
            // Left docking holds only until the Load handler switches the bar to Fill.
            this.outlookNavigatePane.Dock = DockStyle.Left;
            this.outlookNavigatePane.IsCollapsible = false;
            this.outlookNavigatePane.OnNavigateBarButtonSelected += new NavigateBar.OnNavigateBarButtonEventHandler(outlookNavigatePane_OnNavigateBarButtonSelected);
            this.outlookNavigatePane.OnNavigateBarButtonSelecting += new NavigateBar.OnNavigateBarButtonSelectingEventHandler(outlookNavigatePane_OnNavigateBarButtonSelecting);
            this.outlookNavigatePane.OnNavigateBarColorChanged += new EventHandler(outlookNavigatePane_OnNavigateBarColorChanged);
            this.outlookNavigatePane.HandleCreated += new EventHandler(outlookNavigatePane_HandleCreated);
            this.outlookNavigatePane.Width = 200;
            this.outlookNavigatePane.AlwaysUseSystemColors = true;

            this.nvbDelegates = new NavigateBarButton();

            this.nvbDelegates.RelatedControl = new Syvato.Client.Outlook.Controls.Delegates();
            // The caption is looked up in the translation buffer under the key delegates, so it
            // follows the current UI language.
            this.nvbDelegates.Caption = GlobalVariables.TranslationBuffer.GetString("delegates");

            this.nvbDelegates.IsShowCaptionDescription = false;
            this.nvbDelegates.Image = Syvato.Client.Outlook.Properties.Resources.Tasks24;
            this.nvbDelegates.Enabled = true;
            this.nvbDelegates.Key = "Syvato";
            this.nvbDelegates.IsShowCaptionImage = true;
            this.nvbDelegates.OnNavigateBarButtonSelected += new NavigateBarButton.OnNavigateBarButtonSelectedEventHandler(nvbDelegates_OnNavigateBarButtonSelected);

            // The bar holds just this one button.
            this.outlookNavigatePane.NavigateBarButtons.AddRange(new NavigateBarButton[] { this.nvbDelegates });


            this.Controls.AddRange(new System.Windows.Forms.Control[] { 
                                                                        this.splitterNavigateMenu,
                                                                        this.outlookNavigatePane, 
                                                                        this.toolStrip, 
                                                                        this.statusStrip, 
                                                                        this.menuStrip});
        }



        private void NavigationForm_Load(object sender, EventArgs e)
        {
            // Runs after the constructor, so these settings override those made in
            // InitNavigateBar; the Fill docking replaces the left-docked, 200-pixel-wide layout
            // with one that covers the whole form.
            this.outlookNavigatePane.IsCollapseScreenShowOnButtonSelect = false;
            this.outlookNavigatePane.DisplayedButtonCount = 0;
            this.outlookNavigatePane.Dock = DockStyle.Fill;
        }
    }
}
