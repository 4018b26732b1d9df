/*
 * Lets the user edit the add-in settings held in OMClientAddin_Globals.g_Settings, in a dialog
 * that is hidden rather than closed. Load copies the stored values into the controls. It then asks
 * the server, through foaming, for config sets, voice projects and languages, and builds the
 * left-hand category list that decides which tab page is shown. OK writes the controls back. It
 * sends voice settings with foaming.SetUserInfo only when m_bVoxChanged is set, then saves. That
 * flag is shared by all handlers: change events set it, and FillVoxSettings and the refresh clear
 * it after filling controls themselves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace BrareMex.Client.OutlookAddin
{
	public partial class frmAddinSettings : Form
	{
		/// <summary>
		/// Category entries for lvwSettings, created in Load. lvwSettings_SelectedIndexChanged
		/// reads their Selected state to decide which single tab page stays in tabctrlSettings.
		/// </summary>
		private ListViewItem m_lvwiAddrExt;
		private ListViewItem m_lvwiVoice;
		private ListViewItem m_lvwiGeneral;

		/// <summary>
		/// Set by any voice control change or server name edit after the last programmatic fill.
		/// btnOK_Click copies and sends the voice settings only when it is true.
		/// </summary>
		private bool m_bVoxChanged;

#region Public Functions

		public frmAddinSettings()
		{
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "AddinSettings ctor");
			InitializeComponent();

			// The assembly version is shown first as a fallback. If reading the file version below
			// throws, the label keeps it.
			string sAssemblyVersion = this.GetType().Assembly.GetName().Version.ToString();
			lblVersion.Text = "Version: " + sAssemblyVersion;
			try
			{
				System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location);
				lblVersion.Text = "Version: " + fvi.FileVersion.ToString();
			}
			catch { }

			m_bVoxChanged = false;
		}
#endregion
#region Events

		/// <summary>
		/// Load is raised only the first time an instance is shown. Because closing only hides the
		/// form, a reshown instance keeps its controls as the user left them.
		/// </summary>
		private void frmAddinSettings_Load(object sender, EventArgs e)
		{
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "AddinSettings Load");

			// Set the last saved position
			chkSavePositions.Checked = OMClientAddin_Globals.g_Settings.SavePositions;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load SavePositions='{0}'", OMClientAddin_Globals.g_Settings.SavePositions));
			this.Top = OMClientAddin_Globals.g_Settings.SettingsTop;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load SettingsTop='{0}'", OMClientAddin_Globals.g_Settings.SettingsTop));
			this.Left = OMClientAddin_Globals.g_Settings.SettingsLeft;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load SettingsLeft='{0}'", OMClientAddin_Globals.g_Settings.SettingsLeft));

			// At this point the language and project combos have no items and no Tag, so they end
			// up without a selection. The fixed combos, whose items come from resources, get their
			// indexes. The refresh at the end of Load fills the language and project combos.
			FillVoxSettings();

			txtFmsrvName.Text = OMClientAddin_Globals.g_Settings.FmsrvServer;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load FmsrvName='{0}'", OMClientAddin_Globals.g_Settings.FmsrvServer));
			txtFmsrvPort.Text = OMClientAddin_Globals.g_Settings.FmsrvPort;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load FmsrvPort='{0}'", OMClientAddin_Globals.g_Settings.FmsrvPort));

			// The config set combo is still empty here, so FindString returns -1 and no entry is
			// selected. The real selection is made by btnRefreshFmsrvCfgSet_Click further down.
			// FindString matches a case-insensitive prefix.
			int iIndex = 0;
			if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
			{
				iIndex = cboFmsrvCfgSet.FindString(OMClientAddin_Globals.g_Settings.FmsrvCfgSet);
			}
			else
			{
				iIndex = cboFmsrvCfgSet.FindString("x");
			}
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load FmsrvCfgSet='{0}'", OMClientAddin_Globals.g_Settings.FmsrvCfgSet));

			cboFmsrvCfgSet.SelectedIndex = iIndex;

			chkNoAutoFindExplorer.Checked = OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load NoAutoFindEmailExplorer='{0}'", OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer));
			chkNoAutoFindInspector.Checked = OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load NoAutoFindEmailInspector='{0}'", OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector));

			// The appearance group is hidden when the Outlook version string begins with "14".
			// Without a MAPI session its visibility is left as the designer set it.
			if (OMClientAddin_Globals.g_MapiSession != null)
			{
				fraAppearance.Visible = !OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("14");
			}

			// Assigning txtFmsrvName.Text above fired txtFmsrvName_TextChanged, which set the
			// flag. Loading stored values must not count as a user change.
			m_bVoxChanged = false;

			chkAddrExtInTheCloud.Checked = OMClientAddin_Globals.g_Settings.AddrExtInTheCloud;

			chkEnableFaxAddrExt.Checked = OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled;
			txtFaxPostfix.Text = OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load AddrExtFaxPostfix='{0}'", OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix));
			txtFaxPrefix.Text = OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load AddrExtFaxPrefix='{0}'", OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix));

			chkEnableSmsAddrExt.Checked = OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled;
			txtSmsPostfix.Text = OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load AddrExtSmsPostfix='{0}'", OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix));
			txtSmsPrefix.Text = OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load AddrExtSmsPrefix='{0}'", OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix));
			// Each stored SMS start becomes an item with image 4. The list sorts ascending, so the
			// saved order is not kept.
			lvwSmsAddrStarts.Items.Clear();
			foreach (string s in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
			{
				lvwSmsAddrStarts.Items.Add(s, 4);
			}

			// A null sender marks this as an automatic refresh, so failures show no message box.
			// Selecting a config set during the refresh fires cboFmsrvCfgSet_SelectedIndexChanged,
			// which reloads the voice settings from the server.
			btnRefreshFmsrvCfgSet_Click(null, EventArgs.Empty);

			// The numbers are icon indexes into imglstSettings, which also serves lvwSettings.
			m_lvwiAddrExt = new ListViewItem(OMClientAddin_Resources.ResourceManager.GetString("Settings.AddrExt"), 3);
			m_lvwiVoice = new ListViewItem(OMClientAddin_Resources.ResourceManager.GetString("Settings.Voice"), 1);
			m_lvwiGeneral = new ListViewItem(OMClientAddin_Resources.ResourceManager.GetString("Settings.General"), 2);
			lvwSettings.Items.Clear();

			// Categories are added in the order address extension, voice, general, each only when
			// visible, and the first one added is selected. If none is visible, nothing is
			// selected and tabctrlSettings keeps all three pages.
			if (OMClientAddin_Globals.g_Settings.FaxAddrExtVisible || OMClientAddin_Globals.g_Settings.SmsAddrExtVisible)
			{
				lvwSettings.Items.Add(m_lvwiAddrExt);
				m_lvwiAddrExt.Selected = true;
			}
			fraFaxAddrExt.Visible = OMClientAddin_Globals.g_Settings.FaxAddrExtVisible;
			fraSmsAddrExt.Visible = OMClientAddin_Globals.g_Settings.SmsAddrExtVisible;
			fraFmsrvSettings.Enabled = true;

			if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) && OMClientAddin_Globals.g_Settings.VoiceVisible)
			{
				lvwSettings.Items.Add(m_lvwiVoice);
			}
			// Voice is selected only when the address extension item was not, which also needs a
			// non-empty VoxNumber and VoiceVisible.
			if (!m_lvwiAddrExt.Selected && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) && OMClientAddin_Globals.g_Settings.VoiceVisible)
			{
				m_lvwiVoice.Selected = true;
			}
			if (OMClientAddin_Globals.g_Settings.GeneralSettingsVisible)
			{
				lvwSettings.Items.Add(m_lvwiGeneral);
				if (!m_lvwiAddrExt.Selected && !m_lvwiVoice.Selected)
				{
					m_lvwiGeneral.Selected = true;
				}
			}
		}

		/// <summary>
		/// Writes general and address settings first, then server settings. Voice settings are
		/// blanked if the server data is incomplete, otherwise sent when changed. Persisting with
		/// Save comes last.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "AddinSettings Save");

			// Save the last settings (defaults can be added at [g_Settings] DefaultSettings's default value...)
			OMClientAddin_Globals.g_Settings.SavePositions = chkSavePositions.Checked;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Save SavePositions='{0}'", OMClientAddin_Globals.g_Settings.SavePositions));

			// VoicePrefixCut is only logged here; no control in this form writes it.
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Save VoicePrefixCut='{0}'", OMClientAddin_Globals.g_Settings.VoicePrefixCut));

			OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer = chkNoAutoFindExplorer.Checked;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Save NoAutoFindEmailExplorer='{0}'", OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer));
			OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector = chkNoAutoFindInspector.Checked;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Save NoAutoFindEmailInspector='{0}'", OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector));

			OMClientAddin_Globals.g_Settings.AddrExtInTheCloud = chkAddrExtInTheCloud.Checked;
			OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled = chkEnableFaxAddrExt.Checked;
			OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix = txtFaxPostfix.Text;
			OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix = txtFaxPrefix.Text;

			OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled = chkEnableSmsAddrExt.Checked;
			OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix = txtSmsPostfix.Text;
			OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix = txtSmsPrefix.Text;
			// A new collection replaces the old one, so removed list items disappear from the
			// settings. Items are saved in the list's sorted order.
			OMClientAddin_Globals.g_Settings.AddrExtSmsStarts = new System.Collections.Specialized.StringCollection();
			foreach (ListViewItem lvi in lvwSmsAddrStarts.Items)
			{
				OMClientAddin_Globals.g_Settings.AddrExtSmsStarts.Add(lvi.Text);
			}

			OMClientAddin_Globals.g_Settings.FmsrvServer = txtFmsrvName.Text;
			OMClientAddin_Globals.g_Settings.FmsrvPort = txtFmsrvPort.Text;
			// With no selected config set, an empty string is stored, which triggers the voice
			// reset below.
			if (cboFmsrvCfgSet.SelectedItem != null)
			{
				OMClientAddin_Globals.g_Settings.FmsrvCfgSet = cboFmsrvCfgSet.SelectedItem.ToString();
			}
			else
			{
				OMClientAddin_Globals.g_Settings.FmsrvCfgSet = "";
			}

			// If server, port or config set is empty, every voice value and number is blanked and
			// the voice tab is refilled. FillVoxSettings clears m_bVoxChanged, so the send block
			// further down is skipped in this case.
			if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer) || string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvPort) || string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
			{
				OMClientAddin_Globals.g_Settings.VoxAllowed = new System.Collections.Specialized.StringCollection();
				OMClientAddin_Globals.g_Settings.VoxPin = "";
				OMClientAddin_Globals.g_Settings.VoxToMyPhone = "";
				OMClientAddin_Globals.g_Settings.VoxProject = "";
				OMClientAddin_Globals.g_Settings.VoxLanguage = "";
				OMClientAddin_Globals.g_Settings.VoxLogCall = "";
				OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting ="";
				OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting ="";
				OMClientAddin_Globals.g_Settings.VoxMwiMode="";

				OMClientAddin_Globals.g_Settings.VoxNumber = "";
				OMClientAddin_Globals.g_Settings.VoxMwi = "";
				OMClientAddin_Globals.g_Settings.VoxPhoneNumber = "";
				OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn = "";
				OMClientAddin_Globals.g_Settings.FaxNumber = "";
				OMClientAddin_Globals.g_Settings.SmsNumber = "";
				FillVoxSettings();
			}

			// Component names are taken again for the saved config set from the dictionary the
			// last refresh cached in Tag. A set missing from it leaves the component names as they
			// were.
			if (cboFmsrvCfgSet.Tag != null && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
			{
				Dictionary<string, Dictionary<string, string>> configSetList = (cboFmsrvCfgSet.Tag as Dictionary<string, Dictionary<string, string>>);
				Dictionary<string, string> dComps = null;

				if (configSetList.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dComps))
				{
					string sComp = null;
					if (dComps.TryGetValue("InfoComp", out sComp))
					{
						OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sComp;
					}
					else
					{
						OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
					}
					if (dComps.TryGetValue("VoiceComp", out sComp))
					{
						OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sComp;
					}
					else
					{
						OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
					}
					if (dComps.TryGetValue("VoiceGW", out sComp))
					{
						OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sComp;
					}
					else
					{
						OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
					}
				}
			}
			// Only a changed voice tab is copied into g_Settings and sent to the server. If
			// SetUserInfo throws, the error is logged and the settings are still saved locally.
			if (m_bVoxChanged)
			{
				OMClientAddin_Globals.g_Settings.VoxAllowed = new System.Collections.Specialized.StringCollection();

				// Three entries are stored every time, empty text included, so VoxAllowed keeps a
				// fixed length after OK.
				OMClientAddin_Globals.g_Settings.VoxAllowed.Add(txtVoxAllowed1.Text);
				OMClientAddin_Globals.g_Settings.VoxAllowed.Add(txtVoxAllowed2.Text);
				OMClientAddin_Globals.g_Settings.VoxAllowed.Add(txtVoxAllowed3.Text);
				OMClientAddin_Globals.g_Settings.VoxPin = txtVoxPin.Text;
				OMClientAddin_Globals.g_Settings.VoxToMyPhone = txtVoxToMyPhoneNumber.Text;
				// Index 0 is the default entry the refresh adds first, and it stores "". Other
				// entries translate the display name through the Tag dictionary to the stored
				// value; picking display name K stores dProjects[K].
				if (cboVoxProject.SelectedIndex > 0 && cboVoxProject.SelectedItem != null)
				{
					Dictionary<string, string> dProjects = (cboVoxProject.Tag as Dictionary<string, string>);
					OMClientAddin_Globals.g_Settings.VoxProject = dProjects[cboVoxProject.SelectedItem.ToString()];
				}
				else
				{
					OMClientAddin_Globals.g_Settings.VoxProject = "";
				}
				if (cboVoxLang.SelectedIndex > 0 && cboVoxLang.SelectedItem != null)
				{
					Dictionary<string, string> dLangs = (cboVoxLang.Tag as Dictionary<string, string>);
					OMClientAddin_Globals.g_Settings.VoxLanguage = dLangs[cboVoxLang.SelectedItem.ToString()];
				}
				else
				{
					OMClientAddin_Globals.g_Settings.VoxLanguage = "";
				}
				// Index 1 stores "Y", index 2 stores "N", and anything else stores "".
				// FillVoxSettings applies the reverse mapping.
				switch (cboVoxLogCalls.SelectedIndex)
				{
					case 1: 	OMClientAddin_Globals.g_Settings.VoxLogCall = "Y";	break;
					case 2:		OMClientAddin_Globals.g_Settings.VoxLogCall = "N"; break;
					default:	OMClientAddin_Globals.g_Settings.VoxLogCall = "";	break;
				}

				switch (cboVoxCallerNumberReporting.SelectedIndex)
				{
					case 1: 	OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = "Y";	break;
					case 2:		OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = "N"; break;
					default:	OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = "";	break;
				}

				switch (cboVoxEnableCalendarReporting.SelectedIndex)
				{
					case 1: 	OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = "Y";	break;
					case 2:		OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = "N"; break;
					default:	OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = "";	break;
				}

				// The MWI index is shifted by one: index 1 stores "0" and index 4 stores "3".
				// Index 0 or no selection stores "".
				switch (cboVoxMwiMode.SelectedIndex)
				{
					case 1: OMClientAddin_Globals.g_Settings.VoxMwiMode = "0";	break;
					case 2: OMClientAddin_Globals.g_Settings.VoxMwiMode = "1";	break;
					case 3: OMClientAddin_Globals.g_Settings.VoxMwiMode = "2";	break;
					case 4: OMClientAddin_Globals.g_Settings.VoxMwiMode = "3";	break;
					default:OMClientAddin_Globals.g_Settings.VoxMwiMode = "";	break;
				}
				try
				{
					foaming.SetUserInfo();
				}
				catch (System.Exception ex)
				{
					OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Save Settings:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
				}
			}

			OMClientAddin_Globals.g_Settings.Save();
			// Hide keeps the instance alive for the next time it is shown.
			this.Hide();
		}

		/// <summary>
		/// Control edits are not written back. The component names are rebuilt from the saved
		/// FmsrvCfgSet because picking a config set in the combo already overwrote them in
		/// g_Settings.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			m_bVoxChanged = false;

			if (cboFmsrvCfgSet.Tag != null && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
			{
				Dictionary<string, Dictionary<string, string>> configSetList = (cboFmsrvCfgSet.Tag as Dictionary<string, Dictionary<string, string>>);
				Dictionary<string, string> dComps = null;

				if (configSetList.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dComps))
				{
					string sComp = null;
					if (dComps.TryGetValue("InfoComp", out sComp))
					{
						OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sComp;
					}
					else
					{
						OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
					}
					if (dComps.TryGetValue("VoiceComp", out sComp))
					{
						OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sComp;
					}
					else
					{
						OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
					}
					if (dComps.TryGetValue("VoiceGW", out sComp))
					{
						OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sComp;
					}
					else
					{
						OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
					}
				}
			}

			this.Hide();
		}

		private void frmAddinSettings_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling the close keeps the instance and its state, so every close path ends in
			// Hide.
			e.Cancel = true;
			this.Hide();
		}

		private void frmAddinSettings_Activated(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Exactly one tab page is kept, the one for the selected category. If the selection is
		/// cleared, no branch runs and the pages stay as they were.
		/// </summary>
		private void lvwSettings_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_lvwiAddrExt.Selected)
			{
				if (!tabctrlSettings.TabPages.Contains(tabAddrExt))
				{
					tabctrlSettings.TabPages.Add(tabAddrExt);
				}
				tabctrlSettings.TabPages.Remove(tabVoice);
				tabctrlSettings.TabPages.Remove(tabAddinSettings);
			}
			else if (m_lvwiVoice.Selected)
			{
				if (!tabctrlSettings.TabPages.Contains(tabVoice))
				{
					tabctrlSettings.TabPages.Add(tabVoice);
				}
				tabctrlSettings.TabPages.Remove(tabAddrExt);
				tabctrlSettings.TabPages.Remove(tabAddinSettings);
			}
			else if (m_lvwiGeneral.Selected)
			{
				if (!tabctrlSettings.TabPages.Contains(tabAddinSettings))
				{
					tabctrlSettings.TabPages.Add(tabAddinSettings);
				}
				tabctrlSettings.TabPages.Remove(tabAddrExt);
				tabctrlSettings.TabPages.Remove(tabVoice);
			}
		}

		/// <summary>
		/// Runs in this order: a default port, clearing the three combos and their Tags, then
		/// config sets, projects and languages from the server. An empty server name or any null
		/// result stops the chain, and a message appears only when a button click (non-null sender)
		/// started it.
		/// </summary>
		private void btnRefreshFmsrvCfgSet_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(txtFmsrvPort.Text))
			{
				// An empty port field gets a fixed default before the server is queried.
				txtFmsrvPort.Text = "3216";
			}

			// Clearing Tag and items first means a failed query leaves empty combos and null Tags.
			// Callers such as btnOK_Click and FindStoredValue check for a null Tag.
			cboFmsrvCfgSet.Tag = null;
			cboFmsrvCfgSet.Items.Clear();
			cboVoxProject.Tag = null;
			cboVoxProject.Items.Clear();
			cboVoxLang.Tag = null;
			cboVoxLang.Items.Clear();
			
			if (string.IsNullOrEmpty(txtFmsrvName.Text))
			{
				if (sender != null)
				{
					MessageBox.Show(this, OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Msg"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoUserData.Cpt"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				return;
			}

			Dictionary<string, Dictionary<string, string>> dInfoComps = foaming.GetFmsrvCfgSets(txtFmsrvName.Text, txtFmsrvPort.Text);

			if (dInfoComps != null)
			{
				cboFmsrvCfgSet.Tag = dInfoComps;
				cboFmsrvCfgSet.Items.Clear();
				int i = 0;

				foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dInfoComps)
				{
					// A key containing "x" is preselected, and the last such key wins. A saved
					// FmsrvCfgSet overrides this by case-insensitive prefix match.
					if (kvp.Key.Contains("x"))
					{
						i = cboFmsrvCfgSet.Items.Add(kvp.Key);
					}
					else
					{
						cboFmsrvCfgSet.Items.Add(kvp.Key);
					}
				}
				if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
				{
					i = cboFmsrvCfgSet.FindString(OMClientAddin_Globals.g_Settings.FmsrvCfgSet);
				}
				// The list was cleared above, so a non-negative index is a change and fires
				// cboFmsrvCfgSet_SelectedIndexChanged. An empty list gets no selection.
				cboFmsrvCfgSet.SelectedIndex = (cboFmsrvCfgSet.Items.Count > 0) ? i : -1;
				// This repeats the component lookup of cboFmsrvCfgSet_SelectedIndexChanged, so
				// g_Settings holds the components of the selected set even when the index did not
				// change.
				if (i >= 0 && cboFmsrvCfgSet.SelectedItem != null)
				{
					Dictionary<string, string> dComps = null;

					if (dInfoComps.TryGetValue(cboFmsrvCfgSet.SelectedItem.ToString(), out dComps))
					{
						string sComp = null;
						if (dComps.TryGetValue("InfoComp", out sComp))
						{
							OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sComp;
						}
						else
						{
							OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
						}
						if (dComps.TryGetValue("VoiceComp", out sComp))
						{
							OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sComp;
						}
						else
						{
							OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
						}
						if (dComps.TryGetValue("VoiceGW", out sComp))
						{
							OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sComp;
						}
						else
						{
							OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
						}
					}
				}
			}
			else
			{
				if (sender != null)
				{
					MessageBox.Show(this, OMClientAddin_Resources.ResourceManager.GetString("Settings.NoUserData.Msg"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoUserData.Cpt"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				return;
			}

			// The selection above already ran FillVoxSettings through the config set handler while
			// this combo was still empty. The fill here reselects the project from VoxProject.
			Dictionary<string, string> dVoxProjects = foaming.GetVoxProjectNames(txtFmsrvName.Text, txtFmsrvPort.Text);

			if (dVoxProjects != null)
			{
				cboVoxProject.Tag = dVoxProjects;
				cboVoxProject.Items.Clear();
				// The default entry is at index 0, and i starts there. It moves to the entry whose
				// stored value equals VoxProject, with the last match winning. Assigning
				// SelectedIndex fires VoxSetting_Changed.
				int i = cboVoxProject.Items.Add(OMClientAddin_Resources.ResourceManager.GetString("Settings.Default"));
				i = cboVoxProject.FindString(OMClientAddin_Resources.ResourceManager.GetString("Settings.Default"));
				foreach (KeyValuePair<string, string> kvp in dVoxProjects)
				{
					if (kvp.Value == OMClientAddin_Globals.g_Settings.VoxProject)
					{
						i = cboVoxProject.Items.Add(kvp.Key);
					}
					else
					{
						cboVoxProject.Items.Add(kvp.Key);
					}
				}
				cboVoxProject.SelectedIndex = i;
			}
			else
			{
				if (sender != null)
				{
					MessageBox.Show(this, OMClientAddin_Resources.ResourceManager.GetString("Settings.NoVoiceProjects.Msg"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoVoiceProjects.Cpt"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				return;
			}

			Dictionary<string, string> dVoxLangs = foaming.GetVoxLanguageNames(txtFmsrvName.Text, txtFmsrvPort.Text);

			if (dVoxLangs != null)
			{
				cboVoxLang.Tag = dVoxLangs;
				cboVoxLang.Items.Clear();
				// Same scheme as the projects: default entry at index 0, and i moves to the entry
				// whose value equals VoxLanguage.
				int i = cboVoxLang.Items.Add(OMClientAddin_Resources.ResourceManager.GetString("Settings.Default"));
				i = cboVoxLang.FindString(OMClientAddin_Resources.ResourceManager.GetString("Settings.Default"));
				foreach (KeyValuePair<string, string> kvp in dVoxLangs)
				{
					if (kvp.Value == OMClientAddin_Globals.g_Settings.VoxLanguage)
					{
						i = cboVoxLang.Items.Add(kvp.Key);
					}
					else
					{
						cboVoxLang.Items.Add(kvp.Key);
					}
				}
				cboVoxLang.SelectedIndex = i;
			}
			else
			{
				if (sender != null)
				{
					MessageBox.Show(this, OMClientAddin_Resources.ResourceManager.GetString("Settings.NoVoiceProjects.Msg"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoVoiceProjects.Cpt"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				// The project selection above set the flag; a refresh alone pushes nothing.
				m_bVoxChanged = false;
				return;
			}

			// The selections made by this refresh fired VoxSetting_Changed. Filling from the
			// server is not a user change.
			m_bVoxChanged = false;
		}

		private void txtFmsrvName_TextChanged(object sender, EventArgs e)
		{
			// Refreshing needs a server name. Any edit of the name marks voice settings as
			// changed, so OK sends them.
			btnRefreshFmsrvCfgSet.Enabled = !string.IsNullOrEmpty(txtFmsrvName.Text);
			m_bVoxChanged = true;
		}

		private void VoxSetting_Changed(object sender, EventArgs e)
		{
			m_bVoxChanged = true;
		}

		private void cboFmsrvCfgSet_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Stored voice settings are reloaded first. Then the components of the newly selected
			// set are written and GetUserInfo asks the server. If that throws, the error is logged
			// and the controls are still refilled from whatever g_Settings holds.
			OMClientAddin_Globals.g_Settings.ReadVoxSettings();

			try
			{
				if (cboFmsrvCfgSet.Tag != null && cboFmsrvCfgSet.SelectedItem != null)
				{
					Dictionary<string, Dictionary<string, string>> configSetList = (cboFmsrvCfgSet.Tag as Dictionary<string, Dictionary<string, string>>);
					Dictionary<string, string> dComps = null;

					if (configSetList.TryGetValue(cboFmsrvCfgSet.SelectedItem.ToString(), out dComps))
					{
						string sComp = null;
						if (dComps.TryGetValue("InfoComp", out sComp))
						{
							OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sComp;
						}
						else
						{
							OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
						}
						if (dComps.TryGetValue("VoiceComp", out sComp))
						{
							OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sComp;
						}
						else
						{
							OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
						}
						if (dComps.TryGetValue("VoiceGW", out sComp))
						{
							OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sComp;
						}
						else
						{
							OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
						}
					}
				}

				foaming.GetUserInfo();
			}
			catch (System.Exception ex)
			{
				OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Get User Settings:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
			}

			FillVoxSettings();
		}

		/// <summary>
		/// Index of the entry whose display name maps to the stored value in the combo's Tag, or
		/// -1 when there is none.
		/// </summary>
		private static int FindStoredValue(ComboBox arg_cbo, string arg_sValue)
		{
			// Every pair is scanned and the last match wins. FindStringExact compares the whole
			// display name case-insensitively. Example: Tag {"Name A":"v1"} with value "v1"
			// returns the index of "Name A", or -1 if that name is not in the items.
			int iIndex = -1;
			if (arg_cbo.Tag != null)
			{
				foreach (KeyValuePair<string, string> kvp in (arg_cbo.Tag as Dictionary<string, string>))
				{
					if (kvp.Value == arg_sValue)
					{
						iIndex = arg_cbo.FindStringExact(kvp.Key);
					}
				}
			}
			return iIndex;
		}

		/// <summary>
		/// Copies the voice values from g_Settings into the voice tab. It is called on load, after
		/// a config set change and after a voice reset on OK.
		/// </summary>
		private void FillVoxSettings()
		{
			txtVoxNumber.Text = OMClientAddin_Globals.g_Settings.VoxNumber;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load VoxNumber='{0}'", OMClientAddin_Globals.g_Settings.VoxNumber));
			txtVoxPin.Text = OMClientAddin_Globals.g_Settings.VoxPin;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load VoxPin='{0}'", string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxPin) ? "" : "***"));
			txtVoxToMyPhoneNumber.Text = OMClientAddin_Globals.g_Settings.VoxToMyPhone;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load VoxToMyPhone='{0}'", OMClientAddin_Globals.g_Settings.VoxToMyPhone));
			// Up to three allowed numbers are shown; positions beyond the stored count get empty
			// text.
			txtVoxAllowed1.Text = (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 0) ? OMClientAddin_Globals.g_Settings.VoxAllowed[0] : "";
			txtVoxAllowed2.Text = (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 1) ? OMClientAddin_Globals.g_Settings.VoxAllowed[1] : "";
			txtVoxAllowed3.Text = (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 2) ? OMClientAddin_Globals.g_Settings.VoxAllowed[2] : "";
			int iIndex = 0;
			// A stored value selects the entry whose display name maps to it in Tag; with no such
			// entry, -1 leaves the combo without a selection.
			if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxLanguage))
			{
				iIndex = FindStoredValue(cboVoxLang, OMClientAddin_Globals.g_Settings.VoxLanguage);
			}
			else
			{
				// With no stored value, the first entry starting with "<default>" is chosen, or -1
				// if none starts that way.
				iIndex = cboVoxLang.FindString("<default>");
			}
			cboVoxLang.SelectedIndex = iIndex;
			if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxProject))
			{
				iIndex = FindStoredValue(cboVoxProject, OMClientAddin_Globals.g_Settings.VoxProject);
			}
			else
			{
				iIndex = cboVoxProject.FindString("<default>");
			}
			cboVoxProject.SelectedIndex = iIndex;
			// The reverse of the mapping in btnOK_Click: "Y" selects index 1, "N" index 2, and any
			// other value index 0.
			switch (OMClientAddin_Globals.g_Settings.VoxLogCall)
			{
				case "Y": cboVoxLogCalls.SelectedIndex = 1; break;
				case "N": cboVoxLogCalls.SelectedIndex = 2; break;
				default: cboVoxLogCalls.SelectedIndex = 0; break;
			}

			switch (OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting)
			{
				case "Y": cboVoxCallerNumberReporting.SelectedIndex = 1; break;
				case "N": cboVoxCallerNumberReporting.SelectedIndex = 2; break;
				default: cboVoxCallerNumberReporting.SelectedIndex = 0; break;
			}

			switch (OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting)
			{
				case "Y": cboVoxEnableCalendarReporting.SelectedIndex = 1; break;
				case "N": cboVoxEnableCalendarReporting.SelectedIndex = 2; break;
				default: cboVoxEnableCalendarReporting.SelectedIndex = 0; break;
			}
			switch (OMClientAddin_Globals.g_Settings.VoxMwiMode)
			{
				case "0": cboVoxMwiMode.SelectedIndex = 1; break;
				case "1": cboVoxMwiMode.SelectedIndex = 2; break;
				case "2": cboVoxMwiMode.SelectedIndex = 3; break;
				case "3": cboVoxMwiMode.SelectedIndex = 4; break;
				default: cboVoxMwiMode.SelectedIndex = 0; break;
			}
			// The assignments above fired VoxSetting_Changed. Loading stored values must leave the
			// flag clear.
			m_bVoxChanged = false;
		}

		private void btnAddSmsStart_Click(object sender, EventArgs e)
		{
			// A blank item with image 4 is added and label editing starts at once; LabelEdit is
			// enabled on this list.
			ListViewItem lvi = lvwSmsAddrStarts.Items.Add("", 4);
			lvi.BeginEdit();
		}

		private void btnEditSmsStart_Click(object sender, EventArgs e)
		{
			// Editing needs exactly one selected item.
			if (lvwSmsAddrStarts.SelectedItems.Count == 1)
			{
				lvwSmsAddrStarts.SelectedItems[0].BeginEdit();
			}
		}

		private void btnRemoveSmsStart_Click(object sender, EventArgs e)
		{
			// MultiSelect is off, so at most one item is removed.
			foreach (ListViewItem lvi in lvwSmsAddrStarts.SelectedItems)
			{
				lvwSmsAddrStarts.Items.Remove(lvi);
			}
		}

		private void lvwSmsAddrStarts_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Edit is enabled for exactly one selected item, Remove for any selection.
			btnEditSmsStart.Enabled = lvwSmsAddrStarts.SelectedItems.Count == 1;
			btnRemoveSmsStart.Enabled = lvwSmsAddrStarts.SelectedItems.Count > 0;
		}
#endregion
	}
}
