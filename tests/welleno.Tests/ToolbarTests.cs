using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using BrareMex.Client.OutlookAddin.welleno;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OfficeStandIn;
using Xunit;

[CollectionDefinition("welleno")]
public class WellenoCollection : ICollectionFixture<Welleno> { }

/// <summary>welleno, started once for all tests (its Globals.OMFlexAddin can be set once in a
/// process) in a profile whose add-in key of the user holds no settings, against the server
/// stand-in, with Outlook's main window already open. Disposing it quits Outlook and checks the
/// shut-down.</summary>
public sealed class Welleno : AddIn
{
    public Welleno() : base(typeof(OMFlexAddin).Assembly)
    {
        Serve();
        Registry.CurrentUser.CreateSubKey(@"Software\Priroza\fomclient\outlook\addin").Close();
        // Settings of the machine for 32-bit Office; the item window toolbar was left docked on the left.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Wow6432Node\Priroza\fomclient\outlook\addin"))
        {
            key.SetValue("InspectorTbPositionWasSaved", "1");
            key.SetValue("InspectorTbPosition", "msoBarLeft");
        }
        Ui.Run(() => Outlook.OpenExplorer(null));
        Start();
    }

    public override void Dispose()
    {
        base.Dispose();
        Assert.EndsWith("---End !!!---", Log().Trim());
    }
}

[Collection("welleno")]
public class ToolbarTests
{
    private const string UserAddinKey = @"HKEY_CURRENT_USER\Software\Priroza\fomclient\outlook\addin";
    private readonly Welleno m_addIn;

    public ToolbarTests(Welleno addIn)
    {
        m_addIn = addIn;
    }

    private Explorer Explorer { get { return m_addIn.Outlook.ActiveExplorer(); } }

    private static CommandBarControl Control(object window, string key)
    {
        return ((OfficeCommandBars)(window is Explorer ? ((Explorer)window).CommandBars : ((Inspector)window).CommandBars)).FindControl(key);
    }

    private OutlookMailItem Voice()
    {
        return m_addIn.Outlook.ReceiveMail("Voicebox 8201", "vox@example.org", "Voice message", "", true);
    }

    /// <summary>Presses the button in the item window on the mail or, with the mail selected, in the main window.</summary>
    private void Press(OutlookMailItem mail, bool inItemWindow, string key)
    {
        if (inItemWindow)
        {
            mail.Display(false);
            m_addIn.Runner.Press(mail.Inspector, key);
        }
        else
        {
            ((OutlookExplorer)Explorer).Select(mail);
            m_addIn.Runner.Press(Explorer, key);
        }
    }

    /// <summary>Waits until the voice workers have reported back, as a user waits for the call or
    /// the player: a press while one of them runs is refused.</summary>
    private static void VoxDone()
    {
        object vox = typeof(OMFlexAddin).Assembly.GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Globals").GetField("g_vox", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Ui.Until(() => new[] { "m_bwPlayVox", "m_bwToMyPhoneVox" }.All(f => !((BackgroundWorker)vox.GetType().GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vox)).IsBusy));
    }

    private OutlookMailItem NewMail(string to)
    {
        OutlookMailItem mail = (OutlookMailItem)m_addIn.Outlook.CreateItem(OlItemType.olMailItem);
        mail.To = to;
        mail.Display(false);
        return mail;
    }

    [Fact]
    public void StartupWrapsTheOpenMainWindowWithTheSettingsLoaded()
    {
        Ui.Run(() =>
        {
            Assert.True(Explorer.CommandBars["BrareMex Client"].Visible);
            // The voice menu needs the voice box number, which the server sends once the settings have loaded.
            Assert.True(Control(Explorer, "Use voice").Visible);
        });
    }

