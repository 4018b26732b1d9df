using System.Text.RegularExpressions;
using BrareMex.Client.OutlookAddin.solbeTix;
using Xunit;

public class StartupTests : AddIn
{
    public StartupTests() : base(typeof(OMClientAddin).Assembly) { }

    [Fact]
    public void StartupWrapsTheWindowsAndShutdownReleasesThem()
    {
        Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Set(@"Software\Priroza\fomclient\outlook\addin", "LogLevel", "Debug");
        Ui.Run(() => Outlook.OpenExplorer(null));
        Start();
        Ui.Run(() => Outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true).Display(false));
        Stop();

        string log = Log();
        Assert.Contains("Load Settings - End", log);
        // The voice check needs the server name, which came from the registry.
        Assert.Contains("IPM.NOTE.FFVOICE found", log);
        // The main window open before the start and the item window opened after it.
        Assert.Equal(2, Regex.Matches(log, @"OutlookInspector Attach\(\)").Count);
        Assert.Contains("OutlookInspector Detach()", log);
        Assert.Contains("OutlookExplorer Detach()", log);
        Assert.EndsWith("---End !!!---", log.Trim());
    }
}
