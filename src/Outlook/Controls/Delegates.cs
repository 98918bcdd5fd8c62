/*
 * Shows five link labels with counts of delegated tasks, one for all rows and one per task_purpose
 * value, and feeds the matching filtered view to the current TasksForm grid when a label is
 * clicked. The data comes from TaskService and is refreshed on Load, on every autoUpdateTimer tick
 * (120000 ms, so every two minutes) and through ReloadGrid. Each refresh runs three steps in a
 * fixed order: fetch the table and fill its extra columns, rebuild the five DataViews over it,
 * then rewrite the link texts from their counts. The fields below carry that state between
 * refreshes and clicks.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Syvato.Client.Outlook.Common;
using Syvato.Client.Outlook.Utilities;
using Syvato.Client.Core;
using Syvato.Client.Outlook.Forms;
using AddinExpress.OL;
using Syvato.Client.Outlook.TasksSynchronizer;


namespace Syvato.Client.Outlook.Controls
{
    public partial class Delegates : UserControl
    {
        /// <summary>
        /// Replaced only when a fetch returns at least one table, so a failed or empty fetch leaves
        /// the previous rows and counts on screen.
        /// </summary>
        System.Data.DataTable delegationTable = new DataTable();
        /// <summary>
        /// The five views are null until the first DisplayDelegates call and are rebuilt over the
        /// current table on every refresh.
        /// </summary>
        DataView dvForAll = null;
        DataView dvForApproval = null;
        DataView dvForExecution = null;
        DataView dvForNotice = null;
        DataView dvForSigning = null;

        public Delegates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All five labels share this handler. The label's Text (such as "Approval (3)") and Name
        /// (such as "linkApproval") are handed to the form, which later passes the name back to
        /// ReloadGrid. GetCurrentForm's result is cast directly, so a current form of another type
        /// throws here.
        /// </summary>
        private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OutlookConnector connector = OutlookConnector.GetInstance();
            ADXOlFormsCollectionItem item = connector.FormCollectionItem;
            TasksForm activeItem = (TasksForm)item.GetCurrentForm();

            if (activeItem != null)
            {
                activeItem.SetType = ((LinkLabel)sender).Text;
                activeItem.LinkType = ((LinkLabel)sender).Name;
                DisplayDelegate(sender, activeItem, connector);
                // Set after binding, giving the open form a reference back to this control.
                activeItem.DelegateObject = this;
            }
            else
            {
                // Without an open form the label values go into static members of TasksForm
                // instead.
                TasksForm.Type = ((LinkLabel)sender).Text;
                TasksForm.LinksType = ((LinkLabel)sender).Name;
                DisplayDelegate(sender, activeItem, connector);
            }
            Util.SetExplorerLayout(connector.FormCollectionItem, "BottomSubpane", connector.OutlookApplication);
        }

        /// <summary>
        /// Maps the label Name to its view, with any unmatched name, such as "linkAll", falling
        /// back to dvForAll. With a form the view is bound at once; otherwise the view and this
        /// control are stored on the connector. Exceptions are logged, not rethrown.
        /// </summary>
        private void DisplayDelegate(object sender, TasksForm item, OutlookConnector connector)
        {
            try
            {
                LinkLabel link = sender as LinkLabel;
                DataView dataView = null;
                if (link.Name == "linkApproval")
                {
                    dataView = dvForApproval;
                }
                else if (link.Name == "linkExecution")
                {
                    dataView = dvForExecution;
                }
                else if (link.Name == "linkNotice")
                {
                    dataView = dvForNotice;
                }
                else if (link.Name == "linkSigning")
                {
                    dataView = dvForSigning;
                }
                else
                {
                   dataView = dvForAll;
                }
                if (item != null && link != null)
                {
                    item.BindDelegateGrid(dataView);
                }
                else
                {
                    connector.Delegates = dataView;
                    connector.DelegateWindow = this;
                }
            }
            catch (Exception caught)
            {
                CommonMethods.LogError(caught);
            }
        }
       
        /// <summary>
        /// The first refresh runs before the timer starts. Unlike a tick, an exception here is not
        /// caught.
        /// </summary>
        private void Delegates_Load(object sender, EventArgs e)
        {
            DisplayDelegates();
            autoUpdateTimer.Start();
        }

        private void autoUpdateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                DisplayDelegates();
            }
            catch (Exception caught)
            {
                CommonMethods.LogError(caught);
            }
        }

        /// <summary>
        /// The order matters: the views are built over the table just fetched, and the link counts
        /// are read from those views.
        /// </summary>
        private void DisplayDelegates()
        {
            GetAllDelegateTable();
            GetDataViewForLinks();
            UpdateLinkName();
        }
        private void UpdateLinkName()
        {
            try
            {
                // linkAll counts the table rows, which equals dvForAll.Count because that view has
                // no filter. Any exception in this block is swallowed, leaving the link texts as
                // they were.
                linkAll.Text = GlobalVariables.TranslationBuffer.GetString("taskPurposeAll") + " (" + delegationTable.Rows.Count + ")";
                linkApproval.Text = GlobalVariables.TranslationBuffer.GetString("taskPurposeApproval") + " (" + dvForApproval.Count + ")";
                linkExecution.Text = GlobalVariables.TranslationBuffer.GetString("taskPurposeExecution") + " (" + dvForExecution.Count + ")";
                linkNotice.Text = GlobalVariables.TranslationBuffer.GetString("taskPurposeNotice") + " (" + dvForNotice.Count + ")";
                linkSigning.Text = GlobalVariables.TranslationBuffer.GetString("taskPurposeSigning") + " (" + dvForSigning.Count + ")";
            }
            catch
            {
            }
        }
        private void GetDataViewForLinks()
        {
            // Filters match rows by task_purpose code; the sort puts the newest create_time first
            // and breaks ties by End_Date ascending.
            if (delegationTable.Rows.Count > 0)
            {
                dvForAll = new DataView(delegationTable,"", "create_time desc, End_Date", DataViewRowState.CurrentRows);
                dvForApproval = new DataView(delegationTable, "task_purpose=590", "create_time desc, End_Date", DataViewRowState.CurrentRows);
                dvForExecution = new DataView(delegationTable, "task_purpose=589", "create_time desc, End_Date", DataViewRowState.CurrentRows);
                dvForNotice = new DataView(delegationTable, "task_purpose=588", "create_time desc, End_Date", DataViewRowState.CurrentRows);
                dvForSigning = new DataView(delegationTable, "task_purpose=135", "create_time desc, End_Date", DataViewRowState.CurrentRows);
            }
            else
            {
                // For an empty table, unfiltered views are enough, since every count is 0 either
                // way.
                dvForAll = new DataView(delegationTable);
                dvForApproval = new DataView(delegationTable);
                dvForExecution = new DataView(delegationTable);
                dvForNotice = new DataView(delegationTable);
                dvForSigning = new DataView(delegationTable);
            }
        }

        private DataTable GetAllDelegateTable()
        {
            DataSet taskDataset = TaskService.GetDelegateForOutLookSyncronization();
            if (taskDataset != null && taskDataset.Tables.Count > 0)
            {
                // ButtonText and Object are added right after the fetch so SetButtonText and the
                // bound grid can use them.
                delegationTable = taskDataset.Tables[0];
                delegationTable.Columns.Add("ButtonText");
                delegationTable.Columns.Add("Object");
                SetButtonText(delegationTable);
            }
            return delegationTable;
        }

        /// <summary>
        /// Fills the two added columns per task_purpose: 590 gets "approveTask", 135 gets
        /// "signTask", and 589, 588 and null get "markTaskComplete". Object is always "lookTask".
        /// Rows with any other purpose code keep these columns empty.
        /// </summary>
        private void SetButtonText(DataTable delegationTable)
        {
            if (delegationTable != null)
            {
                DataRow[] approvalRows = delegationTable.Select("task_purpose=590");
                DataRow[] executionRows = delegationTable.Select("task_purpose=589");
                DataRow[] noticeRows = delegationTable.Select("task_purpose=588");
                DataRow[] signingRows = delegationTable.Select("task_purpose=135");
                DataRow[] othersRows = delegationTable.Select("task_purpose is null");

                foreach (DataRow row in approvalRows)
                {
                    row["ButtonText"] = GlobalVariables.TranslationBuffer.GetString("approveTask");
                    row["Object"] = GlobalVariables.TranslationBuffer.GetString("lookTask");
                }
                foreach (DataRow row in executionRows)
                {
                    row["ButtonText"] = GlobalVariables.TranslationBuffer.GetString("markTaskComplete");
                    row["Object"] = GlobalVariables.TranslationBuffer.GetString("lookTask");
                }
                foreach (DataRow row in noticeRows)
                {
                    row["ButtonText"] = GlobalVariables.TranslationBuffer.GetString("markTaskComplete");
                    row["Object"] = GlobalVariables.TranslationBuffer.GetString("lookTask");
                }
                foreach (DataRow row in signingRows)
                {
                    row["ButtonText"] = GlobalVariables.TranslationBuffer.GetString("signTask");
                    row["Object"] = GlobalVariables.TranslationBuffer.GetString("lookTask");
                }
                foreach (DataRow row in othersRows)
                {
                    row["ButtonText"] = GlobalVariables.TranslationBuffer.GetString("markTaskComplete");
                    row["Object"] = GlobalVariables.TranslationBuffer.GetString("lookTask");
                }
            }
        }

        /// <summary>
        /// Refetches and rebuilds everything before rebinding, so the form sees current data.
        /// </summary>
        public void ReloadGrid(string taskType, Object form)
        {
            DisplayDelegates();
            RebindTaskGrid(taskType, form);
        }

        /// <summary>
        /// taskType is matched case-insensitively by substring against the label names. For
        /// example, "linkApproval" lowers to "linkapproval" and binds dvForApproval. With rows
        /// present and no name matching, nothing is bound. With no rows, dvForAll is bound whatever
        /// the type.
        /// </summary>
        private void RebindTaskGrid(string taskType, object form)
        {
            TasksForm item = form as TasksForm;
            if (item != null)
            {
                if (delegationTable.Rows.Count > 0)
                {
                    if (taskType.ToLower().Contains("linkall"))
                    {
                        item.BindDelegateGrid(dvForAll);
                    }
                    else if (taskType.ToLower().Contains("linkapproval"))
                    {
                        item.BindDelegateGrid(dvForApproval);
                    }
                    else if (taskType.ToLower().Contains("linkexecution"))
                    {
                        item.BindDelegateGrid(dvForExecution);
                    }
                    else if (taskType.ToLower().Contains("linknotice"))
                    {
                        item.BindDelegateGrid(dvForNotice);
                    }
                    else if (taskType.ToLower().Contains("linksigning"))
                    {
                        item.BindDelegateGrid(dvForSigning);
                    }
                }
                else
                {
                     item.BindDelegateGrid(dvForAll);
                }
            }
        }
    }
}
