/*
 * Gives one Outlook explorer window its own toolbar and keeps track of it in a list of such
 * wrappers that the caller shares. The constructor subscribes to the window's events. Attach
 * builds the toolbar and hooks the global settings' saving event. Detach saves the toolbar's
 * placement into the global settings, deletes the bar and unhooks that event. Closing the window
 * detaches the wrapper and drops it from the list. Selection and folder changes re-check whether
 * the voice popup is enabled, and ShowToolbar works out visibility from the settings whenever the
 * bar is built or the settings are saved.
 */
using System;

namespace BrareMex.Client.OutlookAddin
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Reflection;
	using Microsoft.Win32;
	using NSpring.Logging;
	using Microsoft.Office.Core;
	using Microsoft.Office.Interop.Outlook;

	using Exception		= System.Exception;
	using _Application  = Microsoft.Office.Interop.Outlook._Application;

	partial class OutlookExplorerUI
	{
			Explorer m_oeOutlookExplorer;
			/// <summary>
			/// True between Attach and Detach; CurrentItemChanged, Detach and OnExplorerActivate
			/// check it so the toolbar is neither built twice nor torn down twice.
			/// </summary>
			bool m_bAttached;

			/// <summary>
			/// Passed for the Id, Parameter and Before arguments of CommandBarControls.Add, so each
			/// new control takes the default for those.
			/// </summary>
			object missing                                          //	    default optional parameter
				= System.Reflection.Missing.Value;

			/// <summary>
			/// Created in Attach and set back to null by Detach; the indentation of the fields
			/// below mirrors the control tree: the main popup holds the settings button, and the
			/// voice popup holds two buttons.
			/// </summary>
			CommandBar            m_barToolBar;
				CommandBarPopup       m_pop;
					CommandBarButton      m_popbtnSettings;
					CommandBarPopup   	  m_popVoice;
						CommandBarButton  m_popbtnToMyPhone;
						CommandBarButton  m_popbtnPlayVoiceMsg;

						/// <summary>
						/// Hooked in Attach and unhooked in Detach, so each attached wrapper
						/// applies visibility to its own toolbar again whenever the settings are
						/// saved.
						/// </summary>
						private void Settings_SettingsSaving(object sender, CancelEventArgs e)
						{
							ShowToolbar();
						}
		/// <summary>
		/// List owned by the caller; the wrapper removes itself from it when its window closes.
		/// </summary>
		List<OutlookExplorerUI> m_lstOutlExplorers;

		/// <summary>
		/// Wraps the explorer window and follows its activation, closing, selection and folder;
		/// the toolbar is built at once when arg_bAttach is set, otherwise on the first activation.
		/// </summary>
		internal OutlookExplorerUI(Explorer arg_oeExplorer, List<OutlookExplorerUI> arg_lstOutlExplorers, bool arg_bAttach)
		{
			m_oeOutlookExplorer = arg_oeExplorer;
			m_lstOutlExplorers = arg_lstOutlExplorers;

			// The event members live on the ExplorerEvents_10_Event interface, so the explorer is
			// cast to it before subscribing.
			ExplorerEvents_10_Event evExplorer = (ExplorerEvents_10_Event)m_oeOutlookExplorer;
			evExplorer.Activate += new ExplorerEvents_10_ActivateEventHandler(OnExplorerActivate);
			evExplorer.Close += new ExplorerEvents_10_CloseEventHandler(OnExplorerClose);
			evExplorer.SelectionChange += new ExplorerEvents_10_SelectionChangeEventHandler(ExplorerItemSelectionChanged);
			evExplorer.FolderSwitch += new ExplorerEvents_10_FolderSwitchEventHandler(ExplorerItemFolderSwitched);

			if (arg_bAttach)
			{
				Attach();
			}
		}

		internal Explorer Explorer
		{
			get
			{
				return m_oeOutlookExplorer;
			}
		}


		internal bool Attached
		{
			get
			{
				return m_bAttached;
			}
		}





		public CommandBar ToolBar
		{
			get
			{
				return m_barToolBar;
			}
			set
			{
				m_barToolBar = value;
			}
		}

		public string PositionName
		{
			get
			{
				// Maps the bar's Position to a display name; for example, msoBarTop gives "Top",
				// and any value not listed gives "unsupported". It reads m_barToolBar, so it only
				// means something while a toolbar exists.
				switch (m_barToolBar.Position)
				{
					case MsoBarPosition.msoBarBottom:
						return "Bottom";
					case MsoBarPosition.msoBarFloating:
						return "Floating";
					case MsoBarPosition.msoBarLeft:
						return "Left";
					case MsoBarPosition.msoBarMenuBar:
						return "Menu Bar";
					case MsoBarPosition.msoBarPopup:
						return "Popup";
					case MsoBarPosition.msoBarRight:
						return "Right";
					case MsoBarPosition.msoBarTop:
						return "Top";
				}
				return "unsupported";
			}
		}

		public void SaveSettings()
		{
			try
			{
				OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookExplorer Save ToolbarStates");

				// With SavePositions off, only the flag is cleared, so the next Attach leaves the
				// bar at the default top position instead of restoring old coordinates.
				if (OMClientAddin_Globals.g_Settings.SavePositions)
				{
					OMClientAddin_Globals.g_Settings.ExplorerTbHeight       = ToolBar.Height;
					OMClientAddin_Globals.g_Settings.ExplorerTbLeft         = ToolBar.Left;
					OMClientAddin_Globals.g_Settings.ExplorerTbPosition     = ToolBar.Position;
					OMClientAddin_Globals.g_Settings.ExplorerTbPositionWasSaved = true;
					OMClientAddin_Globals.g_Settings.ExplorerTbRowIndex     = ToolBar.RowIndex;
					OMClientAddin_Globals.g_Settings.ExplorerTbTop          = ToolBar.Top;
					OMClientAddin_Globals.g_Settings.ExplorerTbWidth        = ToolBar.Width;
               OMClientAddin_Globals.g_Settings.ExplorerTbVisible      = ToolBar.Visible;
				}
				else
				{
					OMClientAddin_Globals.g_Settings.ExplorerTbPositionWasSaved = false;
				}

				OMClientAddin_Globals.g_Settings.Save();
			}
			catch (System.Runtime.InteropServices.COMException comex)
			{
            OMClientAddin_Globals.g_log.Log(Level.Exception, "Explorer SaveToolbarstates COM:\n" + comex.Message + "\n" + comex.InnerException + "\n" + comex.Source);
			}
			catch (Exception ex)
			{
            OMClientAddin_Globals.g_log.Log(Level.Exception, "Explorer SaveToolbarstates:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.Source);
			}
		}

      private void popbtnToMyPhone_Click(CommandBarButton Ctrl, ref bool CancelDefault)
      {
			// Outlook selection collections are 1-based, so index 1 is the first selected item; an
			// empty selection does nothing.
			if (Explorer.Selection.Count > 0)
			{
            OMClientAddin_Globals.g_vox.ToMyPhone(Explorer.Selection[1]);
			}
		}

      private void popbtnPlayVoiceMsg_Click(CommandBarButton Ctrl, ref bool CancelDefault)
      {
			if (Explorer.Selection.Count > 0)
			{
            OMClientAddin_Globals.g_vox.Play(Explorer.Selection[1]);
			}
		}





		internal void Detach()
		{
			if (!m_bAttached)
			{
				return;
			}

			OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookExplorer Detach()");
			OMClientAddin_Globals.g_Settings.SettingsSaving -= new Settings.SettingsSavingDelegate(Settings_SettingsSaving);

			// The finally clears the field even when Delete throws, so no reference to a deleted
			// or half-deleted bar remains.
			if (m_barToolBar != null)
			{
				try
				{
					SaveSettings();
					m_barToolBar.Delete();
				}
				finally
				{
					m_barToolBar = null;
				}
			}

			m_bAttached = false;
		}

		/// <summary>
		/// Builds the "BrareMex Client" toolbar at its saved place: the main popup with the settings
		/// button and the voice popup with "to my phone" and "play".
		/// </summary>
		internal void Attach()
		{
			OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookExplorer Attach()");

			// The arguments are name, top position, no menu-bar replacement, and Temporary true;
			// Outlook does not keep a temporary bar, so its placement comes back from the saved
			// settings instead.
			m_barToolBar = m_oeOutlookExplorer.CommandBars.Add("BrareMex Client", MsoBarPosition.msoBarTop, false, true);
			if (OMClientAddin_Globals.g_Settings.ExplorerTbPositionWasSaved)
			{
				// Only the position, row and offsets are restored; Height and Width are saved by
				// SaveSettings but not applied here.
				m_barToolBar.Position = OMClientAddin_Globals.g_Settings.ExplorerTbPosition;
				m_barToolBar.RowIndex = OMClientAddin_Globals.g_Settings.ExplorerTbRowIndex;
				m_barToolBar.Left     = OMClientAddin_Globals.g_Settings.ExplorerTbLeft;
				m_barToolBar.Top      = OMClientAddin_Globals.g_Settings.ExplorerTbTop;
			}

			// Each control is added as temporary, like the bar itself.
			m_pop = (CommandBarPopup)m_barToolBar.Controls.Add(MsoControlType.msoControlPopup, missing, missing, missing, true);
			m_pop.Caption = OMClientAddin_Globals.g_Settings.OutlookCaption;
			m_popbtnSettings = (CommandBarButton)m_pop.Controls.Add(MsoControlType.msoControlButton, missing, missing, missing, true);
			m_popbtnSettings.Caption = OMClientAddin_Resources.ResourceManager.GetString("Settings");
			m_popbtnSettings.Click += new _CommandBarButtonEvents_ClickEventHandler(popbtnSettings_clicked);

			m_popVoice = (CommandBarPopup)m_barToolBar.Controls.Add(MsoControlType.msoControlPopup, missing, missing, missing, true);
			m_popVoice.Caption = OMClientAddin_Resources.ResourceManager.GetString("Use voice");
			m_popbtnToMyPhone = (CommandBarButton)m_popVoice.Controls.Add(MsoControlType.msoControlButton, missing, missing, missing, true);
			m_popbtnToMyPhone.Caption = OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone");
			m_popbtnToMyPhone.Click += new _CommandBarButtonEvents_ClickEventHandler(popbtnToMyPhone_Click);
			m_popbtnPlayVoiceMsg = (CommandBarButton)m_popVoice.Controls.Add(MsoControlType.msoControlButton, missing, missing, missing, true);
			m_popbtnPlayVoiceMsg.Caption = OMClientAddin_Resources.ResourceManager.GetString("Play");
			m_popbtnPlayVoiceMsg.Click += new _CommandBarButtonEvents_ClickEventHandler(popbtnPlayVoiceMsg_Click);

			// Subscribed only after all the controls exist, because ShowToolbar uses m_pop and
			// m_popVoice.
			OMClientAddin_Globals.g_Settings.SettingsSaving += new Settings.SettingsSavingDelegate(Settings_SettingsSaving);
			m_bAttached = true;

			// Visibility is set first, then the enabled state for whatever is selected when the
			// bar appears.
			ShowToolbar();
			CurrentItemChanged();
		}

		/// <summary>
		/// The voice buttons act on the first selected item, so the voice popup is enabled only
		/// while that item is a voice message.
		/// </summary>
		void CurrentItemChanged()
		{
			if (!m_bAttached)
			{
				return;
			}
			try
			{
				// With three items selected, only the first one decides; an empty selection
				// disables the popup, and the short-circuit && means IsVoiceMessage is never
				// called for it.
				m_popVoice.Enabled = (m_oeOutlookExplorer.Selection.Count > 0) && Voxing.IsVoiceMessage(m_oeOutlookExplorer.Selection[1]);
			}
			catch (Exception ex)
			{
				OMClientAddin_Globals.g_log.Log(Level.Exception, "Explorer CurrentItemChanged:\n" + ex.Message);
			}
		}

		void OnShowItemButtonClick(CommandBarButton Ctrl, ref bool CancelDefault)
		{
		}


		void popbtnSettings_clicked(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			// The settings form is created once and reused by every window through the global
			// field; ShowDialog blocks until the form closes, and the toolbar placement is saved
			// afterwards.
			if (OMClientAddin_Globals.g_frmAddinSettings == null)
				OMClientAddin_Globals.g_frmAddinSettings = new frmAddinSettings();
            OMClientAddin_Globals.g_frmAddinSettings.ShowDialog();

			SaveSettings();
		}

		void ShowToolbar()
		{
			try
			{
				// The voice popup shows only when VoxNumber is non-empty and VoiceVisible is set,
				// and the bar is hidden when neither popup is visible; for example, an empty
				// VoxNumber with SettingsVisible false hides the whole bar. Errors are ignored, so
				// Attach still goes on to CurrentItemChanged.
				m_popVoice.Visible = (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) && OMClientAddin_Globals.g_Settings.VoiceVisible);
				m_pop.Visible      = OMClientAddin_Globals.g_Settings.SettingsVisible;

				m_barToolBar.Visible	= m_pop.Visible || m_popVoice.Visible;
			}
			catch
			{
			}
		}


		private void ExplorerItemSelectionChanged()
		{
			// A selection change and a folder switch both lead to the same re-check of the first
			// selected item.
			CurrentItemChanged();
		}

		private void ExplorerItemFolderSwitched()
		{
			CurrentItemChanged();
		}

		void AddAdditionalButtonsToMainPopup()
		{
		}

		void AddAdditionalButtonsToCallPopup(object obj)
		{
		}

		private void OnExplorerClose()
		{
			// Detaches before leaving the list, so the placement is saved while the bar still
			// exists.
			Detach();
			m_lstOutlExplorers.Remove(this);
		}

		private void OnExplorerActivate()
		{
			// Windows created without attaching get their toolbar on their first activation; later
			// activations do nothing.
			if (!m_bAttached)
			{
				Attach();
			}
		}

	}
}
