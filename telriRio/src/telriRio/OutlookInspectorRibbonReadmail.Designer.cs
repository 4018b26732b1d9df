namespace BrareMex.Client.OutlookAddin.telriRio
{
    partial class OutlookInspectorRibbonReadmail
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public OutlookInspectorRibbonReadmail()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabMail = this.Factory.CreateRibbonTab();
            this.grpMail = this.Factory.CreateRibbonGroup();
            this.mnuFax = this.Factory.CreateRibbonMenu();
            this.mnuSms = this.Factory.CreateRibbonMenu();
            this.boxVoiceMail = this.Factory.CreateRibbonBox();
            this.btnToMyPhone = this.Factory.CreateRibbonButton();
            this.btnPlayVoiceMsg = this.Factory.CreateRibbonButton();
            this.tabMail.SuspendLayout();
            this.grpMail.SuspendLayout();
            this.boxVoiceMail.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMail
            // 
            this.tabMail.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tabMail.ControlId.OfficeId = "TabReadMessage";
            this.tabMail.Groups.Add(this.grpMail);
            this.tabMail.Label = "TabReadMessage";
            this.tabMail.Name = "tabMail";
            // 
            // grpMail
            // 
            this.grpMail.Items.Add(this.boxVoiceMail);
            this.grpMail.Label = "BrareMex Client";
            this.grpMail.Name = "grpMail";
            this.grpMail.Position = this.Factory.RibbonPosition.AfterOfficeId("GroupMessageOptions");
            // 
            // mnuFax
            // 
            this.mnuFax.Dynamic = true;
            this.mnuFax.Image = global::BrareMex.Client.OutlookAddin.OMClientAddin_Resources.fax16;
            this.mnuFax.Label = "Fax";
            this.mnuFax.Name = "mnuFax";
            this.mnuFax.ShowImage = true;
            this.mnuFax.ItemsLoading += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.mnuFax_ItemsLoading);
            // 
            // mnuSms
            // 
            this.mnuSms.Dynamic = true;
            this.mnuSms.Image = global::BrareMex.Client.OutlookAddin.OMClientAddin_Resources.mobile16;
            this.mnuSms.Label = "Text message";
            this.mnuSms.Name = "mnuSms";
            this.mnuSms.ShowImage = true;
            this.mnuSms.ItemsLoading += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.mnuSms_ItemsLoading);
            // 
            // boxVoiceMail
            // 
            this.boxVoiceMail.BoxStyle = Microsoft.Office.Tools.Ribbon.RibbonBoxStyle.Vertical;
            this.boxVoiceMail.Items.Add(this.btnToMyPhone);
            this.boxVoiceMail.Items.Add(this.btnPlayVoiceMsg);
            this.boxVoiceMail.Name = "boxVoiceMail";
            // 
            // btnToMyPhone
            // 
            this.btnToMyPhone.Image = global::BrareMex.Client.OutlookAddin.OMClientAddin_Resources.ico_telephone_16y;
            this.btnToMyPhone.Label = "To My Phone";
            this.btnToMyPhone.Name = "btnToMyPhone";
            this.btnToMyPhone.ShowImage = true;
            this.btnToMyPhone.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnToMyPhone_Click);
            // 
            // btnPlayVoiceMsg
            // 
            this.btnPlayVoiceMsg.Image = global::BrareMex.Client.OutlookAddin.OMClientAddin_Resources.voice_unread_16;
            this.btnPlayVoiceMsg.Label = "Play Message";
            this.btnPlayVoiceMsg.Name = "btnPlayVoiceMsg";
            this.btnPlayVoiceMsg.ShowImage = true;
            this.btnPlayVoiceMsg.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnPlayVoiceMsg_Click);
            // 
            // OutlookInspectorRibbonReadmail
            // 
            this.Name = "OutlookInspectorRibbonReadmail";
            this.RibbonType = "Microsoft.Outlook.Mail.Read, Microsoft.Outlook.MeetingRequest.Read, Microsoft.Outlo" +
    "ok.Post.Read, Microsoft.Outlook.Response.Read, Microsoft.Outlook.Sharing.Read";
            this.Tabs.Add(this.tabMail);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.OutlookInspectorRibbon_Load);
            this.Close += new System.EventHandler(this.OutlookInspectorRibbon_Close);
            this.tabMail.ResumeLayout(false);
            this.tabMail.PerformLayout();
            this.grpMail.ResumeLayout(false);
            this.grpMail.PerformLayout();
            this.boxVoiceMail.ResumeLayout(false);
            this.boxVoiceMail.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabMail;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpMail;
        internal Microsoft.Office.Tools.Ribbon.RibbonBox boxVoiceMail;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnToMyPhone;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnPlayVoiceMsg;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu mnuFax;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu mnuSms;
    }
}
