using BrareMex.Client.OutlookAddin.solbeTix;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OfficeStandIn;
using Xunit;

/// <summary>The rules the jobs rest on: address forms, SMS parts, voice visibility, settings keys.</summary>
public class RuleTests : AddIn
{
    public RuleTests() : base(typeof(OMClientAddin).Assembly) { }

    private OutlookMailItem NewMail(string body, string to)
    {
        return Ui.Run(() =>
        {
            OutlookMailItem mail = (OutlookMailItem)Outlook.CreateItem(OlItemType.olMailItem);
            mail.Display(false);
            mail.Body = body;
            mail.To = to;
            return mail;
        });
    }

    /// <summary>Starts the add-in, opens a received voice message and describes its window.</summary>
    private string VoiceWindow()
    {
        Start();
        string ribbon = Ui.Run(() =>
        {
            OutlookMailItem voice = Outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true);
            voice.Display(false);
            return string.Join("\n", Runner.Describe(voice.Inspector));
        });
        Stop();
        return ribbon;
    }

    [Fact]
    public void CheckNamesKeepsAddressFormsAndFields()
    {
        Start();
        OutlookMailItem mail = NewMail("", "Hans Muster [FAX:0711 123]; Eva|0171 2345678; +49 171 2345678; anna@example.org");
        Ui.Run(() =>
        {
            mail.CC = "Karl: 089 7654321";
            mail.CheckNames();
        });
        Stop();

        Assert.Equal("Karl [FAX:0897654321]; Hans Muster [FAX:0711 123]; Eva [SMS:01712345678]; "
            + "+49 171 2345678 [SMS:+491712345678]; anna@example.org [SMTP:anna@example.org]", Recipients(mail));
        Assert.Equal("Karl", mail.CC);
    }

    [Fact]
    public void SmsOfWholePartsFitsOnlyUpToTheAllowedCount()
    {
        Start();
        OutlookMailItem onePart = NewMail(new string('x', 160), "0171 98765");
        // A question here would hold the send until the step fails.
        Ui.Run(() => onePart.Send());
        Assert.True(onePart.Sent);
        OutlookMailItem twoParts = NewMail(new string('x', 320), "0171 98765");
        Ui.WithDialog(() => twoParts.Send(), d => Dialogs.Click(d, "No"));
        Stop();

        Assert.False(twoParts.Sent);
    }

    [Fact]
    public void VoiceControlsNeedAServerName()
    {
        Set(@"Software\Priroza\fomclient", "fmsname", "");
        Set(@"Software\Priroza\fomclient\outlook\addin", "FmsrvServer", "");
        string ribbon = VoiceWindow();

        Assert.Contains("button id=btnPlayVoice tag=btnPlayVoice label=\"Play\" visible=False", ribbon);
        Assert.Contains("button id=btnToMyPhone tag=btnToMyPhone label=\"To my Phone\" visible=False", ribbon);
    }

    [Fact]
    public void SettingMissingInTheUserKeyIsReadFromTheMachineKey()
    {
        Set(@"Software\Priroza\fomclient\outlook\addin", "FmsrvServer", "127.0.0.1");
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Priroza\fomclient\outlook\addin"))
            key.SetValue("VoiceVisible", "0");
        string ribbon = VoiceWindow();

        Assert.Contains("button id=btnPlayVoice tag=btnPlayVoice label=\"Play\" visible=False", ribbon);
    }

    [Fact]
    public void SettingsLoadWithoutUserKeysEndsAndReadsTheMachineKey()
    {
        // The profile has no add-in or AddrExt key of the user.
        Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Wow6432Node\Priroza\AddrExt"))
            key.SetValue("FaxPrefix", "[TELEFAX:");
        Start();
        OutlookMailItem mail = NewMail("", "0711 123456");
        Ui.Run(() => mail.CheckNames());
        Stop();

        Assert.Contains("Load Settings - End", Log());
        Assert.Equal("0711 123456 [TELEFAX:0711123456]", Recipients(mail));
    }
}
