#region Using directives

using System;
using System.Web;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

using NSpring.Logging;

#endregion

namespace BrareMex.Client.OutlookAddin.telriRio
{
    public partial class OutlookInspectorRibbonContact : RibbonBase
    {
        private OutlookInspectorUI m_inspector;

        private void OutlookInspectorRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            if (Context != null)
            {
                m_inspector = OMClientAddin.FindOutlookInspector(Context);
            }

            if (m_inspector != null)
            {
                if (m_inspector.m_lstFaxItems == null)
                {
                    m_inspector.m_lstFaxItems = new List<RibbonButton>();
                }

                if (m_inspector.m_lstSmsItems == null)
                {
                    m_inspector.m_lstSmsItems = new List<RibbonButton>();
                }

                m_inspector.Attach(this);
            }

            // Outlook can sometimes take a while to load all items, and the ribbon might not know
            // this, so fix applicable visibilities (if there are any at all)...

            grpContact.Visible = mnuFax.Visible || mnuSms.Visible;
        }


        private void OutlookInspectorRibbon_Close(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the visibility of the radial ribbon as a whole.
        /// </summary>
        internal void SetVisible()
        {
            if (m_inspector != null)
            {
                SetVisible(m_inspector.GetButtonCount() > 0);
            }
            else
            {
                SetVisible(false);
            }
        }
        
        /// <summary>
        /// Sets the visibility of the radial ribbon as a whole.
        /// </summary>
        internal void SetVisible(bool visible)
        {
            this.SuspendLayout();

            if (m_inspector != null)
            {
                m_inspector.FillMenu(ref this.mnuSms, "sms", true);
                m_inspector.FillMenu(ref this.mnuFax, "fax", true);
            }

            grpContact.Visible = visible;

            this.ResumeLayout(true);
        }

		private void mnuFax_ItemsLoading(object sender, RibbonControlEventArgs e)
		{
			// The clear here is a workaround for Outlook mysteriously fetching the same items twice...
			RibbonMenu menu = sender as RibbonMenu;
			menu.Items.Clear();

			if (m_inspector != null)
			{
				m_inspector.FillMenu(ref menu, "fax", true);
			}
			else
			{
				menu.Visible = false;
			}
		}

		private void mnuSms_ItemsLoading(object sender, RibbonControlEventArgs e)
		{
			// The clear here is a workaround for Outlook mysteriously fetching the same items twice...
			RibbonMenu menu = sender as RibbonMenu;
			menu.Items.Clear();

			if (m_inspector != null)
			{
				m_inspector.FillMenu(ref menu, "sms", true);
			}
			else
			{
				menu.Visible = false;
			}
		}
    }
}
