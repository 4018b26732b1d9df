/*
 * A fixed dialog for one fax's send options: send time, resolution, cover page and letterhead
 * choices, and a set of flags. The option controls are internal fields, so other classes in the
 * assembly can read them, and OK and Cancel set the DialogResult. Checkbox handlers keep the
 * dependent controls enabled or disabled, and the Load handler runs each of them once. Choosing
 * the fetch entry in any of the three combo boxes loads lists from the server and refills all
 * three boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;


namespace BrareMex.Client.OutlookAddin
{
    internal class frmFaxOptions : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox fraSendTime;
        private System.Windows.Forms.GroupBox fraResolution;
        private System.Windows.Forms.GroupBox fraLetter;
        private System.Windows.Forms.Label lblLetterAtt;
        private System.Windows.Forms.Label lblLetterBody;
        private System.Windows.Forms.Label lblCover;
        private System.Windows.Forms.GroupBox fraMisc;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        internal System.Windows.Forms.DateTimePicker dtSendTimeLater;
        internal System.Windows.Forms.RadioButton optSendTimeNow;
        internal System.Windows.Forms.RadioButton optSendTimeLater;
        internal System.Windows.Forms.RadioButton optResFine;
        internal System.Windows.Forms.RadioButton optResDefault;
        internal System.Windows.Forms.CheckBox chkNoLetterAtt;
        internal System.Windows.Forms.CheckBox chkNoLetterBody;
        internal System.Windows.Forms.CheckBox chkNoCover;
        internal System.Windows.Forms.CheckBox chkNoSignature;
        internal System.Windows.Forms.CheckBox chkNoDigiSeal;
        internal System.Windows.Forms.CheckBox chkFileTransfer;
        internal System.Windows.Forms.CheckBox chkNoECM;
        internal System.Windows.Forms.CheckBox chkFaxPoll;
        internal System.Windows.Forms.CheckBox chk64kbs;
        internal System.Windows.Forms.CheckBox chkFeedback;
        internal System.Windows.Forms.CheckBox chkNoPrintout;
        internal System.Windows.Forms.CheckBox chkNoBody;
        internal System.Windows.Forms.ComboBox cboCover;
        internal System.Windows.Forms.ComboBox cboLetterAtt;
        internal System.Windows.Forms.ComboBox cboLetterBody;

        internal frmFaxOptions()
        {
            InitializeComponent();
        }
        private void frmFaxOptions_Load(object sender, EventArgs e)
        {
            // Setting the earliest date at load time keeps a later send time from being set before
            // the moment the dialog opened.
            dtSendTimeLater.MinDate = DateTime.Now;            
            // These handlers otherwise run only on a change, so calling them here brings the
            // enabled states in line with the initial check states.
            optSendTimeLater_CheckedChanged(sender, e);
            chkNoLetterAtt_CheckedChanged(sender, e);
            chkNoLetterBody_CheckedChanged(sender, e);
            chkNoCover_CheckedChanged(sender, e);            
        }
        private void chkNoCover_CheckedChanged(object sender, EventArgs e)
        {            
            this.lblCover.Enabled = this.cboCover.Enabled = !this.chkNoCover.Checked;
        }

        private void chkNoLetterBody_CheckedChanged(object sender, EventArgs e)
        {            
            // The letter-body choice is enabled only when neither the letter-body box nor the
            // whole-body box is ticked.
            this.lblLetterBody.Enabled = this.cboLetterBody.Enabled = !this.chkNoLetterBody.Checked && !this.chkNoBody.Checked;
        }
        private void chkNoLetterAtt_CheckedChanged(object sender, EventArgs e)
        {
            this.lblLetterAtt.Enabled = this.cboLetterAtt.Enabled = !this.chkNoLetterAtt.Checked;
        }
        private void optSendTimeLater_CheckedChanged(object sender, EventArgs e)
        {
            dtSendTimeLater.Enabled = optSendTimeLater.Checked;
        }

        private void chkNoBody_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking chkNoBody disables chkNoLetterBody, which keeps its checked value and
            // applies again once chkNoBody is cleared.
            this.chkNoLetterBody.Enabled = !this.chkNoBody.Checked;
            this.lblLetterBody.Enabled = this.cboLetterBody.Enabled = !this.chkNoLetterBody.Checked && !this.chkNoBody.Checked;            
        }

        private void cboCover_SelectedValueChanged(object sender, EventArgs e)
        {
            // All three combo boxes share this handler. Only the English or German fetch entry
            // triggers anything, and any other selection is ignored.
            ComboBox cbo = sender as ComboBox;
            if ((cbo.SelectedItem as string) == "<get from server>" || // on english system
               (cbo.SelectedItem as string) == "<vom Server holen>")  // on german system
            {
                ArrayList lstCoverPages = null;
                ArrayList lstLetterHeads = null;
                // On success with a non-empty cover list, the cover box gets the covers and both
                // letter boxes get the letterhead list. Clearing Items also removes the fetch
                // entry, and the boxes are sorted.
                if (foaming.GetMsxCoverPages(out lstCoverPages, out lstLetterHeads))
                {
                    if (lstCoverPages != null && lstCoverPages.Count > 0)
                    {
                        this.cboCover.Items.Clear();
                        this.cboCover.Items.AddRange(lstCoverPages.ToArray(typeof (string)) as string[]);   
                        this.cboLetterAtt.Items.Clear();
                        this.cboLetterAtt.Items.AddRange(lstLetterHeads.ToArray(typeof(string)) as string[]);

                        this.cboLetterBody.Items.Clear();
                        this.cboLetterBody.Items.AddRange(lstLetterHeads.ToArray(typeof(string)) as string[]);
                    }
                    else
                    {
                        // An empty cover list and a failed fetch show the same localized message,
                        // and all three lists stay as they were.
                        MessageBox.Show(OMClientAddin_Resources.ResourceManager.GetString("Get CoverPages failed"));                        
                    }
                }
                else
                {
                    MessageBox.Show(OMClientAddin_Resources.ResourceManager.GetString("Get CoverPages failed"));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Captions, sizes and positions come from the form's resource file through ApplyResources.
        /// optSendTimeNow and optResDefault start checked, and every combo box starts with only its
        /// single resource item.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFaxOptions));
            this.dtSendTimeLater = new System.Windows.Forms.DateTimePicker();
            this.optSendTimeNow = new System.Windows.Forms.RadioButton();
            this.optSendTimeLater = new System.Windows.Forms.RadioButton();
            this.fraSendTime = new System.Windows.Forms.GroupBox();
            this.fraResolution = new System.Windows.Forms.GroupBox();
            this.optResFine = new System.Windows.Forms.RadioButton();
            this.optResDefault = new System.Windows.Forms.RadioButton();
            this.fraLetter = new System.Windows.Forms.GroupBox();
            this.cboLetterAtt = new System.Windows.Forms.ComboBox();
            this.cboLetterBody = new System.Windows.Forms.ComboBox();
            this.cboCover = new System.Windows.Forms.ComboBox();
            this.chkNoBody = new System.Windows.Forms.CheckBox();
            this.chkNoDigiSeal = new System.Windows.Forms.CheckBox();
            this.chkNoSignature = new System.Windows.Forms.CheckBox();
            this.lblLetterAtt = new System.Windows.Forms.Label();
            this.chkNoLetterAtt = new System.Windows.Forms.CheckBox();
            this.lblLetterBody = new System.Windows.Forms.Label();
            this.chkNoLetterBody = new System.Windows.Forms.CheckBox();
            this.lblCover = new System.Windows.Forms.Label();
            this.chkNoCover = new System.Windows.Forms.CheckBox();
            this.fraMisc = new System.Windows.Forms.GroupBox();
            this.chkNoPrintout = new System.Windows.Forms.CheckBox();
            this.chk64kbs = new System.Windows.Forms.CheckBox();
            this.chkFeedback = new System.Windows.Forms.CheckBox();
            this.chkFileTransfer = new System.Windows.Forms.CheckBox();
            this.chkNoECM = new System.Windows.Forms.CheckBox();
            this.chkFaxPoll = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.fraSendTime.SuspendLayout();
            this.fraResolution.SuspendLayout();
            this.fraLetter.SuspendLayout();
            this.fraMisc.SuspendLayout();
            this.SuspendLayout();
            // 
            // dtSendTimeLater
            // 
            resources.ApplyResources(this.dtSendTimeLater, "dtSendTimeLater");
            this.dtSendTimeLater.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtSendTimeLater.MaxDate = new System.DateTime(4501, 1, 1, 0, 0, 0, 0);
            this.dtSendTimeLater.Name = "dtSendTimeLater";
            this.dtSendTimeLater.ShowUpDown = true;
            // 
            // optSendTimeNow
            // 
            resources.ApplyResources(this.optSendTimeNow, "optSendTimeNow");
            this.optSendTimeNow.Checked = true;
            this.optSendTimeNow.Name = "optSendTimeNow";
            this.optSendTimeNow.TabStop = true;
            this.optSendTimeNow.UseVisualStyleBackColor = true;
            // 
            // optSendTimeLater
            // 
            resources.ApplyResources(this.optSendTimeLater, "optSendTimeLater");
            this.optSendTimeLater.Name = "optSendTimeLater";
            this.optSendTimeLater.UseVisualStyleBackColor = true;
            this.optSendTimeLater.CheckedChanged += new System.EventHandler(this.optSendTimeLater_CheckedChanged);
            // 
            // fraSendTime
            // 
            this.fraSendTime.Controls.Add(this.optSendTimeNow);
            this.fraSendTime.Controls.Add(this.dtSendTimeLater);
            this.fraSendTime.Controls.Add(this.optSendTimeLater);
            resources.ApplyResources(this.fraSendTime, "fraSendTime");
            this.fraSendTime.Name = "fraSendTime";
            this.fraSendTime.TabStop = false;
            // 
            // fraResolution
            // 
            this.fraResolution.Controls.Add(this.optResFine);
            this.fraResolution.Controls.Add(this.optResDefault);
            resources.ApplyResources(this.fraResolution, "fraResolution");
            this.fraResolution.Name = "fraResolution";
            this.fraResolution.TabStop = false;
            // 
            // optResFine
            // 
            resources.ApplyResources(this.optResFine, "optResFine");
            this.optResFine.Name = "optResFine";
            this.optResFine.UseVisualStyleBackColor = true;
            // 
            // optResDefault
            // 
            resources.ApplyResources(this.optResDefault, "optResDefault");
            this.optResDefault.Checked = true;
            this.optResDefault.Name = "optResDefault";
            this.optResDefault.TabStop = true;
            this.optResDefault.UseVisualStyleBackColor = true;
            // 
            // fraLetter
            // 
            resources.ApplyResources(this.fraLetter, "fraLetter");
            this.fraLetter.Controls.Add(this.cboLetterAtt);
            this.fraLetter.Controls.Add(this.cboLetterBody);
            this.fraLetter.Controls.Add(this.cboCover);
            this.fraLetter.Controls.Add(this.chkNoBody);
            this.fraLetter.Controls.Add(this.chkNoDigiSeal);
            this.fraLetter.Controls.Add(this.chkNoSignature);
            this.fraLetter.Controls.Add(this.lblLetterAtt);
            this.fraLetter.Controls.Add(this.chkNoLetterAtt);
            this.fraLetter.Controls.Add(this.lblLetterBody);
            this.fraLetter.Controls.Add(this.chkNoLetterBody);
            this.fraLetter.Controls.Add(this.lblCover);
            this.fraLetter.Controls.Add(this.chkNoCover);
            this.fraLetter.Name = "fraLetter";
            this.fraLetter.TabStop = false;
            // 
            // cboLetterAtt
            // 
            resources.ApplyResources(this.cboLetterAtt, "cboLetterAtt");
            this.cboLetterAtt.FormattingEnabled = true;
            this.cboLetterAtt.Items.AddRange(new object[] {
            resources.GetString("cboLetterAtt.Items")});
            this.cboLetterAtt.Name = "cboLetterAtt";
            this.cboLetterAtt.Sorted = true;
            this.cboLetterAtt.SelectedValueChanged += new System.EventHandler(this.cboCover_SelectedValueChanged);
            // 
            // cboLetterBody
            // 
            resources.ApplyResources(this.cboLetterBody, "cboLetterBody");
            this.cboLetterBody.FormattingEnabled = true;
            this.cboLetterBody.Items.AddRange(new object[] {
            resources.GetString("cboLetterBody.Items")});
            this.cboLetterBody.Name = "cboLetterBody";
            this.cboLetterBody.Sorted = true;
            this.cboLetterBody.SelectedValueChanged += new System.EventHandler(this.cboCover_SelectedValueChanged);
            // 
            // cboCover
            // 
            resources.ApplyResources(this.cboCover, "cboCover");
            this.cboCover.FormattingEnabled = true;
            this.cboCover.Items.AddRange(new object[] {
            resources.GetString("cboCover.Items")});
            this.cboCover.Name = "cboCover";
            this.cboCover.Sorted = true;
            this.cboCover.SelectedValueChanged += new System.EventHandler(this.cboCover_SelectedValueChanged);
            // 
            // chkNoBody
            // 
            resources.ApplyResources(this.chkNoBody, "chkNoBody");
            this.chkNoBody.Name = "chkNoBody";
            this.chkNoBody.UseVisualStyleBackColor = true;
            this.chkNoBody.CheckedChanged += new System.EventHandler(this.chkNoBody_CheckedChanged);
            // 
            // chkNoDigiSeal
            // 
            resources.ApplyResources(this.chkNoDigiSeal, "chkNoDigiSeal");
            this.chkNoDigiSeal.Name = "chkNoDigiSeal";
            this.chkNoDigiSeal.UseVisualStyleBackColor = true;
            // 
            // chkNoSignature
            // 
            resources.ApplyResources(this.chkNoSignature, "chkNoSignature");
            this.chkNoSignature.Name = "chkNoSignature";
            this.chkNoSignature.UseVisualStyleBackColor = true;
            // 
            // lblLetterAtt
            // 
            resources.ApplyResources(this.lblLetterAtt, "lblLetterAtt");
            this.lblLetterAtt.Name = "lblLetterAtt";
            // 
            // chkNoLetterAtt
            // 
            resources.ApplyResources(this.chkNoLetterAtt, "chkNoLetterAtt");
            this.chkNoLetterAtt.Name = "chkNoLetterAtt";
            this.chkNoLetterAtt.UseVisualStyleBackColor = true;
            this.chkNoLetterAtt.CheckedChanged += new System.EventHandler(this.chkNoLetterAtt_CheckedChanged);
            // 
            // lblLetterBody
            // 
            resources.ApplyResources(this.lblLetterBody, "lblLetterBody");
            this.lblLetterBody.Name = "lblLetterBody";
            // 
            // chkNoLetterBody
            // 
            resources.ApplyResources(this.chkNoLetterBody, "chkNoLetterBody");
            this.chkNoLetterBody.Name = "chkNoLetterBody";
            this.chkNoLetterBody.UseVisualStyleBackColor = true;
            this.chkNoLetterBody.CheckedChanged += new System.EventHandler(this.chkNoLetterBody_CheckedChanged);
            // 
            // lblCover
            // 
            resources.ApplyResources(this.lblCover, "lblCover");
            this.lblCover.Name = "lblCover";
            // 
            // chkNoCover
            // 
            resources.ApplyResources(this.chkNoCover, "chkNoCover");
            this.chkNoCover.Name = "chkNoCover";
            this.chkNoCover.UseVisualStyleBackColor = true;
            this.chkNoCover.CheckedChanged += new System.EventHandler(this.chkNoCover_CheckedChanged);
            // 
            // fraMisc
            // 
            this.fraMisc.Controls.Add(this.chkNoPrintout);
            this.fraMisc.Controls.Add(this.chk64kbs);
            this.fraMisc.Controls.Add(this.chkFeedback);
            this.fraMisc.Controls.Add(this.chkFileTransfer);
            this.fraMisc.Controls.Add(this.chkNoECM);
            this.fraMisc.Controls.Add(this.chkFaxPoll);
            resources.ApplyResources(this.fraMisc, "fraMisc");
            this.fraMisc.Name = "fraMisc";
            this.fraMisc.TabStop = false;
            // 
            // chkNoPrintout
            // 
            resources.ApplyResources(this.chkNoPrintout, "chkNoPrintout");
            this.chkNoPrintout.Name = "chkNoPrintout";
            this.chkNoPrintout.UseVisualStyleBackColor = true;
            // 
            // chk64kbs
            // 
            resources.ApplyResources(this.chk64kbs, "chk64kbs");
            this.chk64kbs.Name = "chk64kbs";
            this.chk64kbs.UseVisualStyleBackColor = true;
            // 
            // chkFeedback
            // 
            resources.ApplyResources(this.chkFeedback, "chkFeedback");
            this.chkFeedback.Name = "chkFeedback";
            this.chkFeedback.UseVisualStyleBackColor = true;
            // 
            // chkFileTransfer
            // 
            resources.ApplyResources(this.chkFileTransfer, "chkFileTransfer");
            this.chkFileTransfer.Name = "chkFileTransfer";
            this.chkFileTransfer.UseVisualStyleBackColor = true;
            // 
            // chkNoECM
            // 
            resources.ApplyResources(this.chkNoECM, "chkNoECM");
            this.chkNoECM.Name = "chkNoECM";
            this.chkNoECM.UseVisualStyleBackColor = true;
            // 
            // chkFaxPoll
            // 
            resources.ApplyResources(this.chkFaxPoll, "chkFaxPoll");
            this.chkFaxPoll.Name = "chkFaxPoll";
            this.chkFaxPoll.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmFaxOptions
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.fraMisc);
            this.Controls.Add(this.fraLetter);
            this.Controls.Add(this.fraResolution);
            this.Controls.Add(this.fraSendTime);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFaxOptions";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmFaxOptions_Load);
            this.fraSendTime.ResumeLayout(false);
            this.fraSendTime.PerformLayout();
            this.fraResolution.ResumeLayout(false);
            this.fraResolution.PerformLayout();
            this.fraLetter.ResumeLayout(false);
            this.fraLetter.PerformLayout();
            this.fraMisc.ResumeLayout(false);
            this.fraMisc.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
