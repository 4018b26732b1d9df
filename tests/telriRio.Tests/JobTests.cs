using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using BrareMex.Client.OutlookAddin.telriRio;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OfficeStandIn;
using Xunit;

/// <summary>telriRio started once in a stand-in Outlook with its main window open, against the
/// server stand-in.</summary>
public sealed class TelriRio : AddIn
{
    public TelriRio() : base(typeof(OMClientAddin).Assembly)
    {
        Serve();
        Ui.Run(() => Outlook.OpenExplorer(null));
        Start();
    }
}

public class JobTests : IClassFixture<TelriRio>
{
    private const string Schema = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-";
    private readonly TelriRio m_addIn;

    public JobTests(TelriRio addIn) { m_addIn = addIn; }

    private OutlookMailItem NewMail(string to)
    {
        return Ui.Run(() =>
        {
            OutlookMailItem mail = (OutlookMailItem)m_addIn.Outlook.CreateItem(OlItemType.olMailItem);
            mail.Display(false);
            mail.To = to;
            mail.Subject = "Termin";
            return mail;
        });
    }

    private void FaxOptions(OutlookMailItem mail, params string[] settings)
    {
        Ui.WithDialog(() => m_addIn.Runner.Press(mail.Inspector, "Fax Options"), d =>
        {
            for (int i = 0; i < settings.Length; i += 2) Dialogs.Set(d, settings[i], settings[i + 1]);
            Dialogs.Click(d, "OK");
        });
    }

    [Fact]
    public void FaxOptionsAreStoredOnTheMail()
    {
        OutlookMailItem mail = NewMail("Buero: 0711 123456");
        FaxOptions(mail, "chkNoCover", "true", "optResFine", "true");

        Assert.Equal(true, mail.UserProperties.Find("FCoverpageOff", true).Value);
        Assert.Equal(true, mail.UserProperties.Find("FResolution", true).Value);
        Assert.Null(mail.UserProperties.Find("FFaxPolling", true));
        Assert.Equal("False", mail.PropertyAccessor.GetProperty(Schema + "FFaxPolling"));
        Assert.Equal("Drafts", mail.Folder.Name);
        // Check-names ran first: the number became a fax recipient.
        Assert.Equal("FAX", mail.Recipients[1].AddressEntry.Type);
    }

    [Fact]
    public void SendNowAfterSendLaterStoresTheWindowsTimeNotYearOne()
    {
        OutlookMailItem mail = NewMail("Buero: 0711 123456");
        FaxOptions(mail, "optSendTimeLater", "true", "dtSendTimeLater", "09:30 24.12.2030");
        Assert.Equal("09:30 24.12.2030", mail.UserProperties.Find("FSendTime", true).Value);
        FaxOptions(mail, "optSendTimeNow", "true");
        Assert.DoesNotContain("0001", (string)mail.UserProperties.Find("FSendTime", true).Value);
    }

    [Fact]
    public void ContactMenusListItsNumbersAndAnEntryOpensANewFaxOrSms()
    {
        OutlookContactItem contact = Ui.Run(() =>
        {
            OutlookContactItem c = (OutlookContactItem)m_addIn.Outlook.CreateItem(OlItemType.olContactItem);
            c.FullName = "Hans Muster";
            c.BusinessFaxNumber = "0711 123456";
            c.MobileTelephoneNumber = "0171 98765";
            c.Save();
            c.Display(false);
            return c;
        });

        Assert.Contains(Ui.Wait(() => m_addIn.Runner.Press(contact.Inspector, "mnuFax"), l => l.Count > 2), l => l.Contains("Hans Muster - Business: 0711 123456"));
        Ui.Run(() => m_addIn.Runner.Press(contact.Inspector, "Hans Muster - Business: 0711 123456"));
        AddressEntry fax = ((MailItem)m_addIn.Outlook.ActiveInspector().CurrentItem).Recipients[1].AddressEntry;
        Assert.Equal(new[] { "FAX", "0711 123456", "Hans Muster - Business" }, new[] { fax.Type, fax.Address, fax.Name });

        Assert.Contains(Ui.Run(() => m_addIn.Runner.Press(contact.Inspector, "mnuSms")), l => l.Contains("Hans Muster - Mobile: 0171 98765"));
        Ui.Run(() => m_addIn.Runner.Press(contact.Inspector, "Hans Muster - Mobile: 0171 98765"));
        AddressEntry sms = ((MailItem)m_addIn.Outlook.ActiveInspector().CurrentItem).Recipients[1].AddressEntry;
        Assert.Equal(new[] { "SMS", "0171 98765" }, new[] { sms.Type, sms.Address });
    }

