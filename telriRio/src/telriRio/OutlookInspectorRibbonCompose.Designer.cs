namespace BrareMex.Client.OutlookAddin.telriRio
{
    partial class OutlookInspectorRibbonCompose : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public OutlookInspectorRibbonCompose()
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
            this.tabNewMessageOptions = this.Factory.CreateRibbonTab();
            this.grpFaxOptions = this.Factory.CreateRibbonGroup();
            this.btnFaxOptions = this.Factory.CreateRibbonButton();
            this.tabNewMessageOptions.SuspendLayout();
            this.grpFaxOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabNewMessageOptions
            // 
            this.tabNewMessageOptions.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tabNewMessageOptions.ControlId.OfficeId = "TabOptions";
            this.tabNewMessageOptions.Groups.Add(this.grpFaxOptions);
            this.tabNewMessageOptions.Label = "TabOptions";
            this.tabNewMessageOptions.Name = "tabNewMessageOptions";
            // 
            // grpFaxOptions
            // 
            this.grpFaxOptions.Items.Add(this.btnFaxOptions);
            this.grpFaxOptions.Label = "Fax/Text messaging";
            this.grpFaxOptions.Name = "grpFaxOptions";
            this.grpFaxOptions.Position = this.Factory.RibbonPosition.BeforeOfficeId("GroupMoreOptions");
            // 
            // btnFaxOptions
            // 
            this.btnFaxOptions.Image = global::BrareMex.Client.OutlookAddin.OMClientAddin_Resources.fax16;
            this.btnFaxOptions.Label = "Fax Options";
            this.btnFaxOptions.Name = "btnFaxOptions";
            this.btnFaxOptions.ShowImage = true;
            this.btnFaxOptions.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnFaxOptions_Click);
            // 
            // OutlookInspectorRibbonCompose
            // 
            this.Name = "OutlookInspectorRibbonCompose";
            this.RibbonType = "Microsoft.Outlook.Mail.Compose";
            this.Tabs.Add(this.tabNewMessageOptions);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.OutlookInspectorRibbonCompose_Load);
            this.tabNewMessageOptions.ResumeLayout(false);
            this.tabNewMessageOptions.PerformLayout();
            this.grpFaxOptions.ResumeLayout(false);
            this.grpFaxOptions.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Microsoft.Office.Tools.Ribbon.RibbonTab tabNewMessageOptions;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpFaxOptions;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnFaxOptions;
    }
}
