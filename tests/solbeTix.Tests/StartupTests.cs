using System.Text.RegularExpressions;
using BrareMex.Client.OutlookAddin.solbeTix;
using OfficeStandIn;
using Xunit;

public class StartupTests
{
    [Fact]
    public void StartupWrapsTheWindowsAndShutdownReleasesThem()
    {
        Profile.Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Profile.Set(@"Software\Priroza\fomclient\outlook\addin", "LogLevel", "Debug");
        OutlookApplication outlook = new OutlookApplication();
        outlook.OpenExplorer(null);
        AddInRunner runner = Profile.Start(outlook);
        outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true).Display(false);
        runner.Shutdown();

        string log = Profile.Log();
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
