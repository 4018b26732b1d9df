#region Using directives

using System;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

using NSpring.Logging;

#endregion

namespace BrareMex.Client.OutlookAddin.telriRio
{
    public partial class OutlookInspectorRibbonCompose : RibbonBase
    {
        OutlookInspectorUI m_inspector;

        private void OutlookInspectorRibbonCompose_Load(object sender, RibbonUIEventArgs e)
        {
            if (Context != null)
            {
                m_inspector = OMClientAddin.FindOutlookInspector(Context);
            }

			grpFaxOptions.Visible = OMClientAddin_Globals.g_Settings.FaxOptionsVisible;
        }

        private void btnFaxOptions_Click(object sender, RibbonControlEventArgs e)
        {
			OMClientAddin_Globals.g_log.Log(Level.Info, string.Format("OutlookInspectorRibbonCompose btnFaxOptions_Click()"));
            
			if (Context != null && m_inspector == null)
            {
                m_inspector = OMClientAddin.FindOutlookInspector(Context);
            }

			if (m_inspector == null && Context is Inspector)
			{
				m_inspector = new OutlookInspectorUI((Inspector)Context);
				m_inspector.Close += new EventHandler(OMClientAddin.WrappedInspectorWindow_Close);
				m_inspector.InvalidateControl += new EventHandler<OutlookInspectorUI.InvalidateEventArgs>(OMClientAddin.WrappedInspectorWindow_InvalidateControl);
				OMClientAddin.g_lstOutlInspectors.Add(m_inspector);
			}


            if (m_inspector != null)
            {
                m_inspector.FaxOptions_Click();
            }
        }

		internal void SetVisible (bool visible)
		{
			grpFaxOptions.Visible = OMClientAddin_Globals.g_Settings.FaxOptionsVisible;
		}
    }
}
