using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using BrareMex.Client.OutlookAddin.solbeTix;
using Microsoft.Office.Interop.Outlook;
using OfficeStandIn;
using Xunit;

/// <summary>solbeTix started once against the server stand-in, with its main window open; the
/// server's lines until the start had read the user info.</summary>
public sealed class ServerFixture : AddIn
{
    internal readonly string[] AtStart;

    public ServerFixture() : base(typeof(OMClientAddin).Assembly)
    {
        Serve();
        Ui.Run(() => Outlook.OpenExplorer(null));
        Start();
        AtStart = Ui.Wait(() => { lock (Requests) return Requests.ToArray(); }, r => r.Any(l => l.EndsWith("GetMSXUserProps 8201")));
    }
}

public class ServerJobsTests : IClassFixture<ServerFixture>
{
    private readonly ServerFixture m_f;

    public ServerJobsTests(ServerFixture f)
    {
        m_f = f;
    }

    internal static string Resource(string name)
    {
        return new ResourceManager("BrareMex.Client.OutlookAddin.OMClientAddin_Resources", typeof(OMClientAddin).Assembly).GetString(name);
    }

    /// <summary>The settings dialog's page, chosen in its list.</summary>
    internal static void Page(Form settings, string name)
    {
        Dialogs.Set(settings, "lvwSettings", Resource(name).Replace("\n", " "));
    }

    private static string[] Items(Form dialog, string combo)
    {
        return ((ComboBox)dialog.Controls.Find(combo, true)[0]).Items.Cast<string>().ToArray();
    }

    private void Settings(System.Action<Form> user)
    {
        Ui.WithDialog(() => m_f.Runner.Press(m_f.Outlook.ActiveExplorer(), "Mail_btnSettingsClientAddin"), user);
    }

    [Fact]
    public void StartupReadsTheUserInfo()
    {
        Assert.Contains(m_f.AtStart, l => l.EndsWith(@"rpcinfo GetUserId BUERO\mmuster"));
        Assert.Contains(m_f.AtStart, l => l.EndsWith("rpcinfo GetUserInfo mmuster"));
        // the voicebox came with the user info
        Assert.Contains(m_f.AtStart, l => l.EndsWith("GetMSXUserProps 8201"));
    }

    [Fact]
    public void SettingsRefreshListsConfigSetsVoiceProjectsAndLanguages()
    {
        string[] sets = null, projects = null, languages = null;
        Settings(f =>
        {
            Page(f, "Settings.General");
            Dialogs.Click(f, "btnRefreshFmsrvCfgSet");
            sets = Items(f, "cboFmsrvCfgSet");
            Page(f, "Settings.Voice");
            projects = Items(f, "cboVoxProject");
            languages = Items(f, "cboVoxLang");
            Dialogs.Click(f, "btnCancel");
        });
        Assert.Equal(new[] { "Zentrale", "Nebenstelle" }, sets);
        // after the default entry; Entwurf is not loadable
        Assert.Equal(new[] { "Abwesenheitsansage", "Sprachbox" }, projects.Skip(1));
        Assert.Equal(new[] { "Deutsch", "English" }, languages.Skip(1));
    }

    [Fact]
    public void SettingsOkSendsTheUserProperties()
    {
        Settings(f =>
        {
            Page(f, "Settings.Voice");
            Dialogs.Set(f, "cboVoxProject", "Abwesenheitsansage");
            Dialogs.Set(f, "cboVoxLang", "English");
            Dialogs.Set(f, "txtVoxPin", "1234");
            Dialogs.Click(f, "btnOK");
        });
        string mailbox = File.ReadAllText(Path.Combine(m_f.Data, "mailboxes", "8201.foam"));
        Assert.Contains("User_Pin: \"1234\"", mailbox);
        Assert.Contains("User_Script: \"Abwesenheit\"", mailbox);
        Assert.Contains("User_Audio: \"en\"", mailbox);
    }

    [Fact]
    public void FaxOptionsGetCoverPagesAndLetterheadsFromTheServer()
    {
        string[] covers = null, letterheads = null;
        OutlookMailItem mail = Ui.Run(() => (OutlookMailItem)m_f.Outlook.CreateItem(OlItemType.olMailItem));
        Ui.WithDialog(() => { mail.Display(false); m_f.Runner.Press(mail.Inspector, "btnFaxOptions"); }, f =>
        {
            Dialogs.Set(f, "cboCover", "<get from server>");
            covers = Items(f, "cboCover");
            letterheads = Items(f, "cboLetterAtt");
            Dialogs.Click(f, "btnCancel");
        });
        Assert.Equal(new[] { "Standard", "Vertraulich" }, covers);
        Assert.Equal(new[] { "Briefkopf Nebenstelle", "Briefkopf Zentrale" }, letterheads);
    }

    [Fact]
    public void ToMyPhoneRecordsTheCallAtTheServer()
    {
        OutlookMailItem mail = Ui.Run(() =>
        {
            OutlookMailItem voice = m_f.Outlook.ReceiveMail("Anna", "0301234567", "Sprachnachricht", "", true);
            voice.Display(false);
            m_f.Runner.Press(voice.Inspector, "btnToMyPhone");
            return voice;
        });
        // the reply marks the message read
        Assert.False(Ui.Wait(() => mail.UnRead, unread => !unread));
        string job = File.ReadAllText(m_f.Calls().Single());
        Assert.Contains("VoiceAddress: \"8201\"", job);
        Assert.Contains("PhoneNumber: \"01701234567\"", job);
        Assert.Single(Directory.GetFiles(Path.Combine(m_f.Data, "spool"), "*_VoiceMessage.wav"));
    }
}

/// <summary>No server name, neither in the registry nor in the add-in's own settings.</summary>
public class NoServerNameTests : AddIn
{
    public NoServerNameTests() : base(typeof(OMClientAddin).Assembly) { }

    [Fact]
    public void SettingsRefreshWithoutServerNameShowsItsMessage()
    {
        Set(@"Software\Priroza\fomclient", "fmsname", "");
        Set(@"Software\Priroza\fomclient\outlook\addin", "FmsrvServer", "");
        OutlookExplorer explorer = Ui.Run(() => Outlook.OpenExplorer(null));
        Start();
        string message = null;
        Ui.WithDialog(() => Runner.Press(explorer, "Mail_btnSettingsClientAddin"), f =>
        {
            ServerJobsTests.Page(f, "Settings.General");
            Ui.WithDialog(() => Dialogs.Click(f, "btnRefreshFmsrvCfgSet"), box =>
            {
                message = string.Join("\n", Dialogs.Describe(box));
                Dialogs.Click(box, "OK");
            });
            Dialogs.Click(f, "btnCancel");
        });
        Assert.Contains(ServerJobsTests.Resource("Settings.NoServerName.Msg"), message);
    }
}
