using System.IO;
using Microsoft.Office.Interop.Outlook;
using BrareMex.Client.OutlookAddin.telriRio;
using OfficeStandIn;
using Xunit;

public class StartupTests
{
    [Fact]
    public void StartupWrapsTheOpenWindowsAndShutdownCleansUp()
    {
        string left = Path.Combine(Profile.TempVox, "left.wav");
        OutlookApplication outlook = Ui.Run(() => new OutlookApplication());
        OutlookContactItem contact = Ui.Run(() =>
        {
            outlook.OpenExplorer(null);
            OutlookContactItem c = (OutlookContactItem)outlook.CreateItem(OlItemType.olContactItem);
            c.FullName = "Eva Beispiel";
            c.HomeFaxNumber = "030 123456";
            c.Display(false);
            return c;
        });

        AddInRunner runner = Ui.Run(() => AddInRunner.Start(outlook, typeof(OMClientAddin).Assembly));
        Assert.NotNull(outlook.ActiveExplorer().CommandBars["BrareMex Client"]);
        Assert.Contains(Ui.Wait(() => runner.Press(contact.Inspector, "mnuFax"), l => l.Count > 2), l => l.Contains("Eva Beispiel - Home: 030 123456"));

        File.WriteAllText(left, "");
        Ui.Run(() => runner.Shutdown());
        Assert.False(File.Exists(left));
    }
}
