/*
 * Wraps one Outlook item window for the add-in: it keeps the window's item, follows item and
 * window events, and feeds the ribbon's fax and SMS menus. A background worker searches the item
 * for phone numbers, and its progress fills m_lstFaxItems and m_lstSmsItems. Each progress update
 * with a state invalidates the two menu controls. For a mail being written, recipient names with
 * configured fax or SMS prefixes or postfixes are rewritten into address form before names are
 * checked, and sending asks for confirmation when the SMS text needs too many parts. Attach starts
 * the search, and the window's Close unhooks events and calls Detach.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;

using NSpring.Logging;

using Outlook = Microsoft.Office.Interop.Outlook;
using OlkRibbon = Microsoft.Office.Core;


namespace BrareMex.Client.OutlookAddin.solbeTix
{
    internal partial class OutlookInspectorUI
    {
        #region Variables

        /// <summary>
        /// The window this wrapper follows. Its Close and PageChange handlers are removed again in
        /// OutlookWindow_Close.
        /// </summary>
        private Outlook.Inspector m_oiOutlookInspector;
        /// <summary>
        /// Item taken once at construction. FindNumbers always searches this object and the item
        /// event handlers are hooked to it, so a later change of the window's item is not followed.
        /// </summary>
        private object m_objCurrentItem;
        /// <summary>
        /// Set by Attach and cleared by Detach. It keeps the number search from starting twice
        /// while the window stays attached.
        /// </summary>
        private bool m_bAttached = false;

        /// <summary>
        /// Result of the voice message check made at construction. IsVoxMessage combines it with
        /// the settings and the new-mail flag.
        /// </summary>
        private bool m_bIsVoxMessage = false;
        /// <summary>
        /// Set at the end of each completed Mail_BeforeCheckNames pass. It is true when any
        /// recipient in that pass was recognised as fax or SMS, and it is read by IsFaxMessage and
        /// FaxOptions_Click.
        /// </summary>
        private bool m_bIsFaxMessage = false;
        /// <summary>
        /// Menu entries built from numbers found by the background search. FindNumbers clears them,
        /// bwFindNumbers_ProgressChanged fills them, and GetButtonCount sums both lists.
        /// </summary>
        internal List<string> m_lstFaxItems = new List<string>();
        internal List<string> m_lstSmsItems = new List<string>();

        /// <summary>
        /// Passed for the optional last argument of UserProperties.Add.
        /// </summary>
        object missing = Type.Missing;

        /// <summary>
        /// Searches the current item for numbers off the UI thread. It supports cancellation and
        /// reports progress, and the progress states carry the contacts whose numbers fill the
        /// menus.
        /// </summary>
        private OutlookBackgroundWorker m_bwFindNumbers;

        /// <summary>
        /// Same object as m_objCurrentItem when that is a mail, otherwise null. Mail_CheckSend and
        /// Mail_BeforeCheckNames check m_bIsMail before they use it.
        /// </summary>
        private Outlook.MailItem m_oMail;
        private bool m_bIsMail = false;
        /// <summary>
        /// True for a mail that has not been sent. It enables the recipient rewrite on "To" changes
        /// and the fax state. It also suppresses the vox state and the menu refresh on property
        /// changes.
        /// </summary>
        private bool m_bIsNewMail = false;
        /// <summary>
        /// Re-entry guard for Mail_BeforeCheckNames. That method writes To, CC and BCC, and writing
        /// To can raise PropertyChange, whose handler may call the method again.
        /// </summary>
        private bool m_bCheckingNamesAllready = false;
        /// <summary>
        /// Created on first use in FaxOptions_Click and reused afterwards. Control values left from
        /// an earlier opening therefore stay when a mail lacks the matching property.
        /// </summary>
        private frmFaxOptions m_dlgFaxOptions = null;
        /// <summary>
        /// Ribbon given through Attach(IRibbonUI). While it is null, invalidation requests go out
        /// through the InvalidateControl event instead.
        /// </summary>
        internal OlkRibbon.IRibbonUI m_ribbon;
        /// <summary>
        /// Taken when the wrapper is created. FaxOptions_Click writes it as the send time when a
        /// send-time property already exists but the dialog's later option is off.
        /// </summary>
        private DateTime dtDefaultOutlookTime = DateTime.Now;
        /// <summary>
        /// Recipient count seen at the last "To" change. A larger count means a recipient was
        /// added.
        /// </summary>
        private int m_iRcpCount;

        #endregion Variables

        /// <summary>
        /// Wraps the item window: takes its item, follows the item's and the window's events and
        /// prepares the number search, which Attach starts.
        /// </summary>
        internal OutlookInspectorUI(Outlook.Inspector arg_inspector)
        {
            m_oiOutlookInspector = arg_inspector;
            m_objCurrentItem = arg_inspector.CurrentItem;
            // The "as" cast yields null for items that are not mails, such as contacts, which
            // makes m_bIsMail false.
            m_oMail = m_objCurrentItem as Outlook.MailItem;
            m_bIsMail = (m_oMail != null);
            if (m_bIsMail)
            {
                // A mail that was neither sent nor received is being written.
                m_bIsNewMail = !m_oMail.Sent;
                // Baseline for itemEvents_PropertyChange. The rewrite there runs only when the
                // count grows past this value.
                m_iRcpCount = m_oMail.Recipients.Count;
            }
            m_bIsVoxMessage = Voxing.IsVoiceMessage(m_objCurrentItem);

            // One worker is created per window and set up before any RunWorkerAsync call. DoWork
            // runs the search, ProgressChanged takes the found contacts, and RunWorkerCompleted
            // refreshes the menus.
            m_bwFindNumbers = new OutlookBackgroundWorker();
            m_bwFindNumbers.WorkerSupportsCancellation = true;
            m_bwFindNumbers.WorkerReportsProgress = true;
            m_bwFindNumbers.DoWork += new DoWorkEventHandler(bwFindNumbers_DoWork);
            m_bwFindNumbers.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwFindNumbers_RunWorkerCompleted);
            m_bwFindNumbers.ProgressChanged += new ProgressChangedEventHandler(bwFindNumbers_ProgressChanged);

            // Items without the ItemEvents_10_Event interface get no item handlers. For them,
            // Attach comes from PageChange or from an outside call.
            Outlook.ItemEvents_10_Event itemEvents = m_objCurrentItem as Outlook.ItemEvents_10_Event;
            if (itemEvents != null)
            {
                itemEvents.Send += new Outlook.ItemEvents_10_SendEventHandler(itemEvents_Send);
                itemEvents.BeforeCheckNames += new Outlook.ItemEvents_10_BeforeCheckNamesEventHandler(itemEvents_BeforeCheckNames);
                itemEvents.PropertyChange += new Outlook.ItemEvents_10_PropertyChangeEventHandler(itemEvents_PropertyChange);
                itemEvents.Open += new Outlook.ItemEvents_10_OpenEventHandler(itemEvents_Open);
            }
            ((Outlook.InspectorEvents_10_Event)m_oiOutlookInspector).Close += new Outlook.InspectorEvents_10_CloseEventHandler(OutlookWindow_Close);
            // Every page change calls Attach. After the first call, the m_bAttached guard makes
            // these calls return at once.
            m_oiOutlookInspector.PageChange += new Outlook.InspectorEvents_10_PageChangeEventHandler(OutlookWindow_PageChange);
        }

        #region Events

        /// <summary>
        /// Raised at the end of OutlookWindow_Close, after Detach has run.
        /// </summary>
        public event EventHandler Close;

        /// <summary>
        /// Carries the id of a ribbon control to refresh when this wrapper holds no ribbon object.
        /// </summary>
        public class InvalidateEventArgs : EventArgs
        {
            private string m_ControlID;
            public InvalidateEventArgs(string controlID)
            {
                m_ControlID = controlID;
            }
            public string ControlID
            {
                get { return m_ControlID; }
            }
        }

        /// <summary>
        /// Raised instead of a direct ribbon call while m_ribbon is null. The handler receives the
        /// control id.
        /// </summary>
        public event EventHandler<InvalidateEventArgs> InvalidateControl;

        /// <summary>
        /// Send handler. Mail_CheckSend returns false only for an SMS text that needs more parts
        /// than the SmsMaxParts setting allows. The user then chooses: No, the default button,
        /// cancels the send, and Yes lets it go. An exception in the check or in the message box
        /// leaves Cancel untouched, so the send goes on.
        /// </summary>
        private void itemEvents_Send(ref bool Cancel)
        {
            try
            {
                if (!Mail_CheckSend())
                {
                    DialogResult Result = MessageBox.Show(
                                OMClientAddin_Resources.ResourceManager.GetString("MaxSmsPartsMsg"),
                                OMClientAddin_Resources.ResourceManager.GetString("MaxSmsPartsCpt"),
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2);

                    if (Result == DialogResult.No)
                    {
                        Cancel = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the recipient rewrite before Outlook resolves the names. Cancel is never set, so
        /// name checking always continues.
        /// </summary>
        private void itemEvents_BeforeCheckNames(ref bool Cancel)
        {
            Mail_BeforeCheckNames();
        }

        /// <summary>
        /// The first page change attaches the wrapper and so starts the search. Exceptions end
        /// inside this handler.
        /// </summary>
        private void OutlookWindow_PageChange(ref string ActivePageName)
        {
            try
            {
                Attach();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs two independent steps, each with its own error handling. The first reacts to "To"
        /// changes of a mail being written. The second refreshes the fax and SMS menus for items
        /// that are not new mails, whatever property changed.
        /// </summary>
        private void itemEvents_PropertyChange(string arg_sName)
        {
            try
            {
                switch (arg_sName)
                {
                    case "To":
                        string sSubject = m_oMail.Subject;

                        // The rewrite runs only when a recipient was added and the mail already
                        // has content. Example: the count goes from 1 to 2 while subject and body
                        // are blank and there are no attachments. Nothing runs, but the baseline
                        // below still moves to 2.
                        if (this.m_bIsNewMail && (m_oMail.Recipients.Count > m_iRcpCount))
                        {
                            if ((m_oMail.Attachments.Count > 0) || !String.IsNullOrWhiteSpace(m_oMail.Subject) || !String.IsNullOrWhiteSpace(m_oMail.Body))
                            {
                                Mail_BeforeCheckNames();
                            }
                        }

                        // Updated on every "To" change, removals included, so later additions are
                        // compared against the current count.
                        m_iRcpCount = m_oMail.Recipients.Count;
                        break;
                    case "CC":
                    case "BCC":
                    default:
                        break;
                }
            }
            catch (COMException eCOM)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange COM\n" + eCOM.Message + "\n" + eCOM.InnerException + "\n" + eCOM.Source);
            }
            catch (Exception eEx)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange\n" + eEx.Message + "\n" + eEx.Source);
            }

            try
            {
                if (!this.m_bIsNewMail)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Verbose, String.Format("Outlook Inspector PropertyChanged({0}) -> reload Ribbon", arg_sName));
                    this.RaiseInvalidateControl("mnuFaxClient");
                    this.RaiseInvalidateControl("mnuSmsClient");
                }
            }
            catch (COMException eCOM)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange COM\n" + eCOM.Message + "\n" + eCOM.InnerException + "\n" + eCOM.Source);
            }
            catch (Exception eEx)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange\n" + eEx.Message + "\n" + eEx.Source);
            }
        }
        /// <summary>
        /// Opening the item also attaches. Whichever of Open and PageChange comes first starts the
        /// search, and the later one returns at the guard.
        /// </summary>
        private void itemEvents_Open(ref bool Cancel)
        {
            try
            {
                Attach();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The window closes: its events are no longer followed, the wrapper detaches and tells
        /// its owner through Close.
        /// </summary>
        private void OutlookWindow_Close()
        {
            // A newly created delegate can be removed because delegates compare equal by target
            // and method. These removals mirror the subscriptions made in the constructor.
            Outlook.ItemEvents_10_Event itemEvents = m_objCurrentItem as Outlook.ItemEvents_10_Event;
            if (itemEvents != null)
            {
                itemEvents.Send -= new Outlook.ItemEvents_10_SendEventHandler(itemEvents_Send);
                itemEvents.BeforeCheckNames -= new Outlook.ItemEvents_10_BeforeCheckNamesEventHandler(itemEvents_BeforeCheckNames);
                itemEvents.PropertyChange -= new Outlook.ItemEvents_10_PropertyChangeEventHandler(itemEvents_PropertyChange);
                itemEvents.Open -= new Outlook.ItemEvents_10_OpenEventHandler(itemEvents_Open);
            }
            ((Outlook.InspectorEvents_10_Event)m_oiOutlookInspector).Close -= new Outlook.InspectorEvents_10_CloseEventHandler(OutlookWindow_Close);
            m_oiOutlookInspector.PageChange -= new Outlook.InspectorEvents_10_PageChangeEventHandler(OutlookWindow_PageChange);
            // Detach runs before Close is raised, so the worker is already asked to cancel when
            // the owner reacts.
            Detach();
            if (Close != null)
                Close(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ribbon updates are marshalled to the thread of the global dummy form. When that form
        /// does not exist, no refresh happens at all.
        /// </summary>
        private void RaiseInvalidateControl(string controlID)
        {
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                if (OMClientAddin_Globals.g_frmDummy.InvokeRequired)
                {
                    // Invoke blocks the calling thread until the refresh has run on the form's
                    // thread.
                    OMClientAddin_Globals.g_frmDummy.Invoke(new ThreadSafeRaiseInvalidateDelegate(ThreadSafeRaiseInvalidateControl), controlID);
                }
                else
                {
                    ThreadSafeRaiseInvalidateControl(controlID);
                }
            }
        }

        internal delegate void ThreadSafeRaiseInvalidateDelegate(string controlID);
        /// <summary>
        /// With a ribbon, the control is invalidated directly and an empty id is skipped. Without
        /// one, the request goes to the InvalidateControl subscribers, empty id included.
        /// </summary>
        private void ThreadSafeRaiseInvalidateControl(string controlID)
        {
            var rib1 = Globals.Ribbons;

            if (m_ribbon != null)
            {
                if (!String.IsNullOrEmpty(controlID))
                {
                    m_ribbon.InvalidateControl(controlID);
                }
            }
            else
            {
                if (InvalidateControl != null)
                    InvalidateControl(this, new InvalidateEventArgs(controlID));
            }
        }

        /// <summary>
        /// Handles progress states by type. A contact item calls the SMS insert for three numbers
        /// and the fax insert for three. An Exchange user gives only its mobile number. Any
        /// non-null state, a CallButtonDesc included, then refreshes both menus.
        /// </summary>
        private void bwFindNumbers_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                if (e.UserState is CallButtonDesc)
                {
                    CallButtonDesc desc = (CallButtonDesc)e.UserState;
                }
                else if (e.UserState is Outlook.ContactItem)
                {
                    Outlook.ContactItem Contact = (Outlook.ContactItem)e.UserState;
                    // Each entry label is the contact's full name, " - " and a localized label for
                    // the kind of number.
                    string sContactName = Contact.FullName + " - ";

                    OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, Contact.MobileTelephoneNumber, sContactName + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
                    OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, Contact.PagerNumber, sContactName + OMClientAddin_Resources.ResourceManager.GetString("Pager"));
                    OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, Contact.RadioTelephoneNumber, sContactName + OMClientAddin_Resources.ResourceManager.GetString("Radio"));

                    OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, Contact.BusinessFaxNumber, sContactName + OMClientAddin_Resources.ResourceManager.GetString("Business"));
                    OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, Contact.HomeFaxNumber, sContactName + OMClientAddin_Resources.ResourceManager.GetString("Home"));
                    OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, Contact.OtherFaxNumber, sContactName + OMClientAddin_Resources.ResourceManager.GetString("Other"));

                    // The contact arrived through the progress state and is released here once its
                    // numbers are read. It must not be used after this point.
                    if (Contact != null)
                    {
                        if (Marshal.IsComObject(Contact)) Marshal.ReleaseComObject(Contact);
                        Contact = null;
                    }
                }
                else if (e.UserState is Outlook.ExchangeUser)
                {
                    // Exchange users supply only a mobile number and are not released in this
                    // handler.
                    Outlook.ExchangeUser Contact = (Outlook.ExchangeUser)e.UserState;
                    string sContactName = Contact.Name + " - ";

                    OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, Contact.MobileTelephoneNumber, sContactName + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
                }

                try
                {
                    this.RaiseInvalidateControl("mnuFaxClient");
                    this.RaiseInvalidateControl("mnuSmsClient");
                }
                catch (COMException eCOM)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddCallButtons COM\n" + eCOM.Message + "\n" + eCOM.InnerException + "\n" + eCOM.Source);
                }
                catch (System.Exception eEx)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddCallButton\n" + eEx.Message + "\n" + eEx.Source, "OmClientAddin Inspector ProgressChanged Exception");
                }
            }
        }

        /// <summary>
        /// Refreshes the menus once more when the search ends, also after a cancellation or an
        /// error. e.Result is not read.
        /// </summary>
        private void bwFindNumbers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                this.RaiseInvalidateControl("mnuFaxClient");
                this.RaiseInvalidateControl("mnuSmsClient");
            }
            catch (COMException eCOM)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddButtons finished COM\n" + eCOM.Message + "\n" + eCOM.InnerException + "\n" + eCOM.Source);
            }
            catch (System.Exception eEx)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddButtons finished\n" + eEx.Message + "\n" + eEx.Source);
            }
        }

        /// <summary>
        /// Runs on the worker thread. InspectThis receives the RunWorkerAsync argument, which
        /// FindNumbers sets to m_objCurrentItem, and the value it returns becomes e.Result.
        /// </summary>
        private void bwFindNumbers_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            OutlookBackgroundWorker worker = sender as OutlookBackgroundWorker;

            // Assign the result of the computation
            // to the Result property of the DoWorkEventArgs
            // object. This is will be available to the
            // RunWorkerCompleted eventhandler.
            e.Result = InspectThis(e.Argument, worker, e);
        }

        /// <summary>
        /// Returns 1 for a null item and 0 otherwise, including after a cancellation. When a
        /// cancellation is pending at entry, the search is skipped and e.Cancel marks the run as
        /// cancelled. Only COM errors are caught here. Other exceptions leave DoWork and reach
        /// RunWorkerCompleted as its error.
        /// </summary>
        private long InspectThis(object item, OutlookBackgroundWorker worker, DoWorkEventArgs e)
        {
            if (item == null)
            {
                return 1;
            }
            OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector InspectThis()");
            long lRet = 0;

            // Abort the operation if the user has canceled.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                try
                {
                    // The number length bounds come from the settings. The worker is passed in,
                    // and its ProgressChanged events are what fill the fax and SMS lists.
                    OMClientAddin_Globals.FindNumbersInOutlookItem(worker,
                                                                   item,
                                                                   OMClientAddin_Globals.g_Settings.NumbersMinLen,
                                                                   OMClientAddin_Globals.g_Settings.NumbersMaxLen);
                }
                catch (COMException eCOM)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector InspectThis COM\n" + eCOM.Message + "\n" + eCOM.InnerException + "\n" + eCOM.Source);
                }
            }
            return lRet;
        }

        #endregion Events

        #region Properties

        internal Outlook.Inspector Inspector
        {
            get
            {
                return m_oiOutlookInspector;
            }
        }

        /// <summary>
        /// Fixed at construction, so it matches the item this wrapper searches and rewrites.
        /// </summary>
        internal object CurrentItem
        {
            get
            {
                return m_objCurrentItem;
            }
        }

        internal bool Attached
        {
            get
            {
                return m_bAttached;
            }
        }

        /// <summary>
        /// True only when three things hold: the item was seen as a voice message at construction,
        /// a VoxNumber is set in the settings, and the item is not a mail being written. A failure
        /// while reading the settings gives false.
        /// </summary>
        internal bool IsVoxMessage
        {
            get
            {
                try
                {
                    if (m_bIsVoxMessage && !String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) && !m_bIsNewMail)
                        return true;
                    else
                        return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True only after a completed rewrite pass found a fax or SMS recipient, and only for a
        /// mail being written.
        /// </summary>
        internal bool IsFaxMessage
        {
            get
            {
                try
                {
                    if (m_bIsFaxMessage && this.m_bIsNewMail)
                        return true;
                    else
                        return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears the old fax and SMS entries and restarts the number search for the current item,
        /// unless the previous search is still running. The menus are refreshed first, so stale
        /// entries disappear before new ones arrive.
        /// </summary>
        internal void FindNumbers()
        {
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector CurrentItemChanged");
            m_lstFaxItems.Clear();
            m_lstSmsItems.Clear();

            // Stop the async operation.
            if (m_objCurrentItem != null)
            {
                // CancelAsync only asks for a stop. While the worker is still running, no new
                // search starts.
                m_bwFindNumbers.CancelAsync();
                RaiseInvalidateControl("mnuFaxClient");
                RaiseInvalidateControl("mnuSmsClient");
                if (!m_bwFindNumbers.IsBusy)
                    m_bwFindNumbers.RunWorkerAsync(m_objCurrentItem);
            }
        }

        /// <summary>
        /// Runs once per window, when the item opens or a page is shown: starts the number search.
        /// For mail the search starts only while automatic search is on; contacts are always
        /// searched.
        /// </summary>
        internal void Attach()
        {
            // Repeated calls from Open or PageChange return here, so the search starts at most
            // once per attach.
            if (m_bAttached)
                return;

            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Attach()");
            m_bAttached = true;

            // When NoAutoFindEmailInspector skips the search for a mail, the window still counts
            // as attached. Later Open or PageChange events therefore do not start the search
            // either.
            if (!m_bIsMail || !OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector)
            {
                FindNumbers();
            }
        }

        /// <summary>
        /// Stores the ribbon even when the wrapper is already attached, so later invalidations go
        /// to it directly. The search itself starts only on the first attach.
        /// </summary>
        internal void Attach(OlkRibbon.IRibbonUI rib)
        {
            m_ribbon = rib;
            this.Attach();
        }

        /// <summary>
        /// Total entries in both menus. Right after FindNumbers it is 0 until progress arrives.
        /// </summary>
        internal long GetButtonCount()
        {
            return (m_lstFaxItems.Count + m_lstSmsItems.Count);
        }

        /// <summary>
        /// Returns false only when an SMS recipient is found and the subject plus body need more
        /// 160-character parts than SmsMaxParts. It passes mails without recipients, mails with
        /// both address extensions off, and settings with no part limit. A recipient whose number
        /// is not SMS lets the loop go on to the next one.
        /// </summary>
        private bool Mail_CheckSend()
        {
            if (!m_bIsMail)
                return true;

            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Mail_CheckSend start");
            Outlook.Recipients oRecipients = m_oMail.Recipients;

            if (oRecipients == null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_CheckSend: there are no recipients");
                return true;
            }
            else if (oRecipients.Count < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_CheckSend: there are no recipients");
                return true;
            }
            else if (!OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled && !OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_CheckSend: AddressExtension not enabled in settings");
                return true;
            }
            else if (OMClientAddin_Globals.g_Settings.SmsMaxParts < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_CheckSend: MaxSmsParts unknown");
                return true;
            }

            bool bIsSms = false;

            foreach (Outlook.Recipient rcpt in oRecipients)
            {
                try
                {
                    // A recipient without an address keeps an empty name and an empty address, so
                    // no prefix or postfix can match it.
                    Outlook.AddressEntry AddrEntry = null;
                    string sName = "";
                    string sAddress = "";

                    if (rcpt.Address != null)
                    {
                        AddrEntry = rcpt.AddressEntry;
                        sName = AddrEntry.Name;
                        sAddress = AddrEntry.Address;

                        if (rcpt.Resolved)
                        {
                            string sDebugInfo = String.Format("{0}[{1}:{2}]", rcpt.Name, AddrEntry.Type, rcpt.Address);

                            // A resolved entry of type SMS marks the message as SMS. Other types
                            // leave the flag as it is, and the flag is not reset between
                            // recipients.
                            switch (AddrEntry.Type)
                            {
                                case "SMS":
                                    bIsSms = true;
                                    break;
                            }
                            // An address ending in the SMS postfix, when one is set, marks the
                            // recipient as SMS even when the entry type is not "SMS".
                            if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) && AddrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) == true)
                            {
                                bIsSms = true;
                            }
                        }
                    }

                    // Only SMS markers are checked here, since only SMS length is limited. Prefix
                    // and postfix match without regard to case. Example with SMS prefix "S" and
                    // postfix "@x": the name "S0170123@x" gives "0170123@x" after the prefix and
                    // "0170123" after the postfix.
                    if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix) &&
                         sName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.ToLower()))
                    {
                        sAddress = sName.Substring(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.Length);
                        sName = sAddress;

                        if (sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                        {
                            sAddress = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                            sName = sAddress;
                            bIsSms = true;
                        }
                    }
                    else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) && sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                    {
                        sAddress = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                        sName = sAddress;
                        bIsSms = true;
                    }
                    else if (sName.Contains(":") || sName.Contains("|"))
                    {
                        // A name such as "Office:0301234" or "Office|0301234" splits into a name
                        // and a number. With a single segment, name and address stay unchanged.
                        string[] segs = sName.Split(new char[] { ':', '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (segs.Length > 1)
                        {
                            sName = segs[0];
                            sAddress = segs[1];
                        }
                    }

                    // Addresses that contain "@" are mail addresses and are not measured.
                    if (!sAddress.Contains("@"))
                    {
                        if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled || OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                        {
                            List<string> lstNumbers = null;
                            // NumberGrab gets a minimum length of 1 and the configured maximum.
                            // Only its first hit is used, and more than one hit is only logged.
                            if (OMClient_Globals.NumberGrab(sAddress,
                                                        1,
                                                        OMClientAddin_Globals.g_Settings.NumbersMaxLen,
                                                        true,
                                                        out lstNumbers) > 0)
                            {
                                if (lstNumbers.Count > 1)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Warning,
                                        String.Format("OutlookInspector Mail_CheckSend: {0} are more than 1 phone number",
                                        sAddress));
                                }
                                sAddress = lstNumbers[0];
                                // Leaves only digits, "+", "i" and "I", so the start strings below
                                // are compared against a compact number.
                                sAddress = ReplaceNonNumeric(sAddress);

                                if (!bIsSms)
                                {
                                    // Without an explicit SMS marker, a number that starts with
                                    // any configured SMS start string counts as SMS. Example: with
                                    // the start "017", the number "0170123" is SMS.
                                    foreach (string sSmsStart in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
                                    {
                                        if (sAddress.StartsWith(sSmsStart))
                                        {
                                            bIsSms = true;
                                            break;
                                        }
                                    }
                                }

                                if (bIsSms)
                                {
                                    string sSubject = m_oMail.Subject;
                                    string sBody = m_oMail.Body;
                                    Int64 lSmsLength = 0;

                                    // Two extra characters are counted when the subject is not
                                    // empty. Subject and body lengths are then added.
                                    if (!String.IsNullOrEmpty(sSubject))
                                    {
                                        lSmsLength += 2;
                                    }

                                    // The length of the first SMS recipient decides the whole
                                    // message. The method returns on it, so later
                                    // recipients are never looked at.
                                    lSmsLength += sSubject.Length;
                                    lSmsLength += sBody.Length;

                                    OMClientAddin_Globals.g_log.Log(Level.Info,
                                        String.Format("OutlookInspector Mail_CheckSend: sms length is approximately {0} characters", lSmsLength));

                                    Int64 remainder = 0;

                                    // Worked values with 160-character parts and SmsMaxParts 2:
                                    // length 300 gives 1 part with remainder 140, allowed; 320
                                    // gives 2 with remainder 0, allowed; 330 gives 2 with
                                    // remainder 10, refused; 480 gives 3 with remainder 0, refused
                                    // by the last branch.
                                    Int64 iSmsCount = Math.DivRem(lSmsLength, 160, out remainder);
                                    if (iSmsCount < OMClientAddin_Globals.g_Settings.SmsMaxParts)
                                    {
                                        return true;
                                    }
                                    else if (iSmsCount == OMClientAddin_Globals.g_Settings.SmsMaxParts && remainder == 0)
                                    {
                                        return true;
                                    }
                                    else if (iSmsCount >= OMClientAddin_Globals.g_Settings.SmsMaxParts && remainder > 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        // This is reached only when the count exceeds
                                        // SmsMaxParts with no remainder, so the text needs more
                                        // parts than allowed.
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            // Reached when no recipient was measured as SMS. Exceptions are dropped per recipient,
            // so a recipient whose check fails counts as not SMS.
            return true;
        }

        /// <summary>
        /// Rebuilds To, CC and BCC as text, appending each recipient to the string for its type.
        /// Resolved entries keep a "Name[Type:Address]" form, names with fax or SMS markers become
        /// the configured address form, and other names stay as typed. The rebuilt strings are
        /// written back only when a fax or SMS recipient was seen and the version or cloud
        /// condition holds.
        /// </summary>
        private void Mail_BeforeCheckNames()
        {
            try
            {
                // Re-entry guard. The flag is reset at the end of the try block, or in the catch
                // when an exception ends the pass.
                if (!m_bIsMail || m_bCheckingNamesAllready)
                    return;

                // A missing own fax number is only logged, and the pass continues.
                if (String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FaxNumber))
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: User has no Faxaddress ");
                }

                OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Mail_BeforeCheckNames start");
                Outlook.Recipients oRecipients = m_oMail.Recipients;

                if (oRecipients == null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: there are no recipients");
                    return;
                }
                else if (oRecipients.Count < 1)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: there are no recipients");
                    return;
                }
                else if (!OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled && !OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_BeforeCheckNames: AddressExtension not enabled in settings");
                    return;
                }

                // Once set by any recipient, it stays true for the rest of the pass.
                bool bIsFax = false;

                // Set only after the early returns, so none of them can leave the guard set.
                m_bCheckingNamesAllready = true;

                string sTo, sCC, sBCC;

                sTo = m_oMail.To;
                sCC = m_oMail.CC;
                sBCC = m_oMail.BCC;

                string sNewTo, sNewCC, sNewBCC;
                // The rebuilt fields start with a space and collect entries that each end in ";",
                // for example " Name[SMTP:address];Office 0301234;".
                sNewTo = " ";
                sNewCC = " ";
                sNewBCC = " ";

                foreach (Outlook.Recipient rcpt in oRecipients)
                {
                    try
                    {
                        Outlook.AddressEntry AddrEntry = null;
                        string sName = null;
                        string sAddress = null;

                        if (rcpt.Address != null)
                        {
                            AddrEntry = rcpt.AddressEntry;
                            sName = AddrEntry.Name;
                            sAddress = AddrEntry.Address;

                            if (rcpt.Resolved)
                            {
                                // Default kept form for resolved entries. The cases below may
                                // replace it with the display name or clear it.
                                string sTempAddress = String.Format("{0}[{1}:{2}]", rcpt.Name, AddrEntry.Type, rcpt.Address);
                                OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: check resolved recipient '{0}'", sTempAddress));

                                switch (AddrEntry.Type)
                                {
                                    case "SMTP": //Internet Zieladresse
                                        break;

                                    case "FAX":
                                    case "SMS":
                                        bIsFax = true;
                                        break;

                                    // With AddrExtEXAddr2Name set, Exchange entries are written
                                    // back by display name only.
                                    case "EX": //Exchange - Adressbuch
                                        if (OMClientAddin_Globals.g_Settings.AddrExtEXAddr2Name)
                                        {
                                            sTempAddress = rcpt.Name;
                                        }
                                        break;
                                }
                                // Resolved entries whose address ends in the fax or SMS postfix,
                                // where one is set, count as fax. This flag later allows the
                                // recipient fields to be rewritten.
                                if ((!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix) && AddrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix) == true)
                                 || (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) && AddrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) == true))
                                {
                                    bIsFax = true;
                                }

                                // In cloud mode, FAX and SMS entries are not kept as they are. The
                                // display name becomes the name, and the address becomes the part
                                // after the last "@", or the whole address when there is none.
                                // Clearing sTempAddress sends them on to the number handling
                                // below. Example: "x@0301234" gives "0301234".
                                if (bIsFax && OMClientAddin_Globals.g_Settings.AddrExtInTheCloud)
                                {
                                    switch (AddrEntry.Type)
                                    {
                                        case "EX":
                                            break;

                                        case "FAX":
                                        case "SMS":
                                            sName = rcpt.Name;
                                            if (rcpt.Address.Contains("@"))
                                            {
                                                sAddress = rcpt.Address.Substring(rcpt.Address.LastIndexOf('@') + 1);
                                            }
                                            else
                                            {
                                                sAddress = rcpt.Address;
                                            }
                                            sTempAddress = null;
                                            break;
                                    }
                                }
                                // A resolved entry with a kept form is appended to the field for
                                // its type, and the loop moves on.
                                if (!String.IsNullOrEmpty(sTempAddress))
                                {
                                    switch (rcpt.Type)
                                    {
                                        case (int)Outlook.OlMailRecipientType.olCC:
                                            sNewCC += sTempAddress + ";";
                                            break;

                                        case (int)Outlook.OlMailRecipientType.olBCC:
                                            sNewBCC += sTempAddress + ";";
                                            break;

                                        case (int)Outlook.OlMailRecipientType.olTo:
                                        default:
                                            sNewTo += sTempAddress + ";";
                                            break;
                                    }
                                    OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sTempAddress));
                                    continue;
                                }
                                else if (!OMClientAddin_Globals.g_Settings.AddrExtInTheCloud || !bIsFax)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // Unresolved recipients that have an address continue with the
                                // address entry's name and address. The formatted text here is
                                // only logged.
                                string sTempAddress = String.Format("<{0}>{1}", sName, sAddress);
                                OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: check unresolved recipient '{0}'", sTempAddress));
                            }
                        }
                        else
                        {
                            // Without an address, the typed name serves as both the name and the
                            // address.
                            sName = rcpt.Name;
                            sAddress = rcpt.Name;

                            string sTempAddress = String.Format("<{0}>{1}", sName, sAddress);
                            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: check unresolved recipient '{0}'", sTempAddress));
                        }

                        // Text already in "Name [Type:Address]" form, as this method or
                        // AddPhoneNumber produce in cloud mode, passes through unchanged. Example:
                        // "Office [SMTP:0301234@gw]" matches, while "0301234" does not.
                        Regex rx = new Regex(@".*\[.+:.+\]");
                        if (rx.IsMatch(sAddress))
                        {
                            switch (rcpt.Type)
                            {
                                case (int)Outlook.OlMailRecipientType.olCC:
                                    sNewCC += sAddress + ";";
                                    break;

                                case (int)Outlook.OlMailRecipientType.olBCC:
                                    sNewBCC += sAddress + ";";
                                    break;

                                case (int)Outlook.OlMailRecipientType.olTo:
                                default:
                                    sNewTo += sAddress + ";";
                                    break;
                            }
                            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sAddress));
                            continue;
                        }

                        bool bIsSms = false;
                        bool bHadPostfix = false;

                        // The prefix checks run in a fixed order: fax prefix, SMS prefix, fax
                        // postfix, SMS postfix, then a ":" or "|" separator. The first match wins.
                        // A fax postfix sets bHadPostfix, which keeps the SMS start detection below
                        // from turning the number into SMS.
                        if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix) &&
                             sName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix.ToLower()))
                        {
                            // Example with fax prefix "F" and postfix "@fax": "F0301234@fax"
                            // becomes "0301234@fax", then "0301234", and bHadPostfix is set.
                            sAddress = sName.Substring(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix.Length);
                            sName = sAddress;
                            if (sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.ToLower()))
                            {
                                sAddress = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.Length);
                                sName = sAddress;
                                bHadPostfix = true;
                            }
                        }
                        else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix) &&
                                  sName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.ToLower()))
                        {
                            sAddress = sName.Substring(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.Length);
                            sName = sAddress;

                            if (sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                            {
                                sAddress = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                                sName = sAddress;
                                bIsSms = true;
                            }
                        }
                        else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix) &&
                                  sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.ToLower()))
                        {
                            sAddress = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.Length);
                            sName = sAddress;
                            bHadPostfix = true;
                        }
                        else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) &&
                                  sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                        {
                            sAddress = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                            sName = sAddress;
                            bIsSms = true;
                        }
                        else if (sName.Contains(":") || sName.Contains("|"))
                        {
                            // The first segment becomes the name and the second the address. Any
                            // further segments are ignored.
                            string[] segs = sName.Split(new char[] { ':', '|' }, StringSplitOptions.RemoveEmptyEntries);
                            if (segs.Length > 1)
                            {
                                sName = segs[0];
                                sAddress = segs[1];
                            }
                        }
                        else
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: {0} doesn't contain configured prefix or postfix", sName));
                        }

                        // Only text without "@" is treated as a possible number. Mail addresses go
                        // straight to AddNonPhoneNumber at the end of the loop body.
                        if (!sAddress.Contains("@"))
                        {
                            if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled || OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                            {
                                List<string> lstNumbers = null;
                                if (OMClient_Globals.NumberGrab(sAddress,
                                                            1,
                                                            OMClientAddin_Globals.g_Settings.NumbersMaxLen,
                                                            true,
                                                            out lstNumbers) > 0)
                                {
                                    if (lstNumbers.Count > 1)
                                    {
                                        OMClientAddin_Globals.g_log.Log(Level.Warning,
                                            String.Format("OutlookInspector Mail_BeforeCheckNames: {0} are more than 1 phone number",
                                            sAddress));
                                    }
                                    sAddress = lstNumbers[0];
                                    sAddress = ReplaceNonNumeric(sAddress);

                                    // A fax postfix or an SMS marker has already decided the kind.
                                    // Only when neither was seen do the SMS start strings decide.
                                    if (!bIsSms && !bHadPostfix)
                                    {
                                        foreach (string sSmsStart in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
                                        {
                                            if (sAddress.StartsWith(sSmsStart))
                                            {
                                                bIsSms = true;
                                                break;
                                            }
                                        }
                                    }
                                    // The extension for the chosen kind is used only when that
                                    // kind is enabled. Otherwise both stay empty and the recipient
                                    // is kept by name.
                                    string sAddrExtPrefix = string.Empty;
                                    string sAddrExtPostfix = string.Empty;
                                    if (bIsSms && OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled)
                                    {
                                        sAddrExtPostfix = OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix;
                                        sAddrExtPrefix = OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix;
                                    }
                                    else if (!bIsSms && OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                                    {
                                        sAddrExtPostfix = OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix;
                                        sAddrExtPrefix = OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix;
                                    }

                                    if (!String.IsNullOrEmpty(sAddrExtPostfix) || !String.IsNullOrEmpty(sAddrExtPrefix))
                                    {
                                        // A name with "<" before ">" is wrapped as a whole,
                                        // otherwise the cleaned number is. Example with an empty
                                        // SMS prefix and postfix "@sms": the number "0170123"
                                        // becomes "0170123@sms".
                                        if (sName.Contains("<") && sName.Contains(">") && sName.IndexOf("<") < sName.IndexOf(">"))
                                        {
                                            sAddress = string.Format("{0}{1}{2}", sAddrExtPrefix, sName, sAddrExtPostfix);
                                        }
                                        else
                                        {
                                            sAddress = string.Format("{0}{1}{2}", sAddrExtPrefix, sAddress, sAddrExtPostfix);
                                        }

                                        // A result with "@" is added as "Name address;", or as
                                        // "Name [SMTP:address];" in cloud mode when there is no
                                        // prefix. Results without "@" go through AddPhoneNumber,
                                        // which formats them the same way.
                                        if (sAddress.Contains("@"))
                                        {
                                            switch (rcpt.Type)
                                            {
                                                case (int)Outlook.OlMailRecipientType.olCC:
                                                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sAddrExtPrefix))
                                                        sNewCC += string.Format("{0} [SMTP:{1}];", sName.Trim(), sAddress);
                                                    else
                                                        sNewCC += string.Format("{0} {1};", sName.Trim(), sAddress);
                                                    break;

                                                case (int)Outlook.OlMailRecipientType.olBCC:
                                                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sAddrExtPrefix))
                                                        sNewBCC += string.Format("{0} [SMTP:{1}];", sName.Trim(), sAddress);
                                                    else
                                                        sNewBCC += string.Format("{0} {1};", sName.Trim(), sAddress);
                                                    break;

                                                case (int)Outlook.OlMailRecipientType.olTo:
                                                default:
                                                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sAddrExtPrefix))
                                                        sNewTo += string.Format("{0} [SMTP:{1}];", sName.Trim(), sAddress);
                                                    else
                                                        sNewTo += string.Format("{0} {1};", sName.Trim(), sAddress);
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            AddPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcpt, sName, sAddress, sAddrExtPrefix);
                                        }

                                        // Any recipient turned into a fax or SMS address marks the
                                        // message, which later allows the fields to be written
                                        // back.
                                        bIsFax = true;
                                        continue;
                                    }
                                    else
                                    {
                                        // A number whose kind has no enabled extension keeps its
                                        // name.
                                        AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcpt.Type, sName, sAddress);
                                        continue;
                                    }
                                }
                                else
                                {
                                    // No number was found in the text, so the recipient keeps its
                                    // name.
                                    AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcpt.Type, sName, sAddress);
                                    continue;
                                }
                            }
                        }
                        // Reached for addresses that contain "@". The recipient keeps its name.
                        AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcpt.Type, sName, sAddress);
                    }
                    catch (COMException eCOM)
                    {
                        // An error is logged and the loop continues with the next recipient.
                        // Nothing is appended for the recipient that failed.
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector Mail_BeforeCheckNames: COM:\n" + eCOM.Message + "\n" + eCOM.InnerException + "\n" + eCOM.Source);
                    }
                    catch (System.Exception eEx)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector Mail_BeforeCheckNames:\n" + eEx.Message + "\n" + eEx.Source);
                    }
                }

                //1.This last case hits Outlook 2010 with MailRouting and Outlook 2013 and Outlook 16 or any other case where a cloud-hosted instance is dection in the settings
                /*2.this case ensures that when it has a recipient or anything changes we do the address magic on the Mail
                 *because the TO/CC/BCC wouldn't change in some situations where the Addons somehow reads the old content of the mail*/
                if ((OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("14") ||
                     OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("15") ||
                     OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("16") ||
                     OMClientAddin_Globals.g_Settings.AddrExtInTheCloud) && bIsFax)
                {
                    // Writing is skipped when the rebuilt strings equal the ones written last, so
                    // repeated passes over an unchanged mail do not write or resolve again. BCC,
                    // CC and To are set first, and then all names are resolved.
                    if (m_sPrevNewBCC != sNewBCC || m_sPrevNewCC != sNewCC || m_sPrevNewTo != sNewTo)
                    {
                        m_oMail.BCC = m_sPrevNewBCC = sNewBCC;
                        m_oMail.CC = m_sPrevNewCC = sNewCC;
                        m_oMail.To = m_sPrevNewTo = sNewTo;
                        m_oMail.Recipients.ResolveAll();
                    }
                    else
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Info, "OutlookInspector Mail_BeforeCheckNames: no RecipientChange -> ignore checked names\n");
                    }
                }
                // Holds the result of this pass only. A pass that returns early or fails keeps the
                // previous value.
                m_bIsFaxMessage = bIsFax;
                m_bCheckingNamesAllready = false;
            }
            catch (Exception eEx)
            {
                // Reset here too, so a failed pass does not block later ones.
                m_bCheckingNamesAllready = false;
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector Mail_BeforeCheckNames\n" + eEx.Message + "\n" + eEx.Source);
            }
        }
        /// <summary>
        /// Strings last written back by Mail_BeforeCheckNames. They start as null and the rebuilt
        /// strings start with a space, so the first qualifying pass always writes.
        /// </summary>
        string m_sPrevNewTo = null;
        string m_sPrevNewCC = null;
        string m_sPrevNewBCC = null;


        /// <summary>
        /// Appends a number recipient to the field for its type. In cloud mode without a prefix the
        /// entry is "Name [SMTP:number];", otherwise "Name number;". For example, the name "Office
        /// " and the number "0301234" give "Office 0301234;". CC and BCC go to their own strings,
        /// and every other type goes to To.
        /// </summary>
        private static void AddPhoneNumber(ref string sNewTo, ref string sNewCC, ref string sNewBCC, Outlook.Recipient rcp, string sName, string sNumber, string sAddrExtPrefix)
        {
            switch (rcp.Type)
            {
                case (int)Outlook.OlMailRecipientType.olCC:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sAddrExtPrefix))
                        sNewCC += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewCC += string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;

                case (int)Outlook.OlMailRecipientType.olBCC:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sAddrExtPrefix))
                        sNewBCC += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewBCC += string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;

                case (int)Outlook.OlMailRecipientType.olTo:
                default:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sAddrExtPrefix))
                        sNewTo += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewTo += string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;
            }
            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sNumber));
        }

        /// <summary>
        /// Keeps digits, "+", "i" and "I" and drops everything else. For example, "+1 (555) 010-99"
        /// becomes "+155501099". Null or empty input gives an empty string.
        /// </summary>
        private string ReplaceNonNumeric(string sNumber)
        {
            if (String.IsNullOrEmpty(sNumber))
                return "";

            StringBuilder sNewNumber = new StringBuilder();
            Regex rx = new Regex(@"[\d\+iI]");

            foreach (char Zeichen in sNumber.ToCharArray())
            {
                if (rx.IsMatch(Zeichen.ToString()))
                {
                    sNewNumber.Append(Zeichen);
                }
            }
            return sNewNumber.ToString();
        }

        /// <summary>
        /// Appends the recipient by its name to the field for its type, with To for any other type.
        /// sNumber is used only in the log line.
        /// </summary>
        private void AddNonPhoneNumber(
            ref String sNewTo,
            ref String sNewCC,
            ref String sNewBCC,
            int rcpType,
            string sName,
            string sNumber)
        {
            switch (rcpType)
            {
                case (int)Outlook.OlMailRecipientType.olCC:
                    sNewCC += sName + ";";
                    break;
                case (int)Outlook.OlMailRecipientType.olBCC:
                    sNewBCC += sName + ";";
                    break;
                case (int)Outlook.OlMailRecipientType.olTo:
                default:
                    sNewTo += sName + ";";
                    break;
            }
            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: {0} is not a phone number", sNumber));
        }

        /// <summary>
        /// Shows the fax options for the current mail. If no fax recipient has been seen yet, a
        /// rewrite pass runs first. The dialog is filled from the mail's user properties. On OK,
        /// each option is written back as a user property and as a named string property, and then
        /// the mail is saved. Cancel writes nothing.
        /// </summary>
        internal void FaxOptions_Click()
        {
            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector FaxOptions_Click()"));

            if (!m_bIsFaxMessage)
                Mail_BeforeCheckNames();

            if (m_dlgFaxOptions == null)
            {
                m_dlgFaxOptions = new frmFaxOptions();
            }

            // Declared outside the try so the write-back below can tell an existing property from
            // a missing one.
            Outlook.UserProperty oCoverpageName = null;
            Outlook.UserProperty oCoverpageOff = null;
            Outlook.UserProperty oECMOff = null;
            Outlook.UserProperty oElectronicSignatureOff = null;
            Outlook.UserProperty oFaxPolling = null;
            Outlook.UserProperty oFileTransfer = null;
            Outlook.UserProperty oFullFeedback = null;
            Outlook.UserProperty oG3C = null;
            Outlook.UserProperty oLetterAttach = null;
            Outlook.UserProperty oLetterAttachOff = null;
            Outlook.UserProperty oLetterCoverpage = null;
            Outlook.UserProperty oLetterCoverpageOff = null;
            Outlook.UserProperty oIgnoreBodyText = null;
            Outlook.UserProperty oPrinterCopyOff = null;
            Outlook.UserProperty oResolution = null;
            Outlook.UserProperty oSendTime = null;
            Outlook.UserProperty oSignatureOff = null;

            try
            {
                // Find looks up each option by name. A missing option leaves its dialog control as
                // it was. An exception stops filling at that point, but the dialog is still shown.
                oCoverpageName = m_oMail.UserProperties.Find("FCoverpageName", true);
                if (oCoverpageName != null)
                {
                    m_dlgFaxOptions.cboCover.Text = oCoverpageName.Value.ToString();
                }

                oCoverpageOff = m_oMail.UserProperties.Find("FCoverpageOff", true);
                if (oCoverpageOff != null)
                {
                    m_dlgFaxOptions.chkNoCover.Checked = Convert.ToBoolean(oCoverpageOff.Value);
                }

                oECMOff = m_oMail.UserProperties.Find("FECMOff", true);
                if (oECMOff != null)
                {
                    m_dlgFaxOptions.chkNoECM.Checked = Convert.ToBoolean(oECMOff.Value);
                }

                oElectronicSignatureOff = m_oMail.UserProperties.Find("FElectronicSignatureOff", true);
                if (oElectronicSignatureOff != null)
                {
                    m_dlgFaxOptions.chkNoDigiSeal.Checked = Convert.ToBoolean(oElectronicSignatureOff.Value);
                }

                oFaxPolling = m_oMail.UserProperties.Find("FFaxPolling", true);
                if (oFaxPolling != null)
                {
                    m_dlgFaxOptions.chkFaxPoll.Checked = Convert.ToBoolean(oFaxPolling.Value);
                }

                oFileTransfer = m_oMail.UserProperties.Find("FFileTransfer", true);
                if (oFileTransfer != null)
                {
                    m_dlgFaxOptions.chkFileTransfer.Checked = Convert.ToBoolean(oFileTransfer.Value);
                }

                oFullFeedback = m_oMail.UserProperties.Find("FFullFeedback", true);
                if (oFullFeedback != null)
                {
                    m_dlgFaxOptions.chkFeedback.Checked = Convert.ToBoolean(oFullFeedback.Value);
                }

                oG3C = m_oMail.UserProperties.Find("FG3C", true);
                if (oG3C != null)
                {
                    m_dlgFaxOptions.chk64kbs.Checked = Convert.ToBoolean(oG3C.Value);
                }

                oLetterAttach = m_oMail.UserProperties.Find("FLetterAttach", true);
                if (oLetterAttach != null)
                {
                    m_dlgFaxOptions.cboLetterAtt.Text = oLetterAttach.Value.ToString();
                }

                oLetterAttachOff = m_oMail.UserProperties.Find("FLetterAttachOff", true);
                if (oLetterAttachOff != null)
                {
                    m_dlgFaxOptions.chkNoLetterAtt.Checked = Convert.ToBoolean(oLetterAttachOff.Value);
                }

                oLetterCoverpage = m_oMail.UserProperties.Find("FLetterCoverpage", true);
                if (oLetterCoverpage != null)
                {
                    m_dlgFaxOptions.cboLetterBody.Text = oLetterCoverpage.Value.ToString();
                }

                oLetterCoverpageOff = m_oMail.UserProperties.Find("FLetterCoverpageOff", true);
                if (oLetterCoverpageOff != null)
                {
                    m_dlgFaxOptions.chkNoLetterBody.Checked = Convert.ToBoolean(oLetterCoverpageOff.Value);
                }

                oIgnoreBodyText = m_oMail.UserProperties.Find("FIgnoreBodyText", true);
                if (oIgnoreBodyText != null)
                {
                    m_dlgFaxOptions.chkNoBody.Checked = Convert.ToBoolean(oIgnoreBodyText.Value);
                }

                oPrinterCopyOff = m_oMail.UserProperties.Find("FPrinterCopyOff", true);
                if (oPrinterCopyOff != null)
                {
                    m_dlgFaxOptions.chkNoPrintout.Checked = Convert.ToBoolean(oPrinterCopyOff.Value);
                }

                // The stored value is true for fine resolution and false for default resolution.
                oResolution = m_oMail.UserProperties.Find("FResolution", true);
                if (oResolution != null)
                {
                    if (Convert.ToBoolean(oResolution.Value))
                    {
                        m_dlgFaxOptions.optResFine.Checked = true;
                    }
                    else
                    {
                        m_dlgFaxOptions.optResDefault.Checked = true;
                    }
                }

                // Any stored send time selects the later option. The text uses the pattern "HH:mm
                // dd.MM.yyyy", the same pattern the write-back produces, so a stored time of 14:05
                // reads back as 14:05.
                oSendTime = m_oMail.UserProperties.Find("FSendTime", true);
                if (oSendTime != null)
                {
                    m_dlgFaxOptions.optSendTimeLater.Checked = true;
                    m_dlgFaxOptions.dtSendTimeLater.Value = DateTime.ParseExact(oSendTime.Value.ToString(), "HH:mm dd.MM.yyyy", new System.Globalization.DateTimeFormatInfo());
                }

                oSignatureOff = m_oMail.UserProperties.Find("FSignatureOff", true);
                if (oSignatureOff != null)
                {
                    m_dlgFaxOptions.chkNoSignature.Checked = Convert.ToBoolean(oSignatureOff.Value);
                }
            }
            catch (COMException eCOM)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill dialog COM:\n" + eCOM.Message + "\n" + eCOM.InnerException + "\n" + eCOM.Source);
            }
            catch (System.Exception eEx)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill dialog:\n" + eEx.Message + "\n" + eEx.Source);
            }

            if (m_dlgFaxOptions.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Each option follows the same rule. An existing property is always updated. A
                    // missing one is created only for non-empty text or a checked box. The named
                    // string property is written in both cases, with booleans as "True" or
                    // "False".
                    if (oCoverpageName != null)
                    {
                        oCoverpageName.Value = m_dlgFaxOptions.cboCover.Text;
                    }
                    else if (!String.IsNullOrEmpty(m_dlgFaxOptions.cboCover.Text))
                    {
                        // Passing false to Add creates the property on this item without adding it
                        // as a folder field.
                        oCoverpageName = m_oMail.UserProperties.Add("FCoverpageName", Outlook.OlUserPropertyType.olText, false, missing);
                        oCoverpageName.Value = m_dlgFaxOptions.cboCover.Text;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FCoverpageName", m_dlgFaxOptions.cboCover.Text);

                    if (oCoverpageOff != null)
                    {
                        oCoverpageOff.Value = m_dlgFaxOptions.chkNoCover.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoCover.Checked)
                    {
                        oCoverpageOff = m_oMail.UserProperties.Add("FCoverpageOff", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oCoverpageOff.Value = m_dlgFaxOptions.chkNoCover.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FCoverpageOff", m_dlgFaxOptions.chkNoCover.Checked.ToString());

                    if (oECMOff != null)
                    {
                        oECMOff.Value = m_dlgFaxOptions.chkNoECM.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoECM.Checked)
                    {
                        oECMOff = m_oMail.UserProperties.Add("FECMOff", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oECMOff.Value = m_dlgFaxOptions.chkNoECM.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FECMOff", m_dlgFaxOptions.chkNoECM.Checked.ToString());

                    if (oElectronicSignatureOff != null)
                    {
                        oElectronicSignatureOff.Value = m_dlgFaxOptions.chkNoDigiSeal.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoDigiSeal.Checked)
                    {
                        oElectronicSignatureOff = m_oMail.UserProperties.Add("FElectronicSignatureOff", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oElectronicSignatureOff.Value = m_dlgFaxOptions.chkNoDigiSeal.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FElectronicSignatureOff", m_dlgFaxOptions.chkNoDigiSeal.Checked.ToString());

                    if (oFaxPolling != null)
                    {
                        oFaxPolling.Value = m_dlgFaxOptions.chkFaxPoll.Checked;
                    }
                    else if (m_dlgFaxOptions.chkFaxPoll.Checked)
                    {
                        oFaxPolling = m_oMail.UserProperties.Add("FFaxPolling", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oFaxPolling.Value = m_dlgFaxOptions.chkFaxPoll.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFaxPolling", m_dlgFaxOptions.chkFaxPoll.Checked.ToString());

                    if (oFileTransfer != null)
                    {
                        oFileTransfer.Value = m_dlgFaxOptions.chkFileTransfer.Checked;
                    }
                    else if (m_dlgFaxOptions.chkFileTransfer.Checked)
                    {
                        oFileTransfer = m_oMail.UserProperties.Add("FFileTransfer", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oFileTransfer.Value = m_dlgFaxOptions.chkFileTransfer.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFileTransfer", m_dlgFaxOptions.chkFileTransfer.Checked.ToString());

                    if (oFullFeedback != null)
                    {
                        oFullFeedback.Value = m_dlgFaxOptions.chkFeedback.Checked;
                    }
                    else if (m_dlgFaxOptions.chkFeedback.Checked)
                    {
                        oFullFeedback = m_oMail.UserProperties.Add("FFullFeedback", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oFullFeedback.Value = m_dlgFaxOptions.chkFeedback.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFullFeedback", m_dlgFaxOptions.chkFeedback.Checked.ToString());

                    if (oG3C != null)
                    {
                        oG3C.Value = m_dlgFaxOptions.chk64kbs.Checked;
                    }
                    else if (m_dlgFaxOptions.chk64kbs.Checked)
                    {
                        oG3C = m_oMail.UserProperties.Add("FG3C", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oG3C.Value = m_dlgFaxOptions.chk64kbs.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FG3C", m_dlgFaxOptions.chk64kbs.Checked.ToString());

                    if (oLetterAttach != null)
                    {
                        oLetterAttach.Value = m_dlgFaxOptions.cboLetterAtt.Text;
                    }
                    else if (!String.IsNullOrEmpty(m_dlgFaxOptions.cboLetterAtt.Text))
                    {
                        oLetterAttach = m_oMail.UserProperties.Add("FLetterAttach", Outlook.OlUserPropertyType.olText, false, missing);
                        oLetterAttach.Value = m_dlgFaxOptions.cboLetterAtt.Text;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterAttach", m_dlgFaxOptions.cboLetterAtt.Text);

                    if (oLetterAttachOff != null)
                    {
                        oLetterAttachOff.Value = m_dlgFaxOptions.chkNoLetterAtt.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoLetterAtt.Checked)
                    {
                        oLetterAttachOff = m_oMail.UserProperties.Add("FLetterAttachOff", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oLetterAttachOff.Value = m_dlgFaxOptions.chkNoLetterAtt.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterAttachOff", m_dlgFaxOptions.chkNoLetterAtt.Checked.ToString());

                    if (oLetterCoverpage != null)
                    {
                        oLetterCoverpage.Value = m_dlgFaxOptions.cboLetterBody.Text;
                    }
                    else if (!String.IsNullOrEmpty(m_dlgFaxOptions.cboLetterBody.Text))
                    {
                        oLetterCoverpage = m_oMail.UserProperties.Add("FLetterCoverpage", Outlook.OlUserPropertyType.olText, false, missing);
                        oLetterCoverpage.Value = m_dlgFaxOptions.cboLetterBody.Text;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterCoverpage", m_dlgFaxOptions.cboLetterBody.Text);

                    if (oLetterCoverpageOff != null)
                    {
                        oLetterCoverpageOff.Value = m_dlgFaxOptions.chkNoLetterBody.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoLetterBody.Checked)
                    {
                        oLetterCoverpageOff = m_oMail.UserProperties.Add("FLetterCoverpageOff", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oLetterCoverpageOff.Value = m_dlgFaxOptions.chkNoLetterBody.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterCoverpageOff", m_dlgFaxOptions.chkNoLetterBody.Checked.ToString());

                    if (oIgnoreBodyText != null)
                    {
                        oIgnoreBodyText.Value = m_dlgFaxOptions.chkNoBody.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoBody.Checked)
                    {
                        oIgnoreBodyText = m_oMail.UserProperties.Add("FIgnoreBodyText", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oIgnoreBodyText.Value = m_dlgFaxOptions.chkNoBody.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FIgnoreBodyText", m_dlgFaxOptions.chkNoBody.Checked.ToString());

                    if (oPrinterCopyOff != null)
                    {
                        oPrinterCopyOff.Value = m_dlgFaxOptions.chkNoPrintout.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoPrintout.Checked)
                    {
                        oPrinterCopyOff = m_oMail.UserProperties.Add("FPrinterCopyOff", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oPrinterCopyOff.Value = m_dlgFaxOptions.chkNoPrintout.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FPrinterCopyOff", m_dlgFaxOptions.chkNoPrintout.Checked.ToString());

                    if (oResolution != null)
                    {
                        oResolution.Value = m_dlgFaxOptions.optResFine.Checked;
                    }
                    else if (m_dlgFaxOptions.optResFine.Checked)
                    {
                        oResolution = m_oMail.UserProperties.Add("FResolution", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oResolution.Value = m_dlgFaxOptions.optResFine.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FResolution", m_dlgFaxOptions.optResFine.Checked.ToString());

                    // Send time is the exception to the common rule. With no existing property and
                    // the later option off, nothing is written. With an existing property and the
                    // option off, the wrapper's creation time replaces the old value.
                    if (oSendTime != null)
                    {
                        if (m_dlgFaxOptions.optSendTimeLater.Checked)
                        {
                            oSendTime.Value = m_dlgFaxOptions.dtSendTimeLater.Value.ToString("HH:mm dd.MM.yyyy");
                            m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", m_dlgFaxOptions.dtSendTimeLater.Value.ToString("HH:mm dd.MM.yyyy"));
                        }
                        else
                        {
                            oSendTime.Value = dtDefaultOutlookTime.ToString("HH:mm dd.MM.yyyy");
                            m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", dtDefaultOutlookTime.ToString("HH:mm dd.MM.yyyy"));
                        }
                    }
                    else if (m_dlgFaxOptions.optSendTimeLater.Checked)
                    {
                        oSendTime = m_oMail.UserProperties.Add("FSendTime", Outlook.OlUserPropertyType.olText, false, missing);
                        oSendTime.Value = m_dlgFaxOptions.dtSendTimeLater.Value.ToString("HH:mm dd.MM.yyyy");
                        m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", m_dlgFaxOptions.dtSendTimeLater.Value.ToString("HH:mm dd.MM.yyyy"));
                    }

                    if (oSignatureOff != null)
                    {
                        oSignatureOff.Value = m_dlgFaxOptions.chkNoSignature.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoSignature.Checked)
                    {
                        oSignatureOff = m_oMail.UserProperties.Add("FSignatureOff", Outlook.OlUserPropertyType.olYesNo, false, missing);
                        oSignatureOff.Value = m_dlgFaxOptions.chkNoSignature.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSignatureOff", m_dlgFaxOptions.chkNoSignature.Checked.ToString());

                    // Save runs only when every write before it succeeded. An exception skips it
                    // and is logged.
                    m_oMail.Save();
                }
                catch (COMException eCOM)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill mail COM:\n" + eCOM.Message + "\n" + eCOM.InnerException + "\n" + eCOM.Source);
                }
                catch (System.Exception eEx)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill mail:\n" + eEx.Message + "\n" + eEx.Source);
                }
            }
        }

        /// <summary>
        /// Cancels the search and clears the attached flag, so a later Attach starts a new search.
        /// A second call returns at once. Event handlers stay hooked, and OutlookWindow_Close
        /// removes them.
        /// </summary>
        internal void Detach()
        {
            if (!m_bAttached)
                return;

            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Detach()");

            if (m_bwFindNumbers != null)
            {
                // CancelAsync only requests a stop. InspectThis checks that request before it
                // starts the search.
                m_bwFindNumbers.CancelAsync();
            }
            m_bAttached = false;
        }

        #endregion Methods
    }
}
