using System;
using System.Collections.Generic;
using Microsoft.Office.Tools.Ribbon;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;

namespace BrareMex.Client.OutlookAddin.telriRio
{
    public partial class OutlookInspectorRibbonReadmail : RibbonBase
    {
        #region
        /// <summary>
        /// parent class that has the logic of the ribbon control
        /// </summary>
        OutlookInspectorUI m_inspector;

        #endregion

        /// <summary>
        /// Load makes the voice box visible from the setting alone; SetVisible later narrows it to
        /// voicemail items.
        /// </summary>
        private void OutlookInspectorRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            // grab the ribbon instance if we have one...we will need it later.
            if (this.Context != null)
            {
                // If no inspector is found, m_inspector stays null and every handler below skips
                // its parent call.
                m_inspector = OMClientAddin.FindOutlookInspector(this.Context);
            }

            // if we have an inspector, set it up
            if (m_inspector != null)
            {
                // make sure that the parent collections are instatiated
                if (m_inspector.m_lstFaxItems == null)       this.m_inspector.m_lstFaxItems	= new List<RibbonButton>();
                // The lists are created before Attach and FillMenu run, so the parent can read
                // them without null checks.
                if (m_inspector.m_lstSmsItems == null)        this.m_inspector.m_lstSmsItems	= new List<RibbonButton>();
              
                // show the voicemail button
                this.boxVoiceMail.Visible = OMClientAddin_Globals.g_Settings.VoiceVisible;

                // attach this ribbon to the logic in the parent
                this.m_inspector.Attach(this);

                // fill the menu items from the collections, make the appropriate items visible
                m_inspector.FillMenu(ref mnuSms, "sms", true);
                // Menus are filled here once at load, and again on every ItemsLoading, because the
                // menus are Dynamic.
                m_inspector.FillMenu(ref mnuFax, "fax", true);
            }

            // hack, but looks better
            grpMail.Visible = boxVoiceMail.Visible;
        }

        private void OutlookInspectorRibbon_Close(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Makes the visible (or not) the tab by calling the parent (two different ways) either one of which will turn the visible if there
        /// are buttons in the bar below
        /// </summary>
        internal void SetVisible()
        {
            // The tab is shown only when the parent reports at least one button; with no inspector
            // it is always hidden.
            if (m_inspector != null) SetVisible(m_inspector.GetButtonCount() > 0);
            else SetVisible(false);
        }

        /// <summary>
        /// Makes the visible (or not) the tab
        /// </summary>
        internal void SetVisible(bool visible)
        {
            // make sure that, while we are manipulating everything
            // we are not doing any display
            this.SuspendLayout();

            // Unlike Load, visibility here also requires the current item to be a voicemail, so
            // the voice buttons show only for voice messages.
            if (m_inspector != null)
            {
                // show the voicemail button
                this.boxVoiceMail.Visible = (OMClientAddin_Globals.g_Settings.VoiceVisible && m_inspector.IsVoxMessage);

                //fill the menu items from the collections, make the appropriate items visible
                m_inspector.FillMenu(ref mnuSms, "sms", true);
                m_inspector.FillMenu(ref mnuFax, "fax", true);
                
            }

            // hack, but looks better
            this.grpMail.Visible = this.boxVoiceMail.Visible;

            // show it, particularly if we were in the middle of a layout operation..
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Clicks before an inspector is found, or when none exists, do nothing.
        /// </summary>
        private void btnToMyPhone_Click(object sender, RibbonControlEventArgs e)
        {
            // Call the parent handler, if we can 
            if (m_inspector != null) m_inspector.ToMyPhone_Click();
        }

        private void btnPlayVoiceMsg_Click(object sender, RibbonControlEventArgs e)
        {
            // Call the parent handler, if we can
            if (m_inspector != null) m_inspector.PlayVoiceMsg_Click();
        }

        private void mnuFax_ItemsLoading(object sender, RibbonControlEventArgs e)
        {
            // The cast yields null if the sender is not a RibbonMenu, so the Clear below would
            // then throw; this handler expects only mnuFax as sender.
            RibbonMenu lcMenu = (sender as RibbonMenu);

            // Dynamic menu are tricky: you have to put stuff in BEFORE forms loads and AFTER button click
            // (They get reset everytime the app restarts, so we empty it when this event is called).
            lcMenu.Items.Clear();

            // Without an inspector there is nothing to fill from, so the menu is hidden rather
            // than left empty.
            if (m_inspector != null)
            {
                // fill the menu items from the collections, make the appropriate items visible
                m_inspector.FillMenu(ref lcMenu, "fax", true);
            }
            else
            {
                // hide the menu
                lcMenu.Visible = false;
            }
        }

        private void mnuSms_ItemsLoading(object sender, RibbonControlEventArgs e)
        {
            // Same rule as the fax menu: the sender must be a RibbonMenu, here mnuSms.
            RibbonMenu lcMenu = (sender as RibbonMenu);

            // Dynamic menu are tricky: you have to put stuff in BEFORE forms loads and AFTER button click
            // (They get reset everytime the app restarts, so we empty it when this event is called).
            lcMenu.Items.Clear();

            // Without an inspector the menu is hidden instead of shown empty.
            if (m_inspector != null)
            {
                // fill the menu items from the collections, make the appropriate items visible
                m_inspector.FillMenu(ref lcMenu, "sms", true);
            }
            else
            {
                // hide the menu
                lcMenu.Visible = false;
            }
        }

    }
}
