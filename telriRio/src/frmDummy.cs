#region Using directives

using System.Windows.Forms;
using NSpring.Logging;

#endregion

namespace BrareMex.Client.OutlookAddin
{
    /// <summary>
    /// Dummy form to register as a MDI client to rewire the MDI controls for the whole Outlook application.
    /// </summary>
    public class frmDummy : Form
    {
		internal frmDummy()
        {
            OMClientAddin_Globals.g_log.Log(Level.Debug, "Dummy ctor");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
