using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace BrareMex.Client.OutlookAddin.welleno
{
    public sealed partial class OMFlexAddin
    {
        # region Main Code

        /// <summary>
        /// Passed where Outlook interop calls take optional arguments that are left out.
        /// </summary>
        private object missing = System.Type.Missing;
        private Microsoft.Office.Interop.Outlook.Explorers m_oeOutlookExplorers;    
        private Microsoft.Office.Interop.Outlook.Inspectors m_oiOutlookInspectors;
        private List<OutlookExplorerUI> m_lstOutlExplorers;
        private static Microsoft.Office.Interop.Outlook.InspectorsEvents_NewInspectorEventHandler 
                s_evNewInspector; // EventInspectors

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {

            // Clean up the OutlookExplorerUI objects stored in the list.
            foreach (OutlookExplorerUI lR in this.m_lstOutlExplorers)
            {
                // Each wrapper is detached before the list is cleared, so no explorer keeps its
                // hooks after shutdown.
                lR.Detach();
            }
            this.m_lstOutlExplorers.Clear();

            // Deinit global stuff in OMClientAddin_Globals.
            OMClientAddin_Globals.DeInitGlobalStuff();
        }

        # region VSTO Generated code
        private void InternalStartup()
        {
            // Called from FinishInitialization before OnStartup, so both handlers are attached
            // before Startup is raised.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        #endregion

        void HandleExplorerWrapperAdded(Microsoft.Office.Interop.Outlook.Explorer pE)
        {
            // The wrapper also gets the shared list, so it can reach the same list this method
            // adds it to.
            OutlookExplorerUI lrUI = new OutlookExplorerUI(pE, this.m_lstOutlExplorers, true);
            this.m_lstOutlExplorers.Add(lrUI);
        }

        static void newInspector_Fired(Microsoft.Office.Interop.Outlook.Inspector Inspector)
        {
            // The wrapper is not stored anywhere here.
            OutlookInspectorUI pUI1 = new OutlookInspectorUI(Inspector, false);
        }

        # endregion
    }
}
