using System.IO;
using System.Linq;
using BrareMex.Client.OutlookAddin.solbeTix;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OfficeStandIn;
using Xunit;

/// <summary>The add-in's jobs, each run as Outlook, Office and the user run it.</summary>
public class JobTests : AddIn
{
    public JobTests() : base(typeof(OMClientAddin).Assembly) { }

    private OutlookMailItem NewMail()
    {
        return Ui.Run(() =>
        {
            OutlookMailItem mail = (OutlookMailItem)Outlook.CreateItem(OlItemType.olMailItem);
            mail.Display(false);
            return mail;
        });
    }

    [Fact]
    public void EachWindowKindGetsItsRibbon()
    {
        Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Start();
        string ribbons = Ui.Run(() =>
        {
            OutlookExplorer explorer = Outlook.OpenExplorer(null);
            OutlookMailItem read = Outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true);
            read.Display(false);
            OutlookContactItem contact = (OutlookContactItem)Outlook.CreateItem(OlItemType.olContactItem);
            contact.Display(false);
            return string.Join("\n", new object[] { explorer, NewMail().Inspector, read.Inspector, contact.Inspector }.SelectMany(Runner.Describe));
        });
        Stop();

        Assert.Contains("dynamicMenu id=Mail_mnuFaxClient tag=mnuFaxClient label=\"Fax\" visible=True", ribbons);
        Assert.Contains("button id=btnFaxOptions tag=btnFaxOptions label=\"Fax options\" visible=True", ribbons);
        Assert.Contains("button id=btnPlayVoice tag=btnPlayVoice label=\"Play\" visible=True", ribbons);
        Assert.Contains("window: Microsoft.Outlook.Contact\n  group id=LanrinexClientGroup tag=LanrinexClientGroup label=\"BrareMex Client\"", ribbons);
    }

    [Fact]
    public void SettingsDialogSavesToTheRegistryOnOk()
    {
        Set(@"Software\Priroza\AddrExt", "FaxPrefix", "[TELEFAX:");
        Start();
        OutlookExplorer explorer = Ui.Run(() => Outlook.OpenExplorer(null));
        Ui.WithDialog(() => Runner.Press(explorer, "Mail_btnSettingsClientAddin"), d => { Dialogs.Set(d, "txtFaxPrefix", "[FAX:"); Dialogs.Click(d, "OK"); });
        Stop();

        Assert.Equal("[FAX:", Registry.GetValue(@"HKEY_CURRENT_USER\Software\Priroza\AddrExt", "FaxPrefix", null));
        Assert.Equal("[FAX:", Registry.GetValue(@"HKEY_CURRENT_USER\Software\Priroza\fomclient\outlook\addin", "AddrExtFaxPrefix", null));
    }

    [Fact]
    public void FaxOptionsAreStoredOnTheMail()
    {
        Start();
        OutlookMailItem mail = NewMail();
        Ui.WithDialog(() => Runner.Press(mail.Inspector, "btnFaxOptions"), d => { Dialogs.Set(d, "chkNoCover", "true"); Dialogs.Set(d, "optResFine", "true"); Dialogs.Click(d, "OK"); });
        Stop();

        Assert.Equal(true, mail.UserProperties.Find("FCoverpageOff", true).Value);
        Assert.Equal(true, mail.UserProperties.Find("FResolution", true).Value);
        Assert.Equal("True", mail.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FCoverpageOff"));
    }

    /// <summary>Saves the contact Hans Muster and opens the main window with a mail from him selected.</summary>
    private OutlookExplorer MailFromHansSelected()
    {
        return Ui.Run(() =>
        {
            OutlookContactItem hans = (OutlookContactItem)Outlook.CreateItem(OlItemType.olContactItem);
            hans.FullName = "Hans Muster";
            hans.Email1Address = "hans@example.org";
            hans.BusinessFaxNumber = "0711 123456";
            hans.MobileTelephoneNumber = "0171 98765";
            hans.Save();
            OutlookExplorer e = Outlook.OpenExplorer(null);
            e.Select(Outlook.ReceiveMail("Hans Muster", "hans@example.org", "Offer", "", false));
            return e;
        });
    }

    [Fact]
    public void FoundNumbersOpenANewFaxAndSms()
    {
        Start();
        OutlookExplorer explorer = MailFromHansSelected();
        Assert.Contains("label=\"Find Numbers\"", Ui.Run(() => Runner.Press(explorer, "Mail_mnuFaxClient"))[0]);
        Ui.Run(() => Runner.Press(explorer, "btnFindNumbers"));
        Ui.Until(() => Runner.Press(explorer, "Mail_mnuFaxClient").Count > 2);
        Ui.Run(() =>
        {
            Runner.Press(explorer, "Hans Muster - Business: 0711 123456");
            Runner.Press(explorer, "Mail_mnuSmsClient");
            Runner.Press(explorer, "Hans Muster - Mobile: 0171 98765");
        });
        Stop();

        AddressEntry[] to = Outlook.AllItems.OfType<OutlookMailItem>().Where(m => !m.Sent).Select(m => m.Recipients[1].AddressEntry).ToArray();
        Assert.Equal(new[] { "FAX:0711 123456", "SMS:0171 98765" }, to.Select(a => a.Type + ":" + a.Address));
    }

    [Fact]
    public void MailSelectedWhileAutoFindIsOnFillsTheMenus()
    {
        Set(@"Software\Priroza\fomclient\outlook\addin", "NoAutoFindEmailExplorer", "0");
        Start();
        OutlookExplorer explorer = MailFromHansSelected();
        Ui.Until(() => Runner.Press(explorer, "Mail_mnuFaxClient").Any(i => i.Contains("0711 123456")));
        Stop();
    }

    [Fact]
    public void FindNumbersPressedAgainWhileTheSearchRuns()
    {
        Start();
        OutlookMailItem mail = Ui.Run(() => Outlook.ReceiveMail("Hans Muster", "hans@example.org", "Offer", "Fax 0711 123456", false));
        Ui.Run(() =>
        {
            mail.Display(false);
            Runner.Press(mail.Inspector, "mnuFaxClient");
            Runner.Press(mail.Inspector, "btnFindNumbers");
            // The first search has not reported back yet, as it does so on this thread.
            Runner.Press(mail.Inspector, "btnFindNumbers");
        });
        Stop();
    }

    [Fact]
    public void PlayVoiceSavesTheMessage()
    {
        Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Start();
        Ui.Run(() =>
        {
            OutlookMailItem voice = Outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true);
            voice.Display(false);
            Runner.Press(voice.Inspector, "btnPlayVoice");
        });
        string[] saved = Ui.Wait(() => Directory.GetFiles(Dir, "*VoiceMessage.wav", SearchOption.AllDirectories), f => f.Length > 0);
        Assert.NotEmpty(saved);
        Assert.Equal(OutlookApplication.Wave(1), File.ReadAllBytes(saved[0]));
        Stop();
    }

    [Fact]
    public void CheckNamesRewritesNumbersToFaxAndSms()
    {
        Start();
        OutlookMailItem mail = NewMail();
        Ui.Run(() =>
        {
            mail.To = "Hans Muster: 0711 123456; 0171 98765";
            mail.CheckNames();
        });
        Stop();

        Assert.Equal("Hans Muster [FAX:0711123456]; 0171 98765 [SMS:017198765]", Recipients(mail));
    }

    [Fact]
    public void SendAsksBeforeATooLongSms()
    {
        Start();
        OutlookMailItem mail = NewMail();
        Ui.Run(() =>
        {
            mail.Body = new string('x', 200);
            mail.To = "0171 98765";
        });
        Ui.WithDialog(() => mail.Send(), d => Dialogs.Click(d, "No"));
        Assert.False(mail.Sent);
        Ui.WithDialog(() => mail.Send(), d => Dialogs.Click(d, "Yes"));
        Stop();

        Assert.True(mail.Sent);
    }
}
