/*
 * Ties the add-in's own window wrappers to Outlook's lifetime. The Startup handler builds the
 * shared globals and two static wrapper lists, subscribes to new Explorer and Inspector windows,
 * and wraps the windows that are already open; the Shutdown handler detaches every wrapper and
 * tears the globals down. Inspector wrappers are made only for mail and contact items, leave the
 * list through their Close event and pass ribbon refresh requests through their InvalidateControl
 * event. Ribbon dropdown buttons carry a "name|number" tag, and clicking one opens a new mail item
 * addressed as FAX or SMS; the insert helpers move this work onto the thread that owns the dummy
 * form when needed.
 */
namespace BrareMex.Client.OutlookAddin.telriRio
{
    // VSTO wrapper klasse für AddIn
    using System;
    using System.Collections.Generic;
    using office = Microsoft.Office.Core;
    using outlook = Microsoft.Office.Interop.Outlook;


    /// <summary>
    /// Diese Klasse enthält die BrareMex Outlook-AddIn-Funkionalität.
    /// Neue Funktionen bitte in dieser Klasse einbauen.
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public partial class OMClientAddin
    {
        // variables
        private outlook.Explorers m_oeOutlookExplorers;
        /// <summary>
        /// Both collections are kept in fields rather than locals, so the objects that carry the
        /// NewExplorer and NewInspector subscriptions stay referenced after Startup returns.
        /// </summary>
        private outlook.Inspectors m_oiOutlookInspectors;
        /// <summary>
        /// These static lists stay null until ThisAddIn_Startup creates them, so the static helpers
        /// below that walk or change them must not run before Startup. The explorer list is also
        /// handed to each OutlookExplorerUI constructor.
        /// </summary>
        internal static List<OutlookExplorerUI> g_lstOutlExplorers;
        internal static List<OutlookInspectorUI> g_lstOutlInspectors;

        /// <summary>
        /// Read only by btnPlayVoiceMsg_Click, which plays it when it is not null.
        /// </summary>
        private object m_objLastSelection = null;

        // CommandBar vars
        private office.CommandBarButton m_btnNewFax = null;
        private office.CommandBarButton m_btnNewSms = null;
        private office.CommandBarButton m_btnPlayVoiceMsg = null;

        private bool bInitOk = false;
        #region wird von VSTO ggf. neu generiert (Visual Studio -> Projekt -> Erstellen -> BrareMex...
        //
        // Dieser Code wird von VSTO generiert. 
        //
        private void InternalStartup()
        {
            // FinishInitialization calls this before OnStartup, so both handlers are attached
            // before the Startup event fires.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        #endregion

        #region Intialize
        /// <summary>
        /// Starts the global parts, creates the wrapper lists, and wraps every main and item window
        /// Outlook opens from now on, and the windows that are already open.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // Runs first because the handlers called further down log failures through
            // OMClientAddin_Globals.g_log, and NewFax and NewSms use g_MapiSession.
            OMClientAddin_Globals.InitGlobalStuff(Application);

            // The lists must exist before the events are hooked and before the loops below,
            // because both handlers add to them.
            g_lstOutlExplorers = new List<OutlookExplorerUI>();
            g_lstOutlInspectors = new List<OutlookInspectorUI>();

            m_oeOutlookExplorers = Application.Explorers;
            m_oeOutlookExplorers.NewExplorer += new outlook.ExplorersEvents_NewExplorerEventHandler(Explorers_NewExplorer);
            m_oiOutlookInspectors = Application.Inspectors;
            m_oiOutlookInspectors.NewInspector += new outlook.InspectorsEvents_NewInspectorEventHandler(Inspectors_NewInspector);

            // Windows opened before the add-in loaded raise no New event, so each one is passed to
            // the same handler by hand. For inspectors, FindOutlookInspector keeps a window from
            // being wrapped twice if it is seen both here and through the event; the explorer
            // handler has no such check.
            foreach (outlook.Explorer explorer in m_oeOutlookExplorers)
            {
                Explorers_NewExplorer(explorer);
            }
            foreach (outlook.Inspector inspector in m_oiOutlookInspectors)
            {
                Inspectors_NewInspector(inspector);
            }
        }

        /// <summary>
        /// Detaches the wrappers of the windows still open, then releases the global parts.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // Each wrapper is detached first and the list is cleared afterwards, so the globals
            // are released only when no wrapper is still attached.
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

        /// <summary>
        /// Explorers.NewExplorer Event: Generiert die eigene
        /// Explorer-Klasse um den OM-DMS-Ribbon einzuhängen.
        /// </summary>
        /// <param name="arg_explorer"></param>
        private void Explorers_NewExplorer(global::Microsoft.Office.Interop.Outlook.Explorer arg_explorer)
        {
            // Any exception from building the wrapper is swallowed without logging, and that
            // explorer then stays unwrapped.
            try
            {
                // Explorer 
                g_lstOutlExplorers.Add(new OutlookExplorerUI(arg_explorer, g_lstOutlExplorers, true));
            }
            catch (Exception)
            {
                // Exception nicht behandeln
            }
        }

        //
        //  Inspectors Events
        //
        /// <summary>
        /// Inspectors.NewInspector Event: Die globale Wrapper-Klasse 
        /// wird fuer den neuen Wrapper erzeugt ...
        //  Nur für den Nachrichteninspektor
        /// </summary>
        /// <param name="arg_inspector"></param>
        private void Inspectors_NewInspector(outlook.Inspector arg_inspector)
        {
            try
            {
                // Only mail and contact items are wrapped; inspectors for any other item type are
                // ignored.
                if (arg_inspector.CurrentItem is outlook.ContactItem ||
                    arg_inspector.CurrentItem is outlook.MailItem)
                {
                    // wenn diese Inspector-Window noch nicht kapuusselt ist ...
                    OutlookInspectorUI existingInspectorUI = FindOutlookInspector(arg_inspector);
                    // Null means this Inspector object is not in g_lstOutlInspectors yet, so this
                    // is the only case that creates and registers a new wrapper.
                    if (existingInspectorUI == null)
                    {
                        // ... das neue OutlookInsptector-Object erzeugen ...
                        OutlookInspectorUI inspectorUI = new OutlookInspectorUI(arg_inspector);
                        // ... Event-Handler koppeln ...
                        inspectorUI.Close += new EventHandler(WrappedInspectorWindow_Close);
                        // Both handlers are static, so a wrapper is tracked only through
                        // g_lstOutlInspectors and its own events, not through this add-in
                        // instance.
                        inspectorUI.InvalidateControl += new EventHandler
                            <OutlookInspectorUI.InvalidateEventArgs>(WrappedInspectorWindow_InvalidateControl);

                        // ... und das neue Inspector Object in die Liste der kapuusselten Inspectoren eintragen ...
                        g_lstOutlInspectors.Add(inspectorUI);
                    }
                }
            }
            catch (Exception e)
            {
                // Verbindung zu Outlook noch nicht initialisiert
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Inspectors_NewInspector:\n" + e.Message + "\n" + e.InnerException + "\n" + e.Source);
                // On failure the exception is logged and nothing is added, so the window stays
                // unwrapped.
                return;
            }
        }

        /// <summary>
        /// OutlooInspektorUI.InvalidateEvent Event ausgelöst von InspectorClass.
        /// Zum Ribbon invalidaten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void WrappedInspectorWindow_InvalidateControl(object sender, OutlookInspectorUI.InvalidateEventArgs e)
        {
            // The sender must be an OutlookInspectorUI; any other sender throws
            // InvalidCastException here.
            OutlookInspectorUI ouiEventSender = (OutlookInspectorUI)sender;
            // Nothing happens until the wrapper's ribbon and its RibbonUI exist. A null ControlID
            // refreshes the whole ribbon, while a set ID refreshes only that control.
            if ((ouiEventSender.m_ribbon != null) && (ouiEventSender.m_ribbon.RibbonUI != null))
            {
                if (e.ControlID == null)
                    ouiEventSender.m_ribbon.RibbonUI.Invalidate();
                else
                    ouiEventSender.m_ribbon.RibbonUI.InvalidateControl(e.ControlID);
            }
        }

        /// <summary>
        /// OutlookInspectorUI.CloseEvnet Event: Der Inspektor wird 
        /// geschlossen und mit ihm auch, die Inspector-Wrapper-Klasse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void WrappedInspectorWindow_Close(object sender, EventArgs e)
        {
            // The wrapper is dropped from the list and both handlers are detached. Removing with a
            // new delegate works because delegates to the same static method compare equal.
            OutlookInspectorUI ouiEventSender = (OutlookInspectorUI)sender;
            g_lstOutlInspectors.Remove(ouiEventSender);
            ouiEventSender.InvalidateControl -= new EventHandler<OutlookInspectorUI.InvalidateEventArgs>(WrappedInspectorWindow_InvalidateControl);
            {
                ouiEventSender.Close -= new EventHandler(WrappedInspectorWindow_Close);
            }
            ouiEventSender = null;
        }

        private void Application_ViewContextMenuDisplay(office.CommandBar arg_CommandBar, outlook.View arg_View)
        {
        }

        private void Application_ShortcutContextMenuDisplay(office.CommandBar arg_CommandBar, outlook.OutlookBarShortcut arg_Shortcut)
        {
        }

        private void Application_FolderContextMenuDisplay(office.CommandBar arg_CommandBar, outlook.MAPIFolder arg_Folder)
        {
        }

        private void Application_StoreContextMenuDisplay(office.CommandBar arg_CommandBar, outlook.Store arg_Store)
        {
        }

        /// <summary>
        /// Parameter holds the fax tag; an empty value opens nothing.
        /// </summary>
        private void btnNewFax_Click(office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            string sNumber = Ctrl.Parameter;
            if (!string.IsNullOrEmpty(sNumber))
                NewFax(sNumber);
        }

        /// <summary>
        /// Builds and shows a new mail item addressed to a fax target. Empty or null tags return at
        /// once.
        /// </summary>
        internal static void NewFax(string sTag)
        {
            if (string.IsNullOrEmpty(sTag)) { return; }
            //Neue Nachricht erzeugen
            outlook.MailItem mailItem = OMClientAddin_Globals.g_MapiSession.Application.CreateItem(outlook.OlItemType.olMailItem) as outlook.MailItem;
            // A tag with no "|" is used whole as the number: "0301234" gives To = "[FAX:0301234]".
            if (sTag.LastIndexOf("|") < 0)
            {
                mailItem.To = "[FAX:" + sTag + "]";
            }
            else
            {
                // The split is at the last "|", so the name keeps any earlier "|". Example:
                // "Office|0301234" gives name "Office" and number "0301234", and the recipient
                // "Office [FAX:0301234]". The tag "|0301234" made by the insert helpers gives an
                // empty name and the recipient " [FAX:0301234]".
                string sTagName = sTag.Substring(0, sTag.LastIndexOf("|"));
                string sTagNumber = sTag.Substring(sTag.LastIndexOf("|") + 1);
                //Empfänger erzeugen

                outlook.Recipient recip = mailItem.Recipients.Add(sTagName + " [FAX:" + sTagNumber + "]");
                recip.Type = (int)outlook.OlMailRecipientType.olTo;
                // Das AddressEntry-Objekt vom Empfänger bereitstellen.
                outlook.AddressEntry entry = recip.AddressEntry;
                // The AddressEntry is filled with the bare number, the name and the type "FAX"
                // after the display string has been added.
                entry.Address = sTagNumber;
                entry.Name = sTagName;
                entry.Type = "FAX";
            }
            // Recipients are resolved before the item is shown; Display(false) opens it without
            // blocking.
            mailItem.Recipients.ResolveAll();
            mailItem.Display(false);
        }

        private void btnNewSms_Click(office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            string sNumber = Ctrl.Parameter;
            if (!string.IsNullOrEmpty(sNumber))
                NewSms(sNumber);
        }

        /// <summary>
        /// Same steps as NewFax, with "SMS" in place of "FAX" in both the display string and the
        /// AddressEntry type.
        /// </summary>
        internal static void NewSms(string sTag)
        {
            if (string.IsNullOrEmpty(sTag)) { return; }
            //Neue Nachricht erzeugen
            outlook.MailItem mailItem = OMClientAddin_Globals.g_MapiSession.Application.CreateItem(outlook.OlItemType.olMailItem) as outlook.MailItem;
            if (sTag.LastIndexOf("|") < 0)
            {
                mailItem.To = "[SMS:" + sTag + "]"; 
            }
            else
            {
                string sTagName = sTag.Substring(0, sTag.LastIndexOf("|"));
                string sTagNumber = sTag.Substring(sTag.LastIndexOf("|") + 1);
                //Empfänger erzeugen
                outlook.Recipient recip = mailItem.Recipients.Add(sTagName + " [SMS:" + sTagNumber + "]");
                recip.Type = (int)outlook.OlMailRecipientType.olTo;
                // Das AddressEntry-Objekt vom Empfänger bereitstellen.
                outlook.AddressEntry entry = recip.AddressEntry;
                entry.Address = sTagNumber;
                entry.Name = sTagName;
                entry.Type = "SMS"; 
            }
            mailItem.Recipients.ResolveAll();
            mailItem.Display(false);
        }

        /// <summary>
        /// Plays the remembered selection through Voxing.PlayMessage, passing null as the first
        /// argument.
        /// </summary>
        private void btnPlayVoiceMsg_Click(office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            if (m_objLastSelection != null)
            { 
                Voxing.PlayMessage(null, m_objLastSelection);
            }
        }
        #endregion Intialize

        #region Helper
        /// <summary>
        /// Sucht zu dem gelieferten Outlook-Window-Item
        /// nach dem global gepflegten passenden
        /// OutlookInspector-Item
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        internal static OutlookInspectorUI FindOutlookInspector(object window)
        {
            // window is typed object, so == compares references. A match needs the very Inspector
            // object that was stored when the wrapper was created.
            foreach (OutlookInspectorUI outInspectorUI in g_lstOutlInspectors)
            {
                if (outInspectorUI.Inspector == window)
                {
                    return outInspectorUI;
                }
            }
            return null;
        }

        /// <summary>
        /// Handle Invoke-Call.
        /// </summary>
        /// <param name="arg_lstItems"></param>
        internal delegate void InsertPopupButtonDelegate
            (ref List<Microsoft.Office.Tools.Ribbon.RibbonButton> arg_lstItems, string arg_sNumber, string arg_sName);

        /// <summary>
        /// If g_frmDummy is null, the call does nothing at all. Otherwise Invoke runs the worker
        /// synchronously on the thread that owns the form. The ref list goes through the object
        /// array, but since the worker only adds to it and never reassigns it, the caller still
        /// sees the added buttons.
        /// </summary>
        internal static void InsertPopupFaxButton(ref List<Microsoft.Office.Tools.Ribbon.RibbonButton> arg_lstItems, string arg_sNumber, string arg_sName)
        {
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                if (OMClientAddin_Globals.g_frmDummy.InvokeRequired)
                {
                    OMClientAddin_Globals.g_frmDummy.Invoke(new InsertPopupButtonDelegate(ThreadSafeInsertPopupFaxButton), new object[] { arg_lstItems, arg_sNumber, arg_sName });
                }
                else
                {
                    ThreadSafeInsertPopupFaxButton(ref arg_lstItems, arg_sNumber, arg_sName);
                }
            }
        }