    [Fact]
    public void ReadMailPlaysTheVoiceMessageAndCallsMyPhone()
    {
        OutlookMailItem voice = Ui.Run(() => m_addIn.Outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true));
        Ui.Run(() => voice.Display(false));

        Ui.Run(() => m_addIn.Runner.Press(voice.Inspector, "Play Message"));
        Assert.NotEmpty(Ui.Wait(() => Directory.GetFiles(Path.Combine(m_addIn.Dir, "FFUMS", "Clientoutl", "tempvox"), "*VoiceMessage.wav"), f => f.Length > 0));

        int calls = m_addIn.Calls().Length;
        Ui.Run(() => m_addIn.Runner.Press(voice.Inspector, "To My Phone"));
        string job = Ui.Wait(() => m_addIn.Calls(), f => f.Length > calls).OrderBy(f => f).Last();
        string call = File.ReadAllText(job);
        Assert.Contains("STRING VoiceAddress: \"8201\"", call);
        Assert.Contains("STRING PhoneNumber: \"01701234567\"", call);
        Assert.Equal(OutlookApplication.Wave(1), File.ReadAllBytes(job.Replace(".fmj", "_VoiceMessage.wav")));
        // The server's reply marks the message read.
        Assert.False(Ui.Wait(() => voice.UnRead, u => !u));
    }

    [Fact]
    public void ToMyPhoneSavesTheAttachmentByItsFileNameAndAPressWhileBusyStartsNoSecondRun()
    {
        OutlookMailItem voice = Ui.Run(() => m_addIn.Outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true));
        ((OutlookAttachments)voice.Attachments)[0].DisplayName = "Anrufe/VoiceMessage.wav";
        Ui.Run(() => voice.Display(false));

        string[] calls = m_addIn.Calls();
        Ui.Run(() => m_addIn.Runner.Press(voice.Inspector, "To My Phone"));
        string job = Ui.Wait(() => m_addIn.Calls().Except(calls).ToArray(), f => f.Length > 0).Single();
        Assert.Equal(OutlookApplication.Wave(1), File.ReadAllBytes(job.Replace(".fmj", "_VoiceMessage.wav")));

        object vox = typeof(OMClientAddin).Assembly.GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Globals").GetField("g_vox", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        BackgroundWorker[] workers = new[] { "m_bwToMyPhoneVox", "m_bwPlayVox" }.Select(w => (BackgroundWorker)vox.GetType().GetField(w, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vox)).ToArray();
        Ui.Until(() => !workers.Any(w => w.IsBusy));
        // Each button pressed again before its run has ended.
        Assert.Null(Record.Exception(() => Ui.Run(() =>
        {
            foreach (string button in new[] { "To My Phone", "To My Phone", "Play Message", "Play Message" })
                m_addIn.Runner.Press(voice.Inspector, button);
        })));
        Ui.Until(() => !workers.Any(w => w.IsBusy));
    }

    [Fact]
    public void FindNumbersWhileTheSearchIsBusy()
    {
        OutlookContactItem contact = Ui.Run(() =>
        {
            OutlookContactItem c = (OutlookContactItem)m_addIn.Outlook.CreateItem(OlItemType.olContactItem);
            c.FullName = "Eva Beispiel";
            c.HomeFaxNumber = "030 123456";
            c.Save();
            return c;
        });
        // Opening the window starts the search; the user presses Find Numbers before it ends.
        Assert.Null(Record.Exception(() => Ui.Run(() =>
        {
            contact.Display(false);
            m_addIn.Runner.Press(contact.Inspector, "mnuFax");
            m_addIn.Runner.Press(contact.Inspector, "find");
        })));
    }

    [Fact]
    public void CheckNamesRewritesNumbersAndSendAsksBeforeAnOverlongSms()
    {
        OutlookMailItem mail = NewMail("Hans Muster: 0171 98765; Buero: 0711 123456; anna@example.org");
        Assert.True(Ui.Run(() => mail.CheckNames()));
        Assert.Equal(new[] { "Hans Muster [SMS:017198765]", "Buero [FAX:0711123456]", "anna@example.org [SMTP:anna@example.org]" },
            mail.Recipients.Cast<Recipient>().Select(r => r.Name + " [" + r.AddressEntry.Type + ":" + r.Address + "]"));

        // Subject, line break and body fill four whole parts; the user may send three.
        mail.Body = new string('x', 4 * 160 - "Termin".Length - 2);
        Ui.WithDialog(() => mail.Send(), d => Dialogs.Click(d, "No"));
        Assert.False(mail.Sent);
        mail.Body = "Bis morgen";
        Ui.Run(() => mail.Send());
        Assert.Equal("Sent Items", mail.Folder.Name);
    }

    [Fact]
    public void MainWindowToolbarOpensTheSettingsAndActsOnTheSelectedVoiceMessage()
    {
        OutlookExplorer explorer = (OutlookExplorer)m_addIn.Outlook.ActiveExplorer();
        CommandBar bar = explorer.CommandBars["BrareMex Client"];
        CommandBarPopup voice = (CommandBarPopup)bar.Controls[2];
        Ui.Run(() => explorer.Select(m_addIn.Outlook.ReceiveMail("Bob", "bob@example.org", "Hallo", "Text", false)));
        Assert.False(voice.Enabled);
        Ui.Run(() => explorer.Select(m_addIn.Outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true)));
        Assert.True(voice.Enabled);

        int calls = m_addIn.Calls().Length;
        Ui.Run(() => m_addIn.Runner.Press(explorer, "To my Phone"));
        Assert.Equal(calls + 1, Ui.Wait(() => m_addIn.Calls().Length, n => n > calls));

        string dialog = null;
        Ui.WithDialog(() => ((OfficeCommandBarButton)((CommandBarPopup)bar.Controls[1]).Controls[1]).Press(),
            d => { dialog = d.GetType().Name; Dialogs.Click(d, "Cancel"); });
        Assert.Equal("frmAddinSettings", dialog);
    }
}

