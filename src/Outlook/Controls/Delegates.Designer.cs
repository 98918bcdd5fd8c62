namespace Syvato.Client.Outlook.Controls
{
    partial class Delegates
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.linkAll = new System.Windows.Forms.LinkLabel();
            this.linkApproval = new System.Windows.Forms.LinkLabel();
            this.linkExecution = new System.Windows.Forms.LinkLabel();
            this.linkNotice = new System.Windows.Forms.LinkLabel();
            this.autoUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.linkSigning = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // linkAll
            // 
            this.linkAll.ActiveLinkColor = System.Drawing.Color.Black;
            this.linkAll.AutoSize = true;
            this.linkAll.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.linkAll.LinkColor = System.Drawing.Color.Black;
            this.linkAll.Location = new System.Drawing.Point(19, 14);
            this.linkAll.Name = "linkAll";
            this.linkAll.Size = new System.Drawing.Size(0, 17);
            this.linkAll.TabIndex = 0;
            this.linkAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_LinkClicked);
            // 
            // linkApproval
            // 
            this.linkApproval.ActiveLinkColor = System.Drawing.Color.DarkRed;
            this.linkApproval.AutoSize = true;
            this.linkApproval.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.linkApproval.LinkColor = System.Drawing.Color.DarkRed;
            this.linkApproval.Location = new System.Drawing.Point(19, 40);
            this.linkApproval.Name = "linkApproval";
            this.linkApproval.Size = new System.Drawing.Size(0, 17);
            this.linkApproval.TabIndex = 0;
            this.linkApproval.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_LinkClicked);
            // 
            // linkExecution
            // 
            this.linkExecution.ActiveLinkColor = System.Drawing.Color.Navy;
            this.linkExecution.AutoSize = true;
            this.linkExecution.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.linkExecution.LinkColor = System.Drawing.Color.Navy;
            this.linkExecution.Location = new System.Drawing.Point(19, 66);
            this.linkExecution.Name = "linkExecution";
            this.linkExecution.Size = new System.Drawing.Size(0, 17);
            this.linkExecution.TabIndex = 0;
            this.linkExecution.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_LinkClicked);
            // 
            // linkNotice
            // 
            this.linkNotice.ActiveLinkColor = System.Drawing.Color.DarkGreen;
            this.linkNotice.AutoSize = true;
            this.linkNotice.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.linkNotice.LinkColor = System.Drawing.Color.DarkGreen;
            this.linkNotice.Location = new System.Drawing.Point(19, 92);
            this.linkNotice.Name = "linkNotice";
            this.linkNotice.Size = new System.Drawing.Size(0, 17);
            this.linkNotice.TabIndex = 0;
            this.linkNotice.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_LinkClicked);
            // 
            // autoUpdateTimer
            // 
            this.autoUpdateTimer.Interval = 120000;
            this.autoUpdateTimer.Tick += new System.EventHandler(this.autoUpdateTimer_Tick);
            // 
            // linkSigning
            // 
            this.linkSigning.ActiveLinkColor = System.Drawing.Color.Olive;
            this.linkSigning.AutoSize = true;
            this.linkSigning.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.linkSigning.LinkColor = System.Drawing.Color.Olive;
            this.linkSigning.Location = new System.Drawing.Point(19, 117);
            this.linkSigning.Name = "linkSigning";
            this.linkSigning.Size = new System.Drawing.Size(0, 17);
            this.linkSigning.TabIndex = 1;
            this.linkSigning.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_LinkClicked);
            // 
            // Delegates
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.linkSigning);
            this.Controls.Add(this.linkNotice);
            this.Controls.Add(this.linkExecution);
            this.Controls.Add(this.linkApproval);
            this.Controls.Add(this.linkAll);
            this.Name = "Delegates";
            this.Size = new System.Drawing.Size(177, 154);
            this.Load += new System.EventHandler(this.Delegates_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.LinkLabel linkAll;
        private System.Windows.Forms.LinkLabel linkApproval;
        private System.Windows.Forms.LinkLabel linkExecution;
        private System.Windows.Forms.LinkLabel linkNotice;
        private System.Windows.Forms.Timer autoUpdateTimer;
        private System.Windows.Forms.LinkLabel linkSigning;
    }
}
