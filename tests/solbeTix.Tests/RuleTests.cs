using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OfficeStandIn;
using Xunit;

/// <summary>The rules the jobs rest on: address forms, SMS parts, voice visibility, settings keys.</summary>
public class RuleTests
{
    private readonly OutlookApplication m_outlook = new OutlookApplication();

    private OutlookMailItem NewMail(string body, string to)
    {
        OutlookMailItem mail = (OutlookMailItem)m_outlook.CreateItem(OlItemType.olMailItem);
        mail.Display(false);
        mail.Body = body;
        mail.To = to;
        return mail;
    }

    [Fact]
    public void CheckNamesKeepsAddressFormsAndFields()
    {
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookMailItem mail = NewMail("", "Hans Muster [FAX:0711 123]; Eva|0171 2345678; +49 171 2345678; anna@example.org");
        mail.CC = "Karl: 089 7654321";
        mail.CheckNames();
        runner.Shutdown();

        Assert.Equal("Karl [FAX:0897654321]; Hans Muster [FAX:0711 123]; Eva [SMS:01712345678]; "
            + "+49 171 2345678 [SMS:+491712345678]; anna@example.org [SMTP:anna@example.org]", Profile.Recipients(mail));
        Assert.Equal("Karl", mail.CC);
    }

    [Fact]
    public void SmsOfWholePartsFitsOnlyUpToTheAllowedCount()
    {
        AddInRunner runner = Profile.Start(m_outlook);
        bool asked = false;
        Profile.InDialog(d => { asked = true; Dialogs.Click(d, "No"); });
        OutlookMailItem onePart = NewMail(new string('x', 160), "0171 98765");
        onePart.Send();
        Assert.True(onePart.Sent && !asked);
        OutlookMailItem twoParts = NewMail(new string('x', 320), "0171 98765");
        twoParts.Send();
        runner.Shutdown();

        Assert.True(asked);
        Assert.False(twoParts.Sent);
    }

    [Fact]
    public void VoiceControlsNeedAServerName()
    {
        Profile.Set(@"Software\Priroza\fomclient", "fmsname", "");
        Profile.Set(@"Software\Priroza\fomclient\outlook\addin", "FmsrvServer", "");
        AddInRunner runner = Profile.Start(m_outlook);
        OutlookMailItem voice = m_outlook.ReceiveMail("Anna", "anna@example.org", "Voice message", "", true);
        voice.Display(false);
        string ribbon = string.Join("\n", runner.Describe(voice.Inspector));
        runner.Shutdown();

        Assert.Contains("button id=btnPlayVoice tag=btnPlayVoice label=\"Play\" visible=False", ribbon);
        Assert.Contains("button id=btnToMyPhone tag=btnToMyPhone label=\"To my Phone\" visible=False", ribbon);
    }

    [Fact]
    public void SettingsLoadWithoutUserKeysEndsAndReadsTheMachineKey()
    {
        Profile.Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Priroza\fomclient\outlook", false);
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Priroza\AddrExt", false);
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Wow6432Node\Priroza\AddrExt"))
            key.SetValue("FaxPrefix", "[TELEFAX:");
        try
        {
            AddInRunner runner = Profile.Start(m_outlook);
            OutlookMailItem mail = NewMail("", "0711 123456");
            mail.CheckNames();
            runner.Shutdown();

            Assert.Contains("Load Settings - End", Profile.Log());
            Assert.Equal("0711 123456 [TELEFAX:0711123456]", Profile.Recipients(mail));
        }
        finally
        {
            // The user key, empty, gives later loads the default address forms again.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Wow6432Node\Priroza\AddrExt");
            Registry.CurrentUser.CreateSubKey(@"Software\Priroza\AddrExt").Close();
        }
    }
}