    [Fact]
    public void SettingsDialogIsSavedWithTheToolbarPlace()
    {
        Ui.Run(() =>
        {
            Ui.WithDialog(() => m_addIn.Runner.Press(Explorer, "External contact."), dialog => Dialogs.Click(dialog, "btnOK"));
        });
        Assert.Equal("msoBarTop", Registry.GetValue(UserAddinKey, "ExplorerTbPosition", null));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ToMyPhoneAsksTheServerToCall(bool inItemWindow)
    {
        string[] before = m_addIn.Calls();
        Ui.Run(() => Press(Voice(), inItemWindow, "To my Phone"));
        Ui.Until(() => m_addIn.Calls().Length > before.Length);
        Assert.Contains("PhoneNumber: \"01701234567\"", File.ReadAllText(m_addIn.Calls().Except(before).Single()));
        VoxDone();
    }

    [Theory, InlineData(false), InlineData(true)]
    public void PlaySavesTheVoiceMessageToOpenIt(bool inItemWindow)
    {
        List<string> journal = new List<string>(m_addIn.Outlook.TakeJournal());
        Ui.Run(() => Press(Voice(), inItemWindow, "Play"));
        Ui.Until(() =>
        {
            journal.AddRange(m_addIn.Outlook.TakeJournal());
            return journal.Any(line => line.StartsWith("saved file: ") && line.EndsWith("VoiceMessage.wav (16044 bytes)"));
        });
        VoxDone();
    }

    [Fact]
    public void PlayOpensTheAudioAttachmentOnly()
    {
        m_addIn.Outlook.TakeJournal();
        Ui.Run(() =>
        {
            // A voice message that also carries the call's text before the recording.
            OutlookMailItem mail = m_addIn.Outlook.ReceiveMail("Voicebox 8201", "vox@example.org", "Voice message", "", false);
            mail.MessageClass = "IPM.NOTE.FFVOICE";
            ((OutlookAttachments)mail.Attachments).Add("VoiceMessage.txt", new byte[] { 65 });
            ((OutlookAttachments)mail.Attachments).Add("VoiceMessage.wav", OutlookApplication.Wave(1));
            Press(mail, false, "Play");
        });
        VoxDone();
        IList<string> journal = m_addIn.Outlook.TakeJournal();
        Assert.Contains(journal, line => line.StartsWith("saved file: ") && line.EndsWith("VoiceMessage.wav (16044 bytes)"));
        Assert.DoesNotContain(journal, line => line.Contains("VoiceMessage.txt"));
    }

    [Theory, InlineData("Play"), InlineData("To my Phone")]
    public void APressWhileTheVoiceWorkerRunsIsRefused(string key)
    {
        Ui.Run(() =>
        {
            OutlookMailItem mail = Voice();
            Press(mail, false, key);
            Press(mail, false, key);
        });
        VoxDone();
        m_addIn.Outlook.TakeJournal();
    }

    [Fact]
    public void FaxOptionsAreStoredOnTheMail()
    {
        Ui.Run(() =>
        {
            OutlookMailItem mail = NewMail("Hans Muster [FAX:0711 123456]");
            Ui.WithDialog(() => m_addIn.Runner.Press(mail.Inspector, "Fax options"), dialog =>
            {
                Dialogs.Set(dialog, "chkNoCover", "true");
                Dialogs.Click(dialog, "btnOK");
            });
            Assert.Equal(true, mail.UserProperties.Find("FCoverpageOff", true).Value);
        });
    }

    [Fact]
    public void NumberMenusOfTheSendersContactOpenANewFax()
    {
        OutlookMailItem mail = Ui.Run(() =>
        {
            OutlookContactItem contact = (OutlookContactItem)m_addIn.Outlook.CreateItem(OlItemType.olContactItem);
            contact.FullName = "Erika Beispiel";
            contact.Email1Address = "erika@example.org";
            contact.BusinessFaxNumber = "0711 2223334";
            contact.MobileTelephoneNumber = "0171 98765";
            contact.Save();
            OutlookMailItem received = m_addIn.Outlook.ReceiveMail("Erika Beispiel", "erika@example.org", "Offer", "", false);
            received.Display(false);
            return received;
        });
        Ui.Until(() => Ui.Run(() => Control(mail.Inspector, "Erika Beispiel - Mobile: 0171 98765") != null));
        Ui.Run(() =>
        {
            m_addIn.Runner.Press(mail.Inspector, "Erika Beispiel - Business: 0711 2223334");
            Recipient fax = ((MailItem)m_addIn.Outlook.ActiveInspector().CurrentItem).Recipients[1];
            Assert.Equal("FAX:0711 2223334", fax.AddressEntry.Type + ":" + fax.AddressEntry.Address);
        });
    }

    [Fact]
    public void CheckNamesRewritesNumbersEachTime()
    {
        Ui.Run(() =>
        {
            OutlookMailItem mail = NewMail("0171 98765");
            Assert.True(mail.CheckNames());
            mail.CC = "0711 2223334";
            Assert.True(mail.CheckNames());
            Assert.Equal(new[] { "FAX:07112223334", "SMS:017198765" },
                mail.Recipients.Cast<Recipient>().Select(r => r.AddressEntry.Type + ":" + r.AddressEntry.Address).OrderBy(s => s));
        });
    }

    [Fact]
    public void SendAsksBeforeAnSmsLongerThanItsParts()
    {
        Ui.Run(() =>
        {
            OutlookMailItem mail = NewMail("0171 98765");
            mail.CheckNames();
            // The server allows 3 parts of 160 characters.
            foreach (int length in new[] { 3 * 160 + 1, 4 * 160 })
            {
                mail.Body = new string('x', length);
                Ui.WithDialog(() => mail.Send(), dialog => Dialogs.Click(dialog, "No"));
                Assert.False(mail.Sent);
            }
            mail.Body = new string('x', 3 * 160);
            mail.Send();
            Assert.True(mail.Sent);
        });
    }

    [Fact]
    public void ItemToolbarTakesItsStoredPlaceAndSavesItsNewOne()
    {
        Ui.Run(() =>
        {
            OutlookMailItem mail = NewMail("");
            CommandBar bar = mail.Inspector.CommandBars["BrareMex Client"];
            Assert.Equal(MsoBarPosition.msoBarLeft, bar.Position);
            bar.Position = MsoBarPosition.msoBarBottom;
            mail.Inspector.Close(OlInspectorClose.olDiscard);
            Assert.Equal("msoBarBottom", Registry.GetValue(UserAddinKey, "InspectorTbPosition", null));
        });
    }
}
