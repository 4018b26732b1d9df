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
        /// <summary>
        /// Holds each item window's wrapper, and so its event handlers, while the window is open.
        /// </summary>
        private static List<OutlookInspectorUI> s_lstOutlInspectors = new List<OutlookInspectorUI>();

        /// <summary>
        /// Starts the global parts, then wraps every main and item window Outlook opens from now
        /// on and the main window that is already open.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            OMClientAddin_Globals.InitGlobalStuff(this.Application);
            this.m_lstOutlExplorers = new List<OutlookExplorerUI>();

            this.m_oeOutlookExplorers = this.Application.Explorers;
            this.m_oeOutlookExplorers.NewExplorer += new Microsoft.Office.Interop.Outlook.ExplorersEvents_NewExplorerEventHandler(HandleExplorerWrapperAdded);
            this.m_oiOutlookInspectors = this.Application.Inspectors;
            s_evNewInspector = new Microsoft.Office.Interop.Outlook.InspectorsEvents_NewInspectorEventHandler(newInspector_Fired);
            this.m_oiOutlookInspectors.NewInspector += s_evNewInspector;

            foreach (Microsoft.Office.Interop.Outlook.Explorer oeExplorer in this.m_oeOutlookExplorers)
            {
                HandleExplorerWrapperAdded(oeExplorer);
            }
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {

            // Clean up the OutlookExplorerUI objects stored in the list.
            foreach (OutlookExplorerUI explorerUI in this.m_lstOutlExplorers)
            {
                // Each wrapper is detached before the list is cleared, so no explorer keeps its
                // hooks after shutdown.
                explorerUI.Detach();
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

        void HandleExplorerWrapperAdded(Microsoft.Office.Interop.Outlook.Explorer arg_oeExplorer)
        {
            // The wrapper also gets the shared list, so it can reach the same list this method
            // adds it to.
            this.m_lstOutlExplorers.Add(new OutlookExplorerUI(arg_oeExplorer, this.m_lstOutlExplorers, true));
        }

        static void newInspector_Fired(Microsoft.Office.Interop.Outlook.Inspector Inspector)
        {
            // The wrapper is kept in the list until its window closes.
            OutlookInspectorUI inspectorUI = new OutlookInspectorUI(Inspector, false);
            s_lstOutlInspectors.Add(inspectorUI);
            ((Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event)Inspector).Close += delegate { s_lstOutlInspectors.Remove(inspectorUI); };
        }

        # endregion
    }
}