/// <summary>telriRio whose SMS addresses have a prefix and no postfix.</summary>
public class SmsPrefixOnlyTests : AddIn
{
    public SmsPrefixOnlyTests() : base(typeof(OMClientAddin).Assembly)
    {
        Set(@"Software\Priroza\AddrExt", "SmsPostfix", "");
        Ui.Run(() => Outlook.OpenExplorer(null));
        Start();
    }

    private OutlookMailItem NewMail(string to, string body)
    {
        return Ui.Run(() =>
        {
            OutlookMailItem mail = (OutlookMailItem)Outlook.CreateItem(OlItemType.olMailItem);
            mail.Display(false);
            mail.To = to;
            mail.Subject = "Termin";
            mail.Body = body;
            return mail;
        });
    }

    [Fact]
    public void CheckNamesLeavesAMailRecipientAndSendAsksNothingForAFax()
    {
        OutlookMailItem mail = NewMail("anna@example.org", "Bis morgen");
        Assert.True(Ui.Run(() => mail.CheckNames()));
        Recipient anna = mail.Recipients[1];
        Assert.True(Ui.Run(() => mail.CheckNames()));
        Assert.Same(anna, mail.Recipients[1]);

        // Two SMS parts of text, to a fax.
        OutlookMailItem fax = NewMail("Buero: 0711 123456", new string('x', 2 * 160));
        Assert.True(Ui.Run(() => fax.CheckNames()));
        Assert.Equal("FAX", fax.Recipients[1].AddressEntry.Type);
        Ui.Run(() => fax.Send());
        Assert.Equal("Sent Items", fax.Folder.Name);
    }
}
