/*
 * Shows a dialog that lists the Outlook contacts set in OutlookContacts, one grid row each, where
 * a combo cell chooses whether the contact is created in Syvato as a person, as a client, or not
 * at all. The constructor stores the translated choice texts. The load handler then fills the
 * rows, defaulting each to the person text and keeping the ContactItem in the row's Tag. OK reads
 * each row's choice back by comparing the cell text with those same stored strings. It creates
 * each chosen contact through ContactService and collects the names of the ones that fail into one
 * error message. OutlookContacts has to be set before the form loads, and Cancel closes the form
 * without creating anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Syvato.Client.Core;
using Syvato.Client.Outlook.ContactsSynchronizer;
using Syvato.Client.Outlook.Exceptions;

namespace Syvato.Client.Outlook.Forms
{
    /// <summary>
    /// Lists the new Outlook contacts found by the contact synchronization.
    /// For each one the user chooses to create it in Syvato as a person, as a client, or not at all.
    /// </summary>
    public class OutlookContactsNew : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.DataGridView grdContacts;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colEmail;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCity;
        private System.Windows.Forms.DataGridViewComboBoxColumn colCreateAs;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.IContainer components = null;

        private string createAsPersonText;
        private string createAsClientText;
        private string createNotText;

        /// <summary>
        /// The new Outlook contacts to show.
        /// </summary>
        public List<global::Outlook.ContactItem> OutlookContacts { get; set; }

        public OutlookContactsNew()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = GlobalVariables.UiLanguage;
            InitializeComponent();

            // These three texts are kept in fields because btnOk_Click recognises a row's choice
            // only by comparing its cell value with them, so the combo items and those comparisons
            // must use the very same strings.
            this.createAsPersonText = GlobalVariables.TranslationBuffer.GetString("createAsPerson");
            this.createAsClientText = GlobalVariables.TranslationBuffer.GetString("createAsClient");
            this.createNotText = GlobalVariables.TranslationBuffer.GetString("createNot");

            this.Text = GlobalVariables.TranslationBuffer.GetString("newContactsTitle");
            this.lblInfo.Text = GlobalVariables.TranslationBuffer.GetString("newContactsInfo");
            this.colName.HeaderText = GlobalVariables.TranslationBuffer.GetString("contactName");
            this.colEmail.HeaderText = GlobalVariables.TranslationBuffer.GetString("contactEmail");
            this.colCity.HeaderText = GlobalVariables.TranslationBuffer.GetString("contactCity");
            this.colCreateAs.HeaderText = GlobalVariables.TranslationBuffer.GetString("contactCreateAs");
            // The person text must be among these items because the load handler writes it into
            // every row, and a combo cell whose value is missing from its Items raises the grid's
            // DataError.
            this.colCreateAs.Items.AddRange(new object[] { this.createAsPersonText, this.createAsClientText, this.createNotText });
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
            this.lblInfo = new System.Windows.Forms.Label();
            this.grdContacts = new System.Windows.Forms.DataGridView();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEmail = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCity = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCreateAs = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdContacts)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfo.Location = new System.Drawing.Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(560, 32);
            // 
            // grdContacts
            // 
            this.grdContacts.AllowUserToAddRows = false;
            this.grdContacts.AllowUserToDeleteRows = false;
            this.grdContacts.AllowUserToResizeRows = false;
            this.grdContacts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grdContacts.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdContacts.BackgroundColor = System.Drawing.SystemColors.Window;
            this.grdContacts.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdContacts.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colEmail,
            this.colCity,
            this.colCreateAs});
            
            this.grdContacts.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.grdContacts.Location = new System.Drawing.Point(12, 44);
            this.grdContacts.MultiSelect = false;
            this.grdContacts.Name = "grdContacts";
            this.grdContacts.RowHeadersVisible = false;
            this.grdContacts.Size = new System.Drawing.Size(560, 266);
            this.grdContacts.TabIndex = 0;
            // 
            // colName
            // 
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // colEmail
            // 
            this.colEmail.Name = "colEmail";
            this.colEmail.ReadOnly = true;
            // 
            // colCity
            // 
            this.colCity.Name = "colCity";
            this.colCity.ReadOnly = true;
            // 
            // colCreateAs
            // 
            this.colCreateAs.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.colCreateAs.Name = "colCreateAs";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(416, 322);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(497, 322);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // OutlookContactsNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(584, 357);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.grdContacts);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 250);
            this.Name = "OutlookContactsNew";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.OutlookContactsNew_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grdContacts)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Fills the grid with the new contacts, each one to be created as a person by default.
        /// </summary>
        private void OutlookContactsNew_Load(object sender, EventArgs e)
        {
            try
            {
                // Mono creates the form's BindingContext when first asked for, which happens inside the
                // first cell edit and ends that edit with an empty value; give the form one now.
                this.BindingContext = new BindingContext();
                // Clearing first means the grid holds only the contacts listed now.
                this.grdContacts.Rows.Clear();
                // With no list the grid stays empty, and OK then creates nothing and simply
                // closes.
                if (this.OutlookContacts == null)
                    return;

                foreach (global::Outlook.ContactItem contact in this.OutlookContacts)
                {
                    // Cell values follow the column order (name, e-mail, city, choice), so every
                    // contact starts out to be created as a person.
                    int rowIndex = this.grdContacts.Rows.Add(contact.FullName, contact.Email1Address,
                        contact.BusinessAddressCity, this.createAsPersonText);
                    // The Tag is the only link from a row back to its ContactItem; btnOk_Click
                    // reads it and skips rows without one.
                    this.grdContacts.Rows[rowIndex].Tag = contact;
                }
            }
            catch (Exception ex)
            {
                // An error here is logged and shown, and any rows added before it stay in the
                // grid.
                CommonMethods.LogError(ex);
                GlobalVariables.DisplayGeneralErrorMessage(ex);
            }
        }

        /// <summary>
        /// Creates every contact that is to be created in Syvato, then closes the form.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // With EditOnEnter the current combo cell may still be in edit mode; ending the edit
            // commits its value so the loop below reads the user's last choice.
            this.grdContacts.EndEdit();
            List<string> failedContacts = new List<string>();

            foreach (DataGridViewRow row in this.grdContacts.Rows)
            {
                global::Outlook.ContactItem contact = row.Tag as global::Outlook.ContactItem;
                string choice = row.Cells[this.colCreateAs.Index].Value as string;
                // Rows set to the not-created text, or holding any other or no value, are skipped
                // along with rows that have no contact.
                if (contact == null || (choice != this.createAsPersonText && choice != this.createAsClientText))
                    continue;

                try
                {
                    // Only the person text gives true; the client text gives false.
                    CreateContactInSyvato(contact, choice == this.createAsPersonText);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex);
                    // A failing contact does not stop the loop; its name is kept for the message
                    // below.
                    failedContacts.Add(contact.FullName);
                }
            }

            if (failedContacts.Count > 0)
            {
                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorCreatingContacts") + string.Join(", ", failedContacts.ToArray()));
            }

            // OK is returned whether or not some contacts failed; failures are reported only
            // through the message above.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Creates the contact in Syvato as a person or a client and links the Outlook contact to it.
        /// </summary>
        private static void CreateContactInSyvato(global::Outlook.ContactItem contact, bool isPerson)
        {
            // The Outlook contact is turned into a Syvato contact and sent; an id of zero or less
            // is treated as failure and thrown, so the caller counts this contact as failed.
            int syvatoId = ContactService.CreateContactOrClientInSyvato(GalvaTia.Contact.GetSyvatoContact(contact, isPerson));
            if (syvatoId <= 0)
                throw new SyvatoException("Exception From CreateContactInSyvato: no id returned for " + contact.FullName);

            // The new id is stored on the Outlook contact under SyvatoContactId for a person or
            // SyvatoClientId for a client, and IsContact records which one; Save keeps both
            // properties on the item.
            ContactService.SetContactSyncUserProperty(contact, isPerson ? "SyvatoContactId" : "SyvatoClientId",
                syvatoId, global::Outlook.OlUserPropertyType.olInteger);
            ContactService.SetContactSyncUserProperty(contact, "IsContact", isPerson, global::Outlook.OlUserPropertyType.olYesNo);
            contact.Save();

            // Attachments go last because they need the new id; if this step throws, the contact
            // is already created and linked but is still listed as failed.
            ContactService.UpdateContactAttachmentToSyvato(contact, syvatoId);
        }
    }
}
