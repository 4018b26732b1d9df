namespace BrareMex.Client.OutlookAddin
{
	partial class frmAddinSettings
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAddinSettings));
			this.chkSavePositions = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.fraAppearance = new System.Windows.Forms.GroupBox();
			this.tabctrlSettings = new System.Windows.Forms.TabControl();
			this.tabAddrExt = new System.Windows.Forms.TabPage();
			this.chkAddrExtInTheCloud = new System.Windows.Forms.CheckBox();
			this.fraSmsAddrExt = new System.Windows.Forms.GroupBox();
			this.chkEnableSmsAddrExt = new System.Windows.Forms.CheckBox();
			this.btnRemoveSmsStart = new System.Windows.Forms.Button();
			this.btnEditSmsStart = new System.Windows.Forms.Button();
			this.btnAddSmsStart = new System.Windows.Forms.Button();
			this.lvwSmsAddrStarts = new System.Windows.Forms.ListView();
			this.imglstSettings = new System.Windows.Forms.ImageList(this.components);
			this.lblSmsAddrStarts = new System.Windows.Forms.Label();
			this.txtSmsPostfix = new System.Windows.Forms.TextBox();
			this.lblSmsPostfix = new System.Windows.Forms.Label();
			this.txtSmsPrefix = new System.Windows.Forms.TextBox();
			this.lblSmsPrefix = new System.Windows.Forms.Label();
			this.fraFaxAddrExt = new System.Windows.Forms.GroupBox();
			this.chkEnableFaxAddrExt = new System.Windows.Forms.CheckBox();
			this.txtFaxPostfix = new System.Windows.Forms.TextBox();
			this.lblFaxPostfix = new System.Windows.Forms.Label();
			this.txtFaxPrefix = new System.Windows.Forms.TextBox();
			this.lblFaxPrefix = new System.Windows.Forms.Label();
			this.tabVoice = new System.Windows.Forms.TabPage();
			this.cboVoxMwiMode = new System.Windows.Forms.ComboBox();
			this.lblVoxMwiMode = new System.Windows.Forms.Label();
			this.cboVoxEnableCalendarReporting = new System.Windows.Forms.ComboBox();
			this.lblVoxEnableCalendarReporting = new System.Windows.Forms.Label();
			this.cboVoxCallerNumberReporting = new System.Windows.Forms.ComboBox();
			this.lblVoxCallerNumberReporting = new System.Windows.Forms.Label();
			this.cboVoxLogCalls = new System.Windows.Forms.ComboBox();
			this.lblVoxLogCalls = new System.Windows.Forms.Label();
			this.cboVoxLang = new System.Windows.Forms.ComboBox();
			this.lblVoxLang = new System.Windows.Forms.Label();
			this.cboVoxProject = new System.Windows.Forms.ComboBox();
			this.lblVoxProject = new System.Windows.Forms.Label();
			this.txtVoxAllowed3 = new System.Windows.Forms.TextBox();
			this.lblVoxAllowed3 = new System.Windows.Forms.Label();
			this.txtVoxAllowed2 = new System.Windows.Forms.TextBox();
			this.lblVoxAllowed2 = new System.Windows.Forms.Label();
			this.txtVoxAllowed1 = new System.Windows.Forms.TextBox();
			this.lblVoxAllowed1 = new System.Windows.Forms.Label();
			this.txtVoxPin = new System.Windows.Forms.TextBox();
			this.lblVoxPin = new System.Windows.Forms.Label();
			this.txtVoxToMyPhoneNumber = new System.Windows.Forms.TextBox();
			this.lblVoxToMyPhoneNumber = new System.Windows.Forms.Label();
			this.txtVoxNumber = new System.Windows.Forms.TextBox();
			this.lblVoxNumber = new System.Windows.Forms.Label();
			this.tabAddinSettings = new System.Windows.Forms.TabPage();
			this.fraFmsrvSettings = new System.Windows.Forms.GroupBox();
			this.cboFmsrvCfgSet = new System.Windows.Forms.ComboBox();
			this.lblFmsrvCfgSet = new System.Windows.Forms.Label();
			this.btnRefreshFmsrvCfgSet = new System.Windows.Forms.Button();
			this.txtFmsrvPort = new System.Windows.Forms.TextBox();
			this.lblFmsrvPort = new System.Windows.Forms.Label();
			this.txtFmsrvName = new System.Windows.Forms.TextBox();
			this.lblFmsrvName = new System.Windows.Forms.Label();
			this.fraItemTexts = new System.Windows.Forms.GroupBox();
			this.lblRestartOutlook = new System.Windows.Forms.Label();
			this.chkNoAutoFindExplorer = new System.Windows.Forms.CheckBox();
			this.chkNoAutoFindInspector = new System.Windows.Forms.CheckBox();
			this.ttToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.lvwSettings = new System.Windows.Forms.ListView();
			this.lblVersion = new System.Windows.Forms.Label();
			this.spltSettings = new System.Windows.Forms.Splitter();
			this.panBottom = new System.Windows.Forms.Panel();
			this.fraAppearance.SuspendLayout();
			this.tabctrlSettings.SuspendLayout();
			this.tabAddrExt.SuspendLayout();
			this.fraSmsAddrExt.SuspendLayout();
			this.fraFaxAddrExt.SuspendLayout();
			this.tabVoice.SuspendLayout();
			this.tabAddinSettings.SuspendLayout();
			this.fraFmsrvSettings.SuspendLayout();
			this.fraItemTexts.SuspendLayout();
			this.panBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkSavePositions
			// 
			resources.ApplyResources(this.chkSavePositions, "chkSavePositions");
			this.chkSavePositions.Checked = true;
			this.chkSavePositions.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSavePositions.Name = "chkSavePositions";
			this.ttToolTip.SetToolTip(this.chkSavePositions, resources.GetString("chkSavePositions.ToolTip"));
			this.chkSavePositions.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.ttToolTip.SetToolTip(this.btnOK, resources.GetString("btnOK.ToolTip"));
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.ttToolTip.SetToolTip(this.btnCancel, resources.GetString("btnCancel.ToolTip"));
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// fraAppearance
			// 
			resources.ApplyResources(this.fraAppearance, "fraAppearance");
			this.fraAppearance.Controls.Add(this.chkSavePositions);
			this.fraAppearance.Name = "fraAppearance";
			this.fraAppearance.TabStop = false;
			this.ttToolTip.SetToolTip(this.fraAppearance, resources.GetString("fraAppearance.ToolTip"));
			// 
			// tabctrlSettings
			// 
			resources.ApplyResources(this.tabctrlSettings, "tabctrlSettings");
			this.tabctrlSettings.Controls.Add(this.tabAddrExt);
			this.tabctrlSettings.Controls.Add(this.tabVoice);
			this.tabctrlSettings.Controls.Add(this.tabAddinSettings);
			this.tabctrlSettings.Name = "tabctrlSettings";
			this.tabctrlSettings.SelectedIndex = 0;
			this.ttToolTip.SetToolTip(this.tabctrlSettings, resources.GetString("tabctrlSettings.ToolTip"));
			// 
			// tabAddrExt
			// 
			resources.ApplyResources(this.tabAddrExt, "tabAddrExt");
			this.tabAddrExt.Controls.Add(this.chkAddrExtInTheCloud);
			this.tabAddrExt.Controls.Add(this.fraSmsAddrExt);
			this.tabAddrExt.Controls.Add(this.fraFaxAddrExt);
			this.tabAddrExt.Name = "tabAddrExt";
			this.ttToolTip.SetToolTip(this.tabAddrExt, resources.GetString("tabAddrExt.ToolTip"));
			this.tabAddrExt.UseVisualStyleBackColor = true;
			// 
			// chkAddrExtInTheCloud
			// 
			resources.ApplyResources(this.chkAddrExtInTheCloud, "chkAddrExtInTheCloud");
			this.chkAddrExtInTheCloud.Checked = true;
			this.chkAddrExtInTheCloud.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAddrExtInTheCloud.Name = "chkAddrExtInTheCloud";
			this.ttToolTip.SetToolTip(this.chkAddrExtInTheCloud, resources.GetString("chkAddrExtInTheCloud.ToolTip"));
			this.chkAddrExtInTheCloud.UseVisualStyleBackColor = true;
			// 
			// fraSmsAddrExt
			// 
			resources.ApplyResources(this.fraSmsAddrExt, "fraSmsAddrExt");
			this.fraSmsAddrExt.Controls.Add(this.chkEnableSmsAddrExt);
			this.fraSmsAddrExt.Controls.Add(this.btnRemoveSmsStart);
			this.fraSmsAddrExt.Controls.Add(this.btnEditSmsStart);
			this.fraSmsAddrExt.Controls.Add(this.btnAddSmsStart);
			this.fraSmsAddrExt.Controls.Add(this.lvwSmsAddrStarts);
			this.fraSmsAddrExt.Controls.Add(this.lblSmsAddrStarts);
			this.fraSmsAddrExt.Controls.Add(this.txtSmsPostfix);
			this.fraSmsAddrExt.Controls.Add(this.lblSmsPostfix);
			this.fraSmsAddrExt.Controls.Add(this.txtSmsPrefix);
			this.fraSmsAddrExt.Controls.Add(this.lblSmsPrefix);
			this.fraSmsAddrExt.Name = "fraSmsAddrExt";
			this.fraSmsAddrExt.TabStop = false;
			this.ttToolTip.SetToolTip(this.fraSmsAddrExt, resources.GetString("fraSmsAddrExt.ToolTip"));
			// 
			// chkEnableSmsAddrExt
			// 
			resources.ApplyResources(this.chkEnableSmsAddrExt, "chkEnableSmsAddrExt");
			this.chkEnableSmsAddrExt.Checked = true;
			this.chkEnableSmsAddrExt.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkEnableSmsAddrExt.Name = "chkEnableSmsAddrExt";
			this.ttToolTip.SetToolTip(this.chkEnableSmsAddrExt, resources.GetString("chkEnableSmsAddrExt.ToolTip"));
			this.chkEnableSmsAddrExt.UseVisualStyleBackColor = true;
			// 
			// btnRemoveSmsStart
			// 
			resources.ApplyResources(this.btnRemoveSmsStart, "btnRemoveSmsStart");
			this.btnRemoveSmsStart.Name = "btnRemoveSmsStart";
			this.ttToolTip.SetToolTip(this.btnRemoveSmsStart, resources.GetString("btnRemoveSmsStart.ToolTip"));
			this.btnRemoveSmsStart.UseVisualStyleBackColor = true;
			this.btnRemoveSmsStart.Click += new System.EventHandler(this.btnRemoveSmsStart_Click);
			// 
			// btnEditSmsStart
			// 
			resources.ApplyResources(this.btnEditSmsStart, "btnEditSmsStart");
			this.btnEditSmsStart.Name = "btnEditSmsStart";
			this.ttToolTip.SetToolTip(this.btnEditSmsStart, resources.GetString("btnEditSmsStart.ToolTip"));
			this.btnEditSmsStart.UseVisualStyleBackColor = true;
			this.btnEditSmsStart.Click += new System.EventHandler(this.btnEditSmsStart_Click);
			// 
			// btnAddSmsStart
			// 
			resources.ApplyResources(this.btnAddSmsStart, "btnAddSmsStart");
			this.btnAddSmsStart.Name = "btnAddSmsStart";
			this.ttToolTip.SetToolTip(this.btnAddSmsStart, resources.GetString("btnAddSmsStart.ToolTip"));
			this.btnAddSmsStart.UseVisualStyleBackColor = true;
			this.btnAddSmsStart.Click += new System.EventHandler(this.btnAddSmsStart_Click);
			// 
			// lvwSmsAddrStarts
			// 
			resources.ApplyResources(this.lvwSmsAddrStarts, "lvwSmsAddrStarts");
			this.lvwSmsAddrStarts.FullRowSelect = true;
			this.lvwSmsAddrStarts.HideSelection = false;
			this.lvwSmsAddrStarts.LabelEdit = true;
			this.lvwSmsAddrStarts.MultiSelect = false;
			this.lvwSmsAddrStarts.Name = "lvwSmsAddrStarts";
			this.lvwSmsAddrStarts.SmallImageList = this.imglstSettings;
			this.lvwSmsAddrStarts.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.ttToolTip.SetToolTip(this.lvwSmsAddrStarts, resources.GetString("lvwSmsAddrStarts.ToolTip"));
			this.lvwSmsAddrStarts.UseCompatibleStateImageBehavior = false;
			this.lvwSmsAddrStarts.View = System.Windows.Forms.View.List;
			this.lvwSmsAddrStarts.SelectedIndexChanged += new System.EventHandler(this.lvwSmsAddrStarts_SelectedIndexChanged);
			// 
			// imglstSettings
			// 
			this.imglstSettings.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstSettings.ImageStream")));
			this.imglstSettings.TransparentColor = System.Drawing.Color.Transparent;
			this.imglstSettings.Images.SetKeyName(0, "");
			this.imglstSettings.Images.SetKeyName(1, "");
			this.imglstSettings.Images.SetKeyName(2, "");
			this.imglstSettings.Images.SetKeyName(3, "");
			this.imglstSettings.Images.SetKeyName(4, "");
			// 
			// lblSmsAddrStarts
			// 
			resources.ApplyResources(this.lblSmsAddrStarts, "lblSmsAddrStarts");
			this.lblSmsAddrStarts.Name = "lblSmsAddrStarts";
			this.ttToolTip.SetToolTip(this.lblSmsAddrStarts, resources.GetString("lblSmsAddrStarts.ToolTip"));
			// 
			// txtSmsPostfix
			// 
			resources.ApplyResources(this.txtSmsPostfix, "txtSmsPostfix");
			this.txtSmsPostfix.Name = "txtSmsPostfix";
			this.ttToolTip.SetToolTip(this.txtSmsPostfix, resources.GetString("txtSmsPostfix.ToolTip"));
			// 
			// lblSmsPostfix
			// 
			resources.ApplyResources(this.lblSmsPostfix, "lblSmsPostfix");
			this.lblSmsPostfix.Name = "lblSmsPostfix";
			this.ttToolTip.SetToolTip(this.lblSmsPostfix, resources.GetString("lblSmsPostfix.ToolTip"));
			// 
			// txtSmsPrefix
			// 
			resources.ApplyResources(this.txtSmsPrefix, "txtSmsPrefix");
			this.txtSmsPrefix.Name = "txtSmsPrefix";
			this.ttToolTip.SetToolTip(this.txtSmsPrefix, resources.GetString("txtSmsPrefix.ToolTip"));
			// 
			// lblSmsPrefix
			// 
			resources.ApplyResources(this.lblSmsPrefix, "lblSmsPrefix");
			this.lblSmsPrefix.Name = "lblSmsPrefix";
			this.ttToolTip.SetToolTip(this.lblSmsPrefix, resources.GetString("lblSmsPrefix.ToolTip"));
			// 
			// fraFaxAddrExt
			// 
			resources.ApplyResources(this.fraFaxAddrExt, "fraFaxAddrExt");
			this.fraFaxAddrExt.Controls.Add(this.chkEnableFaxAddrExt);
			this.fraFaxAddrExt.Controls.Add(this.txtFaxPostfix);
			this.fraFaxAddrExt.Controls.Add(this.lblFaxPostfix);
			this.fraFaxAddrExt.Controls.Add(this.txtFaxPrefix);
			this.fraFaxAddrExt.Controls.Add(this.lblFaxPrefix);
			this.fraFaxAddrExt.Name = "fraFaxAddrExt";
			this.fraFaxAddrExt.TabStop = false;
			this.ttToolTip.SetToolTip(this.fraFaxAddrExt, resources.GetString("fraFaxAddrExt.ToolTip"));
			// 
			// chkEnableFaxAddrExt
			// 
			resources.ApplyResources(this.chkEnableFaxAddrExt, "chkEnableFaxAddrExt");
			this.chkEnableFaxAddrExt.Checked = true;
			this.chkEnableFaxAddrExt.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkEnableFaxAddrExt.Name = "chkEnableFaxAddrExt";
			this.ttToolTip.SetToolTip(this.chkEnableFaxAddrExt, resources.GetString("chkEnableFaxAddrExt.ToolTip"));
			this.chkEnableFaxAddrExt.UseVisualStyleBackColor = true;
			// 
			// txtFaxPostfix
			// 
			resources.ApplyResources(this.txtFaxPostfix, "txtFaxPostfix");
			this.txtFaxPostfix.Name = "txtFaxPostfix";
			this.ttToolTip.SetToolTip(this.txtFaxPostfix, resources.GetString("txtFaxPostfix.ToolTip"));
			// 
			// lblFaxPostfix
			// 
			resources.ApplyResources(this.lblFaxPostfix, "lblFaxPostfix");
			this.lblFaxPostfix.Name = "lblFaxPostfix";
			this.ttToolTip.SetToolTip(this.lblFaxPostfix, resources.GetString("lblFaxPostfix.ToolTip"));
			// 
			// txtFaxPrefix
			// 
			resources.ApplyResources(this.txtFaxPrefix, "txtFaxPrefix");
			this.txtFaxPrefix.Name = "txtFaxPrefix";
			this.ttToolTip.SetToolTip(this.txtFaxPrefix, resources.GetString("txtFaxPrefix.ToolTip"));
			// 
			// lblFaxPrefix
			// 
			resources.ApplyResources(this.lblFaxPrefix, "lblFaxPrefix");
			this.lblFaxPrefix.Name = "lblFaxPrefix";
			this.ttToolTip.SetToolTip(this.lblFaxPrefix, resources.GetString("lblFaxPrefix.ToolTip"));
			// 
			// tabVoice
			// 
			resources.ApplyResources(this.tabVoice, "tabVoice");
			this.tabVoice.Controls.Add(this.cboVoxMwiMode);
			this.tabVoice.Controls.Add(this.lblVoxMwiMode);
			this.tabVoice.Controls.Add(this.cboVoxEnableCalendarReporting);
			this.tabVoice.Controls.Add(this.lblVoxEnableCalendarReporting);
			this.tabVoice.Controls.Add(this.cboVoxCallerNumberReporting);
			this.tabVoice.Controls.Add(this.lblVoxCallerNumberReporting);
			this.tabVoice.Controls.Add(this.cboVoxLogCalls);
			this.tabVoice.Controls.Add(this.lblVoxLogCalls);
			this.tabVoice.Controls.Add(this.cboVoxLang);
			this.tabVoice.Controls.Add(this.lblVoxLang);
			this.tabVoice.Controls.Add(this.cboVoxProject);
			this.tabVoice.Controls.Add(this.lblVoxProject);
			this.tabVoice.Controls.Add(this.txtVoxAllowed3);
			this.tabVoice.Controls.Add(this.lblVoxAllowed3);
			this.tabVoice.Controls.Add(this.txtVoxAllowed2);
			this.tabVoice.Controls.Add(this.lblVoxAllowed2);
			this.tabVoice.Controls.Add(this.txtVoxAllowed1);
			this.tabVoice.Controls.Add(this.lblVoxAllowed1);
			this.tabVoice.Controls.Add(this.txtVoxPin);
			this.tabVoice.Controls.Add(this.lblVoxPin);
			this.tabVoice.Controls.Add(this.txtVoxToMyPhoneNumber);
			this.tabVoice.Controls.Add(this.lblVoxToMyPhoneNumber);
			this.tabVoice.Controls.Add(this.txtVoxNumber);
			this.tabVoice.Controls.Add(this.lblVoxNumber);
			this.tabVoice.Name = "tabVoice";
			this.ttToolTip.SetToolTip(this.tabVoice, resources.GetString("tabVoice.ToolTip"));
			this.tabVoice.UseVisualStyleBackColor = true;
			// 
			// cboVoxMwiMode
			// 
			resources.ApplyResources(this.cboVoxMwiMode, "cboVoxMwiMode");
			this.cboVoxMwiMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboVoxMwiMode.FormattingEnabled = true;
			this.cboVoxMwiMode.Items.AddRange(new object[] {
			resources.GetString("cboVoxMwiMode.Items"),
			resources.GetString("cboVoxMwiMode.Items1"),
			resources.GetString("cboVoxMwiMode.Items2"),
			resources.GetString("cboVoxMwiMode.Items3"),
			resources.GetString("cboVoxMwiMode.Items4")});
			this.cboVoxMwiMode.Name = "cboVoxMwiMode";
			this.ttToolTip.SetToolTip(this.cboVoxMwiMode, resources.GetString("cboVoxMwiMode.ToolTip"));
			this.cboVoxMwiMode.SelectedIndexChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxMwiMode
			// 
			resources.ApplyResources(this.lblVoxMwiMode, "lblVoxMwiMode");
			this.lblVoxMwiMode.Name = "lblVoxMwiMode";
			this.ttToolTip.SetToolTip(this.lblVoxMwiMode, resources.GetString("lblVoxMwiMode.ToolTip"));
			// 
			// cboVoxEnableCalendarReporting
			// 
			resources.ApplyResources(this.cboVoxEnableCalendarReporting, "cboVoxEnableCalendarReporting");
			this.cboVoxEnableCalendarReporting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboVoxEnableCalendarReporting.FormattingEnabled = true;
			this.cboVoxEnableCalendarReporting.Items.AddRange(new object[] {
			resources.GetString("cboVoxEnableCalendarReporting.Items"),
			resources.GetString("cboVoxEnableCalendarReporting.Items1"),
			resources.GetString("cboVoxEnableCalendarReporting.Items2")});
			this.cboVoxEnableCalendarReporting.Name = "cboVoxEnableCalendarReporting";
			this.ttToolTip.SetToolTip(this.cboVoxEnableCalendarReporting, resources.GetString("cboVoxEnableCalendarReporting.ToolTip"));
			this.cboVoxEnableCalendarReporting.SelectedIndexChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxEnableCalendarReporting
			// 
			resources.ApplyResources(this.lblVoxEnableCalendarReporting, "lblVoxEnableCalendarReporting");
			this.lblVoxEnableCalendarReporting.Name = "lblVoxEnableCalendarReporting";
			this.ttToolTip.SetToolTip(this.lblVoxEnableCalendarReporting, resources.GetString("lblVoxEnableCalendarReporting.ToolTip"));
			// 
			// cboVoxCallerNumberReporting
			// 
			resources.ApplyResources(this.cboVoxCallerNumberReporting, "cboVoxCallerNumberReporting");
			this.cboVoxCallerNumberReporting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboVoxCallerNumberReporting.FormattingEnabled = true;
			this.cboVoxCallerNumberReporting.Items.AddRange(new object[] {
			resources.GetString("cboVoxCallerNumberReporting.Items"),
			resources.GetString("cboVoxCallerNumberReporting.Items1"),
			resources.GetString("cboVoxCallerNumberReporting.Items2")});
			this.cboVoxCallerNumberReporting.Name = "cboVoxCallerNumberReporting";
			this.ttToolTip.SetToolTip(this.cboVoxCallerNumberReporting, resources.GetString("cboVoxCallerNumberReporting.ToolTip"));
			this.cboVoxCallerNumberReporting.SelectedIndexChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxCallerNumberReporting
			// 
			resources.ApplyResources(this.lblVoxCallerNumberReporting, "lblVoxCallerNumberReporting");
			this.lblVoxCallerNumberReporting.Name = "lblVoxCallerNumberReporting";
			this.ttToolTip.SetToolTip(this.lblVoxCallerNumberReporting, resources.GetString("lblVoxCallerNumberReporting.ToolTip"));
			// 
			// cboVoxLogCalls
			// 
			resources.ApplyResources(this.cboVoxLogCalls, "cboVoxLogCalls");
			this.cboVoxLogCalls.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboVoxLogCalls.FormattingEnabled = true;
			this.cboVoxLogCalls.Items.AddRange(new object[] {
			resources.GetString("cboVoxLogCalls.Items"),
			resources.GetString("cboVoxLogCalls.Items1"),
			resources.GetString("cboVoxLogCalls.Items2")});
			this.cboVoxLogCalls.Name = "cboVoxLogCalls";
			this.ttToolTip.SetToolTip(this.cboVoxLogCalls, resources.GetString("cboVoxLogCalls.ToolTip"));
			this.cboVoxLogCalls.SelectedIndexChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxLogCalls
			// 
			resources.ApplyResources(this.lblVoxLogCalls, "lblVoxLogCalls");
			this.lblVoxLogCalls.Name = "lblVoxLogCalls";
			this.ttToolTip.SetToolTip(this.lblVoxLogCalls, resources.GetString("lblVoxLogCalls.ToolTip"));
			// 
			// cboVoxLang
			// 
			resources.ApplyResources(this.cboVoxLang, "cboVoxLang");
			this.cboVoxLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboVoxLang.FormattingEnabled = true;
			this.cboVoxLang.Name = "cboVoxLang";
			this.ttToolTip.SetToolTip(this.cboVoxLang, resources.GetString("cboVoxLang.ToolTip"));
			this.cboVoxLang.SelectedIndexChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxLang
			// 
			resources.ApplyResources(this.lblVoxLang, "lblVoxLang");
			this.lblVoxLang.Name = "lblVoxLang";
			this.ttToolTip.SetToolTip(this.lblVoxLang, resources.GetString("lblVoxLang.ToolTip"));
			// 
			// cboVoxProject
			// 
			resources.ApplyResources(this.cboVoxProject, "cboVoxProject");
			this.cboVoxProject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboVoxProject.FormattingEnabled = true;
			this.cboVoxProject.Name = "cboVoxProject";
			this.ttToolTip.SetToolTip(this.cboVoxProject, resources.GetString("cboVoxProject.ToolTip"));
			this.cboVoxProject.SelectedIndexChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxProject
			// 
			resources.ApplyResources(this.lblVoxProject, "lblVoxProject");
			this.lblVoxProject.Name = "lblVoxProject";
			this.ttToolTip.SetToolTip(this.lblVoxProject, resources.GetString("lblVoxProject.ToolTip"));
			// 
			// txtVoxAllowed3
			// 
			resources.ApplyResources(this.txtVoxAllowed3, "txtVoxAllowed3");
			this.txtVoxAllowed3.Name = "txtVoxAllowed3";
			this.ttToolTip.SetToolTip(this.txtVoxAllowed3, resources.GetString("txtVoxAllowed3.ToolTip"));
			this.txtVoxAllowed3.TextChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxAllowed3
			// 
			resources.ApplyResources(this.lblVoxAllowed3, "lblVoxAllowed3");
			this.lblVoxAllowed3.Name = "lblVoxAllowed3";
			this.ttToolTip.SetToolTip(this.lblVoxAllowed3, resources.GetString("lblVoxAllowed3.ToolTip"));
			// 
			// txtVoxAllowed2
			// 
			resources.ApplyResources(this.txtVoxAllowed2, "txtVoxAllowed2");
			this.txtVoxAllowed2.Name = "txtVoxAllowed2";
			this.ttToolTip.SetToolTip(this.txtVoxAllowed2, resources.GetString("txtVoxAllowed2.ToolTip"));
			this.txtVoxAllowed2.TextChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxAllowed2
			// 
			resources.ApplyResources(this.lblVoxAllowed2, "lblVoxAllowed2");
			this.lblVoxAllowed2.Name = "lblVoxAllowed2";
			this.ttToolTip.SetToolTip(this.lblVoxAllowed2, resources.GetString("lblVoxAllowed2.ToolTip"));
			// 
			// txtVoxAllowed1
			// 
			resources.ApplyResources(this.txtVoxAllowed1, "txtVoxAllowed1");
			this.txtVoxAllowed1.Name = "txtVoxAllowed1";
			this.ttToolTip.SetToolTip(this.txtVoxAllowed1, resources.GetString("txtVoxAllowed1.ToolTip"));
			this.txtVoxAllowed1.TextChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxAllowed1
			// 
			resources.ApplyResources(this.lblVoxAllowed1, "lblVoxAllowed1");
			this.lblVoxAllowed1.Name = "lblVoxAllowed1";
			this.ttToolTip.SetToolTip(this.lblVoxAllowed1, resources.GetString("lblVoxAllowed1.ToolTip"));
			// 
			// txtVoxPin
			// 
			resources.ApplyResources(this.txtVoxPin, "txtVoxPin");
			this.txtVoxPin.Name = "txtVoxPin";
			this.ttToolTip.SetToolTip(this.txtVoxPin, resources.GetString("txtVoxPin.ToolTip"));
			this.txtVoxPin.TextChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxPin
			// 
			resources.ApplyResources(this.lblVoxPin, "lblVoxPin");
			this.lblVoxPin.Name = "lblVoxPin";
			this.ttToolTip.SetToolTip(this.lblVoxPin, resources.GetString("lblVoxPin.ToolTip"));
			// 
			// txtVoxToMyPhoneNumber
			// 
			resources.ApplyResources(this.txtVoxToMyPhoneNumber, "txtVoxToMyPhoneNumber");
			this.txtVoxToMyPhoneNumber.Name = "txtVoxToMyPhoneNumber";
			this.ttToolTip.SetToolTip(this.txtVoxToMyPhoneNumber, resources.GetString("txtVoxToMyPhoneNumber.ToolTip"));
			this.txtVoxToMyPhoneNumber.TextChanged += new System.EventHandler(this.VoxSetting_Changed);
			// 
			// lblVoxToMyPhoneNumber
			// 
			resources.ApplyResources(this.lblVoxToMyPhoneNumber, "lblVoxToMyPhoneNumber");
			this.lblVoxToMyPhoneNumber.Name = "lblVoxToMyPhoneNumber";
			this.ttToolTip.SetToolTip(this.lblVoxToMyPhoneNumber, resources.GetString("lblVoxToMyPhoneNumber.ToolTip"));
			// 
			// txtVoxNumber
			// 
			resources.ApplyResources(this.txtVoxNumber, "txtVoxNumber");
			this.txtVoxNumber.Name = "txtVoxNumber";
			this.txtVoxNumber.ReadOnly = true;
			this.ttToolTip.SetToolTip(this.txtVoxNumber, resources.GetString("txtVoxNumber.ToolTip"));
			// 
			// lblVoxNumber
			// 
			resources.ApplyResources(this.lblVoxNumber, "lblVoxNumber");
			this.lblVoxNumber.Name = "lblVoxNumber";
			this.ttToolTip.SetToolTip(this.lblVoxNumber, resources.GetString("lblVoxNumber.ToolTip"));
			// 
			// tabAddinSettings
			// 
			resources.ApplyResources(this.tabAddinSettings, "tabAddinSettings");
			this.tabAddinSettings.Controls.Add(this.fraAppearance);
			this.tabAddinSettings.Controls.Add(this.fraFmsrvSettings);
			this.tabAddinSettings.Controls.Add(this.fraItemTexts);
			this.tabAddinSettings.Name = "tabAddinSettings";
			this.ttToolTip.SetToolTip(this.tabAddinSettings, resources.GetString("tabAddinSettings.ToolTip"));
			this.tabAddinSettings.UseVisualStyleBackColor = true;
			// 
			// fraFmsrvSettings
			// 
			resources.ApplyResources(this.fraFmsrvSettings, "fraFmsrvSettings");
			this.fraFmsrvSettings.Controls.Add(this.cboFmsrvCfgSet);
			this.fraFmsrvSettings.Controls.Add(this.lblFmsrvCfgSet);
			this.fraFmsrvSettings.Controls.Add(this.btnRefreshFmsrvCfgSet);
			this.fraFmsrvSettings.Controls.Add(this.txtFmsrvPort);
			this.fraFmsrvSettings.Controls.Add(this.lblFmsrvPort);
			this.fraFmsrvSettings.Controls.Add(this.txtFmsrvName);
			this.fraFmsrvSettings.Controls.Add(this.lblFmsrvName);
			this.fraFmsrvSettings.Name = "fraFmsrvSettings";
			this.fraFmsrvSettings.TabStop = false;
			this.ttToolTip.SetToolTip(this.fraFmsrvSettings, resources.GetString("fraFmsrvSettings.ToolTip"));
			// 
			// cboFmsrvCfgSet
			// 
			resources.ApplyResources(this.cboFmsrvCfgSet, "cboFmsrvCfgSet");
			this.cboFmsrvCfgSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFmsrvCfgSet.FormattingEnabled = true;
			this.cboFmsrvCfgSet.Name = "cboFmsrvCfgSet";
			this.ttToolTip.SetToolTip(this.cboFmsrvCfgSet, resources.GetString("cboFmsrvCfgSet.ToolTip"));
			this.cboFmsrvCfgSet.SelectedIndexChanged += new System.EventHandler(this.cboFmsrvCfgSet_SelectedIndexChanged);
			// 
			// lblFmsrvCfgSet
			// 
			resources.ApplyResources(this.lblFmsrvCfgSet, "lblFmsrvCfgSet");
			this.lblFmsrvCfgSet.Name = "lblFmsrvCfgSet";
			this.ttToolTip.SetToolTip(this.lblFmsrvCfgSet, resources.GetString("lblFmsrvCfgSet.ToolTip"));
			// 
			// btnRefreshFmsrvCfgSet
			// 
			resources.ApplyResources(this.btnRefreshFmsrvCfgSet, "btnRefreshFmsrvCfgSet");
			this.btnRefreshFmsrvCfgSet.Name = "btnRefreshFmsrvCfgSet";
			this.ttToolTip.SetToolTip(this.btnRefreshFmsrvCfgSet, resources.GetString("btnRefreshFmsrvCfgSet.ToolTip"));
			this.btnRefreshFmsrvCfgSet.UseVisualStyleBackColor = true;
			this.btnRefreshFmsrvCfgSet.Click += new System.EventHandler(this.btnRefreshFmsrvCfgSet_Click);
			// 
			// txtFmsrvPort
			// 
			resources.ApplyResources(this.txtFmsrvPort, "txtFmsrvPort");
			this.txtFmsrvPort.Name = "txtFmsrvPort";
			this.txtFmsrvPort.ReadOnly = true;
			this.ttToolTip.SetToolTip(this.txtFmsrvPort, resources.GetString("txtFmsrvPort.ToolTip"));
			// 
			// lblFmsrvPort
			// 
			resources.ApplyResources(this.lblFmsrvPort, "lblFmsrvPort");
			this.lblFmsrvPort.Name = "lblFmsrvPort";
			this.ttToolTip.SetToolTip(this.lblFmsrvPort, resources.GetString("lblFmsrvPort.ToolTip"));
			// 
			// txtFmsrvName
			// 
			resources.ApplyResources(this.txtFmsrvName, "txtFmsrvName");
			this.txtFmsrvName.Name = "txtFmsrvName";
			this.ttToolTip.SetToolTip(this.txtFmsrvName, resources.GetString("txtFmsrvName.ToolTip"));
			this.txtFmsrvName.TextChanged += new System.EventHandler(this.txtFmsrvName_TextChanged);
			// 
			// lblFmsrvName
			// 
			resources.ApplyResources(this.lblFmsrvName, "lblFmsrvName");
			this.lblFmsrvName.Name = "lblFmsrvName";
			this.ttToolTip.SetToolTip(this.lblFmsrvName, resources.GetString("lblFmsrvName.ToolTip"));
			// 
			// fraItemTexts
			// 
			resources.ApplyResources(this.fraItemTexts, "fraItemTexts");
			this.fraItemTexts.Controls.Add(this.lblRestartOutlook);
			this.fraItemTexts.Controls.Add(this.chkNoAutoFindExplorer);
			this.fraItemTexts.Controls.Add(this.chkNoAutoFindInspector);
			this.fraItemTexts.Name = "fraItemTexts";
			this.fraItemTexts.TabStop = false;
			this.ttToolTip.SetToolTip(this.fraItemTexts, resources.GetString("fraItemTexts.ToolTip"));
			// 
			// lblRestartOutlook
			// 
			resources.ApplyResources(this.lblRestartOutlook, "lblRestartOutlook");
			this.lblRestartOutlook.ForeColor = System.Drawing.Color.DarkRed;
			this.lblRestartOutlook.Name = "lblRestartOutlook";
			this.ttToolTip.SetToolTip(this.lblRestartOutlook, resources.GetString("lblRestartOutlook.ToolTip"));
			// 
			// chkNoAutoFindExplorer
			// 
			resources.ApplyResources(this.chkNoAutoFindExplorer, "chkNoAutoFindExplorer");
			this.chkNoAutoFindExplorer.Name = "chkNoAutoFindExplorer";
			this.ttToolTip.SetToolTip(this.chkNoAutoFindExplorer, resources.GetString("chkNoAutoFindExplorer.ToolTip"));
			this.chkNoAutoFindExplorer.UseVisualStyleBackColor = true;
			// 
			// chkNoAutoFindInspector
			// 
			resources.ApplyResources(this.chkNoAutoFindInspector, "chkNoAutoFindInspector");
			this.chkNoAutoFindInspector.Name = "chkNoAutoFindInspector";
			this.ttToolTip.SetToolTip(this.chkNoAutoFindInspector, resources.GetString("chkNoAutoFindInspector.ToolTip"));
			this.chkNoAutoFindInspector.UseVisualStyleBackColor = true;
			// 
			// lvwSettings
			// 
			resources.ApplyResources(this.lvwSettings, "lvwSettings");
			this.lvwSettings.FullRowSelect = true;
			this.lvwSettings.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvwSettings.HideSelection = false;
			this.lvwSettings.MultiSelect = false;
			this.lvwSettings.Name = "lvwSettings";
			this.lvwSettings.ShowItemToolTips = true;
			this.lvwSettings.SmallImageList = this.imglstSettings;
			this.ttToolTip.SetToolTip(this.lvwSettings, resources.GetString("lvwSettings.ToolTip"));
			this.lvwSettings.UseCompatibleStateImageBehavior = false;
			this.lvwSettings.View = System.Windows.Forms.View.List;
			this.lvwSettings.SelectedIndexChanged += new System.EventHandler(this.lvwSettings_SelectedIndexChanged);
			// 
			// lblVersion
			// 
			resources.ApplyResources(this.lblVersion, "lblVersion");
			this.lblVersion.Name = "lblVersion";
			this.ttToolTip.SetToolTip(this.lblVersion, resources.GetString("lblVersion.ToolTip"));
			// 
			// spltSettings
			// 
			resources.ApplyResources(this.spltSettings, "spltSettings");
			this.spltSettings.Name = "spltSettings";
			this.spltSettings.TabStop = false;
			this.ttToolTip.SetToolTip(this.spltSettings, resources.GetString("spltSettings.ToolTip"));
			// 
			// panBottom
			// 
			resources.ApplyResources(this.panBottom, "panBottom");
			this.panBottom.Controls.Add(this.lblVersion);
			this.panBottom.Controls.Add(this.btnCancel);
			this.panBottom.Controls.Add(this.btnOK);
			this.panBottom.Name = "panBottom";
			this.ttToolTip.SetToolTip(this.panBottom, resources.GetString("panBottom.ToolTip"));
			// 
			// frmAddinSettings
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.tabctrlSettings);
			this.Controls.Add(this.spltSettings);
			this.Controls.Add(this.lvwSettings);
			this.Controls.Add(this.panBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddinSettings";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ttToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Activated += new System.EventHandler(this.frmAddinSettings_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmAddinSettings_FormClosing);
			this.Load += new System.EventHandler(this.frmAddinSettings_Load);
			this.fraAppearance.ResumeLayout(false);
			this.fraAppearance.PerformLayout();
			this.tabctrlSettings.ResumeLayout(false);
			this.tabAddrExt.ResumeLayout(false);
			this.tabAddrExt.PerformLayout();
			this.fraSmsAddrExt.ResumeLayout(false);
			this.fraSmsAddrExt.PerformLayout();
			this.fraFaxAddrExt.ResumeLayout(false);
			this.fraFaxAddrExt.PerformLayout();
			this.tabVoice.ResumeLayout(false);
			this.tabVoice.PerformLayout();
			this.tabAddinSettings.ResumeLayout(false);
			this.tabAddinSettings.PerformLayout();
			this.fraFmsrvSettings.ResumeLayout(false);
			this.fraFmsrvSettings.PerformLayout();
			this.fraItemTexts.ResumeLayout(false);
			this.fraItemTexts.PerformLayout();
			this.panBottom.ResumeLayout(false);
			this.panBottom.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.CheckBox chkSavePositions;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox fraAppearance;
		private System.Windows.Forms.TabControl tabctrlSettings;
		private System.Windows.Forms.TabPage tabAddinSettings;
		private System.Windows.Forms.ToolTip ttToolTip;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.ListView lvwSettings;
		private System.Windows.Forms.ImageList imglstSettings;
		private System.Windows.Forms.TabPage tabVoice;
		private System.Windows.Forms.Label lblVoxPin;
		private System.Windows.Forms.TextBox txtVoxToMyPhoneNumber;
		private System.Windows.Forms.Label lblVoxToMyPhoneNumber;
		private System.Windows.Forms.TextBox txtVoxNumber;
		private System.Windows.Forms.Label lblVoxNumber;
		private System.Windows.Forms.TextBox txtVoxAllowed1;
		private System.Windows.Forms.Label lblVoxAllowed1;
		private System.Windows.Forms.TextBox txtVoxPin;
		private System.Windows.Forms.TextBox txtVoxAllowed3;
		private System.Windows.Forms.Label lblVoxAllowed3;
		private System.Windows.Forms.TextBox txtVoxAllowed2;
		private System.Windows.Forms.Label lblVoxAllowed2;
		private System.Windows.Forms.ComboBox cboVoxLang;
		private System.Windows.Forms.Label lblVoxLang;
		private System.Windows.Forms.ComboBox cboVoxProject;
		private System.Windows.Forms.Label lblVoxProject;
		private System.Windows.Forms.GroupBox fraFmsrvSettings;
		private System.Windows.Forms.ComboBox cboFmsrvCfgSet;
		private System.Windows.Forms.Label lblFmsrvCfgSet;
		private System.Windows.Forms.Button btnRefreshFmsrvCfgSet;
		private System.Windows.Forms.TextBox txtFmsrvPort;
		private System.Windows.Forms.Label lblFmsrvPort;
		private System.Windows.Forms.TextBox txtFmsrvName;
		private System.Windows.Forms.Label lblFmsrvName;
		private System.Windows.Forms.Splitter spltSettings;
		private System.Windows.Forms.Panel panBottom;
		private System.Windows.Forms.ComboBox cboVoxLogCalls;
		private System.Windows.Forms.Label lblVoxLogCalls;
		private System.Windows.Forms.TabPage tabAddrExt;
		private System.Windows.Forms.GroupBox fraSmsAddrExt;
		private System.Windows.Forms.GroupBox fraFaxAddrExt;
		private System.Windows.Forms.TextBox txtFaxPostfix;
		private System.Windows.Forms.Label lblFaxPostfix;
		private System.Windows.Forms.TextBox txtFaxPrefix;
		private System.Windows.Forms.Label lblFaxPrefix;
		private System.Windows.Forms.TextBox txtSmsPostfix;
		private System.Windows.Forms.Label lblSmsPostfix;
		private System.Windows.Forms.TextBox txtSmsPrefix;
		private System.Windows.Forms.Label lblSmsPrefix;
		private System.Windows.Forms.Button btnRemoveSmsStart;
		private System.Windows.Forms.Button btnEditSmsStart;
		private System.Windows.Forms.Button btnAddSmsStart;
		private System.Windows.Forms.ListView lvwSmsAddrStarts;
		private System.Windows.Forms.Label lblSmsAddrStarts;
		private System.Windows.Forms.CheckBox chkEnableSmsAddrExt;
		private System.Windows.Forms.CheckBox chkEnableFaxAddrExt;
		private System.Windows.Forms.CheckBox chkAddrExtInTheCloud;
		private System.Windows.Forms.GroupBox fraItemTexts;
		private System.Windows.Forms.Label lblRestartOutlook;
		private System.Windows.Forms.CheckBox chkNoAutoFindExplorer;
		private System.Windows.Forms.CheckBox chkNoAutoFindInspector;
		private System.Windows.Forms.ComboBox cboVoxCallerNumberReporting;
		private System.Windows.Forms.Label lblVoxCallerNumberReporting;
		private System.Windows.Forms.ComboBox cboVoxEnableCalendarReporting;
		private System.Windows.Forms.Label lblVoxEnableCalendarReporting;
		private System.Windows.Forms.ComboBox cboVoxMwiMode;
		private System.Windows.Forms.Label lblVoxMwiMode;
	}
}
