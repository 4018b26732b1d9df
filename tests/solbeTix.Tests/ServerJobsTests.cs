using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Resources;
using System.Windows.Forms;
using BrareMex.Client.OutlookAddin.solbeTix;
using Microsoft.Office.Interop.Outlook;
using OfficeStandIn;
using Xunit;

/// <summary>solbeTix started once against the server stand-in, with its main window open; the
/// server's lines until the start had read the user info, and the connections to the server the
/// start left open.</summary>
public sealed class ServerFixture : AddIn
{
    internal readonly string[] AtStart;
    internal readonly int OpenAtStart;
    private readonly int m_port;

    public ServerFixture() : base(typeof(OMClientAddin).Assembly)
    {
        Serve();
        m_port = int.Parse((string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Priroza\fomclient", "fmsport", null));
        Ui.Run(() => Outlook.OpenExplorer(null));
        Start();
        OpenAtStart = Open();
        AtStart = Ui.Wait(() => { lock (Requests) return Requests.ToArray(); }, r => r.Any(l => l.EndsWith("GetMSXUserProps 8201")));
    }

    /// <summary>The add-in's connections to the server that are still open. A connection left
    /// open closes when the collector finalizes it, so a count right after a job shows it.</summary>
    internal int Open()
    {
        return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == m_port && c.State == TcpState.Established);
    }

    /// <summary>The connections still open once those nothing holds are finalized.</summary>
    internal int Held()
    {
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        return Open();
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
        // config sets, user info and voicebox read, each connection closed
        Assert.Contains(m_f.AtStart, l => l.EndsWith("cfg Get voiceclient"));
        Assert.Equal(0, m_f.OpenAtStart);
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
        int open = m_f.Held(), afterOk = -1;
        Settings(f =>
        {
            Page(f, "Settings.Voice");
            Dialogs.Set(f, "cboVoxProject", "Abwesenheitsansage");
            Dialogs.Set(f, "cboVoxLang", "English");
            Dialogs.Set(f, "txtVoxPin", "1234");
            Dialogs.Click(f, "btnOK");
            afterOk = m_f.Open();
        });
        string mailbox = File.ReadAllText(Path.Combine(m_f.Data, "mailboxes", "8201.foam"));
        Assert.Contains("User_Pin: \"1234\"", mailbox);
        Assert.Contains("User_Script: \"Abwesenheit\"", mailbox);
        Assert.Contains("User_Audio: \"en\"", mailbox);
        Assert.Contains("User_EnableCalendarReporting: \"N\"", mailbox);
        Assert.Contains("User_MWI: \"1\"", mailbox);
        Assert.Equal(open, afterOk);
    }

    [Fact]
    public void FaxOptionsGetCoverPagesAndLetterheadsFromTheServer()
    {
        string[] covers = null, letterheads = null;
        int open = m_f.Held(), afterGet = -1;
        OutlookMailItem mail = Ui.Run(() => (OutlookMailItem)m_f.Outlook.CreateItem(OlItemType.olMailItem));
        Ui.WithDialog(() => { mail.Display(false); m_f.Runner.Press(mail.Inspector, "btnFaxOptions"); }, f =>
        {
            Dialogs.Set(f, "cboCover", "<get from server>");
            afterGet = m_f.Open();
            covers = Items(f, "cboCover");
            letterheads = Items(f, "cboLetterAtt");
            Dialogs.Click(f, "btnCancel");
        });
        Assert.Equal(new[] { "Standard", "Vertraulich" }, covers);
        Assert.Equal(new[] { "Briefkopf Nebenstelle", "Briefkopf Zentrale" }, letterheads);
        Assert.Equal(open, afterGet);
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

/// <summary>The settings dialog on server data other than the stand-in's own.</summary>
public class ServerDataTests : AddIn
{
    public ServerDataTests() : base(typeof(OMClientAddin).Assembly) { }

    private void Settings(System.Action<Form> user)
    {
        OutlookExplorer explorer = Ui.Run(() => Outlook.OpenExplorer(null));
        Start();
        Ui.WithDialog(() => Runner.Press(explorer, "Mail_btnSettingsClientAddin"), user);
    }

    [Fact]
    public void SettingsWithoutConfigSetsOpenWithAnEmptyList()
    {
        Serve();
        Set(@"Software\Priroza\fomclient", "configurationset", "");
        File.WriteAllText(Path.Combine(Data, "cfg", "voiceclient.cfg"), "(\n)\n");
        string[] pages = null, sets = null;
        Settings(f =>
        {
            pages = ((ListView)f.Controls.Find("lvwSettings", true)[0]).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
            ServerJobsTests.Page(f, "Settings.General");
            sets = ((ComboBox)f.Controls.Find("cboFmsrvCfgSet", true)[0]).Items.Cast<string>().ToArray();
            Dialogs.Click(f, "btnCancel");
        });
        Assert.Empty(sets);
        // the load went on to list the pages
        Assert.Contains(ServerJobsTests.Resource("Settings.General"), pages);
    }

    [Fact]
    public void SwitchingTheConfigSetKeepsTheVoiceProject()
    {
        // a project whose folder is not the start of its name
        Serve();
        string project = Path.Combine(Data, "snfs", "FMS-SNFS-EXPORT-A4D9WDJK", "data", "voice", "Ansage");
        Directory.CreateDirectory(project);
        File.WriteAllText(Path.Combine(project, "event.ini"), "Name=Tagesansage\nType=Project\nLoadable=1\n");
        string mailbox = Path.Combine(Data, "mailboxes", "8201.foam");
        File.WriteAllText(mailbox, File.ReadAllText(mailbox).Replace("\"Sprachbox\"", "\"Ansage\""));
        Settings(f =>
        {
            ServerJobsTests.Page(f, "Settings.General");
            Dialogs.Set(f, "cboFmsrvCfgSet", "Nebenstelle");
            ServerJobsTests.Page(f, "Settings.Voice");
            Dialogs.Set(f, "txtVoxPin", "1234");
            Dialogs.Click(f, "btnOK");
        });
        Assert.Contains("User_Script: \"Ansage\"", File.ReadAllText(mailbox));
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
