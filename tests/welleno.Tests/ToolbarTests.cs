using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OfficeStandIn;
using Xunit;

[Collection("welleno")]
public class ToolbarTests
{
    private readonly AddIn m_addIn;

    public ToolbarTests(AddIn addIn)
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
        m_addIn.Ui(() =>
        {
            Assert.True(Explorer.CommandBars["BrareMex Client"].Visible);
            // The voice menu needs the voice box number, which the server sends once the settings have loaded.
            Assert.True(Control(Explorer, "Use voice").Visible);
        });
    }

    [Fact]
    public void SettingsDialogIsSavedWithTheToolbarPlace()
    {
        m_addIn.Ui(() =>
        {
            AddIn.Answer(dialog => Dialogs.Click(dialog, "btnOK"));
            m_addIn.Runner.Press(Explorer, "External contact.");
        });
        Assert.Equal("msoBarTop", Registry.GetValue(AddIn.UserAddinKey, "ExplorerTbPosition", null));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ToMyPhoneAsksTheServerToCall(bool inItemWindow)
    {
        string[] before = m_addIn.Spool();
        m_addIn.Ui(() => Press(Voice(), inItemWindow, "To my Phone"));
        AddIn.Until(() => m_addIn.Spool().Length > before.Length);
        Assert.Contains("PhoneNumber: \"01701234567\"", File.ReadAllText(m_addIn.Spool().Except(before).Single()));
        m_addIn.VoxDone();
    }

    [Theory, InlineData(false), InlineData(true)]
    public void PlaySavesTheVoiceMessageToOpenIt(bool inItemWindow)
    {
        List<string> journal = new List<string>(m_addIn.Outlook.TakeJournal());
        m_addIn.Ui(() => Press(Voice(), inItemWindow, "Play"));
        AddIn.Until(() =>
        {
            journal.AddRange(m_addIn.Outlook.TakeJournal());
            return journal.Any(line => line.StartsWith("saved file: ") && line.EndsWith("VoiceMessage.wav (16044 bytes)"));
        });
        m_addIn.VoxDone();
    }

    [Fact]
    public void FaxOptionsAreStoredOnTheMail()
    {
        m_addIn.Ui(() =>
        {
            OutlookMailItem mail = NewMail("Hans Muster [FAX:0711 123456]");
            AddIn.Answer(dialog =>
            {
                Dialogs.Set(dialog, "chkNoCover", "true");
                Dialogs.Click(dialog, "btnOK");
            });
            m_addIn.Runner.Press(mail.Inspector, "Fax options");
            Assert.Equal(true, mail.UserProperties.Find("FCoverpageOff", true).Value);
        });
    }

    [Fact]
    public void NumberMenusOfTheSendersContactOpenANewFax()
    {
        OutlookMailItem mail = m_addIn.Ui(() =>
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
        AddIn.Until(() => m_addIn.Ui(() => Control(mail.Inspector, "Erika Beispiel - Mobile: 0171 98765") != null));
        m_addIn.Ui(() =>
        {
            m_addIn.Runner.Press(mail.Inspector, "Erika Beispiel - Business: 0711 2223334");
            Recipient fax = ((MailItem)m_addIn.Outlook.ActiveInspector().CurrentItem).Recipients[1];
            Assert.Equal("FAX:0711 2223334", fax.AddressEntry.Type + ":" + fax.AddressEntry.Address);
        });
    }

    [Fact]
    public void CheckNamesRewritesNumbersEachTime()
    {
        m_addIn.Ui(() =>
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
        m_addIn.Ui(() =>
        {
            OutlookMailItem mail = NewMail("0171 98765");
            mail.CheckNames();
            // The server allows 3 parts of 160 characters.
            foreach (int length in new[] { 3 * 160 + 1, 4 * 160 })
            {
                mail.Body = new string('x', length);
                AddIn.Answer(dialog => Dialogs.Click(dialog, "No"));
                mail.Send();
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
        m_addIn.Ui(() =>
        {
            OutlookMailItem mail = NewMail("");
            CommandBar bar = mail.Inspector.CommandBars["BrareMex Client"];
            Assert.Equal(MsoBarPosition.msoBarLeft, bar.Position);
            bar.Position = MsoBarPosition.msoBarBottom;
            mail.Inspector.Close(OlInspectorClose.olDiscard);
            Assert.Equal("msoBarBottom", Registry.GetValue(AddIn.UserAddinKey, "InspectorTbPosition", null));
        });
    }
}
