/*
 * An Outlook add-in form that lists task rows from a DataView in a read-only grid and acts on
 * clicks in that grid. Load first maps the designer columns to view fields and then binds the
 * view. Binding hides every column, shows and orders nine, adds a file icon to each row, and tints
 * the grid using the link-type string. A click on the button column approves, signs or marks the
 * task done, depending on the row's purpose code. A click on the icon column opens the row's main
 * file from a temp copy, and a click on a link column opens the item. Errors are logged and
 * wrapped in SyvatoException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Syvato.Client.Core;
using Logger = Syvato.Client.Outlook.Utilities.Logger;
using Syvato.Client.Outlook.Common;
using Syvato.Client.Outlook.Controls;
using Syvato.Client.Outlook.Exceptions;
using Syvato.Client.Outlook.Properties;
using Syvato.Client.Outlook.OutlookService;
using Syvato.Client.Outlook.TasksSynchronizer;
using Syvato.Client.Outlook.Utilities;

namespace Syvato.Client.Outlook.Forms
{
    /// <summary>
    /// This form will show the delegates to this user in a grid.
    /// No updates can be made, apart from marking a delegate as done.
    /// </summary>
    public class TasksForm : AddinExpress.OL.ADXOlForm
    {
        public static string Type = "All"; //Signing/Execution/Notice/Approval/All        
        /// <summary>
        /// Shared by all instances, this is the fallback link type used for styling and grid
        /// reloads whenever the instance field linkType has not been set.
        /// </summary>
        public static string LinksType;
        private string settype;
        /// <summary>
        /// This property can only be set; any non-null value takes precedence over the static
        /// LinksType everywhere the form picks a link type.
        /// </summary>
        public string LinkType
        {
            set { linkType = value; }
        }

        public string SetType
        {
            set { settype = value; }
        }


        
        /// <summary>
        /// Returns the delegates form object that is passed in Outlook connector.
        /// Use this property to access the UI controls from outside the delegates form.
        /// </summary>
        public Delegates DelegateObject
        {
            // The connector's DelegateWindow wins when present, so a value assigned through this
            // setter is only returned while the connector has none. This object's ReloadGrid is
            // what refreshes the list after a status change.
            get
            {
                OutlookConnector outlookConnector = OutlookConnector.GetInstance();

                if (outlookConnector.DelegateWindow != null)
                {
                    return outlookConnector.DelegateWindow;
                }
                else
                {
                    return delegateWindow;
                }
            }
            set { delegateWindow = value; }
        }

        public DataView GridDataSource
        {
            // As with DelegateObject, the connector's Delegates view takes priority over the
            // locally assigned view; Load binds nothing when both are null.
            get
            {
                OutlookConnector outlookConnector = OutlookConnector.GetInstance();

                if (outlookConnector.Delegates != null)
                {
                    return outlookConnector.Delegates;
                }
                else
                {
                    return grdDataSource;
                }
            }
            set
            {
                grdDataSource = value;
            }
        }


        private DataView grdDataSource;

        private System.Windows.Forms.Label lbltitle;
        private DataGridView grdViewDelegate;
        //
        // This is the variable declaration for Delegates that will contain
        // the refernce of the Tasks window in outlook to inturn reloae the
        // grid on update of Task.
        //
        private Syvato.Client.Outlook.Controls.Delegates delegateWindow;

        /// <summary>
        /// Null means "not set", and StyleGrid, the sort handler and the reload calls then fall
        /// back to LinksType.
        /// </summary>
        private string linkType;
        

        /// <summary>
        /// These column names double as keys: grid.Columns["..."] lookups and the click handlers
        /// compare against them, so renaming a column changes routing.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Number;
        private System.Windows.Forms.DataGridViewTextBoxColumn Importance;
        private System.Windows.Forms.DataGridViewImageColumn HlFile;
        private System.Windows.Forms.DataGridViewLinkColumn Work;
        private System.Windows.Forms.DataGridViewLinkColumn Object;
        private System.Windows.Forms.DataGridViewTextBoxColumn From;
        private System.Windows.Forms.DataGridViewTextBoxColumn Date;
        private System.Windows.Forms.DataGridViewTextBoxColumn Deadline;
        private System.Windows.Forms.DataGridViewButtonColumn Approval;

        private System.ComponentModel.IContainer components = null;

        #region Constructor and Basic Components
/// <summary>
/// Constructor
/// </summary>
        public TasksForm()
        {
            // Set before InitializeComponent so that ComponentResourceManager.ApplyResources
            // resolves the localized texts for the configured UI language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = GlobalVariables.UiLanguage;
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method initializes the Delegate window components.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TasksForm));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();


            this.lbltitle = new System.Windows.Forms.Label();
            this.grdViewDelegate = new System.Windows.Forms.DataGridView();
            this.Number = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Importance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HlFile = new System.Windows.Forms.DataGridViewImageColumn();
            this.Work = new System.Windows.Forms.DataGridViewLinkColumn();
            this.Object = new System.Windows.Forms.DataGridViewLinkColumn();
            this.From = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Date = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Deadline = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Approval = new System.Windows.Forms.DataGridViewButtonColumn();
            ((System.ComponentModel.ISupportInitialize)(this.grdViewDelegate)).BeginInit();
            this.SuspendLayout();
            // 
            // lbltitle
            // 
            this.lbltitle.AllowDrop = true;
            resources.ApplyResources(this.lbltitle, "lbltitle");
            this.lbltitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(128)))), ((int)(((byte)(64)))));
            this.lbltitle.Name = "lbltitle";
            // 
            // grdViewDelegate
            // 
            this.grdViewDelegate.AllowUserToAddRows = false;
            this.grdViewDelegate.AllowUserToDeleteRows = false;
            this.grdViewDelegate.AllowUserToResizeRows = false;
            resources.ApplyResources(this.grdViewDelegate, "grdViewDelegate");
            this.grdViewDelegate.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(232)))), ((int)(((byte)(228)))));
            this.grdViewDelegate.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.grdViewDelegate.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(232)))), ((int)(((byte)(228)))));
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.LightSteelBlue;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdViewDelegate.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grdViewDelegate.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdViewDelegate.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Number,
            this.Importance,
            this.HlFile,
            this.Work,
            this.Object,
            this.From,
            this.Date,
            this.Deadline,
            this.Approval});
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.LightSteelBlue;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grdViewDelegate.DefaultCellStyle = dataGridViewCellStyle4;
            this.grdViewDelegate.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(232)))), ((int)(((byte)(228)))));
            this.grdViewDelegate.MultiSelect = false;
            this.grdViewDelegate.Name = "grdViewDelegate";
            this.grdViewDelegate.ReadOnly = true;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.LightSteelBlue;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdViewDelegate.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grdViewDelegate.RowHeadersVisible = false;
            this.grdViewDelegate.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grdViewDelegate.Sorted += new System.EventHandler(grdViewDelegate_Sorted);
            this.grdViewDelegate.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdViewDelegate_CellClick);
            this.grdViewDelegate.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdViewDelegate_CellContentClick);            
            // 
            // Number
            // 
            resources.ApplyResources(this.Number, "Number");
            this.Number.Name = "Number";
            this.Number.ReadOnly = true;
            // 
            // Importance
            // 
            resources.ApplyResources(this.Importance, "Importance");
            this.Importance.Name = "Importance";
            this.Importance.ReadOnly = true;
            this.Importance.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Importance.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // HlFile
            // 
            resources.ApplyResources(this.HlFile, "HlFile");
            this.HlFile.Name = "HlFile";
            this.HlFile.ReadOnly = true;            
            // 
            // Work
            // 
            this.Work.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Work, "Work");
            this.Work.LinkColor = System.Drawing.Color.Black;
            this.Work.Name = "Work";
            this.Work.ReadOnly = true;
            this.Work.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Work.VisitedLinkColor = System.Drawing.Color.Black;
            // 
            // Object
            // 
            resources.ApplyResources(this.Object, "Object");
            this.Object.LinkColor = System.Drawing.Color.Black;
            this.Object.Name = "Object";
            this.Object.ReadOnly = true;
            this.Object.VisitedLinkColor = System.Drawing.Color.Black;
            // 
            // From
            // 
            resources.ApplyResources(this.From, "From");
            this.From.Name = "From";
            this.From.ReadOnly = true;
            // 
            // Date
            // 
            resources.ApplyResources(this.Date, "Date");
            this.Date.Name = "Date";
            this.Date.ReadOnly = true;
            // 
            // Deadline
            // 
            resources.ApplyResources(this.Deadline, "Deadline");
            this.Deadline.Name = "Deadline";
            this.Deadline.ReadOnly = true;
            // 
            // Approval
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(232)))), ((int)(((byte)(228)))));
            this.Approval.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.Approval, "Approval");
            this.Approval.Name = "Approval";
            this.Approval.ReadOnly = true;

            // 
            // Tasks
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.grdViewDelegate);
            this.Controls.Add(this.lbltitle);
            this.Name = "TasksForm";
            this.Load += new System.EventHandler(this.TasksForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grdViewDelegate)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Event Handlers for Form, Checkbox and grid

        /// <summary>
        /// This method handles the delegate form load,
        /// binds the datatable reference to the grid.
        /// </summary>
        /// <param name="sender">Sender: Tasks Form</param>
        /// <param name="e">Event: Load</param>
        private void TasksForm_Load(object sender, EventArgs e)
        {
            // BindColumnsInGrid must run first so each designer column has its DataPropertyName
            // before the DataSource is assigned. With automatic column generation, the remaining
            // view fields (task_purpose, item_id and so on) become extra columns, which later code
            // reads by name. Only SyvatoException is caught here.
            try
            {
                    if (GridDataSource != null)
                    {
                        BindColumnsInGrid(grdViewDelegate);
                        BindDelegateGrid(GridDataSource);
                    }
            }
            catch (SyvatoException syvatoException)
            {
                CommonMethods.LogError(syvatoException);
            }
        }

        /// <summary>
        /// This method handles the "Mark Done" button event on the grid.
        /// </summary>
        /// <param name="sender">Sender:MarkTaskAsDone</param>
        /// <param name="e">Event:Click</param>
        private void grdViewDelegate_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Header clicks arrive with RowIndex -1 and are ignored before any cell is read.
                if (e.RowIndex < 0)
                    return;

                // Routing is by column name, so a click on any other column in the row does
                // nothing.
                if (grdViewDelegate.Columns[e.ColumnIndex].Name == Approval.Name)
                {
                    ChangeDelegateStatusInSyvato(e);
                }

                if (grdViewDelegate.Columns[e.ColumnIndex].Name == HlFile.Name)
                {
                    DownloadDelegateFile(e);
                }
            }
            catch (SyvatoException syvatoException)
            {
                CommonMethods.LogError(syvatoException);
            }
        }

        #region New event handlers for grid cell

        /// <summary>
        /// This is the event handler for grid cell click in Link Columns
        /// </summary>
        /// <param name="sender">Link Column</param>
        /// <param name="e">Click Event</param>
        private void grdViewDelegate_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (grdViewDelegate.Columns[e.ColumnIndex].Name == Work.Name)
                {
                    ShowTaskInSyvato(e.RowIndex);
                }

                if (grdViewDelegate.Columns[e.ColumnIndex].Name == Object.Name)
                {
                    LookTaskInSyvato(e.RowIndex);
                }
            }
            catch (SyvatoException syvatoException)
            {
                CommonMethods.LogError(syvatoException);
            }
        }
        #endregion

        #endregion

        #region Supporting Methods
        /// <summary>
        /// This method approves, signs or marks as done the task in the clicked row, depending on its purpose.
        /// </summary>
        /// <param name="e">Cell event arguments of the clicked row</param>
        /// 
        private void ChangeDelegateStatusInSyvato(DataGridViewCellEventArgs e)
        {
            try
            {
                // ToIntSafe turns missing or non-numeric cells into 0. For example, purpose 590
                // opens the approval dialog and 135 opens signing, while any other value,
                // including 0, marks the task done by its Task_ID.
                int purpose = CommonMethods.ToIntSafe(grdViewDelegate.Rows[e.RowIndex].Cells["task_purpose"].Value, 0);
                int taskID = CommonMethods.ToIntSafe(grdViewDelegate["Task_ID", e.RowIndex].Value.ToString(),0);
                int itemID = CommonMethods.ToIntSafe(grdViewDelegate.Rows[e.RowIndex].Cells["item_id"].Value,0);
                int moduleID = CommonMethods.ToIntSafe(grdViewDelegate.Rows[e.RowIndex].Cells["modules_id"].Value, 0);
                // Only the mark-done branch can set this to true. The approval branch reloads on
                // its own and only when the dialog returns OK, and the signing branch never
                // reloads.
                bool isSuccess = false;

                if (purpose == 590)
                {
                    /* 
                     * Approval time
                     */
                    int processTaskId = CommonMethods.ToIntSafe(grdViewDelegate.Rows[e.RowIndex].Cells["process_task_id"].Value, 0);
                    using (TaskApprovalForm approvalForm = new TaskApprovalForm(processTaskId))
                    {
                        if(approvalForm.ShowDialog() == DialogResult.OK)
                        {
                            // The instance link type is preferred; otherwise the shared LinksType
                            // decides which list ReloadGrid rebuilds.
                            if (linkType != null)
                                DelegateObject.ReloadGrid(linkType, this);
                            else
                                DelegateObject.ReloadGrid(LinksType, this);
                        }
                    }
                }
                else if (purpose == 135)
                {
                    // This hands the module and item ids to RemoteEdit in "signing" mode; the grid
                    // is left as is.
                    RemoteEdit.OpenSyvato(moduleID, itemID,"signing");
                }
                else
                {
                    isSuccess = TaskService.MarkTaskAsDone(taskID);
                }

                if(isSuccess)
                {
                    if (linkType != null)
                        DelegateObject.ReloadGrid(linkType,this);
                    else
                        DelegateObject.ReloadGrid(LinksType,this);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged here and then wrapped, so grdViewDelegate_CellClick logs
                // the wrapper a second time.
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From ChangeDelegateStatusInSyvato ", ex);
            }
        }

        private void DownloadDelegateFile(DataGridViewCellEventArgs e)
        {
            try
            {
                // A main_file_id of 0 (missing or non-numeric) is still passed on; whatever
                // GetMainFile returns is checked below.
                int fileId = CommonMethods.ToIntSafe(grdViewDelegate.Rows[e.RowIndex].Cells["main_file_id"].Value, 0);
                int itemID = CommonMethods.ToIntSafe(grdViewDelegate.Rows[e.RowIndex].Cells["item_id"].Value, 0);

                RemoteFile mainFile = Common.Common.GetMainFile(itemID, fileId);
                // Nothing happens unless the file has both content bytes and a name.
                if (mainFile != null && mainFile.Data != null && mainFile.Data.Length > 0 &&
                    !string.IsNullOrEmpty(mainFile.Filename))
                {
                    // Only the last path segment of the returned name is kept, so
                    // "docs/report.pdf" becomes "report.pdf" and is written directly under
                    // TempDirectory. Names that reduce to nothing, ".", or ".." stop the download.
                    string fileName = Path.GetFileName(mainFile.Filename);
                    if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                        return;

                    string targetFilePath = ApplicationSettings.TempDirectory + Path.DirectorySeparatorChar + fileName;
                    Util.WriteByteArrayToTempFile(mainFile.Data, targetFilePath);
                    // The temp copy is marked read-only after writing, before it is handed to the
                    // shell to open.
                    File.SetAttributes(targetFilePath,FileAttributes.ReadOnly);
                    OpenFileInDefaultApplication(targetFilePath);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                // The original exception is rethrown unchanged after logging, which keeps its
                // stack trace.
                throw;
            }
        }

        private void OpenFileInDefaultApplication(string filePath)
        {
            // If the path is empty or the file is missing, the method silently does nothing.
            if(!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                try
                {
                    // With UseShellExecute, the operating system picks the program associated with
                    // the file type, and ErrorDialog lets it show its own message if none can open
                    // it.
                    Process p = new Process();
                    p.StartInfo.FileName = filePath; 
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.ErrorDialog = true;
                    p.Start();
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex);
                    throw;
                }
            }
        }

        private void LookTaskInSyvato(int currentRowIndex)
        {
            try
            {
                // ItemUrlFromDR returns an empty string on any failure, and in that case no
                // browser is started.
                string path = ItemUrlFromDR(grdViewDelegate.Rows[currentRowIndex]);
                if (!String.IsNullOrEmpty(path))
                {
                    // Starting a URL through the shell opens it in the default browser.
                    Process browser = new Process();
                    browser.StartInfo.FileName = path;
                    browser.StartInfo.UseShellExecute = true;
                    browser.Start();
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From LookTaskInSyvato ", ex);
            }
        }

        private void ShowTaskInSyvato(int currentRowIndex)
        {
            try
            {
                // The grid indexer takes a column name and row index, so these hidden generated
                // columns must exist in the bound view.
                int moduleId = CommonMethods.ToIntSafe(grdViewDelegate["modules_id", currentRowIndex].Value, 0);
                int itemId = CommonMethods.ToIntSafe(grdViewDelegate["item_id", currentRowIndex].Value, 0);
                bool isDelegate = CommonMethods.ToBoolSafe(grdViewDelegate["is_delegate", currentRowIndex].Value, false);
                int processId = CommonMethods.ToIntSafe(grdViewDelegate["process_id", currentRowIndex].Value, 0);

                RemoteEdit.OpenSyvatoForDelegate(moduleId, itemId, isDelegate, processId);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From ShowTaskInSyvato ", ex);
            }
        }
        /// <summary>
        /// Function used to construct the relevant URL based on data in the Grid.
        /// </summary>
        /// <param name="currentRow">The Data from which the URL is constructed.</param>
        /// <returns>Constructed URL.</returns>
        private string ItemUrlFromDR(DataGridViewRow currentRow)
        {
            try
            {
                // The related item is preferred when both related_item_id and related_item_type_id
                // have non-empty text. If that branch is taken but either id parses to 0 or less
                // (for example "0"), the result is empty and there is no fallback to
                // item_id/modules_id.
                if ((!String.IsNullOrEmpty(currentRow.Cells["related_item_id"].Value.ToString())) &&
                    (!String.IsNullOrEmpty(currentRow.Cells["related_item_type_id"].Value.ToString()))
                    && currentRow.Cells["related_item_id"].ToString().Length > 0
                    && currentRow.Cells["related_item_type_id"].ToString().Length > 0)
                {
                    int itemId = CommonMethods.ToIntSafe(currentRow.Cells["related_item_id"].Value, 0);
                    int moduleId = CommonMethods.ToIntSafe(currentRow.Cells["related_item_type_id"].Value, 0);
                    if (itemId > 0 && moduleId > 0)
                    {
                        return RemoteEdit.ComposeURL(itemId, moduleId);
                    }
                }
                else if (currentRow.Cells["item_id"].Value != null && currentRow.Cells["modules_id"].Value != null
                                    && currentRow.Cells["item_id"].ToString().Length > 0
                                    && currentRow.Cells["modules_id"].ToString().Length > 0)
                {
                    int itemId = CommonMethods.ToIntSafe(currentRow.Cells["item_id"].Value, 0);
                    int moduleId = CommonMethods.ToIntSafe(currentRow.Cells["modules_id"].Value, 0);
                    if (itemId > 0 && moduleId > 0)
                    {
                        return RemoteEdit.ComposeURL(itemId, moduleId);
                    }
                }
                // This is reached when neither branch yields two positive ids.
                return string.Empty;
            }
            catch
            {
                // Any exception, such as a missing column or a null cell value, also yields an
                // empty URL instead of propagating.
                return string.Empty;
            }
        }

        /// <summary>
        /// Order matters here. Default colors are set first so StyleGrid can override them. Icons
        /// are added after DataSource because they need rows. Every column is hidden before the
        /// nine designer columns are shown again.
        /// </summary>
        public void BindDelegateGrid(DataView dv)
        {
            try
            {
                //Set Default colors for grid and its contents to be overridden in style based on the tasks specific to the current user.
                grdViewDelegate.BackgroundColor = ColorTranslator.FromHtml("#f2f2f2");
                grdViewDelegate.ColumnHeadersDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#dddddd");
                grdViewDelegate.RowsDefaultCellStyle.BackColor = Color.White;
                grdViewDelegate.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");
                grdViewDelegate.DataSource = dv;
                ShowFileImage();

                // The visibility and ordering steps index columns by name, so they run only when
                // the grid has columns.
                if (grdViewDelegate.Columns.Count > 0)
                {
                    HideColums(grdViewDelegate);
                    StyleProductGrid(grdViewDelegate);
                }
                // This runs last so the link-type colors replace the defaults set above.
                StyleGrid();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From BindDelegateGrid ", ex);
            }
        }

        private void StyleGrid()
        {           
            // The "All" initial value is always overwritten. Matching is by case-insensitive
            // substring, and "all" is tested first. For example, "NoticeTasks" contains "notic"
            // and gets the green palette, while an unrecognized type gets per-row colors.
            string type = "All";
            if (linkType == null)
                type = LinksType;
            else
                type = linkType;
            if (type.ToLower().Contains("all"))
                SetColorForAll();
            else if (type.ToLower().Contains("approval"))
            {
                grdViewDelegate.RowsDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ffeeee");
                grdViewDelegate.ForeColor = ColorTranslator.FromHtml("#000000");
                // The background is tinted only for an empty grid, so the blank area matches the
                // row color when there are no rows.
                if (!(grdViewDelegate.Rows.Count > 0))
                {
                    grdViewDelegate.BackgroundColor = ColorTranslator.FromHtml("#ffeeee");
                    grdViewDelegate.ForeColor = ColorTranslator.FromHtml("#000000");                    
                 }
                grdViewDelegate.ColumnHeadersDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ffcccc");
                grdViewDelegate.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");
            }
            else if (type.ToLower().Contains("execution"))
            {
                grdViewDelegate.RowsDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#eeeeff");
                grdViewDelegate.ForeColor = ColorTranslator.FromHtml("#000000");
                if (!(grdViewDelegate.Rows.Count > 0))
                {
                     grdViewDelegate.BackgroundColor = ColorTranslator.FromHtml("#eeeeff");                       
                     grdViewDelegate.ForeColor = ColorTranslator.FromHtml("#000000");

                }
                grdViewDelegate.ColumnHeadersDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ccccff");
                grdViewDelegate.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");        
            }
            else if (type.ToLower().Contains("notic"))
            {
                grdViewDelegate.RowsDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#eeffee");
                grdViewDelegate.ForeColor = ColorTranslator.FromHtml("#000000");
                if (!(grdViewDelegate.Rows.Count > 0))
                {
                    grdViewDelegate.BackgroundColor = ColorTranslator.FromHtml("#eeffee");
                    grdViewDelegate.ForeColor = ColorTranslator.FromHtml("#000000");

                }
                grdViewDelegate.ColumnHeadersDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ccffcc");
                grdViewDelegate.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");     
            }
            else if (type.ToLower().Contains("signing"))
            {
                grdViewDelegate.RowsDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ffffcc");
                grdViewDelegate.ForeColor = ColorTranslator.FromHtml("#000000");
                if (!(grdViewDelegate.Rows.Count > 0))
                {
                    grdViewDelegate.BackgroundColor = ColorTranslator.FromHtml("#ffffcc");
                    grdViewDelegate.ForeColor = ColorTranslator.FromHtml("#000000");
                 }
                grdViewDelegate.ColumnHeadersDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ffffbb");
                grdViewDelegate.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");
            }
            else
                SetColorForAll();
        }
        /// <summary>
        /// Function to set formatting of rows of grid
        /// </summary>
        private void SetColorForAll()
        {
            // Each row is colored by its task_purpose text. 590, 589, 588 and 135 use the same
            // palettes as the approval, execution, notice and signing branches of StyleGrid, and
            // any other code keeps the white default from BindDelegateGrid.
            grdViewDelegate.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000"); 

            foreach (DataGridViewRow row in grdViewDelegate.Rows)
            {
                if (row.Cells["task_purpose"].Value.ToString() == "590")
                {
                    row.DefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ffeeee");
                    row.DefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");     
                }
                else if (row.Cells["task_purpose"].Value.ToString() == "589")
                {

                    row.DefaultCellStyle.BackColor = ColorTranslator.FromHtml("#eeeeff");
                    row.DefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");    
                }
                else if (row.Cells["task_purpose"].Value.ToString() == "588")
                {
                    row.DefaultCellStyle.BackColor = ColorTranslator.FromHtml("#eeffee");
                    row.DefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");  
                }
                   
                else if (row.Cells["task_purpose"].Value.ToString() == "135")
                {
                    row.DefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ffffcc");
                    row.DefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000"); 
                }
            }
        }

        /// <summary>
        /// The icon is set per grid row rather than coming from the view, which is why the sort
        /// handler has to call this again.
        /// </summary>
        private void ShowFileImage()
        {
            foreach (DataGridViewRow dr in grdViewDelegate.Rows)
            {
                DataGridViewImageCell img = grdViewDelegate["HlFile", dr.Index] as DataGridViewImageCell;
                if (img != null)
                {
                    if (isFileImageExists(dr))
                    {                       
                        img.Value = Resources.document_mini4; 
                    }
                    else
                    {
                        img.Value = Resources.x;
                    }
                }
            }
        }

        
        /// <summary>
        /// A positive main_file_id means there is a file. A missing or non-numeric value becomes 0
        /// and shows the other icon.
        /// </summary>
        private bool isFileImageExists(DataGridViewRow grdRow)
        {
            int mainFileID = CommonMethods.ToIntSafe(grdRow.Cells["main_file_id"].Value, 0);
            if (mainFileID > 0)
                    return true;
            return false;
        }

        /// <summary>
        /// This method styles the grid and hides the un-necesary columns.
        /// </summary>
        /// <param name="grid">Grid details</param>
        private void StyleProductGrid(DataGridView grid)
        {
            try
            {  
                grid.Columns["Number"].Visible = true;
                grid.Columns["Number"].ReadOnly = true;               

                grid.Columns["Importance"].Visible = true;
                grid.Columns["Importance"].ReadOnly = true;               

                grid.Columns["Work"].Visible = true;
                grid.Columns["Work"].ReadOnly = true;              

                grid.Columns["Object"].Visible = true;
                grid.Columns["Object"].ReadOnly = true;                

                grid.Columns["From"].Visible = true;
                grid.Columns["From"].ReadOnly = true;               

                grid.Columns["Date"].Visible = true;
                grid.Columns["Date"].ReadOnly = true;                

                grid.Columns["Deadline"].Visible = true;
                grid.Columns["Deadline"].ReadOnly = true;               

                grid.Columns["Approval"].Visible = true;
                grid.Columns["Approval"].ReadOnly = true;                

                // Setting DisplayIndex shifts the other columns. Moving Approval to the end first,
                // then assigning 0 through 8 in order, leaves these nine in front in exactly this
                // order.
                grid.Columns["Approval"].DisplayIndex = grid.Columns.Count - 1;

                grid.Columns["HlFile"].Visible = true;
                grid.Columns["HlFile"].ReadOnly = true;              

                grid.Columns["Number"].DisplayIndex = 0;
                grid.Columns["Importance"].DisplayIndex = 1;
                grid.Columns["HlFile"].DisplayIndex = 2;
                grid.Columns["Work"].DisplayIndex = 3;
                grid.Columns["Object"].DisplayIndex = 4;
                grid.Columns["From"].DisplayIndex = 5;
                grid.Columns["Date"].DisplayIndex = 6;
                grid.Columns["Deadline"].DisplayIndex = 7;
                grid.Columns["Approval"].DisplayIndex = 8;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From StyleProductGrid ", ex);
            }
        }

        /// <summary>
        /// This function hides all the columns in the grid.
        /// Later it will be customized to show only the necessary columns.
        /// </summary>
        /// <param name="grid">The grid object to perform the action</param>
        private void HideColums(DataGridView grid)
        {
            // This hides every column, designer ones included; StyleProductGrid then re-shows the
            // columns meant to be seen.
            try
            {
                for (int ColIndex = 0; ColIndex < grid.Columns.Count; ColIndex++)
                {
                    grid.Columns[ColIndex].Visible = false;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From HideColums ", ex);
            }
        }

        /// <summary>
        /// This maps seven designer columns to the view's field names. It must run before the
        /// DataSource is set for the mapping to take effect in that binding.
        /// </summary>
        private static void BindColumnsInGrid(DataGridView grid)
        {
            try
            {
                grid.Columns["Number"].DataPropertyName = "fullcounter";
                grid.Columns["Work"].DataPropertyName = "Title";
                grid.Columns["Object"].DataPropertyName = "Object";
                grid.Columns["From"].DataPropertyName = "Creator";
                grid.Columns["Date"].DataPropertyName = "create_time";
                grid.Columns["Deadline"].DataPropertyName = "End_Date";
                grid.Columns["Approval"].DataPropertyName = "ButtonText"; 
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                throw new SyvatoException("Exception From BindColumnsInGrid ", ex);
            }
        }

        #endregion

        /// <summary>
        /// Icons are set per row, so they are always reapplied after a sort. Row colors are
        /// reapplied only for the "All" type, because the other types color through the grid-wide
        /// RowsDefaultCellStyle.
        /// </summary>
        private void grdViewDelegate_Sorted(object sender, EventArgs e)
        {
            ShowFileImage();

            string type = "All";
            if (linkType == null)
                type = LinksType;
            else
                type = linkType;
            if (type.ToLower().Contains("all"))
                SetColorForAll();
        }
    }
}
