using System.IO;
using Microsoft.Office.Interop.Outlook;
using BrareMex.Client.OutlookAddin.telriRio;
using OfficeStandIn;
using Xunit;

public class StartupTests : AddIn
{
    public StartupTests() : base(typeof(OMClientAddin).Assembly) { }

    [Fact]
    public void StartupWrapsTheOpenWindowsAndShutdownCleansUp()
    {
        string left = Path.Combine(Dir, "FFUMS", "Clientoutl", "tempvox", "left.wav");
        OutlookContactItem contact = Ui.Run(() =>
        {
            Outlook.OpenExplorer(null);
            OutlookContactItem c = (OutlookContactItem)Outlook.CreateItem(OlItemType.olContactItem);
            c.FullName = "Eva Beispiel";
            c.HomeFaxNumber = "030 123456";
            c.Display(false);
            return c;
        });

        Start();
        Assert.NotNull(Outlook.ActiveExplorer().CommandBars["BrareMex Client"]);
        Assert.Contains(Ui.Wait(() => Runner.Press(contact.Inspector, "mnuFax"), l => l.Count > 2), l => l.Contains("Eva Beispiel - Home: 030 123456"));

        File.WriteAllText(left, "");
        Stop();
        Assert.False(File.Exists(left));
    }
}
