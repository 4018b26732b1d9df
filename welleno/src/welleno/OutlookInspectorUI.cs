/*
 * Adds a toolbar to one Outlook item window and handles the fax and SMS addressing of mails
 * written in it. The constructor hooks the window's Activate and Close events. Activate calls
 * Attach, which builds the toolbar, hooks the mail's Send and BeforeCheckNames events and starts a
 * background search; that search's progress reports fill the Fax and SMS menus. Close calls
 * Detach, which undoes this, and then releases the item. Before names are checked,
 * Mail_BeforeCheckNames rebuilds the To, CC and BCC lines so phone numbers become fax or SMS
 * addresses made from configured prefixes and postfixes, while on Send, Mail_CheckSend measures
 * the text of a mail to an SMS recipient against a maximum number of parts and the fax options
 * button stores dialog choices as user properties on the mail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NSpring.Logging;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrareMex.Client.OutlookAddin.welleno
{
    partial class OutlookInspectorUI
    {
        /// <summary>
        /// Name passed to CommandBars.Add in Attach; a toolbar of this name is created on each
        /// attach and deleted again on each Detach.
        /// </summary>
        private static String DEFAULT_COMMANDBAR_NAME = "BrareMex Client";
        /// <summary>
        /// Text that PositionName returns for the menu bar position, in place of a position word
        /// such as "Top".
        /// </summary>
        private static String DEFAULT_OUTLOOK_MENU_NAME = "Menu Bar";

        /// <summary>
        /// The item window this object wraps; its Activate and Close events are hooked in the
        /// constructor, and its CommandBars collection receives the toolbar.
        /// </summary>
        private Outlook.Inspector m_oiOutlookInspector = null;
        /// <summary>
        /// The item shown in the window, read once at construction. The voice buttons and the
        /// number search use it; ReleaseInspectorItem releases its COM reference and sets this to
        /// null.
        /// </summary>
        private object m_objOutlookItem = null;
        /// <summary>
        /// Set once Attach has built the controls and cleared at the start of Detach. It makes
        /// repeated Attach or Detach calls do nothing, and bwFindNumbers_ProgressChanged drops
        /// reports that arrive while it is false.
        /// </summary>
        private bool m_bAttached = false;
        /// <summary>
        /// True when the item is a MailItem. The Send and check-names handlers and the event
        /// hook-ups test it before touching m_oMail, which is null otherwise.
        /// </summary>
        private bool m_bIsMail = false;
        /// <summary>
        /// True for a mail whose Sent flag is false; together with the FaxOptionsVisible setting it
        /// decides whether Attach shows the fax options entries.
        /// </summary>
        private bool m_bIsNewMail = false;
        /// <summary>
        /// Result of the last Mail_BeforeCheckNames pass: true when a recipient was taken as fax or
        /// SMS. The fax options click runs that pass first only while this is false.
        /// </summary>
        private bool m_bIsFaxMessage = false;

 #region " enhanced Toolbar "
        /// <summary>
        /// The toolbar built by Attach; null before the first attach and after Detach. SaveSettings
        /// reads its place, so it must still exist when SaveSettings runs.
        /// </summary>
        private Microsoft.Office.Core.CommandBar m_tbToolBar = null;
        private Microsoft.Office.Core.CommandBarButton m_popbtnToMyPhone = null;
        private Microsoft.Office.Core.CommandBarPopup m_poptools = null;
        /// <summary>
        /// Voice popup; Attach sets its visibility from the settings, and InspectThis later sets
        /// Enabled from Voxing.IsVoiceMessage.
        /// </summary>
        private Microsoft.Office.Core.CommandBarPopup m_popVoice = null;
        private Microsoft.Office.Core.CommandBarButton m_popbtnPlayVoiceMsg = null;
        /// <summary>
        /// Two buttons open the same fax options dialog: this one sits directly on the toolbar,
        /// m_poptoolsbtnFaxOptions inside m_poptools, and both share the popup's visibility.
        /// </summary>
        private Microsoft.Office.Core.CommandBarButton m_popbtnFaxOptions = null;
        private Microsoft.Office.Core.CommandBarButton m_poptoolsbtnFaxOptions = null;
        /// <summary>
        /// The Fax and SMS popups start hidden; AddNumberButton fills them with contact numbers and
        /// shows a popup once it has its first entry.
        /// </summary>
        private Microsoft.Office.Core.CommandBarPopup m_popFax = null;
        private Microsoft.Office.Core.CommandBarPopup m_popSms = null;
        /// <summary>
        /// Background worker created anew on each Attach; Detach asks it to cancel.
        /// </summary>
        private OutlookBackgroundWorker m_bwFindNumbers = null;
        /// <summary>
        /// Re-entry guard for Mail_BeforeCheckNames, up while a pass rewrites the recipients so
        /// that a nested call returns at once.
        /// </summary>
        private bool m_bCheckingNamesAllready = false;
        private Outlook.MailItem m_oMail = null;
        /// <summary>
        /// Fax options dialog, created on first use and kept for later clicks, so a control whose
        /// user property is absent keeps the value from the previous showing.
        /// </summary>
        private frmFaxOptions m_dlgFaxOptions = null;
 #endregion

        /// <summary>
        /// The moment this object was constructed. When an existing FSendTime property is saved
        /// with "send later" turned off, this time is written in its place.
        /// </summary>
        private DateTime dtDefaultOutlookTime = DateTime.Now;

        /// <summary>
        /// Wraps the item window and its item. The toolbar is built at once when arg_bAttach is
        /// set, otherwise when the window is activated; closing the window releases the item.
        /// </summary>
        internal OutlookInspectorUI(Outlook.Inspector arg_oiInspector, bool arg_bAttach)
        {
            m_oiOutlookInspector = arg_oiInspector;
            // CurrentItem is read once here; the same item object serves the toolbar actions until
            // the window closes.
            m_objOutlookItem = arg_oiInspector.CurrentItem;
            m_oMail = m_objOutlookItem as Outlook.MailItem;
            m_bIsMail = (m_oMail != null);
            if (m_bIsMail)
            {
                // A mail that was neither sent nor received is being written.
                m_bIsNewMail = !m_oMail.Sent;
            }

            // Inspector has Activate and Close methods with the same names as its events, so the
            // events are reached through the InspectorEvents_10_Event interface to avoid the
            // ambiguity.
            Outlook.InspectorEvents_10_Event evInspector = m_oiOutlookInspector;
            // Every activation calls Attach, which does nothing while already attached, so the
            // toolbar is only rebuilt after a Detach.
            evInspector.Activate += new Outlook.InspectorEvents_10_ActivateEventHandler(ReattachInspector);
            // Close runs Detach and then releases the item, so a closing window needs no other
            // teardown.
            evInspector.Close += new Outlook.InspectorEvents_10_CloseEventHandler(ReleaseInspectorItem);

            // Without arg_bAttach the toolbar first appears at the next Activate.
            if (arg_bAttach)
            {
                Attach();
            }
        }

        /// <summary>
        /// Builds the "BrareMex Client" toolbar at its saved place, follows the mail's send and
        /// check-names events and starts the number search, which enables the voice menu for
        /// voice messages and fills the Fax and SMS menus. Does nothing while attached.
        /// </summary>
        internal void Attach()
        {
            // Guards against a second toolbar and a second worker when an attached window is
            // activated again.
            if (m_bAttached)
            {
                return;
            }
            OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Attach()");

            // The arguments ask for a toolbar at the top that is not a menu bar and is temporary,
            // so Office does not keep it between sessions; Detach also deletes it explicitly.
            m_tbToolBar = m_oiOutlookInspector.CommandBars.Add(DEFAULT_COMMANDBAR_NAME, Microsoft.Office.Core.MsoBarPosition.msoBarTop, false, true);
            // A place saved by an earlier SaveSettings overrides the default top position.
            // Position, row, left and top are restored here, while the height and width that
            // SaveSettings also stores are not read back.
            if (OMClientAddin_Globals.g_Settings.InspectorTbPositionWasSaved)
            {
                m_tbToolBar.Position = OMClientAddin_Globals.g_Settings.InspectorTbPosition;
                m_tbToolBar.RowIndex = OMClientAddin_Globals.g_Settings.InspectorTbRowIndex;
                m_tbToolBar.Left = OMClientAddin_Globals.g_Settings.InspectorTbLeft;
                m_tbToolBar.Top = OMClientAddin_Globals.g_Settings.InspectorTbTop;
            }
            m_tbToolBar.Visible = true;

            // The fax options are offered only on a mail that is being written.
            m_poptools = (Microsoft.Office.Core.CommandBarPopup)m_tbToolBar.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, missing, missing, missing, true);
            // This caption comes from the settings, whereas the other captions are looked up in
            // the resources by key.
            m_poptools.Caption = OMClientAddin_Globals.g_Settings.OutlookCaption;
            // Trace: a received mail has Sent true, so m_bIsNewMail is false and the popup stays
            // hidden whatever FaxOptionsVisible says.
            m_poptools.Visible = m_bIsNewMail && OMClientAddin_Globals.g_Settings.FaxOptionsVisible;
            m_poptoolsbtnFaxOptions = (Microsoft.Office.Core.CommandBarButton)m_poptools.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlButton, missing, missing, missing, true);
            m_poptoolsbtnFaxOptions.Caption = OMClientAddin_Resources.ResourceManager.GetString("FaxOptions");
            m_poptoolsbtnFaxOptions.Click += new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(popbtnFaxOptions_Click);
            // A second fax options button placed on the toolbar itself and wired to the same
            // handler as the popup entry.
            m_popbtnFaxOptions = (Microsoft.Office.Core.CommandBarButton)m_tbToolBar.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlButton, missing, missing, missing, true);
            m_popbtnFaxOptions.Caption = OMClientAddin_Resources.ResourceManager.GetString("FaxOptions");
            // Copies the popup's visibility so both fax options entries appear or hide together.
            m_popbtnFaxOptions.Visible = m_poptools.Visible;
            m_popbtnFaxOptions.Click += new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(popbtnFaxOptions_Click);

            m_popVoice = (Microsoft.Office.Core.CommandBarPopup)m_tbToolBar.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, missing, missing, missing, true);
            m_popVoice.Caption = OMClientAddin_Resources.ResourceManager.GetString("Use voice");
            // The voice popup needs both a non-empty VoxNumber and the VoiceVisible setting;
            // whether its entries can be used is decided later by InspectThis through Enabled.
            m_popVoice.Visible = (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) && OMClientAddin_Globals.g_Settings.VoiceVisible);
            m_popbtnToMyPhone = (Microsoft.Office.Core.CommandBarButton)m_popVoice.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlButton, missing, missing, missing, true);
            m_popbtnToMyPhone.Caption = OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone");
            m_popbtnToMyPhone.Click += new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(popbtnToMyPhone_Click);
            m_popbtnPlayVoiceMsg = (Microsoft.Office.Core.CommandBarButton)m_popVoice.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlButton, missing, missing, missing, true);
            m_popbtnPlayVoiceMsg.Caption = OMClientAddin_Resources.ResourceManager.GetString("Play");
            m_popbtnPlayVoiceMsg.Click += new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(popbtnPlayVoiceMsg_Click);

            // The number menus show once the search has found a number for them.
            m_popFax = (Microsoft.Office.Core.CommandBarPopup)m_tbToolBar.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, missing, missing, missing, true);
            m_popFax.Caption = OMClientAddin_Resources.ResourceManager.GetString("Fax");
            m_popFax.Visible = false;
            m_popSms = (Microsoft.Office.Core.CommandBarPopup)m_tbToolBar.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, missing, missing, missing, true);
            m_popSms.Caption = OMClientAddin_Resources.ResourceManager.GetString("Sms");
            m_popSms.Visible = false;

            // Only mails get the Send and BeforeCheckNames handlers; other items get the toolbar
            // alone.
            if (m_bIsMail)
            {
                // MailItem also has a Send method, so its events are reached through the events
                // interface for the same reason as the inspector's.
                Outlook.ItemEvents_10_Event evItem = m_oMail;
                evItem.Send += new Outlook.ItemEvents_10_SendEventHandler(itemEvents_Send);
                evItem.BeforeCheckNames += new Outlook.ItemEvents_10_BeforeCheckNamesEventHandler(itemEvents_BeforeCheckNames);
            }
            // Set before the worker starts, because bwFindNumbers_ProgressChanged ignores reports
            // while this is false and an early report would otherwise be lost.
            m_bAttached = true;

            // A fresh worker per attach. Cancellation support lets Detach stop it, and progress
            // reporting carries found contacts back to bwFindNumbers_ProgressChanged.
            m_bwFindNumbers = new OutlookBackgroundWorker();
            m_bwFindNumbers.WorkerSupportsCancellation = true;
            m_bwFindNumbers.WorkerReportsProgress = true;
            m_bwFindNumbers.DoWork += new System.ComponentModel.DoWorkEventHandler(bwFindNumbers_DoWork);
            m_bwFindNumbers.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bwFindNumbers_ProgressChanged);
            // The item goes in as the argument and reaches InspectThis through
            // DoWorkEventArgs.Argument.
            m_bwFindNumbers.RunWorkerAsync(m_objOutlookItem);
        }

        /// <summary>
        /// Stops the number search and the mail's events, saves the toolbar's place and deletes
        /// the toolbar. Does nothing unless attached.
        /// </summary>
        internal void Detach()
        {
            if (!m_bAttached)
            {
                return;
            }
            OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Detach()");
            // Cleared before cancelling, so progress reports that still arrive from a running
            // search are dropped by bwFindNumbers_ProgressChanged instead of touching a toolbar
            // that is about to be deleted.
            m_bAttached = false;
            // CancelAsync only sets CancellationPending; InspectThis tests it once before
            // searching, so a search already under way runs to its end.
            m_bwFindNumbers.CancelAsync();

            if (m_bIsMail)
            {
                Outlook.ItemEvents_10_Event evItem = m_oMail;
                // Removing with a new delegate works because delegates to the same method of the
                // same instance compare equal.
                evItem.Send -= new Outlook.ItemEvents_10_SendEventHandler(itemEvents_Send);
                evItem.BeforeCheckNames -= new Outlook.ItemEvents_10_BeforeCheckNamesEventHandler(itemEvents_BeforeCheckNames);
            }

            // SaveSettings reads the toolbar's place, so it must run before the toolbar is deleted
            // on the next line.
            SaveSettings();
            // Deleting the toolbar removes all of its controls; the next Attach builds every one
            // anew.
            m_tbToolBar.Delete();
            m_tbToolBar = null;
        }

        /// <summary>
        /// Runs on the worker's thread; the value returned by InspectThis becomes the worker's
        /// result.
        /// </summary>
        private void bwFindNumbers_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            e.Result = InspectThis(e.Argument, (OutlookBackgroundWorker)sender, e);
        }

        /// <summary>
        /// A contact the search found adds its mobile, pager and radio numbers to the SMS menu and
        /// its fax numbers to the Fax menu. Numbers found in the text have no menu here.
        /// </summary>
        private void bwFindNumbers_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Reports whose UserState is not a ContactItem yield null and are ignored, as are
            // reports arriving after Detach.
            Outlook.ContactItem Contact = e.UserState as Outlook.ContactItem;
            if (Contact == null || !m_bAttached)
            {
                return;
            }
            // Each call adds at most one entry and skips empty numbers, so a contact with only a
            // business fax adds a single Fax entry and leaves the SMS menu untouched.
            AddNumberButton(m_popSms, "SMS", Contact.FullName, "Mobile", Contact.MobileTelephoneNumber);
            AddNumberButton(m_popSms, "SMS", Contact.FullName, "Pager", Contact.PagerNumber);
            AddNumberButton(m_popSms, "SMS", Contact.FullName, "Radio", Contact.RadioTelephoneNumber);
            AddNumberButton(m_popFax, "FAX", Contact.FullName, "Business", Contact.BusinessFaxNumber);
            AddNumberButton(m_popFax, "FAX", Contact.FullName, "Home", Contact.HomeFaxNumber);
            AddNumberButton(m_popFax, "FAX", Contact.FullName, "Other", Contact.OtherFaxNumber);
        }

        /// <summary>
        /// Adds "Name - kind: number" to the menu unless the number is empty or already listed
        /// (the search can report a contact more than once). The button keeps the recipient of
        /// the new message in its Parameter.
        /// </summary>
        private void AddNumberButton(Microsoft.Office.Core.CommandBarPopup arg_pop, string arg_sType, string arg_sName, string arg_sKind, string arg_sNumber)
        {
            if (string.IsNullOrEmpty(arg_sNumber))
            {
                return;
            }
            // Example: name "Help Desk", kind "Business" and number "555 0100" give "Help Desk -
            // ", then the resource text for "Business", then ": 555 0100". The kind is a resource
            // key, so that part follows the resource language.
            string sCaption = arg_sName + " - " + OMClientAddin_Resources.ResourceManager.GetString(arg_sKind) + ": " + arg_sNumber;
            // Duplicates are found by comparing whole captions, so the same number listed under
            // two different kinds still yields two entries.
            foreach (Microsoft.Office.Core.CommandBarControl ctl in arg_pop.Controls)
            {
                if (ctl.Caption == sCaption)
                {
                    return;
                }
            }
            Microsoft.Office.Core.CommandBarButton btn = (Microsoft.Office.Core.CommandBarButton)arg_pop.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlButton, missing, missing, missing, true);
            btn.Caption = sCaption;
            // For the fax example above the Parameter reads "Help Desk [FAX:555 0100]". That
            // "[type:number]" form matches the pattern Mail_BeforeCheckNames tests first, so when
            // such text reaches it as a recipient's number it is passed on unchanged.
            btn.Parameter = String.Format("{0} [{1}:{2}]", arg_sName, arg_sType, arg_sNumber);
            // Every number entry shares this handler; the Parameter is what tells the entries
            // apart.
            btn.Click += new Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler(popbtnNumber_Click);
            // The popup is shown on its first added entry; a popup that received no non-empty
            // number stays hidden.
            arg_pop.Visible = true;
        }

        /// <summary>
        /// Opens a new message to the fax or SMS number of the pressed menu entry.
        /// </summary>
        private void popbtnNumber_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The new mail is separate from the mail in this window. Its To line is the Parameter
            // of the pressed entry, and ResolveAll lets Outlook resolve it before the mail is
            // shown non-modally.
            Outlook.MailItem oMail = (Outlook.MailItem)OMClientAddin_Globals.g_MapiSession.Application.CreateItem(Outlook.OlItemType.olMailItem);
            oMail.To = Ctrl.Parameter;
            oMail.Recipients.ResolveAll();
            oMail.Display(false);
        }

        /// <summary>
        /// Read-only access to the wrapped window.
        /// </summary>
        internal Outlook.Inspector Inspector
        {
            get
            {
                return m_oiOutlookInspector;
            }
        }

        /// <summary>
        /// Reports whether Attach has run without a later Detach.
        /// </summary>
        internal bool Attached
        {
            get
            {
                return m_bAttached;
            }
        }

        /// <summary>
        /// Asks before sending when Mail_CheckSend finds the text too long for the allowed SMS
        /// parts. The default button is No, so pressing Enter cancels the send; only an explicit
        /// Yes lets it go ahead.
        /// </summary>
        private void itemEvents_Send(ref bool Cancel)
        {
            if (Mail_CheckSend() == false)
            {
                System.Windows.Forms.DialogResult res;
                res = System.Windows.Forms.MessageBox.Show(
                    OMClientAddin_Resources.ResourceManager.GetString("MaxSmsPartsMsg"),
                    OMClientAddin_Resources.ResourceManager.GetString("MaxSmsPartsCpt"),
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question,
                    System.Windows.Forms.MessageBoxDefaultButton.Button2);
                if (res == System.Windows.Forms.DialogResult.No)
                    Cancel = true;
            }
        }

        /// <summary>
        /// Cancel is never set here, so name checking always goes on after the recipients have been
        /// rewritten.
        /// </summary>
        private void itemEvents_BeforeCheckNames(ref bool Cancel)
        {
            Mail_BeforeCheckNames();
        }

        /// <summary>
        /// Returns false only when a recipient taken as SMS reaches the length check and subject
        /// plus body need more parts than SmsMaxParts allows. The check ends at the first recipient
        /// that reaches it; every other outcome, errors included, returns true so sending is not
        /// blocked.
        /// </summary>
        private bool Mail_CheckSend()
        {
            // Items that are not mails have nothing to check.
            if (m_bIsMail == false) 
                return true;

            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Mail_CheckSend start");

            // No recipients, both address extensions disabled, or a part limit below 1 each end
            // the check with true.
            Outlook.Recipients rcps = m_oMail.Recipients;
            if (rcps == null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_CheckSend: there are no recipients");
                return true;
            }
            if (rcps.Count < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_CheckSend: there are no recipients");
                return true;
            }
            // if there shouldn't be a check for fax or sms the check ends
            if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled == false
                && OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled == false)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_CheckSend: AddressExtension not enabled in settings");
                return true;
            }
            if (OMClientAddin_Globals.g_Settings.SmsMaxParts < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_CheckSend: MaxSmsParts unknown");
                return true;
            }

            // Set by any of three signs that a recipient is SMS: a resolved entry of type "SMS" or
            // with the SMS postfix, an SMS prefix and postfix around the name, or a cleaned number
            // starting with one of AddrExtSmsStarts.
            bool bSmsForce = false;
            foreach (Outlook.Recipient rcp in rcps)
            {
                try
                {
                    Outlook.AddressEntry addrEntry = null;
                    string sName = "";
                    string sNumber = "";

                    // A recipient without an address keeps an empty name and number, so none of
                    // the name rules below match and NumberGrab is handed an empty string.
                    if (rcp.Address != null)
                    {
                        addrEntry = rcp.AddressEntry;
                        sName = addrEntry.Name;
                        sNumber = addrEntry.Address;
                        if (rcp.Resolved == true)
                        {
                            string sLog = String.Format("{0}[{1}:{2}]", rcp.Name, addrEntry.Type, rcp.Address);
                            switch (addrEntry.Type)
                            {
                                case "SMS":
                                    bSmsForce = true;
                                    break;
                            }
                            // The postfix test runs on the resolved address itself and is
                            // case-sensitive here, so an address ending in the SMS postfix counts
                            // as SMS whatever its type.
                            if (addrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix))
                                bSmsForce = true;
                        }
                    }

                    // Name rules are tried in order: prefix, then postfix alone, then a ":" or "|"
                    // separator, comparing without case. With the prefix alone the rest of the
                    // name becomes the number but SMS is not forced; forcing needs prefix and
                    // postfix together.
                    if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix) == false
                        && sName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.ToLower()))
                    {
                        sNumber = sName.Substring(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.Length);
                        sName = sNumber;
                        if (sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                        {
                            sNumber = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                            sName = sNumber;
                            bSmsForce = true;
                        }
                    }
                    else if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) == false
                        && sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                    {
                        // Example with an SMS postfix "@sms": the name "12345@SMS" ends with it
                        // when case is ignored and leaves "12345" as name and number.
                        sNumber = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                        sName = sNumber;
                        bSmsForce = true;
                    }
                    else if (sName.Contains(":") || sName.Contains("|"))
                    {
                        // Example: "Office|12345" splits into name "Office" and number "12345";
                        // "Office:" with nothing after the separator gives one part and is kept as
                        // it was.
                        string[] splitted = sName.Split(new string[] { ":", "|" }, StringSplitOptions.RemoveEmptyEntries);
                        if (splitted.Length > 1)
                        {
                            sName = splitted[0];
                            sNumber = splitted[1];
                        }
                    }


                    // A number that still holds "@" is an e-mail address and is not measured.
                    if (sNumber.Contains("@") == false)
                    {
                        if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled
                            || OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                        {
                            List<string> numbers = null;
                            // When NumberGrab returns a count above zero, the first entry of
                            // numbers is used; any further numbers are only logged.
                            if (OMClient_Globals.NumberGrab(sNumber, 1, OMClientAddin_Globals.g_Settings.NumbersMaxLen, true, out numbers) > 0)
                            {
                                if (numbers.Count > 1)
                                    OMClientAddin_Globals.g_log.Log(Level.Warning,
                                        String.Format("OutlookInspector Mail_CheckSend: {0} are more than 1 phone number", sNumber));
                                sNumber = numbers[0];
                                // The number is cleaned to digits, "+", "i" and "I" before the
                                // start test, so spaces or dashes in the written number do not
                                // prevent a match.
                                sNumber = ReplaceNonNumeric(sNumber);

                                if (bSmsForce == false)
                                {
                                    // Example: with "+9" in AddrExtSmsStarts, the cleaned number
                                    // "+912345" makes the recipient SMS.
                                    foreach (string sCountrycodeStart in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
                                    {
                                        if (sNumber.StartsWith(sCountrycodeStart))
                                        {
                                            bSmsForce = true;
                                            break;
                                        }
                                    }
                                }

                                if (bSmsForce == true)
                                {
                                    // The length estimate: subject length, plus 2 when there is a
                                    // subject, plus body length.
                                    string subject = m_oMail.Subject ?? "";
                                    string body = m_oMail.Body ?? "";
                                    long lngCount = 0;
                                    if (!string.IsNullOrEmpty(subject))
                                        lngCount += 2;
                                    lngCount += subject.Length;
                                    lngCount += body.Length;

                                    OMClientAddin_Globals.g_log.Log(Level.Info,
                                        String.Format("OutlookInspector Mail_CheckSend: sms length is approximately {0} characters", lngCount));
                                    long lngRest = 0;
                                    // Parts are whole blocks of 160 characters and lngRest is what
                                    // is left over. Example with SmsMaxParts 2: subject "Hi" and a
                                    // 318-character body give 2 + 2 + 318 = 322, that is 2 parts
                                    // with 2 left, so the third test returns false; with
                                    // SmsMaxParts 3 the first test returns true. Exactly 320
                                    // characters with a limit of 2 give 2 parts, no rest, and
                                    // pass.
                                    long lngParts = System.Math.DivRem(lngCount, 160, out lngRest);

                                    // less than n-sms
                                    if (lngParts < OMClientAddin_Globals.g_Settings.SmsMaxParts)
                                        return true;
                                    // exactly n-sms without partial bytes
                                    if (lngParts == OMClientAddin_Globals.g_Settings.SmsMaxParts 
                                        && lngRest == 0)
                                        return true;
                                    // more than n-sms or n-sms with partial bytes
                                    if (lngParts >= OMClientAddin_Globals.g_Settings.SmsMaxParts
                                        && lngRest > 0)
                                        return false;
                                    // more than n-sms without partial bytes
                                    return false;
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // An error on one recipient is logged and the loop goes on with the next one;
                    // an error never blocks sending by itself.
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "OutlookInspector Mail_CheckSend:\n"
                        + exc.Message + "\n" + exc.Source);
                }

            }


            // Reached when no recipient got as far as the length check as SMS.
            return true;
         }

        /// <summary>
        /// Rewrites the To, CC and BCC lines before Outlook checks names. Each recipient becomes
        /// one ";"-ended entry in the line for its type. A resolved recipient is passed through as
        /// "name[TYPE:address]", and a number already in "[type:number]" form is passed through as
        /// it is. Otherwise the recipient is rebuilt as a fax or SMS address from prefix, number
        /// and postfix, or kept by its name alone. The new lines replace the old ones only under
        /// the condition near the end, and m_bIsFaxMessage records whether a fax or SMS recipient
        /// was seen.
        /// </summary>
        private void Mail_BeforeCheckNames()
        {
            if (m_bIsMail == false) return;
            // The guard is raised by this method while it runs; a call arriving during a pass
            // returns here.
            if (m_bCheckingNamesAllready == true) return;

            // A missing own fax number is only logged; the pass continues.
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FaxNumber) == true)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: User has no Faxaddress ");
            }
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Mail_BeforeCheckNames start");

            // The same early exits as in Mail_CheckSend, without the part-limit test; none of them
            // changes the recipients.
            Outlook.Recipients rcps = m_oMail.Recipients;
            if (rcps == null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: there are no recipients");
                return;
            }
            if (rcps.Count < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_BeforeCheckNames: there are no recipients");
                return;
            }
            // if there shouldn't be a check for fax or sms the check ends
            if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled == false
                && OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled == false)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_BeforeCheckNames: AddressExtension not enabled in settings");
                return;
            }

            // Becomes true for any fax or SMS recipient, resolved or rebuilt. At the end it
            // decides whether the lines are written back and becomes m_bIsFaxMessage.
            bool bFaxSetted = false;
            // From here on the guard stays up until the pass has finished.
            this.m_bCheckingNamesAllready = true;

            string sOldTo = m_oMail.To;
            string sOldCC = m_oMail.CC;
            string sOldBCC = m_oMail.BCC;

            // The new lines start as a single space and gain one ";"-ended entry per recipient.
            string sNewTo = " ";
            string sNewCC = " ";
            string sNewBCC = " ";
            foreach (Outlook.Recipient rcp in rcps)
            {
                try
                {
                    Outlook.AddressEntry addrEntry = null;
                    string sName = null;
                    string sNumber = null;
                    // A recipient with an address uses its address entry's name and address; one
                    // without uses its displayed name for both, in the else branch further down.
                    if (rcp.Address != null)
                    {
                        addrEntry = rcp.AddressEntry;
                        sName = addrEntry.Name;
                        sNumber = addrEntry.Address;
                        // Resolved recipients are logged in the "name[TYPE:address]" form, and
                        // sLog also carries that text into the new lines.
                        if (rcp.Resolved == true)
                        {
                            string sLog = String.Format("{0}[{1}:{2}]", rcp.Name, addrEntry.Type, rcp.Address);
                            OMClientAddin_Globals.g_log.Log(Level.Info,
                                String.Format("OutlookInspector Mail_BeforeCheckNames: check resolved recipient '{0}'", sLog));
                            // The types "FAX" and "SMS", or an address ending in the fax or SMS
                            // postfix, mark the recipient as fax or SMS; "EX", "SMTP" and other
                            // types change nothing.
                            switch (addrEntry.Type)
                            {
                                case "FAX":
                                case "SMS":
                                    bFaxSetted = true;
                                    break;
                                case "EX":
                                case "SMTP":
                                default:
                                    break;
                            }
                            if (addrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix)
                                || addrEntry.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix))
                                bFaxSetted = true;

                            // With the cloud setting on, a resolved FAX or SMS entry is not passed
                            // through; its displayed name and the number part of its address go on
                            // to the rules below and are rebuilt.
                            if (bFaxSetted == true && OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == true)
                            {
                                switch (addrEntry.Type)
                                {
                                    case "EX":
                                        break;
                                    case "SMS":
                                    case "FAX":
                                        sName = rcp.Name;
                                        // The text after the last "@" is taken as the number; an
                                        // address without "@" is used whole.
                                        if (rcp.Address.Contains("@"))
                                            sNumber = rcp.Address.Substring(rcp.Address.LastIndexOf('@') + 1);
                                        else
                                            sNumber = rcp.Address;

                                        // Clearing sLog sends the recipient on to the rebuilding
                                        // below instead of the pass-through that follows.
                                        sLog = null;
                                        break;
                                }
                            }
                            // Every other resolved recipient keeps its "name[TYPE:address]" entry
                            // unchanged in the line for its type.
                            if (string.IsNullOrEmpty(sLog) == false)
                            {
                                // rcp.Type selects the line; any type other than CC or BCC lands
                                // in To.
                                switch (rcp.Type)
                                {
                                    case (int)Outlook.OlMailRecipientType.olCC:
                                        sNewCC += sLog + ";";
                                        break;
                                    case (int)Outlook.OlMailRecipientType.olBCC:
                                        sNewBCC += sLog + ";";
                                        break;
                                    case (int)Outlook.OlMailRecipientType.olTo:
                                    default:
                                        sNewTo += sLog + ";";
                                        break;
                                }
                                OMClientAddin_Globals.g_log.Log(Level.Info,
                                    String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sLog));
                                continue;
                            }
                            if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == false
                                || bFaxSetted == false)
                                continue;
                        }
                        else
                        {
                            string sLog = String.Format("<{0}>{1}", sName , sNumber);
                            OMClientAddin_Globals.g_log.Log(Level.Info,
                                String.Format("OutlookInspector Mail_BeforeCheckNames: check unresolved recipient '{0}'", sLog));
                        }
                    }
                    else
                    {
                        // Without an address the displayed name serves as both name and number, so
                        // typed text such as "Office|12345" is still parsed by the rules below.
                        sName = rcp.Name;
                        sNumber = rcp.Name;
                        string sLog = String.Format("<{0}>{1}", sName, sNumber);
                        OMClientAddin_Globals.g_log.Log(Level.Info,
                            String.Format("OutlookInspector Mail_BeforeCheckNames: check unresolved recipient '{0}'", sLog));
                    }

                    // try to analyze the displayed (unresolved) name and number
                    System.Text.RegularExpressions.Regex rgxNumber = new System.Text.RegularExpressions.Regex(@".*\[.+\:.+\]");
                    // Matches any text with "[", something, ":", something and "]", such as "Help
                    // Desk [FAX:555 0100]" from AddNumberButton. Such a number is copied as it is
                    // into the line for its type.
                    if (rgxNumber.IsMatch(sNumber))
                    {
                        switch (rcp.Type)
                        {
                            case (int)Outlook.OlMailRecipientType.olCC:
                                sNewCC += sNumber + ";";
                                break;
                            case (int)Outlook.OlMailRecipientType.olBCC:
                                sNewBCC += sNumber + ";";
                                break;
                            case (int)Outlook.OlMailRecipientType.olTo:
                            default:
                                sNewTo += sNumber + ";";
                                break;
                        }
                        OMClientAddin_Globals.g_log.Log(Level.Info,
                            String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sNumber));
                        continue;
                    }

                    // check if fax or sms
                    {
                        // Both flags belong to this recipient alone. They are set only when prefix
                        // and postfix together, or a postfix alone, frame the name.
                        bool bSmsForce = false;
                        bool bFaxForce = false;
                        if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix) == false
                            && sName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix.ToLower()))
                        {
                            // Prefix rules come before postfix rules, and fax before SMS. Example
                            // with fax prefix "fax=" and postfix "@fx": "FAX=12345@fx" loses both
                            // and leaves "12345" as name and number with fax forced, while
                            // "fax=12345" loses only the prefix and forces nothing.
                            sNumber = sName.Substring(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix.Length);
                            sName = sNumber;
                            if (sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.ToLower()))
                            {
                                sNumber = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.Length);
                                sName = sNumber;
                                bFaxForce = true;
                            }
                        }
                        else if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix) == false
                            && sName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.ToLower()))
                        {
                            sNumber = sName.Substring(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.Length);
                            sName = sNumber;
                            if (sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                            {
                                sNumber = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                                sName = sNumber;
                                bSmsForce = true;
                            }
                        }
                        else if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix) == false
                            && sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.ToLower()))
                        {
                            sNumber = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.Length);
                            sName = sNumber;
                            bFaxForce = true;
                        }
                        else if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) == false
                            && sName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                        {
                            sNumber = sName.Substring(0, sName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                            sName = sNumber;
                            bSmsForce = true;
                        }
                        else if (sName.Contains(":") || sName.Contains("|"))
                        {
                            // The separator rule applies only when no prefix or postfix matched;
                            // with fewer than two parts, name and number stay as they were.
                            string[] splitted = sName.Split(new string[] { ":", "|" }, StringSplitOptions.RemoveEmptyEntries);
                            if (splitted.Length > 1)
                            {
                                sName = splitted[0];
                                sNumber = splitted[1];
                            }
                        }
                        else
                        {
                            // A name that matches no rule still goes on to the number test with
                            // the number it already had.
                            OMClientAddin_Globals.g_log.Log(Level.Info,
                                String.Format("OutlookInspector Mail_BeforeCheckNames: {0} doesn't contain configured prefix or postfix", sName));
                        }

                        // sNumber may be changed because the recipient is unresolved, so we need to check the number, too.
                        if (sNumber.Contains("@") == false
                            && (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled || OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled))
                        {
                            {
                                // Reached only for a number without "@" while at least one
                                // extension is enabled; otherwise the recipient is kept by name
                                // alone.
                                List<string> numbers = null;
                                if (OMClient_Globals.NumberGrab(sNumber, 1, OMClientAddin_Globals.g_Settings.NumbersMaxLen, true, out numbers) > 0)
                                {
                                    if (numbers.Count > 1)
                                        OMClientAddin_Globals.g_log.Log(Level.Warning,
                                            String.Format("OutlookInspector Mail_BeforeCheckNames: {0} are more than 1 phone number", sNumber));
                                    // The first number found, cleaned by ReplaceNonNumeric,
                                    // replaces the number; the name keeps the text the rules above
                                    // left in it.
                                    sNumber = numbers[0];
                                    sNumber = ReplaceNonNumeric(sNumber);

                                    // The AddrExtSmsStarts test runs only when neither fax nor SMS
                                    // was forced, so a fax framed by its prefix and postfix is
                                    // never turned into SMS by its number.
                                    if (bSmsForce == false
                                        && bFaxForce == false)
                                    {
                                        foreach (string sCountrycodeStart in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
                                        {
                                            if (sNumber.StartsWith(sCountrycodeStart))
                                            {
                                                bSmsForce = true;
                                                break;
                                            }
                                        }
                                    }
                                    {
                                        // Affixes are chosen here: SMS when SMS is forced and
                                        // enabled, fax when SMS is not forced and fax is enabled.
                                        // A forced SMS with SMS disabled gets no affixes, as does
                                        // an unforced number with fax disabled; such a recipient
                                        // is kept by name alone.
                                        string sPostfix = String.Empty;
                                        string sPrefix = String.Empty;
                                        if (bSmsForce == true
                                            && OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled)
                                        {
                                            sPostfix = OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix;
                                            sPrefix = OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix;
                                        }
                                        else if (bSmsForce == false
                                            && OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                                        {
                                            sPostfix = OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix;
                                            sPrefix = OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix;
                                        }
                                        // If we should send fax or sms
                                        if (!string.IsNullOrEmpty(sPostfix)
                                            || !string.IsNullOrEmpty(sPrefix))
                                        {
                                            // A name that holds "<" before ">" is wrapped whole,
                                            // brackets included, instead of the cleaned number.
                                            if (sName.Contains("<") && sName.Contains(">") && sName.IndexOf("<") < sName.IndexOf(">"))
                                            {
                                                sNumber = string.Format("{0}{1}{2}",
                                                   sPrefix,
                                                  sName,
                                                  sPostfix);
                                            }
                                            else
                                            {
                                                // Example with the fax values above: the number
                                                // "12345" becomes "fax=12345@fx".
                                                sNumber = string.Format("{0}{1}{2}",
                                                    sPrefix,
                                                    sNumber,
                                                    sPostfix);
                                            }

                                            // An address containing "@" goes straight into the
                                            // line. With the cloud setting on and no prefix it is
                                            // written as "name [SMTP:address]"; otherwise it is
                                            // "name address", e.g. "12345 fax=12345@fx;".
                                            if (sNumber.Contains("@"))
                                            {
                                                switch (rcp.Type)
                                                {
                                                    case (int)Outlook.OlMailRecipientType.olCC:
                                                        if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == true && string.IsNullOrEmpty(sPrefix))
                                                            sNewCC += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                                                        else
                                                            sNewCC += string.Format("{0} {1};", sName.Trim(), sNumber);
                                                        break;
                                                    case (int)Outlook.OlMailRecipientType.olBCC:
                                                        if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == true && string.IsNullOrEmpty(sPrefix))
                                                            sNewBCC += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                                                        else
                                                            sNewBCC += string.Format("{0} {1};", sName.Trim(), sNumber);
                                                        break;
                                                    case (int)Outlook.OlMailRecipientType.olTo:
                                                    default:
                                                        if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == true && string.IsNullOrEmpty(sPrefix))
                                                            sNewTo += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                                                        else
                                                            sNewTo += string.Format("{0} {1};", sName.Trim(), sNumber);
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // Without "@" the entry is formatted by
                                                // AddPhoneNumber, which applies the same two forms.
                                                AddPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp, sName, sNumber, sPrefix);
                                            }
                                            // Any rebuilt fax or SMS address marks the mail, which
                                            // allows the write-back at the end.
                                            bFaxSetted = true;
                                        }
                                        else
                                        {
                                            // No affixes were chosen, so the recipient is kept by
                                            // its name only.
                                            AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, sName, sNumber);
                                        }
                                    }
                                }
                                else
                                {
                                    // NumberGrab found no number, so only the name is kept.
                                    AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, sName, sNumber);
                                }
                            }
                        }
                        else
                        {
                            // A number with "@", or both extensions disabled: only the name is
                            // kept.
                            AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, sName, sNumber);
                        }
                        
                    }
                }
                catch (System.Runtime.InteropServices.COMException excCom)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector Mail_BeforeCheckNames: COM:\n"
                            + excCom.Message + "\n" + excCom.InnerException + "\n" + excCom.Source);
                    // On a COM error the recipient is kept by its displayed name so it does not
                    // drop out of the rewritten lines.
                    AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, rcp.Name, rcp.Name);
                }
                catch (Exception exc)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "OutlookInspector Mail_BeforeCheckNames:\n"
                        + exc.Message + "\n" + exc.Source);
                    // Any other error likewise keeps the displayed name.
                    AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, rcp.Type, rcp.Name, rcp.Name);
                }

            }

            // don't know why the recipients are changed by Outlook, so set them with another way if we are working with a connector to an exchange server
            if (OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("14")
                || OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == true)
            {
                // if any postfix was recognized we set the new strings to outlook
                if (bFaxSetted == true)
                {
                    // The lines are written back only when the application version string starts
                    // with "14" or the cloud setting is on, and only when bFaxSetted is true;
                    // otherwise the recipients stay as entered and the new lines are discarded.
                    m_oMail.BCC = sNewBCC;
                    m_oMail.CC = sNewCC;
                    m_oMail.To = sNewTo;
                    // ResolveAll runs while the guard is still up, so a check-names event it may
                    // raise returns at once.
                    m_oMail.Recipients.ResolveAll();
                }
            }
            
            // Recorded even when nothing was written back, so a later fax options click can skip a
            // second pass.
            m_bIsFaxMessage = bFaxSetted;
            this.m_bCheckingNamesAllready = false;
        }

        /// <param name="sAddrExtPrefix">
        /// The prefix AddressExt.Faxextension or AddressExt.SmsExtention e.g. sFax: or sSms:
        /// </param>
        private static void AddPhoneNumber(ref string sNewTo, ref string sNewCC, ref string sNewBCC,
            Outlook.Recipient rcp, string sName, string sNumber, string sAddrExtPrefix)
        {
            // Appends "name number;" with the name trimmed to the line chosen by rcp.Type. With
            // the cloud setting on and an empty prefix it appends "name [SMTP:number];" instead;
            // only the prefix decides the form, and the number is not inspected.
            switch (rcp.Type)
            {
                case (int)Outlook.OlMailRecipientType.olCC:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == true && string.IsNullOrEmpty(sAddrExtPrefix))
                        sNewCC += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewCC += string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;
                case (int)Outlook.OlMailRecipientType.olBCC:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == true && string.IsNullOrEmpty(sAddrExtPrefix))
                        sNewBCC += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewBCC += string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;
                case (int)Outlook.OlMailRecipientType.olTo:
                default:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud == true && string.IsNullOrEmpty(sAddrExtPrefix))
                        sNewTo += string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewTo += string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;
            }

            OMClientAddin_Globals.g_log.Log(Level.Info,
                String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sNumber));
        }

        /// <summary>
        /// Keeps only digits, "+", "i" and "I", in their order; for example "+1 (555) 01-00" gives
        /// "+15550100". Null or empty input gives an empty string.
        /// </summary>
        private string ReplaceNonNumeric(string sNumber)
        {
            if (string.IsNullOrEmpty(sNumber))
                return "";
            
            StringBuilder sbPhone = new StringBuilder();
            // digits, i/I and + for leading countrycode
            System.Text.RegularExpressions.Regex rgxNonNumeric = new System.Text.RegularExpressions.Regex("[\\d\\+iI]");

            // Each character is tested on its own against the one-character class.
            foreach (char chr in sNumber.ToCharArray())
                if (rgxNonNumeric.IsMatch(chr.ToString()))
                    sbPhone.Append(chr);

            return sbPhone.ToString();
        }

        /// <summary>
        /// Appends only the name and ";" to the line chosen by rcpType; sNumber is used for the log
        /// alone.
        /// </summary>
        private void AddNonPhoneNumber(ref string sNewTo, ref string sNewCC, ref string sNewBCC,
            int rcpType, string sName, string sNumber)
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

            OMClientAddin_Globals.g_log.Log(Level.Info,
                String.Format("OutlookInspector Mail_BeforeCheckNames: {0} is not a phone number", sNumber));
        }

        /// <summary>
        /// Runs on the worker's thread. A null item returns 1 at once; otherwise the result is 0,
        /// and e.Cancel is set when cancellation was requested before the search began.
        /// </summary>
        private long InspectThis(object item, OutlookBackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            if (item == null)
            {
                return 1;
            }

            long lngRet = 0;
            // Abort the operation if the user has canceled.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                // The voice popup is enabled only when Voxing.IsVoiceMessage accepts the item.
                m_popVoice.Enabled = Voxing.IsVoiceMessage(item);
                // The search is given the worker, whose progress reports reach
                // bwFindNumbers_ProgressChanged and fill the Fax and SMS menus; the minimum and
                // maximum number lengths come from the settings.
                OMClientAddin_Globals.FindNumbersInOutlookItem(worker, item, OMClientAddin_Globals.g_Settings.NumbersMinLen, OMClientAddin_Globals.g_Settings.NumbersMaxLen);
            }
            return lngRet;
        }

        /// <summary>
        /// Exposes the toolbar; a value set here replaces the toolbar that Detach deletes and
        /// SaveSettings reads.
        /// </summary>
        public Microsoft.Office.Core.CommandBar ToolBar
        {
            get
            {
                return m_tbToolBar;
            }
            set
            {
                m_tbToolBar = value;
            }
        }

        /// <summary>
        /// Names the toolbar's current position as text: the menu bar position gives
        /// DEFAULT_OUTLOOK_MENU_NAME and any unlisted value gives "unsupported". It reads
        /// m_tbToolBar, which is null outside an attach.
        /// </summary>
        public string PositionName
        {
            get
            {
                switch (m_tbToolBar.Position)
                {
                    case Microsoft.Office.Core.MsoBarPosition.msoBarBottom:
                        return "Bottom";
                    case Microsoft.Office.Core.MsoBarPosition.msoBarFloating:
                        return "Floating";
                    case Microsoft.Office.Core.MsoBarPosition.msoBarLeft:
                        return "Left";
                    case Microsoft.Office.Core.MsoBarPosition.msoBarMenuBar:
                        return DEFAULT_OUTLOOK_MENU_NAME;
                    case Microsoft.Office.Core.MsoBarPosition.msoBarPopup:
                        return "Popup";
                    case Microsoft.Office.Core.MsoBarPosition.msoBarRight:
                        return "Right";
                    case Microsoft.Office.Core.MsoBarPosition.msoBarTop:
                        return "Top";
                    default:
                        return "unsupported";
                }

            }
        }

        /// <summary>
        /// When SavePositions is on and a toolbar exists, this copies its height, left, position,
        /// row, top and width into the settings and marks them as saved. The settings are saved in
        /// every case.
        /// </summary>
        public void SaveSettings()
        {
            if (OMClientAddin_Globals.g_Settings.SavePositions
                && this.m_tbToolBar != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug,
                    "OutlookInspector Save Toolbar states");

                OMClientAddin_Globals.g_Settings.InspectorTbHeight = m_tbToolBar.Height;
                OMClientAddin_Globals.g_Settings.InspectorTbLeft = m_tbToolBar.Left;
                OMClientAddin_Globals.g_Settings.InspectorTbPosition = m_tbToolBar.Position;
                OMClientAddin_Globals.g_Settings.InspectorTbPositionWasSaved = true;
                OMClientAddin_Globals.g_Settings.InspectorTbRowIndex = m_tbToolBar.RowIndex;
                OMClientAddin_Globals.g_Settings.InspectorTbTop = m_tbToolBar.Top;
                OMClientAddin_Globals.g_Settings.InspectorTbWidth = m_tbToolBar.Width;
            }

            OMClientAddin_Globals.g_Settings.Save();
        }

        /// <summary>
        /// Both voice buttons hand the wrapped item, not the pressed button, to the shared g_vox
        /// helper.
        /// </summary>
        private void popbtnToMyPhone_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            OMClientAddin_Globals.g_vox.ToMyPhone(this.m_objOutlookItem);
        }

        private void popbtnPlayVoiceMsg_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            OMClientAddin_Globals.g_vox.Play(this.m_objOutlookItem);
        }

        /// <summary>
        /// Runs the check-names pass first unless one has already found a fax or SMS recipient. It
        /// then loads the fax options from the mail's user properties into the dialog, shows the
        /// dialog modally and, on OK, writes the choices back and saves the mail.
        /// </summary>
        private void popbtnFaxOptions_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            OMClientAddin_Globals.g_log.Log(Level.Info,
                string.Format("OutlookInspector popbtnFaxOptions_Click()"));

            // Makes sure the recipients are rewritten before options are set; while no recipient
            // is fax or SMS, m_bIsFaxMessage stays false and the pass runs on every click.
            if (m_bIsFaxMessage == false)
                Mail_BeforeCheckNames();

            if (m_dlgFaxOptions == null)
            {
                m_dlgFaxOptions = new frmFaxOptions();
            }
            // Each property found is kept in its variable, so the write-back updates that same
            // property instead of adding a second one.
            Microsoft.Office.Interop.Outlook.UserProperty upCoverpageName = null;
            Microsoft.Office.Interop.Outlook.UserProperty upCoverpageOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty upECMOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty upElectronicSignatureOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty upFaxPolling = null;
            Microsoft.Office.Interop.Outlook.UserProperty upFileTransfer = null;
            Microsoft.Office.Interop.Outlook.UserProperty upFullFeedback = null;
            Microsoft.Office.Interop.Outlook.UserProperty upG3C = null;
            Microsoft.Office.Interop.Outlook.UserProperty upLetterAttach = null;
            Microsoft.Office.Interop.Outlook.UserProperty upLetterAttachOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty upLetterCoverpage = null;
            Microsoft.Office.Interop.Outlook.UserProperty upLetterCoverpageOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty upIgnoreBodyText = null;
            Microsoft.Office.Interop.Outlook.UserProperty upPrinterCopyOff = null;
            Microsoft.Office.Interop.Outlook.UserProperty upResolution = null;
            Microsoft.Office.Interop.Outlook.UserProperty upSendTime = null;
            Microsoft.Office.Interop.Outlook.UserProperty upSignatureOff = null;
            

            // Get Attributes from mail
            try
            {

                // Find's second argument asks for a custom property; a property that is absent
                // leaves its control as it was.
                upCoverpageName = m_oMail.UserProperties.Find("FCoverpageName", true);
                if (upCoverpageName != null)
                    m_dlgFaxOptions.cboCover.Text = upCoverpageName.Value.ToString();

                upCoverpageOff = m_oMail.UserProperties.Find("FCoverpageOff", true);
                if (upCoverpageOff != null)
                    m_dlgFaxOptions.chkNoCover.Checked = Convert.ToBoolean(upCoverpageOff.Value);

                upECMOff = m_oMail.UserProperties.Find("FECMOff", true);
                if (upECMOff != null)
                    m_dlgFaxOptions.chkNoECM.Checked = Convert.ToBoolean(upECMOff.Value);

                upElectronicSignatureOff = m_oMail.UserProperties.Find("FElectronicSignatureOff", true);
                if (upElectronicSignatureOff != null)
                    m_dlgFaxOptions.chkNoDigiSeal.Checked = Convert.ToBoolean(upElectronicSignatureOff.Value);

                upFaxPolling = m_oMail.UserProperties.Find("FFaxPolling", true);
                if (upFaxPolling != null)
                    m_dlgFaxOptions.chkFaxPoll.Checked = Convert.ToBoolean(upFaxPolling.Value);

                upFileTransfer = m_oMail.UserProperties.Find("FFileTransfer", true);
                if (upFileTransfer != null)
                    m_dlgFaxOptions.chkFileTransfer.Checked = Convert.ToBoolean(upFileTransfer.Value);

                upFullFeedback = m_oMail.UserProperties.Find("FFullFeedback", true);
                if (upFullFeedback != null)
                    m_dlgFaxOptions.chkFeedback.Checked = Convert.ToBoolean(upFullFeedback.Value);

                upG3C = m_oMail.UserProperties.Find("FG3C", true);
                if (upG3C != null)
                    m_dlgFaxOptions.chk64kbs.Checked = Convert.ToBoolean(upG3C.Value);

                upLetterAttach = m_oMail.UserProperties.Find("FLetterAttach", true);
                if (upLetterAttach != null)
                    m_dlgFaxOptions.txtLetterAtt.Text = upLetterAttach.Value.ToString();

                upLetterAttachOff = m_oMail.UserProperties.Find("FLetterAttachOff", true);
                if (upLetterAttachOff != null)
                    m_dlgFaxOptions.chkNoLetterAtt.Checked = Convert.ToBoolean(upLetterAttachOff.Value);

                upLetterCoverpage = m_oMail.UserProperties.Find("FLetterCoverpage", true);
                if (upLetterCoverpage != null)
                    m_dlgFaxOptions.txtLetterBody.Text = upLetterCoverpage.Value.ToString();

                upLetterCoverpageOff = m_oMail.UserProperties.Find("FLetterCoverpageOff", true);
                if (upLetterCoverpageOff != null)
                    m_dlgFaxOptions.chkNoLetterBody.Checked = Convert.ToBoolean(upLetterCoverpageOff.Value);

                upIgnoreBodyText = m_oMail.UserProperties.Find("FIgnoreBodyText", true);
                if (upIgnoreBodyText != null)
                    m_dlgFaxOptions.chkNoBody.Checked = Convert.ToBoolean(upIgnoreBodyText.Value);

                upPrinterCopyOff = m_oMail.UserProperties.Find("FPrinterCopyOff", true);
                if (upPrinterCopyOff != null)
                    m_dlgFaxOptions.chkNoPrintout.Checked = Convert.ToBoolean(upPrinterCopyOff.Value);

                upResolution = m_oMail.UserProperties.Find("FResolution", true);
                if (upResolution != null)
                {
                    // A true FResolution selects the fine option, a false one the default option.
                    if (Convert.ToBoolean(upResolution.Value) == true)
                        m_dlgFaxOptions.optResFine.Checked = true;
                    else
                        m_dlgFaxOptions.optResDefault.Checked = true;
                }

                upSendTime = m_oMail.UserProperties.Find("FSendTime", true);
                if (upSendTime != null)
                {
                    m_dlgFaxOptions.optSendTimeLater.Checked = true;
                    // FSendTime is text in "HH:mm dd.MM.yyyy" form, parsed with a
                    // culture-independent DateTimeFormatInfo. Text in another form throws, and the
                    // catch below ends the filling there, so later controls are not loaded.
                    m_dlgFaxOptions.dtSendTimeLater.Value = DateTime.ParseExact(upSendTime.Value.ToString(), "HH:mm dd.MM.yyyy", new System.Globalization.DateTimeFormatInfo());
                }

                upSignatureOff = m_oMail.UserProperties.Find("FSignatureOff", true);
                if (upSignatureOff != null)
                    m_dlgFaxOptions.chkNoSignature.Checked = Convert.ToBoolean(upSignatureOff.Value);

            }
            catch (System.Runtime.InteropServices.COMException excCom)
            {
                // Errors while filling are only logged; the dialog is still shown with whatever
                // was loaded.
                OMClientAddin_Globals.g_log.Log(Level.Exception,
                    "Inspector Faxoptions clicked - fill dialog COM:\n" + excCom.Message + "\n" + excCom.InnerException + "\n" + excCom.Source);
            }
            catch (Exception exc)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception,
                    "Inspector Faxoptions clicked - fill dialog:\n" + exc.Message + "\n" + exc.InnerException + "\n" + exc.Source);
            }

            // SHOW DIALOG!!!
            if (m_dlgFaxOptions.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                // Set Attributes to mail
                try
                {
                    // Write-back rule for every option: a property that already exists is always
                    // overwritten, even with empty text or an unchecked box. A missing property is
                    // created only for non-empty text or a checked box, so this click never adds a
                    // property holding just a default.
                    if (upCoverpageName != null)
                    {
                        upCoverpageName.Value = m_dlgFaxOptions.cboCover.Text;
                    }
                    else if (!string.IsNullOrEmpty(m_dlgFaxOptions.cboCover.Text))
                    {
                        // Add's third argument keeps the property out of the folder's fields, and
                        // missing fills the optional format argument.
                        upCoverpageName = m_oMail.UserProperties.Add("FCoverpageName", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, missing);
                        upCoverpageName.Value = m_dlgFaxOptions.cboCover.Text;
                    }

                    if (upCoverpageOff != null)
                    {
                        upCoverpageOff.Value = m_dlgFaxOptions.chkNoCover.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoCover.Checked)
                    {
                        upCoverpageOff = m_oMail.UserProperties.Add("FCoverpageOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upCoverpageOff.Value = m_dlgFaxOptions.chkNoCover.Checked;
                    }

                    if (upECMOff != null)
                    {
                        upECMOff.Value = m_dlgFaxOptions.chkNoECM.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoECM.Checked)
                    {
                        upECMOff = m_oMail.UserProperties.Add("FECMOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upECMOff.Value = m_dlgFaxOptions.chkNoECM.Checked;
                    }

                    if (upElectronicSignatureOff != null)
                    {
                        upElectronicSignatureOff.Value = m_dlgFaxOptions.chkNoDigiSeal.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoDigiSeal.Checked)
                    {
                        upElectronicSignatureOff = m_oMail.UserProperties.Add("FElectronicSignatureOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upElectronicSignatureOff.Value = m_dlgFaxOptions.chkNoDigiSeal.Checked;
                    }

                    if (upFaxPolling != null)
                    {
                        upFaxPolling.Value = m_dlgFaxOptions.chkFaxPoll.Checked;
                    }
                    else if (m_dlgFaxOptions.chkFaxPoll.Checked)
                    {
                        upFaxPolling = m_oMail.UserProperties.Add("FFaxPolling", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upFaxPolling.Value = m_dlgFaxOptions.chkFaxPoll.Checked;
                    }

                    if (upFileTransfer != null)
                    {
                        upFileTransfer.Value = m_dlgFaxOptions.chkFileTransfer.Checked;
                    }
                    else if (m_dlgFaxOptions.chkFileTransfer.Checked)
                    {
                        upFileTransfer = m_oMail.UserProperties.Add("FFileTransfer", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upFileTransfer.Value = m_dlgFaxOptions.chkFileTransfer.Checked;
                    }

                    if (upFullFeedback != null)
                    {
                        upFullFeedback.Value = m_dlgFaxOptions.chkFeedback.Checked;
                    }
                    else if (m_dlgFaxOptions.chkFeedback.Checked)
                    {
                        upFullFeedback = m_oMail.UserProperties.Add("FFullFeedback", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upFullFeedback.Value = m_dlgFaxOptions.chkFeedback.Checked;
                    }

                    if (upG3C != null)
                    {
                        upG3C.Value = m_dlgFaxOptions.chk64kbs.Checked;
                    }
                    else if (m_dlgFaxOptions.chk64kbs.Checked)
                    {
                        upG3C = m_oMail.UserProperties.Add("FG3C", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upG3C.Value = m_dlgFaxOptions.chk64kbs.Checked;
                    }

                    if (upLetterAttach != null)
                    {
                        upLetterAttach.Value = m_dlgFaxOptions.txtLetterAtt.Text;
                    }
                    else if (!string.IsNullOrEmpty(m_dlgFaxOptions.txtLetterAtt.Text))
                    {
                        upLetterAttach = m_oMail.UserProperties.Add("FLetterAttach", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, missing);
                        upLetterAttach.Value = m_dlgFaxOptions.txtLetterAtt.Text;
                    }

                    if (upLetterAttachOff != null)
                    {
                        upLetterAttachOff.Value = m_dlgFaxOptions.chkNoLetterAtt.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoLetterAtt.Checked)
                    {
                        upLetterAttachOff = m_oMail.UserProperties.Add("FLetterAttachOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upLetterAttachOff.Value = m_dlgFaxOptions.chkNoLetterAtt.Checked;
                    }

                    if (upLetterCoverpage != null)
                    {
                        upLetterCoverpage.Value = m_dlgFaxOptions.txtLetterBody.Text;
                    }
                    else if (!string.IsNullOrEmpty(m_dlgFaxOptions.txtLetterBody.Text))
                    {
                        upLetterCoverpage = m_oMail.UserProperties.Add("FLetterCoverpage", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, missing);
                        upLetterCoverpage.Value = m_dlgFaxOptions.txtLetterBody.Text;
                    }

                    if (upLetterCoverpageOff != null)
                    {
                        upLetterCoverpageOff.Value = m_dlgFaxOptions.chkNoLetterBody.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoLetterBody.Checked)
                    {
                        upLetterCoverpageOff = m_oMail.UserProperties.Add("FLetterCoverpageOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upLetterCoverpageOff.Value = m_dlgFaxOptions.chkNoLetterBody.Checked;
                    }

                    if (upIgnoreBodyText != null)
                    {
                        upIgnoreBodyText.Value = m_dlgFaxOptions.chkNoBody.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoBody.Checked)
                    {
                        upIgnoreBodyText = m_oMail.UserProperties.Add("FIgnoreBodyText", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upIgnoreBodyText.Value = m_dlgFaxOptions.chkNoBody.Checked;
                    }

                    if (upPrinterCopyOff != null)
                    {
                        upPrinterCopyOff.Value = m_dlgFaxOptions.chkNoPrintout.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoPrintout.Checked)
                    {
                        upPrinterCopyOff = m_oMail.UserProperties.Add("FPrinterCopyOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upPrinterCopyOff.Value = m_dlgFaxOptions.chkNoPrintout.Checked;
                    }

                    if (upResolution != null)
                    {
                        // Only the fine option is stored; any other choice writes false.
                        upResolution.Value = m_dlgFaxOptions.optResFine.Checked;
                    }
                    else if (m_dlgFaxOptions.optResFine.Checked)
                    {
                        upResolution = m_oMail.UserProperties.Add("FResolution", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upResolution.Value = m_dlgFaxOptions.optResFine.Checked;
                    }

                    // With an existing FSendTime, turning "later" off does not remove the
                    // property; instead it writes the construction time from dtDefaultOutlookTime
                    // in the same format.
                    if (upSendTime != null)
                    {
                        if (m_dlgFaxOptions.optSendTimeLater.Checked)
                            upSendTime.Value = m_dlgFaxOptions.dtSendTimeLater.Value.ToString("HH:mm dd.MM.yyyy");
                        else
                            upSendTime.Value = this.dtDefaultOutlookTime.ToString("HH:mm dd.MM.yyyy");
                    }
                    else if (m_dlgFaxOptions.optSendTimeLater.Checked)
                    {
                        upSendTime = m_oMail.UserProperties.Add("FSendTime", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, missing);
                        upSendTime.Value = m_dlgFaxOptions.dtSendTimeLater.Value.ToString("HH:mm dd.MM.yyyy");
                    }

                    if (upSignatureOff != null)
                    {
                        upSignatureOff.Value = m_dlgFaxOptions.chkNoSignature.Checked;
                    }
                    else if (m_dlgFaxOptions.chkNoSignature.Checked)
                    {
                        upSignatureOff = m_oMail.UserProperties.Add("FSignatureOff", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, missing);
                        upSignatureOff.Value = m_dlgFaxOptions.chkNoSignature.Checked;
                    }
                    
                    // Saving makes the properties persist with the mail; an exception in any step
                    // above skips this save and is only logged.
                    m_oMail.Save();
                }
                catch (System.Runtime.InteropServices.COMException excCom)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "Inspector Faxoptions clicked - fill mail COM:\n" + excCom.Message + "\n" + excCom.InnerException + "\n" + excCom.Source);
                }
                catch (Exception exc)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "Inspector Faxoptions clicked - fill mail:\n" + exc.Message + "\n" + exc.InnerException + "\n" + exc.Source);
                }
            }
        }

        /// <summary>
        /// Runs when the window closes: detaches, releases the item's COM reference when it is a
        /// COM object, drops the reference and then forces a garbage collection.
        /// </summary>
        private void ReleaseInspectorItem()
        {
                    // Detach runs first, while the mail's events can still be unhooked and the
                    // toolbar deleted.
                    Detach();
                    if (m_objOutlookItem != null)
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(m_objOutlookItem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(m_objOutlookItem);
                        m_objOutlookItem = null;
                    }

                    GC.Collect();
                }
        /// <summary>
        /// Runs on every activation. Attach returns at once while the toolbar is up, so a toolbar
        /// is built only by the first activation after a construction without attaching, or after a
        /// Detach.
        /// </summary>
        private void ReattachInspector()
        {
                    Attach();
                }

       
        /// <summary>
        /// Missing.Value stands for an omitted optional argument in the COM calls above, such as
        /// Controls.Add and UserProperties.Add.
        /// </summary>
        object missing = System.Reflection.Missing.Value;

    }
}
