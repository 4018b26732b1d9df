namespace BrareMex.Client.OutlookAddin.telriRio
{
    partial class OutlookInspectorRibbonContact : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public OutlookInspectorRibbonContact()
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
            this.tabContact = this.Factory.CreateRibbonTab();
            this.grpContact = this.Factory.CreateRibbonGroup();
            this.boxCallContact = this.Factory.CreateRibbonBox();
            this.mnuFax = this.Factory.CreateRibbonMenu();
            this.mnuSms = this.Factory.CreateRibbonMenu();
            this.tabContact.SuspendLayout();
            this.grpContact.SuspendLayout();
            this.boxCallContact.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabContact
            // 
            this.tabContact.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tabContact.ControlId.OfficeId = "TabContact";
            this.tabContact.Groups.Add(this.grpContact);
            this.tabContact.Label = "TabContact";
            this.tabContact.Name = "tabContact";
            // 
            // grpContact
            // 
            this.grpContact.Items.Add(this.boxCallContact);
            this.grpContact.Label = "BrareMex Client";
            this.grpContact.Name = "grpContact";
            this.grpContact.Position = this.Factory.RibbonPosition.AfterOfficeId("GroupContactOptions");
            // 
            // boxCallContact
            // 
            this.boxCallContact.BoxStyle = Microsoft.Office.Tools.Ribbon.RibbonBoxStyle.Vertical;
            this.boxCallContact.Items.Add(this.mnuFax);
            this.boxCallContact.Items.Add(this.mnuSms);
            this.boxCallContact.Name = "boxCallContact";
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
            // OutlookInspectorRibbonContact
            // 
            this.Name = "OutlookInspectorRibbonContact";
            this.RibbonType = "Microsoft.Outlook.Contact";
            this.Tabs.Add(this.tabContact);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.OutlookInspectorRibbon_Load);
            this.Close += new System.EventHandler(this.OutlookInspectorRibbon_Close);
            this.tabContact.ResumeLayout(false);
            this.tabContact.PerformLayout();
            this.grpContact.ResumeLayout(false);
            this.grpContact.PerformLayout();
            this.boxCallContact.ResumeLayout(false);
            this.boxCallContact.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Microsoft.Office.Tools.Ribbon.RibbonTab tabContact;
        private Microsoft.Office.Tools.Ribbon.RibbonGroup grpContact;
        private Microsoft.Office.Tools.Ribbon.RibbonBox boxCallContact;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu mnuFax;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu mnuSms;

    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    internal sealed partial class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal OutlookInspectorRibbonContact OutlookInspectorRibbonContact
        {
            get { return this.GetRibbon<OutlookInspectorRibbonContact>(); }
        }

        internal OutlookInspectorRibbonCompose OutlookInspectorRibbonCompose
        {
            get { return this.GetRibbon<OutlookInspectorRibbonCompose>(); }
        }

        internal OutlookInspectorRibbonReadmail OutlookInspectorRibbonReadmail
        {
            get { return this.GetRibbon<OutlookInspectorRibbonReadmail>(); }
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector]
        {
            get { return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector); }
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer]
        {
            get { return this.GetRibbonContextCollection<ThisRibbonCollection>(explorer); }
        }
    }
}
