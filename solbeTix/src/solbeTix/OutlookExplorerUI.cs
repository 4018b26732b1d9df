/*
 * Keeps the fax and SMS number lists for one Outlook explorer window and tells the ribbon when
 * they change. A selection change passes the Outbox, settings and item-type checks, then
 * FindNumbers clears both lists and starts a background worker on the first selected item.
 * Progress reports that carry a contact or Exchange user add entries to the lists, and each change
 * invalidates ribbon controls so they re-read the lists. Attach must run before FindNumbers,
 * because it creates the lists and the worker; the constructor calls it. Invalidation is routed
 * through g_frmDummy so ribbon calls run on that form's thread.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;

using Outlook = Microsoft.Office.Interop.Outlook;

using NSpring.Logging;

using System.Runtime.InteropServices;
using System.Collections.Generic;

using System.Threading;


namespace BrareMex.Client.OutlookAddin.solbeTix
{
	internal class OutlookExplorerUI
	{
		/// <summary>
		/// Guards Attach and Detach against repeats. While it is false, selection changes are
		/// ignored.
		/// </summary>
		private bool m_bAttached = false;
		/// <summary>
		/// Set by the first selection change. Until then SelectedItem returns null.
		/// </summary>
		private bool m_bLoadComplete;
		/// <summary>
		/// Created in Attach, filled by ProgressChanged and cleared by FindNumbers and
		/// SelectionChange. Both lists are passed by ref to the Insert helpers, and GetButtonCount
		/// sums them.
		/// </summary>
		internal List<string> m_lstFaxItems = null;
		internal List<string> m_lstSmsItems = null;

		internal delegate void ThreadSafeRaiseInvalidateDelegate(string controlID);

		private object missing = System.Reflection.Missing.Value;
		private Outlook.Explorer m_oeOutlookExplorer;
		/// <summary>
		/// Created in Attach. FindNumbers returns early while it is null.
		/// </summary>
		private OutlookBackgroundWorker m_bwFindNumbers = null;

		/// <summary>
		/// When set, controls are invalidated directly on it; otherwise the InvalidateControl event
		/// is raised instead.
		/// </summary>
		internal Microsoft.Office.Core.IRibbonUI m_ribbon = null;

		/// <summary>
		/// Wraps the explorer window: follows its selection and its closing, and attaches at once.
		/// </summary>
		internal OutlookExplorerUI(Outlook.Explorer arg_explorer)
		{
			m_oeOutlookExplorer = arg_explorer;
			m_oeOutlookExplorer.SelectionChange += new Outlook.ExplorerEvents_10_SelectionChangeEventHandler(OutlookExplorerWindow_SelectionChange);
			((Outlook.ExplorerEvents_10_Event)m_oeOutlookExplorer).Close += new Outlook.ExplorerEvents_10_CloseEventHandler(OutlookExplorerWindow_Close);
			// Attaching here creates the lists before any selection event can call FindNumbers and
			// clear them.
			Attach();
		}

		#region Events
		/// <summary>
		/// Invalidatevent
		/// </summary> 
		internal class InvalidateEventArgs : System.EventArgs
		{
			private string m_ControlID;
			internal InvalidateEventArgs(string controlID)
			{
				this.m_ControlID = controlID;
			}
			public string ControlID
			{
				get
				{
					return this.m_ControlID;
				}
			}
		}
		internal event System.EventHandler Close;
		internal event System.EventHandler<OutlookExplorerUI.InvalidateEventArgs> InvalidateControl;

		#endregion
		#region EventHandling

		#region Explorer
		private void OutlookExplorerWindow_SelectionChange()
		{
			// another item was selected
			try
			{
				m_bLoadComplete = true;
				if (!m_bAttached)
					return;
				// Folders are compared by EntryID, so selections inside the Outbox never trigger a
				// search.
				if (Explorer.CurrentFolder.EntryID == OMClientAddin_Globals.g_MapiSession.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox).EntryID)
				{
					return;
				}
				OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer CurrentItemChanged");

				// With the setting on and a non-contact folder, the lists are emptied and the
				// menus refreshed so no stale numbers remain, and no search starts.
				if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer && Explorer.CurrentFolder.DefaultItemType != Outlook.OlItemType.olContactItem)
				{
					m_lstFaxItems.Clear();
					m_lstSmsItems.Clear();
					RaiseInvalidateControl("mnuFaxClient");
					RaiseInvalidateControl("mnuSmsClient");
					RaiseInvalidateControl("btnToMyPhone");
					RaiseInvalidateControl("btnPlayVoice");
					OMClientAddin_Globals.g_log.Log(Level.Info, "OutlookExplorer CurrentItemChanged: is not Contact OR NoAutoFindEmailExplorer=yes -> abort Numbersearch");
					return;
				}
				if (Explorer.Selection == null)
				{
					return;
				}
				if (Explorer.Selection.Count < 1)
				{
					return;
				}
				// Outlook's Selection collection is 1-based, so index 1 is the first selected
				// item.
				if (Explorer.Selection[1] == null)
				{
					return;
				}
				else if (Explorer.Selection[1] is Outlook.ContactItem || (Explorer.Selection[1] is Outlook.MailItem && !OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer))
				{
					// Contacts are always searched. A mail item is searched only when the setting
					// is off; with it on, mail reaching here sits in a contact folder and is
					// skipped.
					FindNumbers();
				}
			}
			catch (System.Exception e)
			{
				OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookExplorer CurrentItemChanged: " + e.Message);
			}
		}

		/// <summary>
		/// The explorer window closes: the wrapper detaches and tells its owner through Close.
		/// </summary>
		private void OutlookExplorerWindow_Close()
		{
			Detach();
			if (Close != null)
				Close(this, EventArgs.Empty);
		}

		internal void FindNumbers()
		{
			// find fax and sms numbers and check enabling of the addin dialog
			OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer FindNumbers");

			m_lstFaxItems.Clear();
			m_lstSmsItems.Clear();

			if (Explorer.Selection == null)
			{
				return;
			}

			if (Explorer.Selection.Count < 1)
			{
				return;
			}
			if (Explorer.Selection[1] == null)
			{
				return;
			}
			if (Explorer.Selection[1] is Microsoft.Office.Interop.Outlook.MailItem)
			{
				try
				{
					// Mail already submitted is not searched. If reading Submitted throws, the
					// search is also abandoned.
					if ((Explorer.Selection[1] as Microsoft.Office.Interop.Outlook.MailItem).Submitted)
					{
						return;
					}
				}
				catch
				{
					return;
				}
			}
			if (m_bwFindNumbers == null)
			{
				return;
			}
			// Asks any running search to stop, then refreshes the menus so they show the
			// just-cleared lists.
			m_bwFindNumbers.CancelAsync();

			RaiseInvalidateControl("mnuSmsClient");
			RaiseInvalidateControl("mnuFaxClient");
			RaiseInvalidateControl("btnToMyPhone");
			RaiseInvalidateControl("btnPlayVoice");

			if (Explorer.Selection.Count > 0)
			{
				// Waits at most 5 × 200 ms = 1 s for the previous run to end. If the worker is
				// still busy after that, this selection gets no search.
				for (int i = 0; i < 5; i++)
				{
					if (!m_bwFindNumbers.IsBusy)
						break;
					Thread.Sleep(200);
				}
				if (!m_bwFindNumbers.IsBusy)
					m_bwFindNumbers.RunWorkerAsync(Explorer.Selection[1]);
			}
		}

		internal void ToMyPhone()
		{
			OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer ToMyPhone");

			if (Explorer.Selection == null)
			{
				return;
			}

			if (Explorer.Selection.Count < 1)
			{
				return;
			}
			if (Explorer.Selection[1] == null)
			{
				return;
			}
			OMClientAddin_Globals.g_vox.ToMyPhone(Explorer.Selection[1]);
		}
		internal void PlayVoice()
		{
			OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer PlayVoice");

			if (Explorer.Selection == null)
			{
				return;
			}

			if (Explorer.Selection.Count < 1)
			{
				return;
			}
			if (Explorer.Selection[1] == null)
			{
				return;
			}
			OMClientAddin_Globals.g_vox.Play(Explorer.Selection[1]);
		}

		/// <summary>
		/// Does nothing when g_frmDummy is null. Otherwise Invoke blocks until the call has run on
		/// the form's thread.
		/// </summary>
		private void RaiseInvalidateControl(string controlID)
		{
			if (OMClientAddin_Globals.g_frmDummy != null)
			{
				if (OMClientAddin_Globals.g_frmDummy.InvokeRequired)
				{
					OMClientAddin_Globals.g_frmDummy.Invoke(new ThreadSafeRaiseInvalidateDelegate(ThreadSafeRaiseInvalidateControl), new object[] { controlID });
				}
				else
				{
					ThreadSafeRaiseInvalidateControl(controlID);
				}
			}
		}

		private void ThreadSafeRaiseInvalidateControl(string controlID)
		{
			if (controlID != null)
			{
				// The id is prefixed by the current folder's item type. For example,
				// "mnuFaxClient" in a contacts folder becomes "Contact_mnuFaxClient". Other folder
				// types keep the bare id.
				switch (Explorer.CurrentFolder.DefaultItemType)
				{
					case Outlook.OlItemType.olContactItem:
						controlID = "Contact_" + controlID;
						break;
					case Outlook.OlItemType.olMailItem:
						controlID = "Mail_" + controlID;
						break;
				}
			}

			if (m_ribbon != null)
			{
				if (!string.IsNullOrEmpty(controlID))
					m_ribbon.InvalidateControl(controlID);
			}
			else if (InvalidateControl != null)  // no Ribbon attached: delegate to Addin
			{
				m_ribbon = OMClientAddin.g_Ribbon;
				InvalidateControl(this, new InvalidateEventArgs(controlID));
			}
		}

		#endregion

		#endregion
		#region Attach
		private void Attach()
		{
			if (m_bAttached)
				return;
			OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Attach()");
			if (m_lstFaxItems == null)
			{
				m_lstFaxItems = new List<string>();
			}
			if (m_lstSmsItems == null)
			{
				m_lstSmsItems = new List<string>();
			}
			// Cancellation is enabled because FindNumbers and Detach call CancelAsync. Progress is
			// enabled because found items arrive through ProgressChanged.
			m_bwFindNumbers = new OutlookBackgroundWorker();
			m_bwFindNumbers.WorkerSupportsCancellation = true;
			m_bwFindNumbers.WorkerReportsProgress = true;
			m_bwFindNumbers.DoWork += new DoWorkEventHandler(bwFindNumbers_DoWork);
			m_bwFindNumbers.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwFindNumbers_RunWorkerCompleted);
			m_bwFindNumbers.ProgressChanged += new ProgressChangedEventHandler(bwFindNumbers_ProgressChanged);

			m_bAttached = true;
		}

		/// <summary>
		/// Stores the ribbon before attaching. If already attached, only the ribbon reference
		/// changes.
		/// </summary>
		internal void Attach(Microsoft.Office.Core.IRibbonUI rib)
		{
			m_ribbon = rib;
			this.Attach();
		}

		/// <summary>
		/// Stops following the explorer window and asks a running search to stop.
		/// </summary>
		internal void Detach()
		{
			if (!m_bAttached)
				return;
			OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer Detach()");
			// Removing with new delegate instances works because delegates compare equal by target
			// and method.
			m_oeOutlookExplorer.SelectionChange -= new Outlook.ExplorerEvents_10_SelectionChangeEventHandler(OutlookExplorerWindow_SelectionChange);
			((Outlook.ExplorerEvents_10_Event)m_oeOutlookExplorer).Close -= new Outlook.ExplorerEvents_10_CloseEventHandler(OutlookExplorerWindow_Close);
			m_bwFindNumbers.CancelAsync();
			m_bAttached = false;
		}
		#endregion

		/// <summary>
		/// Total number of fax and SMS entries currently held.
		/// </summary>
		internal long GetButtonCount()
		{
			return m_lstFaxItems.Count + m_lstSmsItems.Count;
		}

		/// <summary>
		/// When a run ends, the menus are refreshed to show the final lists. Errors here are only
		/// logged.
		/// </summary>
		private void bwFindNumbers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				RaiseInvalidateControl("mnuFaxClient");
				RaiseInvalidateControl("mnuSmsClient");
			}
			catch (System.Exception err)
			{
				OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddButtons finished\n" + err.Message + "\n" + err.Source);
			}
		}

		private void bwFindNumbers_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState == null)
				return;
			// Each entry label is the contact's full name, " - ", and a localized field label.
			// Three SMS fields and three fax fields are offered.
			if (e.UserState is Microsoft.Office.Interop.Outlook.ContactItem)
			{
				Microsoft.Office.Interop.Outlook.ContactItem oItem = (Microsoft.Office.Interop.Outlook.ContactItem)e.UserState;
				string sItem = oItem.FullName + " - ";
				OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, oItem.MobileTelephoneNumber, sItem + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
				OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, oItem.PagerNumber, sItem + OMClientAddin_Resources.ResourceManager.GetString("Pager"));
				OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, oItem.RadioTelephoneNumber, sItem + OMClientAddin_Resources.ResourceManager.GetString("Radio"));
				OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, oItem.BusinessFaxNumber, sItem + OMClientAddin_Resources.ResourceManager.GetString("Business"));
				OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, oItem.HomeFaxNumber, sItem + OMClientAddin_Resources.ResourceManager.GetString("Home"));
				OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, oItem.OtherFaxNumber, sItem + OMClientAddin_Resources.ResourceManager.GetString("Other"));
				if (oItem != null)
				{
				  // The contact's COM reference is released once its fields have been read.
				  if (Marshal.IsComObject(oItem)) Marshal.ReleaseComObject(oItem);
				  oItem = null;
				}
			}
			else if (e.UserState is Microsoft.Office.Interop.Outlook.ExchangeUser)
			{
				// Only the mobile number is taken from an Exchange user.
				Microsoft.Office.Interop.Outlook.ExchangeUser oItem = (Microsoft.Office.Interop.Outlook.ExchangeUser)e.UserState;
				string sItem = oItem.Name + " - ";
				OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, oItem.MobileTelephoneNumber, sItem + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
			}
			try
			{
				RaiseInvalidateControl("mnuFaxClient");
				RaiseInvalidateControl("mnuSmsClient");
			}
			catch (System.Exception err)
			{
				OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookExplorer AddCallButton\n" + err.Message + "\n" + err.Source, "OmClientAddin Inspector ProgressChanged Exception");
			}
		}

		private void bwFindNumbers_DoWork(object sender, DoWorkEventArgs e)
		{
			// The sender is the BackgroundWorker object we need it to
			// report progress and check for cancellation.
			OutlookBackgroundWorker oWorker = sender as OutlookBackgroundWorker;
			// If a cancel is already pending on entry, waits up to 1 s while the worker is busy.
			// The run is then marked cancelled if both flags still hold. InspectThis still runs
			// and checks again.
			if (oWorker.CancellationPending)
			{
				for (int i = 0; i < 5; i++)
				{
					if (!oWorker.IsBusy)
						break;
					Thread.Sleep(200);
				}
				if ((oWorker.CancellationPending) && (oWorker.IsBusy))
				{
					e.Cancel = true;
				}
			}
			// The run's result is InspectThis's return value.
			e.Result = InspectThis(e.Argument, oWorker, e);
		}

		// inspects an object for numbers
		private long InspectThis(object item, OutlookBackgroundWorker worker, DoWorkEventArgs e)
		{
			// Returns 1 for a null item and 0 otherwise, including when cancelled. The worker and
			// the configured minimum and maximum number lengths are handed to
			// FindNumbersInOutlookItem.
			if (item == null)
			{
				return 1;
			}
			long ret = 0;

			// check first if the user wishes to cancel
			if (worker != null)
			{
				if (worker.CancellationPending)
				{
					e.Cancel = true;
					return ret;
				}
			}
			// Exceptions are logged and not rethrown, so the run still completes and
			// RunWorkerCompleted refreshes the menus.
			try
			{
				OMClientAddin_Globals.FindNumbersInOutlookItem(worker, item, OMClientAddin_Globals.g_Settings.NumbersMinLen, OMClientAddin_Globals.g_Settings.NumbersMaxLen);
			}
			catch (System.Exception err)
			{
				OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookExplorer InspectThis \n" + err.Message + "\n" + err.InnerException + "\n" + err.Source);
			}
			return ret;
		}

		internal Microsoft.Office.Interop.Outlook.Explorer Explorer 
		{
			get
			{
				return m_oeOutlookExplorer;
			}
		}

		/// <summary>
		/// Returns null before the first selection change, when nothing is selected, or when
		/// reading the selection throws.
		/// </summary>
		internal object SelectedItem
		{
			get
			{
				try
				{
					if (m_bLoadComplete)
					{
						if (Explorer.Selection == null)
						{
							return null;
						}

						if (Explorer.Selection.Count < 1)
						{
							return null;
						}
						if (Explorer.Selection[1] == null)
						{
							return null;
						}
						return Explorer.Selection[1];
					}
				}
				catch
				{
				}
				return null;
			}
		}

	}
}
