/*
 * Keeps every open Outlook main window and every mail or contact item window wrapped in an
 * OutlookExplorerUI or OutlookInspectorUI object, held in static lists. The wrappers' invalidate
 * events are routed to the ribbon, and their close events take them back out of the lists.
 * ThisAddIn_Startup creates the lists, hooks the NewExplorer and NewInspector events, and then
 * wraps the windows already open. ThisAddIn_Shutdown detaches and clears them. The file also
 * builds ribbon button XML for fax and SMS numbers, marshalled onto the dummy form's thread. From
 * a button's "name|number" tag it opens a new mail item addressed as [FAX:number] or [SMS:number].
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using System.Windows.Forms;


namespace BrareMex.Client.OutlookAddin.solbeTix
{
    public partial class OMClientAddin
    {
        /// <summary>
        /// Each flag is set to true by its handler below and is not cleared anywhere in this file.
        /// </summary>
        internal static bool g_bMapiLoginComplete = false;
        internal static bool g_bStartupComplete = false;

        /// <summary>
        /// Both lists are null until ThisAddIn_Startup creates them. The Find methods allow for
        /// that, but the NewExplorer and NewInspector handlers call Add without a check, so the
        /// lists must exist before those handlers run.
        /// </summary>
        internal static List<OutlookExplorerUI> g_lstOutlExplorers;
        internal static List<OutlookInspectorUI> g_lstOutlInspectors;
        /// <summary>
        /// Set outside this file. It stays null until the ribbon has loaded, so every invalidate
        /// handler checks it first.
        /// </summary>
        internal static Microsoft.Office.Core.IRibbonUI g_Ribbon;
        /// <summary>
        /// The play button acts only when this is non-null. This file reads it but never assigns
        /// it.
        /// </summary>
        private Object m_objLastSelection;
        private bool bInitOk;

        private void Application_MAPILogonComplete()
        {
            g_bMapiLoginComplete = true;
        }

        private void Application_Startup()
        {
            g_bStartupComplete = true;
        }

        /// <summary>
        /// Called by the Office tools runtime to get the custom ribbon; the ribbon object is handed
        /// the host Application.
        /// </summary>
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new Outlook14Ribbon(Application);
        }

        /// <summary>
        /// Linear search that compares each wrapper's Explorer to the window by reference and
        /// returns the first match. It returns null when nothing matches or when the list has not
        /// been created yet.
        /// </summary>
        internal static OutlookExplorerUI FindOutlookExplorer(Object window)
        {
            if (g_lstOutlExplorers != null)
            {
                foreach (OutlookExplorerUI ui in g_lstOutlExplorers)
                {
                    if (ui.Explorer == window)
                    {
                        return ui;
                    }
                }
            }
            return null;
        }

        internal static OutlookInspectorUI FindOutlookInspector(Object window)
        {
            if (g_lstOutlInspectors != null)
            {
                foreach (OutlookInspectorUI ui in g_lstOutlInspectors)
                {
                    if (ui.Inspector == window)
                    {
                        return ui;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Any exception is logged and swallowed. A window that fails to wrap then stays untracked,
        /// but it does not abort the startup loop or propagate into Outlook's event.
        /// </summary>
        private void Explorers_NewExplorer(Explorer arg_explorer)
        {
            try
            {
                OutlookExplorerUI explorerUI = new OutlookExplorerUI(arg_explorer);
                explorerUI.Close += WrappedExplorerWindow_Close;
                explorerUI.InvalidateControl += WrappedExplorerWindow_InvalidateControl;
                g_lstOutlExplorers.Add(explorerUI);
            }
            catch (System.Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "NewExplorer:\n" + ex.Message + "\n" + ex.Source);
            }
        }

        /// <summary>
        /// Only inspectors showing a ContactItem or MailItem are wrapped. The lookup keeps an
        /// inspector from being wrapped twice, which could happen when the startup loop and the
        /// NewInspector event both report it. Explorers get no such check.
        /// </summary>
        private void Inspectors_NewInspector(Inspector arg_inspector)
        {
            try
            {
                if (arg_inspector.CurrentItem is ContactItem || arg_inspector.CurrentItem is MailItem)
                {
                    OutlookInspectorUI existingInspectorUI = FindOutlookInspector(arg_inspector);
                    if (existingInspectorUI == null)
                    {
                        OutlookInspectorUI inspectorUI = new OutlookInspectorUI(arg_inspector);
                        inspectorUI.Close += WrappedInspectorWindow_Close;
                        inspectorUI.InvalidateControl += WrappedInspectorWindow_InvalidateControl;
                        g_lstOutlInspectors.Add(inspectorUI);
                    }
                }
            }
            catch (System.Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "NewInspector:\n" + ex.Message + "\n" + ex.Source);
            }
        }

        internal static void WrappedInspectorWindow_InvalidateControl(Object sender, OutlookInspectorUI.InvalidateEventArgs e)
        {
            // Inspector changes refresh the whole ribbon, while explorer changes refresh only the
            // named control. The ribbon may not be loaded yet.
            if (g_Ribbon != null)
                g_Ribbon.Invalidate();
        }

        /// <summary>
        /// Removes the wrapper and unhooks both handlers so the list and the wrapper no longer
        /// reference each other. The cast throws if the sender is a different type; the null test
        /// only covers a null sender.
        /// </summary>
        internal static void WrappedInspectorWindow_Close(Object sender, EventArgs e)
        {
            OutlookInspectorUI inspectorUI = (OutlookInspectorUI)sender;
            if (inspectorUI != null)
            {
                g_lstOutlInspectors.Remove(inspectorUI);
                inspectorUI.InvalidateControl -= WrappedInspectorWindow_InvalidateControl;
                inspectorUI.Close -= WrappedInspectorWindow_Close;
                inspectorUI = null;
            }
        }

        /// <summary>
        /// Refreshes just the one control named in the event. An empty or whitespace ID is ignored
        /// rather than passed to the ribbon.
        /// </summary>
        internal static void WrappedExplorerWindow_InvalidateControl(Object sender, OutlookExplorerUI.InvalidateEventArgs e)
        {
            if (g_Ribbon != null && !string.IsNullOrWhiteSpace(e.ControlID))
            {
                g_Ribbon.InvalidateControl(e.ControlID);
            }
        }

        internal static void WrappedExplorerWindow_Close(Object sender, EventArgs e)
        {
            OutlookExplorerUI explorerUI = (OutlookExplorerUI)sender;
            if (explorerUI != null)
            {
                g_lstOutlExplorers.Remove(explorerUI);
                explorerUI.InvalidateControl -= WrappedExplorerWindow_InvalidateControl;
                explorerUI.Close -= WrappedExplorerWindow_Close;
                explorerUI = null;
            }
        }

        internal delegate void InsertButtonStringDelegate(ref List<string> arg_lstItems,
                                            string arg_sNumber, string arg_sName);

        private void btnNewFax_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            string strTag = Ctrl.Parameter;

            if (!string.IsNullOrEmpty(strTag))
            {
                NewFax(strTag);
            }
        }

        /// <summary>
        /// Returns silently when the tag is empty or there is no MAPI session. A tag without '|'
        /// such as "0123" goes straight into To as "[FAX:0123]". "Ann|0123" splits at the last '|'
        /// into the name "Ann" and the number "0123". That gives the recipient "Ann [FAX:0123]",
        /// whose address entry gets Address "0123", Name "Ann" and Type "FAX". "|0123" takes the
        /// same branch with an empty name, giving " [FAX:0123]". Display(false) opens the window
        /// without blocking.
        /// </summary>
        internal static void NewFax(string sTag)
        {
            if (string.IsNullOrEmpty(sTag) || OMClientAddin_Globals.g_MapiSession == null)
            {
                return;
            }

            MailItem objMailItem = OMClientAddin_Globals.g_MapiSession.Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as MailItem;

            if (sTag.LastIndexOf("|") < 0)
            {
                objMailItem.To = "[FAX:" + sTag + "]";
            }
            else
            {
                string sTagName = sTag.Substring(0, sTag.LastIndexOf("|"));
                string sTagNumber = sTag.Substring(sTag.LastIndexOf("|") + 1);
                Recipient recipient = objMailItem.Recipients.Add(String.Format("{0} [FAX:{1}]", sTagName, sTagNumber));
                recipient.Type = (int)OlMailRecipientType.olTo;
                AddressEntry address = recipient.AddressEntry;
                address.Address = sTagNumber;
                address.Name = sTagName;
                address.Type = "FAX";
            }
            objMailItem.Recipients.ResolveAll();
            objMailItem.Display(false);
        }

        private void btnNewSms_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            string strTag = Ctrl.Parameter;

            if (!string.IsNullOrEmpty(strTag))
            {
                NewSms(strTag);
            }
        }

        /// <summary>
        /// Follows the same tag parsing as NewFax, with the SMS marker and address type. It also
        /// switches the body to plain text before showing the item.
        /// </summary>
        internal static void NewSms(string sTag)
        {
            if (string.IsNullOrEmpty(sTag) || OMClientAddin_Globals.g_MapiSession == null)
            {
                return;
            }

            MailItem objMailItem = OMClientAddin_Globals.g_MapiSession.Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as MailItem;

            if (sTag.LastIndexOf("|") < 0)
            {
                objMailItem.To = "[SMS:" + sTag + "]";
            }
            else
            {
                string sTagName = sTag.Substring(0, sTag.LastIndexOf("|"));
                string sTagNumber = sTag.Substring(sTag.LastIndexOf("|") + 1);
                Recipient recipient = objMailItem.Recipients.Add(String.Format("{0} [SMS:{1}]", sTagName, sTagNumber));
                recipient.Type = (int)OlMailRecipientType.olTo;
                AddressEntry address = recipient.AddressEntry;
                address.Address = sTagNumber;
                address.Name = sTagName;
                address.Type = "SMS";
            }
            objMailItem.Recipients.ResolveAll();
            objMailItem.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain;
            objMailItem.Display(false);
        }

        /// <summary>
        /// Hands the last remembered selection to Voxing for playback and does nothing when none is
        /// stored.
        /// </summary>
        private void btnPlayVoiceMsg_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            if (m_objLastSelection != null)
            {
                Voxing.PlayMessage(null, m_objLastSelection);
            }
        }

        /// <summary>
        /// Called from FinishInitialization before OnStartup, so the Startup and Shutdown handlers
        /// are in place before those events fire.
        /// </summary>
        private void InternalStartup()
        {
            Startup += new System.EventHandler(ThisAddIn_Startup);
            Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        /// <summary>
        /// Creates the wrapper lists, wraps every main and item window Outlook opens from now on,
        /// and the windows that are already open.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // The lists are created before the events are hooked, because the handlers add to them
            // without a null check.
            g_lstOutlExplorers = new List<OutlookExplorerUI>();
            g_lstOutlInspectors = new List<OutlookInspectorUI>();

            // The collections are held in fields rather than locals so the COM objects carrying
            // the event subscriptions stay referenced while the add-in runs.
            m_oeOutlookExplorers = Application.Explorers;
            m_oeOutlookExplorers.NewExplorer += new ExplorersEvents_NewExplorerEventHandler(Explorers_NewExplorer);
            m_oiOutlookInspectors = Application.Inspectors;
            m_oiOutlookInspectors.NewInspector += new InspectorsEvents_NewInspectorEventHandler(Inspectors_NewInspector);

            // Windows that were already open before the hooks were attached get no event, so they
            // are wrapped here by calling the same handlers directly.
            foreach (Explorer explorer in m_oeOutlookExplorers)
            {
                Explorers_NewExplorer(explorer);
            }
            foreach (Inspector inspector in m_oiOutlookInspectors)
            {
                Inspectors_NewInspector(inspector);
            }
        }

        /// <summary>
        /// Detaches the wrappers of the windows still open, then releases the global parts.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // Each wrapper is detached before the list is cleared. Clearing alone would drop the
            // references without detaching anything.
            foreach (OutlookExplorerUI explorer in g_lstOutlExplorers)
            {
                explorer.Detach();
            }
            g_lstOutlExplorers.Clear();

            foreach (OutlookInspectorUI inspector in g_lstOutlInspectors)
            {
                inspector.Detach();
            }
            g_lstOutlInspectors.Clear();

            // Deinit global stuff in OMClientAddin_Globals.
            OMClientAddin_Globals.DeInitGlobalStuff();
        }

        #region Ribbon-Button-Manager

        /// <summary>
        /// Does nothing when the dummy form is absent. From another thread, Invoke runs the insert
        /// synchronously on the form's thread. The ref list then travels inside the object array,
        /// so only changes to the list object reach the caller; the insert methods only add to it
        /// and never reassign it.
        /// </summary>
        internal static void InsertFaxButtonString(ref List<string> arg_lstItems,
                                              string arg_sNumber, string arg_sName)
        {
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                if (OMClientAddin_Globals.g_frmDummy.InvokeRequired)
                {
                    OMClientAddin_Globals.g_frmDummy.Invoke(
                        new InsertButtonStringDelegate(ThreadSafeInsertFaxButtonString),
                        new object[]{arg_lstItems, arg_sNumber, arg_sName});
                }
                else
                {
                    ThreadSafeInsertFaxButtonString(ref arg_lstItems, arg_sNumber, arg_sName);
                }
            }
        }

        /// <summary>
        /// Same marshalling as InsertFaxButtonString, targeting the SMS insert.
        /// </summary>
        internal static void InsertSmsButtonString(ref List<string> arg_lstItems,
                                            string arg_sNumber, string arg_sName)
        {
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                if (OMClientAddin_Globals.g_frmDummy.InvokeRequired)
                {
                    OMClientAddin_Globals.g_frmDummy.Invoke(
                        new InsertButtonStringDelegate(ThreadSafeInsertSmsButtonString),
                        new object[] { arg_lstItems, arg_sNumber, arg_sName });
                }
                else
                {
                    ThreadSafeInsertSmsButtonString(ref arg_lstItems, arg_sNumber, arg_sName);
                }
            }
        }

        /// <summary>
        /// Adds nothing when the number is empty or the list is null. For the number "0123" and the
        /// name "Ann", the label is "Ann: 0123" and the tag is "Ann|0123". Without a name they are
        /// "0123" and "|0123". That is the same name|number form NewSms splits at the last '|'.
        /// </summary>
        internal static void ThreadSafeInsertSmsButtonString(ref List<string> arg_lstItems,
                                              string arg_sNumber, string arg_sName)
        {
            if (string.IsNullOrEmpty(arg_sNumber) || arg_lstItems == null)
            { return; }

            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose,
                  string.Format("Insert Toolbar-Button {0} {1}", arg_sNumber, arg_sName));

            string strLabel = string.Empty;
            string strTag = string.Empty;
            if (string.IsNullOrEmpty(arg_sName))
            {
                strLabel = arg_sNumber;
                strTag = "|" + arg_sNumber;
            }
            else
            {
                strLabel = arg_sName + ": " + arg_sNumber;
                strTag = arg_sName + "|" + arg_sNumber;
            }

            try
            {
                bool bAlreadyInList = false;
                // Both label and tag are escaped so that quotes, ampersands and angle brackets
                // cannot break the XML attribute they are placed in.
                string sEscapedLabel = System.Security.SecurityElement.Escape(strLabel);
                // A fresh GUID in the id keeps each button id unique, even for the same number
                // added twice in different lists.
                string sToInsert = string.Format(@"<button id=""smsbtnid{0}"" label=""{1}"" tag=""{2}"" onAction=""SmsButtonClicked"" />",
                                                 Guid.NewGuid().ToString(), sEscapedLabel,
                                                 System.Security.SecurityElement.Escape(strTag));

                // Duplicate test: a case-insensitive substring search for the escaped label across
                // every existing item. As a substring match, an item containing "Ann: 01234" also
                // counts as already holding "Ann: 0123".
                foreach (string sItem in arg_lstItems)
                {
                    if (!string.IsNullOrEmpty(sItem) && sItem.ToLower().Contains(sEscapedLabel.ToLower()))
                    { bAlreadyInList = true; }
                }

                if (!bAlreadyInList)
                {
                    arg_lstItems.Add(sToInsert);
                }
            }
            catch (System.Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception,
                    "Insert Toolbar Button:\n" + ex.Message +
                    "\n" + ex.InnerException + "\n" + ex.Source);
            }
        }

        /// <summary>
        /// Identical to the SMS version apart from the faxbtnid id prefix and the FaxButtonClicked
        /// callback name; changes to one usually belong in both.
        /// </summary>
        internal static void ThreadSafeInsertFaxButtonString(ref List<string> arg_lstItems,
                                              string arg_sNumber, string arg_sName)
        {
            if (string.IsNullOrEmpty(arg_sNumber) || arg_lstItems == null)
            { return; }

            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose,
                  string.Format("Insert Toolbar-Button {0} {1}", arg_sNumber, arg_sName));

            string strLabel = string.Empty;
            string strTag = string.Empty;
            if (string.IsNullOrEmpty(arg_sName))
            {
                strLabel = arg_sNumber;
                strTag = "|" + arg_sNumber;
            }
            else
            {
                strLabel = arg_sName + ": " + arg_sNumber;
                strTag = arg_sName + "|" + arg_sNumber;
            }

            try
            {
                bool bAlreadyInList = false;
                string sEscapedLabel = System.Security.SecurityElement.Escape(strLabel);
                string sToInsert = string.Format(@"<button id=""faxbtnid{0}"" label=""{1}"" tag=""{2}"" onAction=""FaxButtonClicked"" />",
                                                 Guid.NewGuid().ToString(), sEscapedLabel,
                                                 System.Security.SecurityElement.Escape(strTag));

                foreach (string sItem in arg_lstItems)
                {
                    if (!string.IsNullOrEmpty(sItem) && sItem.ToLower().Contains(sEscapedLabel.ToLower()))
                    { bAlreadyInList = true; }
                }

                if (!bAlreadyInList)
                {
                    arg_lstItems.Add(sToInsert);
                }
            }
            catch (System.Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception,
                    "Insert Toolbar Button:\n" + ex.Message +
                    "\n" + ex.InnerException + "\n" + ex.Source);
            }
        }
        #endregion

        /// <summary>
        /// Acts only while the dummy form exists. It passes the clicked button's Tag, in
        /// name|number form, to NewFax and ignores buttons with no Tag.
        /// </summary>
        internal static void Fax_Click(
            object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                Microsoft.Office.Tools.Ribbon.RibbonButton btnSender =
                                            sender as Microsoft.Office.Tools.Ribbon.RibbonButton;
                if (btnSender.Tag != null)
                {
                   NewFax(btnSender.Tag.ToString());
                }
            }
        }

        /// <summary>
        /// Same as Fax_Click, but opens an SMS item through NewSms.
        /// </summary>
        internal static void Sms_Click(
            object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                Microsoft.Office.Tools.Ribbon.RibbonButton btnSender =
                                            sender as Microsoft.Office.Tools.Ribbon.RibbonButton;
                if (btnSender.Tag != null)
                {
                    NewSms(btnSender.Tag.ToString());
                }
            }
        }
    }
}
