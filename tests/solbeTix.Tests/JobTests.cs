using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OfficeStandIn;
using Xunit;

/// <summary>The add-in's jobs, each run as Outlook, Office and the user run it.</summary>
public class JobTests
{
    private readonly OutlookApplication m_outlook = new OutlookApplication();

    private OutlookMailItem NewMail()
    {
        OutlookMailItem mail = (OutlookMailItem)m_outlook.CreateItem(OlItemType.olMailItem);
        mail.Display(false);
        return mail;
    }

    [Fact]
    public void EachWindowKindGetsItsRibbon()
    {
        Profile.Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookExplorer explorer = m_outlook.OpenExplorer(null);
        OutlookMailItem read = m_outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true);
        read.Display(false);
        OutlookContactItem contact = (OutlookContactItem)m_outlook.CreateItem(OlItemType.olContactItem);
        contact.Display(false);
        string ribbons = string.Join("\n", new object[] { explorer, NewMail().Inspector, read.Inspector, contact.Inspector }.SelectMany(runner.Describe));
        runner.Shutdown();

        Assert.Contains("dynamicMenu id=Mail_mnuFaxClient tag=mnuFaxClient label=\"Fax\" visible=True", ribbons);
        Assert.Contains("button id=btnFaxOptions tag=btnFaxOptions label=\"Fax options\" visible=True", ribbons);
        Assert.Contains("button id=btnPlayVoice tag=btnPlayVoice label=\"Play\" visible=True", ribbons);
        Assert.Contains("window: Microsoft.Outlook.Contact\n  group id=LanrinexClientGroup tag=LanrinexClientGroup label=\"BrareMex Client\"", ribbons);
    }

    [Fact]
    public void SettingsDialogSavesToTheRegistryOnOk()
    {
        Profile.Set(@"Software\Priroza\AddrExt", "FaxPrefix", "[TELEFAX:");
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookExplorer explorer = m_outlook.OpenExplorer(null);
        Profile.InDialog(d => { Dialogs.Set(d, "txtFaxPrefix", "[FAX:"); Dialogs.Click(d, "OK"); });
        runner.Press(explorer, "Mail_btnSettingsClientAddin");
        runner.Shutdown();

        Assert.Equal("[FAX:", Registry.GetValue(@"HKEY_CURRENT_USER\Software\Priroza\AddrExt", "FaxPrefix", null));
        Assert.Equal("[FAX:", Registry.GetValue(@"HKEY_CURRENT_USER\Software\Priroza\fomclient\outlook\addin", "AddrExtFaxPrefix", null));
    }

    [Fact]
    public void FaxOptionsAreStoredOnTheMail()
    {
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookMailItem mail = NewMail();
        Profile.InDialog(d => { Dialogs.Set(d, "chkNoCover", "true"); Dialogs.Set(d, "optResFine", "true"); Dialogs.Click(d, "OK"); });
        runner.Press(mail.Inspector, "btnFaxOptions");
        runner.Shutdown();

        Assert.Equal(true, mail.UserProperties.Find("FCoverpageOff", true).Value);
        Assert.Equal(true, mail.UserProperties.Find("FResolution", true).Value);
        Assert.Equal("True", mail.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FCoverpageOff"));
    }

    [Fact]
    public void FoundNumbersOpenANewFaxAndSms()
    {
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookContactItem hans = (OutlookContactItem)m_outlook.CreateItem(OlItemType.olContactItem);
        hans.FullName = "Hans Muster";
        hans.Email1Address = "hans@example.org";
        hans.BusinessFaxNumber = "0711 123456";
        hans.MobileTelephoneNumber = "0171 98765";
        hans.Save();
        OutlookExplorer explorer = m_outlook.OpenExplorer(null);
        explorer.Select(m_outlook.ReceiveMail("Hans Muster", "hans@example.org", "Offer", "", false));
        Assert.Contains("label=\"Find Numbers\"", runner.Press(explorer, "Mail_mnuFaxClient")[0]);
        runner.Press(explorer, "btnFindNumbers");
        Assert.True(Profile.Until(() => runner.Press(explorer, "Mail_mnuFaxClient").Count > 2));
        runner.Press(explorer, "Hans Muster - Business: 0711 123456");
        runner.Press(explorer, "Mail_mnuSmsClient");
        runner.Press(explorer, "Hans Muster - Mobile: 0171 98765");
        runner.Shutdown();

        AddressEntry[] to = m_outlook.AllItems.OfType<OutlookMailItem>().Where(m => !m.Sent).Select(m => m.Recipients[1].AddressEntry).ToArray();
        Assert.Equal(new[] { "FAX:0711 123456", "SMS:0171 98765" }, to.Select(a => a.Type + ":" + a.Address));
    }

    [Fact]
    public void PlayVoiceSavesTheMessage()
    {
        Profile.Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookMailItem voice = m_outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true);
        voice.Display(false);
        runner.Press(voice.Inspector, "btnPlayVoice");
        string[] saved = null;
        Assert.True(Profile.Until(() => (saved = Directory.GetFiles(Profile.Dir, "*VoiceMessage.wav", SearchOption.AllDirectories)).Length > 0));
        Assert.Equal(OutlookApplication.Wave(1), File.ReadAllBytes(saved[0]));
        runner.Shutdown();
    }

    [Fact]
    public void CheckNamesRewritesNumbersToFaxAndSms()
    {
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookMailItem mail = NewMail();
        mail.To = "Hans Muster: 0711 123456; 0171 98765";
        mail.CheckNames();
        runner.Shutdown();

        Assert.Equal("Hans Muster [FAX:0711123456]; 0171 98765 [SMS:017198765]", Profile.Recipients(mail));
    }

    [Fact]
    public void SendAsksBeforeATooLongSms()
    {
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookMailItem mail = NewMail();
        mail.Body = new string('x', 200);
        mail.To = "0171 98765";
        Profile.InDialog(d => Dialogs.Click(d, "No"));
        mail.Send();
        Assert.False(mail.Sent);
        Profile.InDialog(d => Dialogs.Click(d, "Yes"));
        mail.Send();
        runner.Shutdown();

        Assert.True(mail.Sent);
    }
}
