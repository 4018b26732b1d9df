/*
 * Connects one Outlook item window and the item it shows to the add-in's ribbon, number search and
 * SMS/fax addressing. The constructor takes the item, subscribes to item and window events and
 * prepares a background worker. Attach, reached from the item's Open event, a page change or a
 * ribbon passing itself in, starts that worker once to search the item for phone numbers. Each
 * progress report turns a found contact into SMS and fax buttons held in two lists, which FillMenu
 * later copies into ribbon menus, and each report and the completion refresh the ribbon. For mail
 * being written, BeforeCheckNames and added To recipients rebuild the To, CC and BCC lines with
 * the configured SMS or fax prefix and postfix, Send asks before a too-long SMS goes out, and
 * FaxOptions_Click moves fax settings between the mail's properties and a dialog. On close the
 * events are dropped, the wrapper detaches and raises Close.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Office.Tools.Ribbon;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using NSpring.Logging;

namespace BrareMex.Client.OutlookAddin.telriRio
{
    partial class OutlookInspectorUI
    {
        #region Vars
        //
        // vars outlook inspector window object stuff
        //
        Microsoft.Office.Interop.Outlook.Inspector m_oiOutlookInspector = null;
        /// <summary>
        /// Item shown by the window, taken once in the constructor and never replaced; event
        /// subscriptions, every number search and the voice message actions all work on this
        /// object.
        /// </summary>
        object m_objCurrentItem = null;
        /// <summary>
        /// True between Attach and Detach; it makes Attach run the number search only once, however
        /// many Open and PageChange events arrive.
        /// </summary>
        bool m_bAttached = false;
        /// <summary>
        /// Set once in the constructor; IsVoxMessage combines it with the settings and the new-mail
        /// flag.
        /// </summary>
        bool m_bIsVoxMessage = false;
        /// <summary>
        /// Result of the last Mail_BeforeCheckNames pass: true when any recipient was found as a
        /// fax or SMS address or was given a fax/SMS prefix or postfix.
        /// </summary>
        bool m_bIsFaxMessage = false;
        /// <summary>
        /// Fax and SMS buttons are added by the ProgressChanged handler, cleared by FindNumbers and
        /// read by FillMenu and GetButtonCount.
        /// </summary>
        internal List<RibbonButton> m_lstFaxItems = new List<RibbonButton>();
        internal List<RibbonButton> m_lstSmsItems = new List<RibbonButton>();
        /// <summary>
        /// Passed for the optional last argument of UserProperties.Add in FaxOptions_Click.
        /// </summary>
        object missing = Type.Missing;
        /// <summary>
        /// Created in the constructor; its DoWork runs InspectThis on the current item, its
        /// progress reports build the buttons and its completion refreshes the ribbon.
        /// </summary>
        OutlookBackgroundWorker m_bwFindNumbers = null;
        /// <summary>
        /// Null when the item is not a mail; m_bIsMail records which case applies.
        /// </summary>
        Microsoft.Office.Interop.Outlook.MailItem m_oMail = null;
        bool m_bIsMail = false;
        /// <summary>
        /// True for a mail that is not yet sent; it enables recipient rewriting on To changes,
        /// turns off the ribbon reload in PropertyChange, hides the voice message actions and gates
        /// IsFaxMessage.
        /// </summary>
        bool m_bIsNewMail = false;
        /// <summary>
        /// Re-entrance guard for Mail_BeforeCheckNames: that method writes To, CC and BCC and
        /// resolves names, and a To change leads back to it through the PropertyChange handler, so
        /// a call arriving while the flag is set returns at once.
        /// </summary>
        bool m_bCheckingNamesAllready = false;
        /// <summary>
        /// Created on the first FaxOptions_Click and reused afterwards, so a control whose mail
        /// property is missing keeps the state it had from the previous opening.
        /// </summary>
        frmFaxOptions m_dlgFaxOptions = null;
        /// <summary>
        /// Set by Attach(RibbonBase); when it has a RibbonUI, refreshes go to this ribbon instead
        /// of the global ribbon instance for the item type.
        /// </summary>
        internal RibbonBase m_ribbon;
        /// <summary>
        /// Time this wrapper was created; FaxOptions_Click writes it into an existing FSendTime
        /// property when the user turns the later-send option off.
        /// </summary>
        DateTime dtDefaultOutlookTime = DateTime.Now;
        /// <summary>
        /// Recipient count seen at the last To change (or at construction); PropertyChange compares
        /// against it to notice an added recipient.
        /// </summary>
        int m_iRcpCount;
        /// <summary>
        /// Last To, CC and BCC lines written by Mail_BeforeCheckNames; when a new pass builds the
        /// very same three strings the mail is not written and resolved again.
        /// </summary>
        string m_sPrevNewTo;
        string m_sPrevNewCC;
        string m_sPrevNewBCC;
        #endregion

        /// <summary>
        /// Wraps the item window: takes its item, follows the item's and the window's events and
        /// prepares the number search, which Attach starts.
        /// </summary>
        internal OutlookInspectorUI(Microsoft.Office.Interop.Outlook.Inspector arg_inspector)
        {
            // The window and its item are stored first, since every later step, including the
            // event hookup below, works on them.
            m_oiOutlookInspector = arg_inspector;
            m_objCurrentItem = arg_inspector.CurrentItem;
            // The cast yields null for contacts and other item types, which makes m_bIsMail false
            // and keeps the mail-only code paths off.
            m_oMail = m_objCurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
            m_bIsMail = (m_oMail != null);
            if (m_bIsMail)
            {
                // A mail that was neither sent nor received is being written.
                m_bIsNewMail = !m_oMail.Sent;
                // Baseline for PropertyChange: only a count above this value counts as an added
                // recipient.
                m_iRcpCount = m_oMail.Recipients.Count;
            }
            m_bIsVoxMessage = Voxing.IsVoiceMessage(m_objCurrentItem);

            // The worker is prepared here but not started; Attach or Find_Click start it.
            m_bwFindNumbers = new OutlookBackgroundWorker();
            // Cancellation is requested by FindNumbers and Find_Click before they try to start a
            // new search; progress reporting carries the found contacts and users to
            // ProgressChanged.
            m_bwFindNumbers.WorkerSupportsCancellation = true;
            m_bwFindNumbers.WorkerReportsProgress = true;
            m_bwFindNumbers.DoWork += new System.ComponentModel.DoWorkEventHandler(bwFindNumbers_DoWork);
            m_bwFindNumbers.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bwFindNumbers_RunWorkerCompleted);
            m_bwFindNumbers.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bwFindNumbers_ProgressChanged);

            // Only items that expose the item event interface get the Send, BeforeCheckNames,
            // PropertyChange and Open handlers; for other items the cast gives null and none of
            // them is attached.
            Microsoft.Office.Interop.Outlook.ItemEvents_10_Event itemEvents = m_objCurrentItem as Microsoft.Office.Interop.Outlook.ItemEvents_10_Event;
            if (itemEvents != null)
            {
                itemEvents.Send += new Microsoft.Office.Interop.Outlook.ItemEvents_10_SendEventHandler(itemEvents_Send);
                itemEvents.BeforeCheckNames += new Microsoft.Office.Interop.Outlook.ItemEvents_10_BeforeCheckNamesEventHandler(itemEvents_BeforeCheckNames);
                itemEvents.PropertyChange += new Microsoft.Office.Interop.Outlook.ItemEvents_10_PropertyChangeEventHandler(itemEvents_PropertyChange);
                itemEvents.Open += new Microsoft.Office.Interop.Outlook.ItemEvents_10_OpenEventHandler(itemEvents_Open);
            }
            // Window events are always subscribed; OutlookWindow_Close must remove exactly these
            // three handlers again.
            Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event inspectorEvents = m_oiOutlookInspector;
            inspectorEvents.Close += new Microsoft.Office.Interop.Outlook.InspectorEvents_10_CloseEventHandler(OutlookWindow_Close);
            inspectorEvents.PageChange += new Microsoft.Office.Interop.Outlook.InspectorEvents_10_PageChangeEventHandler(OutlookWindow_PageChange);
            inspectorEvents.Activate += new Microsoft.Office.Interop.Outlook.InspectorEvents_10_ActivateEventHandler(OutlookWindow_Activate);
        }

        #region Event-Things

        /// <summary>
        /// Raised after the window has closed and this wrapper has detached, so the owner can drop
        /// its reference.
        /// </summary>
        public event EventHandler Close;

        /// <summary>
        /// creates new delegate because other threads want to update UI
        /// </summary>
        /// <param name="controlID"></param>
        internal delegate void ThreadSafeRaiseInvalidateDelegate(string controlID);

        /// <summary>
        /// needed for updating ribbon, we get events from addin-application threads but cannot update GUI
        /// so we create delegate and GUI-thread will update GUI
        /// </summary>
        public event EventHandler<InvalidateEventArgs> InvalidateControl;

        /// <summary>
        /// means, send outlook has raised an event
        /// </summary>
        /// <param name="Cancel"></param>
        private void itemEvents_Send(ref bool Cancel)
        {
            // Mail_CheckSend returns false only when an SMS recipient was found and the text is
            // longer than the allowed SMS parts; in every other case the send goes ahead without a
            // question.
            if (!Mail_CheckSend())
            {
                // Yes/No question with No as default button; only No cancels the send, Yes lets
                // the mail go out unchanged.
                DialogResult result = MessageBox.Show(OMClientAddin_Resources.ResourceManager.GetString("MaxSmsPartsMsg"), OMClientAddin_Resources.ResourceManager.GetString("MaxSmsPartsCpt"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No)
                {
                    Cancel = true;
                }
            }
        }

        /// <summary>
        /// raised by outlook-item when addressing a fax/mail is to be resolved
        /// </summary>
        /// <param name="Cancel"></param>
        private void itemEvents_BeforeCheckNames(ref bool Cancel)
        {
            // Same recipient rewrite as for an added To recipient; the guard flag inside stops it
            // when a pass is already running.
            Mail_BeforeCheckNames();
        }

        /// <summary>
        /// raised by outlook inspector when a new page in the inspector is opened
        /// 
        /// we need to reattach instance of this inspector
        /// 
        /// reload of ribbon is asynchronous due to ProgressChanged Event of BackgroundWorker
        /// </summary>
        /// <param name="ActivePageName"></param>
        private void OutlookWindow_PageChange(ref string ActivePageName)
        {
            // After the first Attach this returns at once, so later page changes start no new
            // search.
            Attach();
        }

        /// <summary>
        /// raised by outlook-item when a property changed
        /// </summary>
        /// <param name="arg_sName"></param>
        private void itemEvents_PropertyChange(string arg_sName)
        {
            try
            {
                // Only "To" has handling; CC, BCC and all other property names fall through to the
                // ribbon reload below.
                switch (arg_sName)
                {
                    case "To":
                        string subject = m_oMail.Subject;
                        // Rewriting starts only for a new mail whose recipient count grew and that
                        // already has an attachment, a subject or a body. Example: an empty new
                        // mail gets its first recipient, count 0 to 1, but no subject or body yet,
                        // so nothing is rewritten; after a subject is typed, adding a second
                        // recipient (1 to 2) runs Mail_BeforeCheckNames.
                        if (m_bIsNewMail && (m_oMail.Recipients.Count > m_iRcpCount) && (m_oMail.Attachments.Count > 0 || !String.IsNullOrWhiteSpace(m_oMail.Subject) || !String.IsNullOrWhiteSpace(m_oMail.Body)))
                        {
                            Mail_BeforeCheckNames();
                        }
                        // The baseline is updated after every To change, also when recipients were
                        // removed or nothing was rewritten, so only the next increase triggers
                        // again.
                        m_iRcpCount = m_oMail.Recipients.Count;
                        break;

                    case "CC":
                    case "BCC":
                    default:
                        break;
                }
            }
            catch (COMException comEx)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange COM\n" + comEx.Message + "\n" + comEx.InnerException + "\n" + comEx.Source);
            }
            catch (Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange\n" + ex.Message + "\n" + ex.Source);
            }



            // reload ribbon if ribbon is already attached
            //	(only necessary if no agent is present => ribbon does not get updated automatically
            try
            {
                // Runs for every property change of a read mail, a contact or any other item that
                // is not a new mail; invalidating the ribbon makes it query its callbacks again
                // and so show the current buttons.
                if (!m_bIsNewMail)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Verbose, String.Format("Outlook Inspector PropertyChanged({0}) -> reload Ribbon", arg_sName));
                    // Only contacts and mails have a ribbon to refresh; the global instance is
                    // used only when it has an id and a RibbonUI.
                    if (m_objCurrentItem is Microsoft.Office.Interop.Outlook.ContactItem)
                    {
                        if (Globals.Ribbons.OutlookInspectorRibbonContact != null && Globals.Ribbons.OutlookInspectorRibbonContact.RibbonId != null && Globals.Ribbons.OutlookInspectorRibbonContact.RibbonUI != null)
                        {
                            Globals.Ribbons.OutlookInspectorRibbonContact.RibbonUI.Invalidate();
                        }
                    }
                    else if (m_objCurrentItem is Microsoft.Office.Interop.Outlook.MailItem)
                    {
                        if (Globals.Ribbons.OutlookInspectorRibbonReadmail != null && Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonId != null && Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonUI != null)
                        {
                            Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonUI.Invalidate();
                        }
                    }
                }
            }
            catch (COMException comEx)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange COM\n" + comEx.Message + "\n" + comEx.InnerException + "\n" + comEx.Source);
            }
            catch (Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange\n" + ex.Message + "\n" + ex.Source);
            }
        }

        /// <summary>
        /// item raises open
        /// </summary>
        /// <param name="Cancel"></param>
        private void itemEvents_Open(ref bool Cancel)
        {
            // Opening the item starts the search through Attach; repeated Open events do nothing
            // more while attached.
            Attach();
        }

        /// <summary>
        /// raised by Inspector Events
        /// </summary>
        private void OutlookWindow_Activate()
        {
        }

        /// <summary>
        /// The window closes: its events are no longer followed, the wrapper detaches and tells
        /// its owner through Close.
        /// </summary>
        private void OutlookWindow_Close()
        {
            // Each handler is removed with a new delegate of the same method on the same instance,
            // which compares equal to the one added in the constructor, so the Outlook objects no
            // longer call into this wrapper.
            Microsoft.Office.Interop.Outlook.ItemEvents_10_Event itemEvents = m_objCurrentItem as Microsoft.Office.Interop.Outlook.ItemEvents_10_Event;
            if (itemEvents != null)
            {
                itemEvents.Send -= new Microsoft.Office.Interop.Outlook.ItemEvents_10_SendEventHandler(itemEvents_Send);
                itemEvents.BeforeCheckNames -= new Microsoft.Office.Interop.Outlook.ItemEvents_10_BeforeCheckNamesEventHandler(itemEvents_BeforeCheckNames);
                itemEvents.PropertyChange -= new Microsoft.Office.Interop.Outlook.ItemEvents_10_PropertyChangeEventHandler(itemEvents_PropertyChange);
                itemEvents.Open -= new Microsoft.Office.Interop.Outlook.ItemEvents_10_OpenEventHandler(itemEvents_Open);
            }
            Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event inspectorEvents = m_oiOutlookInspector;
            inspectorEvents.Close -= new Microsoft.Office.Interop.Outlook.InspectorEvents_10_CloseEventHandler(OutlookWindow_Close);
            inspectorEvents.PageChange -= new Microsoft.Office.Interop.Outlook.InspectorEvents_10_PageChangeEventHandler(OutlookWindow_PageChange);
            inspectorEvents.Activate -= new Microsoft.Office.Interop.Outlook.InspectorEvents_10_ActivateEventHandler(OutlookWindow_Activate);
            // Detach runs before Close is raised, so the owner sees Attached as false.
            Detach();
            // The null check skips raising when no owner subscribed.
            if (Close != null)
            {
                Close(this, EventArgs.Empty);
            }
        }
       

        /// <summary>
        /// needed for updating ribbon, we get events from addin-application threads but cannot update GUI
        /// so we create delegate and GUI-thread will update GUI
        /// </summary>
        /// <param name="controlID"></param>
        private void RaiseInvalidateControl(String controlID)
        {
            // Without the shared form nothing is raised at all. Control.Invoke is synchronous: a
            // background caller waits until the UI thread has run the handler.
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                if (OMClientAddin_Globals.g_frmDummy.InvokeRequired)
                {
                    // The call is handed to the form's thread and the method returns, so the event
                    // is not raised a second time on the calling thread.
                    OMClientAddin_Globals.g_frmDummy.Invoke(new ThreadSafeRaiseInvalidateDelegate(ThreadSafeRaiseInvalidateControl), new object[] { controlID });
                    return;
                }
                // Already on the form's thread, so the event is raised directly.
                ThreadSafeRaiseInvalidateControl(controlID);
            }
        }

        /// <summary>
        /// delegate target: if invoked raises event for updating ribbon
        /// </summary>
        /// <param name="controlID"></param>
        private void ThreadSafeRaiseInvalidateControl(string controlID)
        {
            // The event is raised on the form's thread only; subscribers may touch the ribbon
            // there.
            if (InvalidateControl != null)
            {
                InvalidateControl(this, new InvalidateEventArgs(controlID));
            }
        }

        /// <summary>
        /// needed for updating ribbon, we get events from addin-application threads but cannot update GUI
        /// so we create delegate and GUI-thread will update GUI
        /// </summary>
        public class InvalidateEventArgs : EventArgs
        {
            /// <summary>
            /// Id of the ribbon control to invalidate, for example "mnuFaxClient" or "mnuSmsClient"
            /// as sent by FindNumbers.
            /// </summary>
            private string m_ControlID;

            public InvalidateEventArgs(String controlID)
            {
                m_ControlID = controlID;
            }

            public string ControlID
            {
                get { return m_ControlID; }
            }
        }
        #endregion

        #region Events-backgroundWorker
        /// <summary>
        /// raised by bwFindNumbers if a number is found\
        /// 
        /// 
        /// ! raised in foreground thread of backgroundworker -> might not update GUI if thread has another apartment state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bwFindNumbers_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Reports without a user state change nothing, not even the ribbon.
            if (e.UserState != null)
            {
                // A CallButtonDesc adds no button, but the ribbon refresh below still runs for it.
                if (e.UserState is CallButtonDesc)
                {
                    // not supported

                }
                else if (e.UserState is Microsoft.Office.Interop.Outlook.ContactItem)
                {
                    Microsoft.Office.Interop.Outlook.ContactItem contactItem = (Microsoft.Office.Interop.Outlook.ContactItem)e.UserState;
                    // Every button label starts with the contact's full name and " - ", followed
                    // by the localized number kind, for example the full name, then " - ", then
                    // the text of the "Mobile" resource.
                    String pfx = contactItem.FullName + " - ";

                    // Mobile, pager and radio numbers go to the SMS list; business, home and other
                    // fax numbers go to the fax list. The lists are passed by ref to the insert
                    // helpers, which receive the number and the label.
                    OMClientAddin.InsertPopupSmsButton(ref m_lstSmsItems, contactItem.MobileTelephoneNumber, pfx + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
                    OMClientAddin.InsertPopupSmsButton(ref m_lstSmsItems, contactItem.PagerNumber, pfx + OMClientAddin_Resources.ResourceManager.GetString("Pager"));
                    OMClientAddin.InsertPopupSmsButton(ref m_lstSmsItems, contactItem.RadioTelephoneNumber, pfx + OMClientAddin_Resources.ResourceManager.GetString("Radio"));
                    OMClientAddin.InsertPopupFaxButton(ref m_lstFaxItems, contactItem.BusinessFaxNumber, pfx + OMClientAddin_Resources.ResourceManager.GetString("Business"));
                    OMClientAddin.InsertPopupFaxButton(ref m_lstFaxItems, contactItem.HomeFaxNumber, pfx + OMClientAddin_Resources.ResourceManager.GetString("Home"));
                    OMClientAddin.InsertPopupFaxButton(ref m_lstFaxItems, contactItem.OtherFaxNumber, pfx + OMClientAddin_Resources.ResourceManager.GetString("Other"));
                    if (contactItem != null)
                    {
                        // Releasing the runtime wrapper after all numbers are read lets Outlook
                        // drop the contact; the reference is not used afterwards.
                        if (Marshal.IsComObject(contactItem)) Marshal.ReleaseComObject(contactItem);
                        contactItem = null;
                    }
                }
                else if (e.UserState is Microsoft.Office.Interop.Outlook.ExchangeUser)
                {
                    // An Exchange user contributes only an SMS button for its mobile number, no
                    // fax button.
                    Microsoft.Office.Interop.Outlook.ExchangeUser exUser = (Microsoft.Office.Interop.Outlook.ExchangeUser)e.UserState;
                    String pfx = exUser.Name + " - ";

                    OMClientAddin.InsertPopupSmsButton(ref m_lstSmsItems, exUser.MobileTelephoneNumber, pfx + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
                }
                // success -> fill ribbon buttons
                // from here on the UI thread!
                try
                {
                    // Refresh path, also used by RunWorkerCompleted: the ribbon given to
                    // Attach(RibbonBase) is used when it has a RibbonUI, otherwise the global
                    // ribbon for the item type when it has an id and a RibbonUI; other item types
                    // get no refresh.
                    if (m_objCurrentItem is Microsoft.Office.Interop.Outlook.ContactItem)
                    {
                        if (m_ribbon != null && m_ribbon.RibbonUI != null)
                        {
                            (m_ribbon as OutlookInspectorRibbonContact).SetVisible();
                            // SetVisible runs before Invalidate so the re-queried callbacks see
                            // the new visibility.
                            m_ribbon.RibbonUI.Invalidate();
                        }
                        else if (Globals.Ribbons.OutlookInspectorRibbonContact != null && Globals.Ribbons.OutlookInspectorRibbonContact.RibbonId != null && Globals.Ribbons.OutlookInspectorRibbonContact.RibbonUI != null)
                        {
                            // On this path the global contact ribbon is invalidated before
                            // SetVisible, the reverse of the other three branches.
                            Globals.Ribbons.OutlookInspectorRibbonContact.RibbonUI.Invalidate();
                            Globals.Ribbons.OutlookInspectorRibbonContact.SetVisible();
                        }
                    }
                    else if (m_objCurrentItem is Microsoft.Office.Interop.Outlook.MailItem)
                    {
                        // Mails use the read-mail ribbon, whether the mail is new or received.
                        if (m_ribbon != null && m_ribbon.RibbonUI != null)
                        {
                            (m_ribbon as OutlookInspectorRibbonReadmail).SetVisible();
                            m_ribbon.RibbonUI.Invalidate();
                        }
                        else if (Globals.Ribbons.OutlookInspectorRibbonReadmail != null && Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonId != null && Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonUI != null)
                        {
                            // The global read-mail ribbon takes the same order as the attached
                            // ribbon: visibility first, then invalidation.
                            Globals.Ribbons.OutlookInspectorRibbonReadmail.SetVisible();
                            Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonUI.Invalidate();
                        }
                    }
                }
                catch (COMException comEx)
                {
                    // Errors are logged with an extra caption and the report is dropped; the
                    // buttons already added stay in the lists.
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddCallButtons COM\n" + comEx.Message + "\n" + comEx.InnerException + "\n" + comEx.Source, "OmClientAddin Inspector ProgressChanged Exception");
                }
                catch (Exception ex)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddCallButton\n" + ex.Message + "\n" + ex.Source, "OmClientAddin Inspector ProgressChanged Exception");
                }
            }
        }

        /// <summary>
        /// raised by bwFindNumbers if search is finished
        /// 
        /// ! raised in UI thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bwFindNumbers_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // success -> fill ribbon buttons
            // from here on the UI thread!
            try
            {
                // The completion runs the same refresh as each progress report, so the ribbon also
                // updates when the search reported nothing, was cancelled or failed.
                if (m_objCurrentItem is Microsoft.Office.Interop.Outlook.ContactItem)
                {
                    if (m_ribbon != null && m_ribbon.RibbonUI != null)
                    {
                        (m_ribbon as OutlookInspectorRibbonContact).SetVisible();
                        m_ribbon.RibbonUI.Invalidate();
                    }
                    else if (Globals.Ribbons.OutlookInspectorRibbonContact != null && Globals.Ribbons.OutlookInspectorRibbonContact.RibbonId != null && Globals.Ribbons.OutlookInspectorRibbonContact.RibbonUI != null)
                    {
                        Globals.Ribbons.OutlookInspectorRibbonContact.RibbonUI.Invalidate();
                        Globals.Ribbons.OutlookInspectorRibbonContact.SetVisible();
                    }
                }
                else if (m_objCurrentItem is Microsoft.Office.Interop.Outlook.MailItem)
                {
                    if (m_ribbon != null && m_ribbon.RibbonUI != null)
                    {
                        (m_ribbon as OutlookInspectorRibbonReadmail).SetVisible();
                        m_ribbon.RibbonUI.Invalidate();
                    }
                    else if (Globals.Ribbons.OutlookInspectorRibbonReadmail != null && Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonId != null && Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonUI != null)
                    {
                        Globals.Ribbons.OutlookInspectorRibbonReadmail.SetVisible();
                        Globals.Ribbons.OutlookInspectorRibbonReadmail.RibbonUI.Invalidate();
                    }
                }
            }
            catch (COMException comEx)
            {
                // Failures only go to the log; the buttons in the lists stay as they are.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddButtons finished COM\n" + comEx.Message + "\n" + comEx.InnerException + "\n" + comEx.Source);
            }
            catch (Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddButtons finished\n" + ex.Message + "\n" + ex.Source);
            }
        }

        /// <summary>
        /// ! raised in bg thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bwFindNumbers_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The worker is passed on so the search can check cancellation and send progress
            // reports.
            OutlookBackgroundWorker worker = sender as OutlookBackgroundWorker;
            // The value of InspectThis becomes the worker's Result; the completion handler here
            // does not read it.
            e.Result = InspectThis(e.Argument, worker, e);
        }

        /// <summary>
        /// searches the given outlook item for numbers
        /// 
        /// ! raised in bg thread
        /// </summary>
        /// <param name="item"></param>
        /// <param name="worker"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private long InspectThis(object item, OutlookBackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            // A null item returns 1 without searching; every other path returns 0.
            if (item == null)
            {
                return 1;
            }
            OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector InspectThis()");
            
            long retVal = 0;

            // A cancellation requested before the search starts sets e.Cancel, so the completion
            // sees a cancelled run, and no search runs.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                try
                {
                    // The search gets the worker and the configured minimum and maximum number
                    // length; reports it makes through this worker reach
                    // bwFindNumbers_ProgressChanged, which builds the buttons.
                    OMClientAddin_Globals.FindNumbersInOutlookItem(worker, item, OMClientAddin_Globals.g_Settings.NumbersMinLen, OMClientAddin_Globals.g_Settings.NumbersMaxLen);
                }
                catch (COMException comEx)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector InspectThis COM\n" + comEx.Message + "\n" + comEx.InnerException + "\n" + comEx.Source);
                }
            }
            return retVal;
        }
        #endregion // Events

        #region Event Handler
        #endregion // Event Handler

        #region Properties

        internal Microsoft.Office.Interop.Outlook.Inspector Inspector
        {
            get
            {
                return m_oiOutlookInspector;
            }
        }
        internal object CurrentItem
        {
            get
            {
                return m_objCurrentItem;
            }
        }
        /// <summary>
        /// True from the first Attach until Detach, which runs when the window closes.
        /// </summary>
        internal bool Attached
        {
            get
            {
                return m_bAttached;
            }
        }


        #endregion // Properties

        #region Methods

        #region Many-Methods
        //
        //many methods
        //

        #region Voxmail stuff

        internal bool IsVoxMessage
        {
            get
            {
                try
                {
                    // True only for an item found to be a voice message when the constructor ran,
                    // while a vox number is configured and the item is not a mail being written;
                    // any failure reading the settings yields false.
                    return (m_bIsVoxMessage && !String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) && !m_bIsNewMail);
                }
                catch
                {
                    return false;
                }
            }
        }

        #endregion

        #region Faxing stuff
        internal bool IsFaxMessage
        {
            get
            {
                try
                {
                    // Reflects the last Mail_BeforeCheckNames pass and holds only for a mail being
                    // written; a received mail always answers false.
                    return (m_bIsFaxMessage && m_bIsNewMail);
                }
                catch
                {
                    return false;
                }
            }
        }
        #endregion

        #region Many Methods

        /// <summary>
        /// called if inspector is opened or item is changed
        /// updates list of number buttons, plugin should reload ribbon
        /// </summary>
        internal void FindNumbers()
        {
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector CurrentItemChanged");

            // The lists are cleared before the null check, so even without an item the menus end
            // up empty.
            m_lstFaxItems.Clear();
            m_lstSmsItems.Clear();

            // No item, no search; the menus are not invalidated either.
            if (m_objCurrentItem == null)
            {
                return;
            }

            // CancelAsync only requests a stop. If the old search is still busy, no new search
            // starts below.
            m_bwFindNumbers.CancelAsync();

            // now the menu should be invalid, but we don't know if in this moment ribbon is filled
            //	(so not reload ribbon because bg thread may be busy)
            RaiseInvalidateControl("mnuFaxClient");
            // Both menus are invalidated through the form's thread because this can be called from
            // event handlers on other threads; the ribbon then reads the cleared lists.
            RaiseInvalidateControl("mnuSmsClient");

            // A new search is started only when the worker is idle; while the old one is still
            // busy no new search runs.
            if (!m_bwFindNumbers.IsBusy)
                m_bwFindNumbers.RunWorkerAsync(m_objCurrentItem);
        }

        /// <summary>
        /// Runs once per window, when the item opens, a page is shown or the ribbon loads: starts
        /// the number search. For mail the search starts only while automatic search is on;
        /// contacts are always searched.
        /// </summary>
        internal void Attach()
        {
            // Repeated calls while attached do nothing, which keeps Open, PageChange and ribbon
            // load from starting several searches.
            if (m_bAttached)
            {
                return;
            }
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Attach()");
            // The flag is set before the search starts, so a call made during FindNumbers returns
            // at once.
            m_bAttached = true;

            // Mail is searched only while automatic search is on; contacts and every other item
            // type are always searched. Example: with NoAutoFindEmailInspector true an opened mail
            // is not searched, and FillMenu then offers the manual find button instead.
            if (!m_bIsMail || !OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector)
            {
                FindNumbers();
            }
        }

        /// <summary>
        /// do not use events from outlook
        /// </summary>
        internal void Attach(RibbonBase rib)
        {
            // The ribbon is stored even when already attached, so later refreshes go to it
            // although Attach then returns at once.
            m_ribbon = rib;
            Attach();
        }

        #endregion // Many-Methods

        internal long GetButtonCount()
        {
            // Counts the fax and SMS buttons plus one for the find button that FillMenu adds in
            // manual mode; the separator is not counted. Example: 2 fax, 1 SMS and manual mode
            // give 4.
            int count = m_lstFaxItems.Count + m_lstSmsItems.Count;
            if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// sType "fax" fills the menu from the fax list, "sms" from the SMS list; visible is the
        /// caller's wish and is combined with the button count and the manual-search setting.
        /// </summary>
        internal void FillMenu(ref RibbonMenu rmnu, String sType, bool visible)
        {
            try
            {
                List<RibbonButton> lstButtons = null;
                switch (sType)
                {
                    case "fax":
                        lstButtons = m_lstFaxItems;
                        break;
                    case "sms":
                        lstButtons = m_lstSmsItems;
                        break;
                }
                // An unknown type or a missing menu leaves the menu untouched.
                if (rmnu == null || lstButtons == null)
                {
                    return;
                }

                // A first visibility before the items are touched: only with at least one button
                // and when the caller wants the menu.
                rmnu.Visible = (lstButtons.Count > 0) && visible;

                if ((rmnu.Items != null))
                {
                    // The menu is emptied and built again on every call, so the same button
                    // objects are added once each time instead of piling up.
                    rmnu.Items.Clear();

                    // In manual-search mode the menu starts with a find button, tagged "find" and
                    // wired to Find_Click, followed by a separator.
                    if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector)
                    {
                        RibbonButton ribButFind = Globals.Factory.GetRibbonFactory().CreateRibbonButton();
                        ribButFind.Label = OMClientAddin_Resources.ResourceManager.GetString("FindNumbers");
                        ribButFind.Tag = "find";
                        ribButFind.Click += new RibbonControlEventHandler(Find_Click);
                        rmnu.Items.Add(ribButFind);
                        rmnu.Items.Add(Globals.Factory.GetRibbonFactory().CreateRibbonSeparator());
                    }
                    foreach (RibbonButton ribBut in lstButtons)
                    {
                        rmnu.Items.Add(ribBut);
                    }
                    // Final visibility: shown with buttons when the caller wants it, and always in
                    // manual mode so the find button stays reachable. Example: no buttons and
                    // automatic search on gives a hidden menu; the same with manual mode gives a
                    // visible menu holding only find.
                    rmnu.Visible = (lstButtons.Count > 0 && visible != false) || OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector;
                }
                else
                {
                    // A menu without an item collection is shown only in manual mode.
                    rmnu.Visible = OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector;
                }
            }
            catch
            {
                // On any failure the menu's visibility falls back to the manual-search setting.
                if (rmnu != null)
                {
                    rmnu.Visible = OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector;
                }
            }
        }

        /// <summary>
        /// restarts the search for numbers in the current item
        /// </summary>
        internal void Find_Click(object sender, RibbonControlEventArgs e)
        {
            // CancelAsync does not wait for the worker. While it is still busy, no new search
            // starts.
            if (m_bwFindNumbers.IsBusy)
            {
                m_bwFindNumbers.CancelAsync();
            }
            // When idle, the search restarts on the current item; unlike FindNumbers, the button
            // lists are not cleared first.
            if (!m_bwFindNumbers.IsBusy)
                m_bwFindNumbers.RunWorkerAsync(m_objCurrentItem);

        }

        /// <summary>
        /// sends the current voice message to the user's phone
        /// </summary>
        internal void ToMyPhone_Click()
        {
            // Hands the item shown in this window to the global voice message handler.
            OMClientAddin_Globals.g_vox.ToMyPhone(m_objCurrentItem);
        }

        /// <summary>
        /// plays the current voice message
        /// </summary>
        internal void PlayVoiceMsg_Click()
        {
            // Plays the item shown in this window through the global voice message handler.
            OMClientAddin_Globals.g_vox.Play(m_objCurrentItem);
        }
        #endregion // Methods

        private bool Mail_CheckSend()
        {
            // Items that are not mails are never held back.
            if (!m_bIsMail)
            {
                return true;
            }
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Mail_CheckSend start");

            // No recipients, no SMS features enabled or no known SMS part limit all allow the send
            // without a question.
            Microsoft.Office.Interop.Outlook.Recipients recipients = m_oMail.Recipients;
            if (recipients == null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_CheckSend: there are no recipients");
                return true;
            }
            if (recipients.Count < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_CheckSend: there are no recipients");
                return true;
            }
            // With neither SMS nor fax address extension enabled there is no SMS recipient to
            // detect.
            if (!OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled
                && !OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_CheckSend: AddressExtension not enabled in settings");
                return true;
            }

            // A part limit below 1 counts as unknown, so no length check is done.
            if (OMClientAddin_Globals.g_Settings.SmsMaxParts < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_CheckSend: MaxSmsParts unknown");
                return true;
            }

            //look for sms recipient
            bool bSms = false;
            // Each recipient is checked in its own try block; any exception, for example from a
            // missing subject, skips that recipient without a message and the loop goes on.
            foreach (Microsoft.Office.Interop.Outlook.Recipient rcp in recipients)
            {
                try
                {
                    Microsoft.Office.Interop.Outlook.AddressEntry adrEntry = null;
                    string rcpName = "";
                    string rcpAddress = "";
                    // Without an address, name and address stay empty strings, so none of the
                    // prefix or postfix checks below match.
                    if (rcp.Address != null)
                    {
                        adrEntry = rcp.AddressEntry;
                        rcpName = adrEntry.Name;
                        rcpAddress = adrEntry.Address;
                        // A resolved recipient counts as SMS when its entry type is "SMS" or its
                        // address ends with the configured SMS postfix.
                        if (rcp.Resolved)
                        {
                            String.Format("{0}[{1}:{2}]", rcp.Name, adrEntry.Type, rcp.Address);

                            switch (adrEntry.Type)
                            {
                                case "SMS":	// resolved
                                    bSms = true;
                                    break;
                            }
                            if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) && adrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix))
                            {
                                // not resolved address ends with our SMS postfix
                                bSms = true;
                            }
                        }
                    }

                    // A display name that starts with the SMS prefix, compared case-insensitively,
                    // has the prefix cut; only when the rest also ends with the postfix is the
                    // postfix cut and the recipient marked as SMS. Example with prefix "sms:" and
                    // postfix "#": "SMS:0171 234#" gives "0171 234" and SMS.
                    if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix) && rcpName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.ToLower()))
                    {
                        // cut prefix
                        rcpAddress = rcpName.Substring(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.Length);
                        rcpName = rcpAddress;

                        if (rcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                        {
                            // cut postfix
                            rcpAddress = rcpName.Substring(0, rcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                            rcpName = rcpAddress;
                            bSms = true;
                        }
                    }
                    else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) && rcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                    {
                        // cut postfix
                        rcpAddress = rcpName.Substring(0, rcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                        rcpName = rcpAddress;
                        bSms = true;
                    }
                    else if (rcpName.Contains(":") || rcpName.Contains("|"))
                    {
                        String[] segs = rcpName.Split(new char[] { ':', '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (segs.Length > 1)
                        {
                            rcpName = segs[0];
                            rcpAddress = segs[1];
                        }

                    }

                    // Only addresses without '@' can be phone numbers; mail addresses are not
                    // checked.
                    if (rcpAddress.Contains("@") == false)
                    {
                        // maybe contains some chars before the number
                        if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled
                        || OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                        {
                            List<String> lstNumbers = null;
                            // A positive result is taken to mean lstNumbers holds at least one
                            // number; numbers from length 1 up to the configured maximum are
                            // accepted.
                            if (OMClient_Globals.NumberGrab(rcpAddress, 1, OMClientAddin_Globals.g_Settings.NumbersMaxLen, true, out lstNumbers) > 0)
                            {
                                if (lstNumbers.Count > 1)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Warning, String.Format("OutlookInspector Mail_CheckSend: {0} are more than 1 phone number", rcpAddress));
                                }
                                // Only the first number is used, the others are only logged.
                                rcpAddress = lstNumbers[0];
                                // Leaves digits, '+', 'i' and 'I'. Example: "+49 (30) 1234-5"
                                // becomes "+493012345".
                                rcpAddress = ReplaceNonNumeric(rcpAddress);

                                if (!bSms)
                                {
                                    // A number not yet known as SMS becomes SMS when it starts
                                    // with any of the configured SMS start strings.
                                    foreach (String sSmsStart in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
                                    {
                                        if (rcpAddress.StartsWith(sSmsStart))
                                        {
                                            bSms = true;
                                            break;
                                        }
                                    }
                                }
                                if (bSms)
                                {
                                    // The length counts the subject, two characters for the line
                                    // break when a subject is present, and the body. Example:
                                    // subject "Hi" and a 300 character body give 2 + 2 + 300 =
                                    // 304.
                                    string msgSubject = m_oMail.Subject;
                                    string msgText = m_oMail.Body;
                                    long len = 0;
                                    if (!String.IsNullOrEmpty(msgSubject))
                                    {
                                        len += 2; //for newline betweeen
                                    }
                                    len += msgSubject.Length;
                                    len += msgText.Length;
                                    OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_CheckSend: sms length is approximately {0} characters", len));


                                    long rest = 0;
                                    // Whole parts of 160 characters plus a remainder. Example with
                                    // a limit of 2: 304 gives 1 part, rest 144, allowed; 320 gives
                                    // 2 parts, rest 0, allowed; 321 gives 2 parts, rest 1, ask;
                                    // 500 gives 3 parts, rest 20, ask.
                                    long numParts = Math.DivRem(len, 160, out rest);
                                    // The answer for the first SMS recipient with a number is
                                    // returned at once; later recipients are not looked at.
                                    if (numParts < OMClientAddin_Globals.g_Settings.SmsMaxParts)
                                    {
                                        return true;
                                    }
                                    else if (numParts == OMClientAddin_Globals.g_Settings.SmsMaxParts && rest == 0)
                                    {
                                        return true;
                                    }
                                    else if (numParts >= OMClientAddin_Globals.g_Settings.SmsMaxParts && rest > 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        // more whole parts than allowed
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
            // No SMS recipient with a number was found, so the mail goes out without a question.
            return true;
        }
        /// <summary>
        /// raised on addressing a fax
        /// </summary>
        private void Mail_BeforeCheckNames()
        {
            // Only mails are handled, and a pass already running, which sets the flag below, makes
            // nested calls return.
            if (!m_bIsMail || m_bCheckingNamesAllready)
            {
                return;
            }

            // A missing own fax number is only logged; the recipients are still processed.
            if (String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FaxNumber))
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: User has no Faxaddress ");
            }



            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Mail_BeforeCheckNames start");

            Microsoft.Office.Interop.Outlook.Recipients recipients = m_oMail.Recipients;
            // No recipients or both address extensions off end the pass before the guard flag is
            // set, so the flag cannot stay set from these returns.
            if (recipients == null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: there are no recipients");
                return;
            }
            if (recipients.Count < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: there are no recipients");
                return;
            }
            if (!OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled
                && !OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_BeforeCheckNames: AddressExtension not enabled in settings");
                return;
            }


            // check for fax number
            // if found, add fax provider
            bool bFax = false;

            // Set before the recipient lines are written back, so the PropertyChange and
            // BeforeCheckNames events caused by that write return at once; cleared at the end of
            // the method.
            m_bCheckingNamesAllready = true;

            // bis zur Bearbeitung wird kein Name aufgelöst
            string sNewTo = m_oMail.To;
            string sNewCC = m_oMail.CC;
            string sNewBCC = m_oMail.BCC;

            // Leerzeichen als anfangsstring für den Vollzugfall erforderlich
            sNewTo = " ";
            sNewCC = " ";
            sNewBCC = " ";
            // bFax collects over all recipients: once set by one recipient it stays true for the
            // rest of the pass.
            foreach (Microsoft.Office.Interop.Outlook.Recipient rcp in recipients)
            {
                try
                {
                    Microsoft.Office.Interop.Outlook.AddressEntry adrEntry = null;
                    string rcpName = null;
                    string rcpAddress = null;
                    // With an address the entry's name and address are used; without one the typed
                    // display name serves as both.
                    if (rcp.Address != null)
                    {
                        adrEntry = rcp.AddressEntry;
                        rcpName = adrEntry.Name;
                        rcpAddress = adrEntry.Address;

                        if (rcp.Resolved)
                        {
                            // The kept form of a resolved recipient is "Name[Type:Address]", for
                            // example "Office[FAX:0301234]"; this text is appended unchanged
                            // below.
                            String sOrgAdd = String.Format("{0}[{1}:{2}]", rcp.Name, adrEntry.Type, rcp.Address);
                            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: check resolved recipient '{0}'", sOrgAdd));

                            // A resolved fax or SMS entry marks the pass as fax; Exchange and SMTP
                            // entries change nothing.
                            switch (adrEntry.Type)
                            {
                                case "FAX":	// resolved
                                    bFax = true;
                                    break;
                                case "SMS":	// resolved
                                    bFax = true;
                                    break;
                                case "EX":    // exchange
                                case "SMTP":    // Contact
                                    break;
                            }
                            // A resolved address ending with the fax or SMS postfix also marks the
                            // pass as fax.
                            if ((!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix) && adrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix)) || (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) && adrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix)))
                            {
                                // not resolved address ends with our Faxpostfix or Sms-Postfix
                                bFax = true;
                            }
                            // in case the recipient was resolved but not recognized as fax/sms address while the user 
                            // changed the prefix and postfixes. The destination is SMTP/EX in the cloud setup
                            if (bFax && OMClientAddin_Globals.g_Settings.AddrExtInTheCloud)
                            {
                                switch (adrEntry.Type)
                                {
                                    case "EX":
                                    default:
                                        break; // The recipient is resolved, so the name-part and the address-part are correct
                                    case "FAX":
                                    case "SMS":
                                        rcpName = rcp.Name;
                                        if (rcp.Address.Contains("@"))
                                        {
                                            rcpAddress = (rcp.Address.Substring(rcp.Address.LastIndexOf('@') + 1));
                                        }
                                        else
                                        {
                                            rcpAddress = rcp.Address;
                                        }
                                        sOrgAdd = null; // so the "not matched new mailto-scheme numbers" section does not kick in 
                                        break;
                                }
                            }
                            // Every other resolved recipient is appended unchanged to the line
                            // matching its recipient type, unknown types going to To, and the loop
                            // moves on.
                            if (!String.IsNullOrEmpty(sOrgAdd))
                            {
                                switch (rcp.Type)
                                {
                                    case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC:
                                        sNewCC = sNewCC + sOrgAdd + ";";
                                        break;
                                    case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC:
                                        sNewBCC = sNewBCC + sOrgAdd + ";";
                                        break;
                                    case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olTo:
                                    default:
                                        sNewTo = sNewTo + sOrgAdd + ";";
                                        break;
                                }
                                OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sOrgAdd));
                                continue;
                            }
                            if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud)
                            {
                                // Only recipients marked as fax or SMS continue to the number
                                // handling in cloud mode.
                                if (!bFax) { continue; } // character positions will be wrong in the unmodified address if it is not a sms/fax address 
                            }
                        }
                        else
                        {
                            // Unresolved recipients with an address are only logged here and
                            // continue with the checks below.
                            string sOrgAdd = String.Format("<{0}>{1}", rcpName, rcpAddress);
                            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: check unresolved recipient '{0}'", sOrgAdd));
                        }
                    }
                    else
                    {
                        // Text typed but not matched to an entry has no address, so its display
                        // name is used as both name and address.
                        rcpName = rcp.Name;
                        rcpAddress = rcp.Name;

                        string sOrgAdd = String.Format("<{0}>{1}", rcpName, rcpAddress);
                        OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: check unresolved recipient '{0}'", sOrgAdd));
                    }

                    // An address that already holds "[something:something]", the form this method
                    // writes for resolved entries, is appended unchanged. Example:
                    // "Office[FAX:0301234]" matches. A null address makes IsMatch throw, and the
                    // catch below adds the recipient by its name.
                    Regex rx = new Regex(@".*\[.+\:.+\]");
                    if (rx.IsMatch(rcpAddress))
                    {
                        switch (rcp.Type)
                        {
                            case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC:
                                sNewCC = sNewCC + rcpAddress + ";";
                                break;
                            case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC:
                                sNewBCC = sNewBCC + rcpAddress + ";";
                                break;
                            case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olTo:
                            default:
                                sNewTo = sNewTo + rcpAddress + ";";
                                break;
                        }
                        OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", rcpAddress));
                        continue;
                    }

                    // Per recipient: bSms marks an SMS address, bHadPostfix a fax postfix that was
                    // cut.
                    bool bSms = false;
                    bool bHadPostfix = false;
                    //address is not resolved, did not contain a semicolon

                    if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix) && rcpName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix.ToLower()))
                    {
                        // cut prefix
                        rcpAddress = rcpName.Substring(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix.Length);
                        rcpName = rcpAddress;

                        if (rcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.ToLower()))
                        {
                            // cut postfix
                            rcpAddress = rcpName.Substring(0, rcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.Length);
                            rcpName = rcpAddress;
                            bHadPostfix = true;
                        }
                    }
                    else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix) && rcpName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.ToLower()))
                    {
                        // cut prefix
                        rcpAddress = rcpName.Substring(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.Length);
                        rcpName = rcpAddress;

                        if (rcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                        {
                            // cut postfix
                            rcpAddress = rcpName.Substring(0, rcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                            rcpName = rcpAddress;
                            bSms = true;
                        }
                    }
                    else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix) && rcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.ToLower()))
                    {
                        // cut postfix
                        rcpAddress = rcpName.Substring(0, rcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.Length);
                        rcpName = rcpAddress;
                        bHadPostfix = true;
                    }
                    else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) && rcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                    {
                        // cut postfix
                        rcpAddress = rcpName.Substring(0, rcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                        rcpName = rcpAddress;
                        bSms = true;
                    }
                    else if (rcpName.Contains(":") || rcpName.Contains("|"))
                    {
                        String[] segs = rcpName.Split(new char[] { ':', '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (segs.Length > 1)
                        {
                            rcpName = segs[0];
                            rcpAddress = segs[1];
                        }

                    }
                    else
                    {
                        // A name without any configured marker keeps its address unchanged and is
                        // checked as a possible number below.
                        OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: {0} doesn't contain configured prefix or postfix", rcpName));
                    }

                    if (rcpAddress.Contains("@") == false)
                    {
                        if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled
                        || OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                        {
                            List<String> lstNumbers = null;
                            // Number detection as in Mail_CheckSend: the first number found is
                            // used and cut down to digits, '+', 'i' and 'I'.
                            if (OMClient_Globals.NumberGrab(rcpAddress, 1, OMClientAddin_Globals.g_Settings.NumbersMaxLen, true, out lstNumbers) > 0)
                            {
                                if (lstNumbers.Count > 1)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Warning, String.Format("OutlookInspector Mail_BeforeCheckNames: {0} are more than 1 phone number", rcpAddress));
                                }
                                rcpAddress = lstNumbers[0];
                                rcpAddress = ReplaceNonNumeric(rcpAddress);

                                // The SMS start strings are consulted only when neither an SMS
                                // marker nor a fax postfix decided the kind already.
                                if (!bSms && !bHadPostfix)
                                {
                                    foreach (String sSmsStart in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
                                    {
                                        if (rcpAddress.StartsWith(sSmsStart))
                                        {
                                            bSms = true;
                                            break;
                                        }
                                    }
                                }

                                String sPfx = String.Empty;
                                String sSfx = String.Empty;

                                // SMS recipients get the SMS prefix and postfix only while SMS is
                                // enabled, other numbers the fax pair only while fax is enabled.
                                // Example: an SMS number with SMS disabled gets neither, so both
                                // are empty and it is added as a plain name below.
                                if (bSms && OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled)
                                {
                                    sSfx = OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix;
                                    sPfx = OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix;
                                }
                                else if (!bSms && OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                                {
                                    sSfx = OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix;
                                    sPfx = OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix;
                                }
                                if (!String.IsNullOrEmpty(sSfx) || !String.IsNullOrEmpty(sPfx))
                                {
                                    // A name holding "<...>" in this order is wrapped instead of
                                    // the number, so the text between the brackets keeps its
                                    // place.
                                    if (rcpName.Contains("<") && rcpName.Contains(">") && rcpName.IndexOf("<") < rcpName.IndexOf(">"))
                                    {
                                        // it is not our number but the received name or address appeared again
                                        rcpAddress = String.Format("{0}{1}{2}", sPfx, rcpName, sSfx);
                                    }
                                    else
                                    {
                                        // The number is wrapped in prefix and postfix. Example
                                        // with fax prefix "fax:" and no postfix: "0301234" becomes
                                        // "fax:0301234".
                                        rcpAddress = String.Format("{0}{1}{2}", sPfx, rcpAddress, sSfx);
                                    }

                                    // When prefix or postfix bring in an '@', the result is a mail
                                    // address; in cloud mode without prefix it is written as "Name
                                    // [SMTP:address];", otherwise as "Name address;", in the line
                                    // matching the recipient type.
                                    if (rcpAddress.Contains("@"))
                                    {   // a mail address (we got to know that we have to send the message via SMTP)
                                        switch (rcp.Type)
                                        {
                                            case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC:
                                                if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sPfx))
                                                {
                                                    sNewCC = sNewCC + String.Format("{0} [SMTP:{1}];", rcpName.Trim(), rcpAddress);
                                                }
                                                else
                                                {
                                                    sNewCC = sNewCC + String.Format("{0} {1};", rcpName.Trim(), rcpAddress);
                                                }

                                                break;
                                            case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC:

                                                if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sPfx))
                                                {
                                                    sNewBCC = sNewBCC + String.Format("{0} [SMTP:{1}];", rcpName.Trim(), rcpAddress);
                                                }
                                                else
                                                {
                                                    sNewBCC = sNewBCC + String.Format("{0} {1};", rcpName.Trim(), rcpAddress);
                                                }
                                                break;
                                            case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olTo:
                                            default:
                                                if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(sPfx))
                                                {
                                                    sNewTo = sNewTo + String.Format("{0} [SMTP:{1}];", rcpName.Trim(), rcpAddress);
                                                }
                                                else
                                                {
                                                    sNewTo = sNewTo + String.Format("{0} {1};", rcpName.Trim(), rcpAddress);
                                                }
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Without '@' the same line formatting is done by
                                        // AddPhoneNumber.
                                        AddPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp, rcpName, rcpAddress, sPfx);
                                    }
                                    // Any number given a fax or SMS prefix or postfix marks the
                                    // pass as fax, SMS included.
                                    bFax = true;
                                    continue;
                                }
                                else
                                {
                                    // send to normal email address
                                    AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, rcpName, rcpAddress);
                                    continue;
                                }
                            }
                            else
                            {
                                // process mail address
                                AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, rcpName, rcpAddress);
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // only mail address, process it
                        AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, rcpName, rcpAddress);
                        continue;
                    }
                }
                catch (COMException comEx)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector Mail_BeforeCheckNames: COM:\n" + comEx.Message + "\n" + comEx.InnerException + "\n" + comEx.Source);
                    // On failure the recipient is added back by its display name, so it is not
                    // lost from the rebuilt line.
                    AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, rcp.Name, rcp.Name);
                }
                catch (Exception ex)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector Mail_BeforeCheckNames:\n" + ex.Message + "\n" + ex.Source);
                    AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, rcp.Name, rcp.Name);
                }
            }

            // Outlook 2010 Beta2 deactivated namechecking if cancel is set to true!
            // this is a workaround because if natural checking with outlook-dialogbox Outlook 2010 Beta2 is very slow!
            if (OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("14") || OMClientAddin_Globals.g_Settings.AddrExtInTheCloud)
            {
                // Without any fax or SMS recipient the mail's lines are never overwritten.
                if (bFax)
                {
                    // check whether there was a number in the strings
                    if (m_sPrevNewBCC != sNewBCC || m_sPrevNewCC != sNewCC || m_sPrevNewTo != sNewTo)
                    {
                        // Each line is stored in its "previous" field as it is written; ResolveAll
                        // then resolves the new lines while the guard flag still blocks nested
                        // passes.
                        m_oMail.BCC = m_sPrevNewBCC = sNewBCC;
                        m_oMail.CC = m_sPrevNewCC = sNewCC;
                        m_oMail.To = m_sPrevNewTo = sNewTo;
                        m_oMail.Recipients.ResolveAll(); // to "cancel" with refusing one thought object has to resolve a name
                    }
                    else
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Info, "OutlookInspector Mail_BeforeCheckNames: no RecipientChange -> ignore checked names\n");
                    }
                }
            }
            // The result feeds IsFaxMessage and decides whether FaxOptions_Click runs a pass
            // first.
            m_bIsFaxMessage = bFax;
            // Reset only here; an exception thrown outside the per-recipient try blocks would
            // leave it set.
            m_bCheckingNamesAllready = false;
        }

        /// <summary>
        /// Appends one wrapped number to the line for the recipient type, unknown types going to
        /// To. In cloud mode with no prefix the entry is "Name [SMTP:address];", otherwise "Name
        /// address;"; the name is trimmed. Example: " Office " with "fax:0301234" outside cloud
        /// mode appends "Office fax:0301234;".
        /// </summary>
        private static void AddPhoneNumber(ref string sNewTo, ref string sNewCC, ref string sNewBCC, Microsoft.Office.Interop.Outlook.Recipient rcp, string rcpName, string rcpAddress, string rcpAddressPrefix)
        {
            switch (rcp.Type)
            {
                case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(rcpAddressPrefix))
                        sNewCC = sNewCC + String.Format("{0} [SMTP:{1}];", rcpName.Trim(), rcpAddress);
                    else
                        sNewCC = sNewCC + String.Format("{0} {1};", rcpName.Trim(), rcpAddress);
                    break;
                case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(rcpAddressPrefix))
                        sNewBCC = sNewBCC + String.Format("{0} [SMTP:{1}];", rcpName.Trim(), rcpAddress);
                    else
                        sNewBCC = sNewBCC + String.Format("{0} {1};", rcpName.Trim(), rcpAddress);
                    break;
                case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olTo:
                default:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && String.IsNullOrEmpty(rcpAddressPrefix))
                        sNewTo = sNewTo + String.Format("{0} [SMTP:{1}];", rcpName.Trim(), rcpAddress);
                    else
                        sNewTo = sNewTo + String.Format("{0} {1};", rcpName.Trim(), rcpAddress);
                    break;
            }
                OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", rcpAddress));
        }

        /// <summary>
        /// Keeps only digits, '+', 'i' and 'I', checked one character at a time; null or empty
        /// input gives "". Example: "(030) 12-34" becomes "0301234".
        /// </summary>
        private String ReplaceNonNumeric(string sNumber)
        {
            if (String.IsNullOrEmpty(sNumber))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            Regex rx = new Regex("[\\d\\+iI]");
            foreach (char c in sNumber.ToCharArray())
            {
                if (rx.IsMatch(c.ToString()))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends only the name followed by ';' to the line for the recipient type, unknown types
        /// going to To; the address is only written to the log. Example: name "Office" in CC
        /// appends "Office;" to the CC line.
        /// </summary>
        private void AddNonPhoneNumber(ref string sNewTo, ref string sNewCC, ref string sNewBCC, int rcpType, string rcpName, string rcpAddress)
        {
            switch (rcpType)
            {
                case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC:
                    sNewCC = sNewCC + rcpName + ';';
                    break;
                case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC:
                    sNewBCC = sNewBCC + rcpName + ';';
                    break;
                case (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olTo:
                default:
                    sNewTo = sNewTo + rcpName + ';';
                    break;
            }
            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector Mail_BeforeCheckNames: {0} is not a phone number", rcpAddress));
        }

        /// <summary>
        /// open faxoption dialog
        /// </summary>
        internal void FaxOptions_Click()
        {
            // Writes a fixed log message; the empty argument array fills no placeholder.
            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OutlookInspector FaxOptions_Click()", new object[0]));

            // When the last pass found no fax recipient, a pass runs first so the recipients get
            // their fax form; the dialog opens whatever it finds.
            if (!m_bIsFaxMessage)
            {
                Mail_BeforeCheckNames();
            }
            // One dialog per wrapper, created on the first click.
            if (m_dlgFaxOptions == null)
            {
                m_dlgFaxOptions = new frmFaxOptions();
            }

            // nasty outlook!
            Microsoft.Office.Interop.Outlook.UserProperty oCoverpageName = null;
            // The properties found below are kept: after OK an existing one is overwritten, and a
            // missing one is added only when the dialog holds text or a checked box.
            Microsoft.Office.Interop.Outlook.UserProperty oCoverpageOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty oECMOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty oElectronicSignatureOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty oFaxPolling = null;
            Microsoft.Office.Interop.Outlook.UserProperty oFileTransfer = null;
            Microsoft.Office.Interop.Outlook.UserProperty oFullFeedback = null;
            Microsoft.Office.Interop.Outlook.UserProperty oG3C = null;
            Microsoft.Office.Interop.Outlook.UserProperty oLetterAttach = null;
            Microsoft.Office.Interop.Outlook.UserProperty oLetterAttachOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty oLetterCoverpage = null;
            Microsoft.Office.Interop.Outlook.UserProperty oLetterCoverpageOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty oIgnoreBodyText = null;
            Microsoft.Office.Interop.Outlook.UserProperty oPrinterCopyOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty oResolution = null;
            Microsoft.Office.Interop.Outlook.UserProperty oSendTime = null;
            Microsoft.Office.Interop.Outlook.UserProperty oSignatureOff = null;

            // get values
            try
            {
                // Each option is read from the mail's user properties; a found value is copied
                // into its control, a missing one leaves the control as it was.
                oCoverpageName = m_oMail.UserProperties.Find("FCoverpageName", true);
                if (oCoverpageName != null)
                {
                    m_dlgFaxOptions.cboCover.Text = oCoverpageName.Value.ToString();
                }

                oCoverpageOff = m_oMail.UserProperties.Find("FCoverpageOff", true);
                if (oCoverpageOff != null)
                {
                    // Yes/no options are read with Convert.ToBoolean.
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
                // FResolution true selects fine resolution, false the default resolution; without
                // the property neither option is changed.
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
                // An FSendTime property means a later send; its text must have the exact form
                // hour:minute, a space, then day.month.year with four year digits. Text in another
                // form throws, the catch below logs it and FSignatureOff is then not read.
                oSendTime = m_oMail.UserProperties.Find("FSendTime", true);
                if (oSendTime != null)
                {
                    m_dlgFaxOptions.optSendTimeLater.Checked = true;
                    m_dlgFaxOptions.dtSendTimeLater.Value = DateTime.ParseExact(Convert.ToString(oSendTime.Value), "HH:mm dd.MM.yyyy", new System.Globalization.DateTimeFormatInfo());
                }
                oSignatureOff = m_oMail.UserProperties.Find("FSignatureOff", true);
                if (oSignatureOff != null)
                {
                    m_dlgFaxOptions.chkNoSignature.Checked = Convert.ToBoolean(oSignatureOff.Value);
                }
            }
            catch (COMException comEx)
            {
                // A failure stops loading the remaining options, but the dialog still opens with
                // what was set so far.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill dialog COM:\n" + comEx.Message + "\n" + comEx.InnerException + "\n" + comEx.Source);
            }
            catch (Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill dialog:\n" + ex.Message + "\n" + ex.Source);
            }
            // open option form
            if (m_dlgFaxOptions.ShowDialog() == DialogResult.OK)
            {
                // put values back, as usual outlook does not alow simple enum
                try
                {
                    // Text options: an existing property takes the new text, a missing one is
                    // added only for non-empty text.
                    if (oCoverpageName != null)
                    {
                        oCoverpageName.Value = m_dlgFaxOptions.cboCover.Text;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(m_dlgFaxOptions.cboCover.Text))
                        {
                            oCoverpageName = m_oMail.UserProperties.Add("FCoverpageName", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, missing);
                            oCoverpageName.Value = m_dlgFaxOptions.cboCover.Text;
                        }
                    }
                    // The same value is also stored as a named MAPI string property through
                    // PropertyAccessor, always, even when no user property was added.
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FCoverpageName", m_dlgFaxOptions.cboCover.Text);

                    // Yes/no options follow the same pattern: existing properties take the new
                    // state, missing ones are added only when the box is checked.
                    if (oCoverpageOff != null)
                    {
                        oCoverpageOff.Value = m_dlgFaxOptions.chkNoCover.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkNoCover.Checked)
                        {
                            oCoverpageOff = m_oMail.UserProperties.Add("FCoverpageOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oCoverpageOff.Value = m_dlgFaxOptions.chkNoCover.Checked;
                        }
                    }
                    // Booleans are stored in the MAPI property as the text "True" or "False".
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FCoverpageOff", m_dlgFaxOptions.chkNoCover.Checked.ToString());

                    if (oECMOff != null)
                    {
                        oECMOff.Value = m_dlgFaxOptions.chkNoECM.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkNoECM.Checked)
                        {
                            oECMOff = m_oMail.UserProperties.Add("FECMOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oECMOff.Value = m_dlgFaxOptions.chkNoECM.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FECMOff", m_dlgFaxOptions.chkNoECM.Checked.ToString());

                    if (oElectronicSignatureOff != null)
                    {
                        oElectronicSignatureOff.Value = m_dlgFaxOptions.chkNoDigiSeal.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkNoDigiSeal.Checked)
                        {
                            oElectronicSignatureOff = m_oMail.UserProperties.Add("FElectronicSignatureOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oElectronicSignatureOff.Value = m_dlgFaxOptions.chkNoDigiSeal.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FElectronicSignatureOff", m_dlgFaxOptions.chkNoDigiSeal.Checked.ToString());

                    if (oFaxPolling != null)
                    {
                        oFaxPolling.Value = m_dlgFaxOptions.chkFaxPoll.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkFaxPoll.Checked)
                        {
                            oFaxPolling = m_oMail.UserProperties.Add("FFaxPolling", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oFaxPolling.Value = m_dlgFaxOptions.chkFaxPoll.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFaxPolling", m_dlgFaxOptions.chkFaxPoll.Checked.ToString());

                    if (oFileTransfer != null)
                    {
                        oFileTransfer.Value = m_dlgFaxOptions.chkFileTransfer.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkFileTransfer.Checked)
                        {
                            oFileTransfer = m_oMail.UserProperties.Add("FFileTransfer", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oFileTransfer.Value = m_dlgFaxOptions.chkFileTransfer.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFileTransfer", m_dlgFaxOptions.chkFileTransfer.Checked.ToString());

                    if (oFullFeedback != null)
                    {
                        oFullFeedback.Value = m_dlgFaxOptions.chkFeedback.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkFeedback.Checked)
                        {
                            oFullFeedback = m_oMail.UserProperties.Add("FFullFeedback", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oFullFeedback.Value = m_dlgFaxOptions.chkFeedback.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFullFeedback", m_dlgFaxOptions.chkFeedback.Checked.ToString());

                    if (oG3C != null)
                    {
                        oG3C.Value = m_dlgFaxOptions.chk64kbs.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chk64kbs.Checked)
                        {
                            oG3C = m_oMail.UserProperties.Add("FG3C", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oG3C.Value = m_dlgFaxOptions.chk64kbs.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FG3C", m_dlgFaxOptions.chk64kbs.Checked.ToString());

                    if (oLetterAttach != null)
                    {
                        oLetterAttach.Value = m_dlgFaxOptions.cboLetterAtt.Text;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(m_dlgFaxOptions.cboLetterAtt.Text))
                        {
                            oLetterAttach = m_oMail.UserProperties.Add("FLetterAttach", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, missing);
                            oLetterAttach.Value = m_dlgFaxOptions.cboLetterAtt.Text;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterAttach", m_dlgFaxOptions.cboLetterAtt.Text);

                    if (oLetterAttachOff != null)
                    {
                        oLetterAttachOff.Value = m_dlgFaxOptions.chkNoLetterAtt.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkNoLetterAtt.Checked)
                        {
                            oLetterAttachOff = m_oMail.UserProperties.Add("FLetterAttachOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oLetterAttachOff.Value = m_dlgFaxOptions.chkNoLetterAtt.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterAttachOff", m_dlgFaxOptions.chkNoLetterAtt.Checked.ToString());

                    if (oLetterCoverpage != null)
                    {
                        oLetterCoverpage.Value = m_dlgFaxOptions.cboLetterBody.Text;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(m_dlgFaxOptions.cboLetterBody.Text))
                        {
                            oLetterCoverpage = m_oMail.UserProperties.Add("FLetterCoverpage", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, missing);
                            oLetterCoverpage.Value = m_dlgFaxOptions.cboLetterBody.Text;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterCoverpage", m_dlgFaxOptions.cboLetterBody.Text);

                    if (oLetterCoverpageOff != null)
                    {
                        oLetterCoverpageOff.Value = m_dlgFaxOptions.chkNoLetterBody.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkNoLetterBody.Checked)
                        {
                            oLetterCoverpageOff = m_oMail.UserProperties.Add("FLetterCoverpageOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oLetterCoverpageOff.Value = m_dlgFaxOptions.chkNoLetterBody.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterCoverpageOff", m_dlgFaxOptions.chkNoLetterBody.Checked.ToString());

                    if (oIgnoreBodyText != null)
                    {
                        oIgnoreBodyText.Value = m_dlgFaxOptions.chkNoBody.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkNoBody.Checked)
                        {
                            oIgnoreBodyText = m_oMail.UserProperties.Add("FIgnoreBodyText", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oIgnoreBodyText.Value = m_dlgFaxOptions.chkNoBody.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FIgnoreBodyText", m_dlgFaxOptions.chkNoBody.Checked.ToString());

                    if (oPrinterCopyOff != null)
                    {
                        oPrinterCopyOff.Value = m_dlgFaxOptions.chkNoPrintout.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkNoPrintout.Checked)
                        {
                            oPrinterCopyOff = m_oMail.UserProperties.Add("FPrinterCopyOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oPrinterCopyOff.Value = m_dlgFaxOptions.chkNoPrintout.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FPrinterCopyOff", m_dlgFaxOptions.chkNoPrintout.Checked.ToString());

                    // FResolution stores true for fine resolution; default resolution is stored as
                    // false only when the property already exists.
                    if (oResolution != null)
                    {
                        oResolution.Value = m_dlgFaxOptions.optResFine.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.optResFine.Checked)
                        {
                            oResolution = m_oMail.UserProperties.Add("FResolution", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oResolution.Value = m_dlgFaxOptions.optResFine.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FResolution", m_dlgFaxOptions.optResFine.Checked.ToString());

                    // With an existing FSendTime a later send stores the chosen time; otherwise
                    // the time this wrapper was created is stored, in both properties and in the
                    // same format as read above.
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
                    else
                    {
                        // Without an existing FSendTime only a later send adds it; otherwise no
                        // send time is written at all.
                        if (m_dlgFaxOptions.optSendTimeLater.Checked)
                        {
                            oSendTime = m_oMail.UserProperties.Add("FSendTime", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, missing);
                            oSendTime.Value = m_dlgFaxOptions.dtSendTimeLater.Value.ToString("HH:mm dd.MM.yyyy");
                            m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", m_dlgFaxOptions.dtSendTimeLater.Value.ToString("HH:mm dd.MM.yyyy"));
                        }
                    }

                    if (oSignatureOff != null)
                    {
                        oSignatureOff.Value = m_dlgFaxOptions.chkNoSignature.Checked;
                    }
                    else
                    {
                        if (m_dlgFaxOptions.chkNoSignature.Checked)
                        {
                            oSignatureOff = m_oMail.UserProperties.Add("FSignatureOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                            oSignatureOff.Value = m_dlgFaxOptions.chkNoSignature.Checked;
                        }
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSignatureOff", m_dlgFaxOptions.chkNoSignature.Checked.ToString());

                    // Save stores all changes in the mail; an exception earlier in this block
                    // skips the save and only logs.
                    m_oMail.Save();
                }
                catch (COMException comEx)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill mail COM:\n" + comEx.Message + "\n" + comEx.InnerException + "\n" + comEx.Source);
                }
                catch (Exception ex)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill mail:\n" + ex.Message + "\n" + ex.Source);
                }
            }
        }

        /// <summary>
        /// Clears the attached flag so a later Attach can search again; called from the window
        /// close handler, and does nothing when not attached.
        /// </summary>
        internal void Detach()
        {
            if (!m_bAttached)
            {
                return;
            }
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Detach()");
            m_bAttached = false;
        }
        #endregion // Methods

    }
}