        /// <summary>
        /// Same thread handling as InsertPopupFaxButton, but it hands off to the SMS worker.
        /// </summary>
        internal static void InsertPopupSmsButton(ref List<Microsoft.Office.Tools.Ribbon.RibbonButton> arg_lstItems, string arg_sNumber, string arg_sName)
        {
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                if (OMClientAddin_Globals.g_frmDummy.InvokeRequired)
                {
                    OMClientAddin_Globals.g_frmDummy.Invoke(new InsertPopupButtonDelegate(ThreadSafeInsertPopupSmsButton), new object[] { arg_lstItems, arg_sNumber, arg_sName });
                }
                else
                {
                    ThreadSafeInsertPopupSmsButton(ref arg_lstItems, arg_sNumber, arg_sName);
                }
            }
        }

        /// <summary>
        /// Eigentlicher Code fuer Aufruf bzw. Klick auf FAX-Menuepunkt im Dropdown.
        /// </summary>
        /// <param name="arg_lstItems"></param>
        /// <param name="arg_sNumber"></param>
        /// <param name="arg_sName"></param>
        internal static void ThreadSafeInsertPopupFaxButton(ref List<Microsoft.Office.Tools.Ribbon.RibbonButton> arg_lstItems, string arg_sNumber, string arg_sName)
        {
            // A missing number or list means no button. Example: number "0301234" with name
            // "Office" gives the label "Office: 0301234" and the tag "Office|0301234". With no
            // name, the label is "0301234" and the tag is "|0301234", so NewFax later gets an
            // empty name.
            if (!string.IsNullOrEmpty(arg_sNumber) && arg_lstItems != null)
            {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("Insert Toolbar-Button {0} {1}", arg_sNumber, arg_sName));
                string sLabelText = string.Empty;
                string sTagParam = string.Empty;
                if (string.IsNullOrEmpty(arg_sName))
                {
                    sLabelText = arg_sNumber;
                    sTagParam = "|" + arg_sNumber;
                }
                else
                {
                    sLabelText = arg_sName + ": " + arg_sNumber;
                    sTagParam = arg_sName + "|" + arg_sNumber;
                }
                try
                {
                    // Duplicates are found by label, ignoring case, across the whole list, and
                    // null entries are skipped. This stops the same name and number from being
                    // added twice.
                    bool bAlreadyInList = false;
                    foreach (Microsoft.Office.Tools.Ribbon.RibbonButton btn in arg_lstItems)
                    {
                        if (btn != null) // hier kann ggf. NULL rauskommen (debug-Warning!)
                        {
                            if (btn.Label.ToLower().CompareTo(sLabelText.ToLower()) == 0)
                                bAlreadyInList = true;
                        }
                    }

                    if (!(bAlreadyInList))
                    {
                        // The button gets its tag here, and Fax_Click later passes that tag to
                        // NewFax.
                        Microsoft.Office.Tools.Ribbon.RibbonButton newButton = Globals.Factory.GetRibbonFactory().CreateRibbonButton();
                        newButton.Label = sLabelText;
                        newButton.Tag = sTagParam;
                        newButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(Fax_Click);
                        arg_lstItems.Add(newButton);
                    }
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // Only COMException is caught and logged; any other exception reaches the
                    // caller, or Invoke when the call was marshalled.
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Insert Toolbar Button COM:\n" + e.Message + "\n" + e.InnerException + "\n" + e.Source);
                }
            }
        }

        /// <summary>
        /// Eigentlicher Code fuer Aufruf bzw. Klick auf SMS-Menuepunkt im Dropdown.
        /// </summary>
        /// <param name="arg_lstItems"></param>
        /// <param name="arg_sNumber"></param>
        /// <param name="arg_sName"></param>
        internal static void ThreadSafeInsertPopupSmsButton(ref List<Microsoft.Office.Tools.Ribbon.RibbonButton> arg_lstItems, string arg_sNumber, string arg_sName)
        {
            // Mirrors ThreadSafeInsertPopupFaxButton step by step, with the same label, tag and
            // duplicate rules, but wires the button to Sms_Click.
            if (!string.IsNullOrEmpty(arg_sNumber) && arg_lstItems != null)
            {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("Insert Toolbar-Button {0} {1}", arg_sNumber, arg_sName));
                string sLabelText = string.Empty;
                string sTagParam = string.Empty;
                if (string.IsNullOrEmpty(arg_sName))
                {
                    sLabelText = arg_sNumber;
                    sTagParam = "|" + arg_sNumber;
                }
                else
                {
                    sLabelText = arg_sName + ": " + arg_sNumber;
                    sTagParam = arg_sName + "|" + arg_sNumber;
                }
                try
                {
                    bool bAlreadyInList = false;
                    foreach (Microsoft.Office.Tools.Ribbon.RibbonButton btn in arg_lstItems)
                    {
                        if (btn != null) // hier kann ggf. NULL rauskommen (debug-Warning!)
                        {
                            if (btn.Label.ToLower().CompareTo(sLabelText.ToLower()) == 0)
                                bAlreadyInList = true;
                        }
                    }

                    if (!(bAlreadyInList))
                    {
                        Microsoft.Office.Tools.Ribbon.RibbonButton newButton = Globals.Factory.GetRibbonFactory().CreateRibbonButton();
                        newButton.Label = sLabelText;
                        newButton.Tag = sTagParam;
                        newButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(Sms_Click);
                        arg_lstItems.Add(newButton);
                    }
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Insert Toolbar Button COM:\n" + e.Message + "\n" + e.InnerException + "\n" + e.Source);
                }
            }
        }

        /// <summary>
        /// The sender is expected to be one of the RibbonButtons built above; its "name|number" tag
        /// is turned back into a recipient by NewFax.
        /// </summary>
        internal static void Fax_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            Microsoft.Office.Tools.Ribbon.RibbonButton btnSender = sender as Microsoft.Office.Tools.Ribbon.RibbonButton;
            if (btnSender.Tag != null)
            {
                NewFax(btnSender.Tag.ToString());
            }
        }

        /// <summary>
        /// The SMS counterpart of Fax_Click: it passes the button's tag to NewSms.
        /// </summary>
        internal static void Sms_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            Microsoft.Office.Tools.Ribbon.RibbonButton btnSender = sender as Microsoft.Office.Tools.Ribbon.RibbonButton;
            if (btnSender.Tag != null)
            {
                NewSms(btnSender.Tag.ToString());
            }
        }
        #endregion Helper
    }
}
