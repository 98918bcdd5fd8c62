/*
 * Shows a dialog that approves one process task, identified by the id given to the constructor. On
 * load it fetches the approval states as a DataSet. From the first table, column 0 is taken as the
 * state id and column 1 as the display text. The ids are kept in stateIds in step with the combo
 * items. OK requires a selected state, maps the selected index to its id and sends it with the
 * comment to TaskService.ApproveTask. The form closes with OK only when that call returns true;
 * otherwise it shows an error and stays open for another try or Cancel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Syvato.Client.Core;
using Syvato.Client.Outlook.TasksSynchronizer;

namespace Syvato.Client.Outlook.Forms
{
    /// <summary>
    /// Approves a delegated task: the user picks an approval state and may write a comment.
    /// </summary>
    public class TaskApprovalForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblState;
        private System.Windows.Forms.ComboBox cmbState;
        private System.Windows.Forms.Label lblComment;
        private System.Windows.Forms.TextBox txtComment;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Passed unchanged to ApproveTask; the form never changes it.
        /// </summary>
        private int processTaskId;
        // Ids of the approval states, in the order of the combo box items
        private List<int> stateIds = new List<int>();

        public TaskApprovalForm(int processTaskId)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = GlobalVariables.UiLanguage;
            InitializeComponent();

            this.processTaskId = processTaskId;

            this.Text = GlobalVariables.TranslationBuffer.GetString("taskApprovalTitle");
            this.lblState.Text = GlobalVariables.TranslationBuffer.GetString("approvalState");
            this.lblComment.Text = GlobalVariables.TranslationBuffer.GetString("approvalComment");
            this.btnOk.Text = GlobalVariables.TranslationBuffer.GetString("buttonOk");
            this.btnCancel.Text = GlobalVariables.TranslationBuffer.GetString("buttonCancel");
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

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblState = new System.Windows.Forms.Label();
            this.cmbState = new System.Windows.Forms.ComboBox();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtComment = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblState
            // 
            this.lblState.AutoSize = true;
            this.lblState.Location = new System.Drawing.Point(12, 15);
            this.lblState.Name = "lblState";
            // 
            // cmbState
            // 
            this.cmbState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbState.Location = new System.Drawing.Point(100, 12);
            this.cmbState.Name = "cmbState";
            this.cmbState.Size = new System.Drawing.Size(272, 21);
            this.cmbState.TabIndex = 0;
            // 
            // lblComment
            // 
            this.lblComment.AutoSize = true;
            this.lblComment.Location = new System.Drawing.Point(12, 45);
            this.lblComment.Name = "lblComment";
            // 
            // txtComment
            // 
            this.txtComment.AcceptsReturn = true;
            this.txtComment.Location = new System.Drawing.Point(12, 64);
            this.txtComment.Multiline = true;
            this.txtComment.Name = "txtComment";
            this.txtComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtComment.Size = new System.Drawing.Size(360, 120);
            this.txtComment.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(216, 196);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 196);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // TaskApprovalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 231);
            this.Controls.Add(this.lblState);
            this.Controls.Add(this.cmbState);
            this.Controls.Add(this.lblComment);
            this.Controls.Add(this.txtComment);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskApprovalForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.TaskApprovalForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Loads the approval states from Syvato; none is selected at start.
        /// </summary>
        private void TaskApprovalForm_Load(object sender, EventArgs e)
        {
            try
            {
                DataSet states = TaskService.GetApprovalStatus();
                // A null DataSet or one without tables leaves the combo empty, and OK then keeps
                // asking for a state to be chosen.
                if (states != null && states.Tables.Count > 0)
                {
                    foreach (DataRow row in states.Tables[0].Rows)
                    {
                        // The id and the name are added in the same step, so stateIds[i] is the id
                        // of combo item i; btnOk_Click relies on this pairing when it indexes
                        // stateIds with SelectedIndex.
                        this.stateIds.Add(CommonMethods.ToIntSafe(row[0], 0));
                        this.cmbState.Items.Add(row[1].ToString());
                    }
                }
                // No state is preselected, so the user has to pick one explicitly.
                this.cmbState.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorLoadingApprovalStates"));
            }
        }

        /// <summary>
        /// Approves the task with the chosen state and comment; closes the form when Syvato accepts it.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // An index of -1 means nothing is chosen; the message is shown and the form stays
            // open.
            if (this.cmbState.SelectedIndex < 0)
            {
                GlobalVariables.DisplayInformationMessage(GlobalVariables.TranslationBuffer.GetString("selectApprovalState"));
                return;
            }

            try
            {
                int stateId = this.stateIds[this.cmbState.SelectedIndex];
                // The comment is sent as typed and may be empty.
                if (TaskService.ApproveTask(this.processTaskId, stateId, this.txtComment.Text))
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    // When Syvato refuses the approval the form stays open, so the user can change
                    // the state or comment and retry, or cancel.
                    GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorApprovingTask"));
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                // An exception is logged and shows the same message as a refusal, again leaving
                // the form open.
                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorApprovingTask"));
            }
        }
    }
}
