using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BrareMex.Client.OutlookAddin.solbeTix;
using Microsoft.Office.Interop.Outlook;
using OfficeStandIn;
using Xunit;

/// <summary>solbeTix started once in a stand-in Outlook, on a thread of its own that does all
/// window work, with the add-in's globals as a new Outlook process has them.</summary>
public abstract class AddInFixture : IDisposable
{
    internal OutlookApplication Outlook;
    internal AddInRunner Runner;
    private readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
    private static System.Exception s_stepFailure;

    protected AddInFixture()
    {
        new Thread(() => { foreach (Action a in m_queue.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
    }

    protected void Start()
    {
        Run(() =>
        {
            Fresh();
            Outlook = new OutlookApplication();
            Outlook.OpenExplorer(null);
            Runner = AddInRunner.Start(Outlook, typeof(OMClientAddin).Assembly);
        });
    }

    public virtual void Dispose()
    {
        Run(() => { Runner.Shutdown(); Fresh(); });
        m_queue.CompleteAdding();
    }

    internal void Run(Action action)
    {
        ExceptionDispatchInfo failure = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            m_queue.Add(() =>
            {
                try
                {
                    action();
                    if (s_stepFailure != null) throw s_stepFailure;
                }
                catch (System.Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                s_stepFailure = null;
                done.Set();
            });
            // a dialog no step expected would wait for ever
            if (!done.Wait(60000)) throw new TimeoutException("the add-in did not return within a minute");
        }
        if (failure != null) failure.Throw();
    }

    /// <summary>A shut-down leaves the log closed and the settings loaded.</summary>
    private static void Fresh()
    {
        Type globals = typeof(OMClientAddin).Assembly.GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Globals");
        globals.GetField("g_log", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        FieldInfo settings = globals.GetField("g_Settings", BindingFlags.Static | BindingFlags.NonPublic);
        settings.SetValue(null, Activator.CreateInstance(settings.FieldType, true));
        foreach (string log in Directory.GetFiles(Profile.Dir, "Clientoutl.*.log", SearchOption.AllDirectories))
            File.Delete(log);
    }

    /// <summary>When the next modal dialog opens, the user's steps run in it.</summary>
    internal static void InDialog(Action<Form> steps)
    {
        Form before = Dialogs.Active();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            Form dialog = Dialogs.Active();
            if (dialog == null || dialog == before) return;
            timer.Dispose();
            try { steps(dialog); }
            catch (System.Exception x) { s_stepFailure = x; dialog.Hide(); }
        };
        timer.Start();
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

    internal static string[] Items(Form dialog, string combo)
    {
        return ((ComboBox)dialog.Controls.Find(combo, true)[0]).Items.Cast<string>().ToArray();
    }
}

/// <summary>The server stand-in on a copy of its data; the add-in is user BUERO\mmuster (voicebox
/// 8201) and points at the stand-in through its settings in the registry.</summary>
public sealed class ServerFixture : AddInFixture
{
    internal readonly string Data = Path.Combine(Profile.Dir, "fmsdata");
    internal readonly List<string> Requests = new List<string>();
    internal readonly string[] AtStart;
    private readonly Process m_server;

    public ServerFixture()
    {
        string source = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(source, "stubs")))
            source = Path.GetDirectoryName(source.TrimEnd('/'));
        source = Path.Combine(source, "stubs/FoamServer/data");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string copy = Data + file.Substring(source.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        m_server = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FoamServer.exe") + " 0 " + Data) { UseShellExecute = false, RedirectStandardOutput = true });
        string port = Regex.Match(m_server.StandardOutput.ReadLine(), @"port (\d+)").Groups[1].Value;
        new Thread(() =>
        {
            for (string line; (line = m_server.StandardOutput.ReadLine()) != null; )
                lock (Requests) Requests.Add(line);
        }) { IsBackground = true }.Start();

        Profile.Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Profile.Set(@"Software\Priroza\fomclient", "configurationset", "Zentrale");
        Profile.Set(@"Software\Priroza\fomclient", "username", @"BUERO\mmuster");
        Profile.Set(@"Software\Priroza\fomclient\program", "cfgpw", "1");
        Profile.Set(@"Software\Priroza\fomclient\outlook\addin", "FmsrvPort", port);
        Environment.SetEnvironmentVariable("SNFS_ROOT", Path.Combine(Data, "snfs"));
        Start();
        Served("GetMSXUserProps 8201");
        lock (Requests) AtStart = Requests.ToArray();
    }

    /// <summary>Waits a while for the server to print a request line ending so.</summary>
    internal bool Served(string request)
    {
        for (int i = 0; i < 100; i++, Thread.Sleep(50))
            lock (Requests) if (Requests.Any(l => l.EndsWith(request))) return true;
        return false;
    }

    public override void Dispose()
    {
        m_server.Kill();
        base.Dispose();
    }
}

public class ServerJobsTests : IClassFixture<ServerFixture>
{
    private readonly ServerFixture m_f;

    public ServerJobsTests(ServerFixture f)
    {
        m_f = f;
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
        m_f.Run(() =>
        {
            AddInFixture.InDialog(f =>
            {
                AddInFixture.Page(f, "Settings.General");
                Dialogs.Click(f, "btnRefreshFmsrvCfgSet");
                sets = AddInFixture.Items(f, "cboFmsrvCfgSet");
                AddInFixture.Page(f, "Settings.Voice");
                projects = AddInFixture.Items(f, "cboVoxProject");
                languages = AddInFixture.Items(f, "cboVoxLang");
                Dialogs.Click(f, "btnCancel");
            });
            m_f.Runner.Press(m_f.Outlook.ActiveExplorer(), "Mail_btnSettingsClientAddin");
        });
        Assert.Equal(new[] { "Zentrale", "Nebenstelle" }, sets);
        // after the default entry; Entwurf is not loadable
        Assert.Equal(new[] { "Abwesenheitsansage", "Sprachbox" }, projects.Skip(1));
        Assert.Equal(new[] { "Deutsch", "English" }, languages.Skip(1));
    }

    [Fact]
    public void SettingsOkSendsTheUserProperties()
    {
        m_f.Run(() =>
        {
            AddInFixture.InDialog(f =>
            {
                AddInFixture.Page(f, "Settings.Voice");
                Dialogs.Set(f, "cboVoxProject", "Abwesenheitsansage");
                Dialogs.Set(f, "cboVoxLang", "English");
                Dialogs.Set(f, "txtVoxPin", "1234");
                Dialogs.Click(f, "btnOK");
            });
            m_f.Runner.Press(m_f.Outlook.ActiveExplorer(), "Mail_btnSettingsClientAddin");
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
        m_f.Run(() =>
        {
            OutlookMailItem mail = (OutlookMailItem)m_f.Outlook.CreateItem(OlItemType.olMailItem);
            mail.Display(false);
            AddInFixture.InDialog(f =>
            {
                Dialogs.Set(f, "cboCover", "<get from server>");
                covers = AddInFixture.Items(f, "cboCover");
                letterheads = AddInFixture.Items(f, "cboLetterAtt");
                Dialogs.Click(f, "btnCancel");
            });
            m_f.Runner.Press(mail.Inspector, "btnFaxOptions");
        });
        Assert.Equal(new[] { "Standard", "Vertraulich" }, covers);
        Assert.Equal(new[] { "Briefkopf Nebenstelle", "Briefkopf Zentrale" }, letterheads);
    }

    [Fact]
    public void ToMyPhoneRecordsTheCallAtTheServer()
    {
        OutlookMailItem mail = null;
        m_f.Run(() =>
        {
            mail = m_f.Outlook.ReceiveMail("Anna", "0301234567", "Sprachnachricht", "", true);
            mail.Display(false);
            m_f.Runner.Press(mail.Inspector, "btnToMyPhone");
            // the reply marks the message read
            for (int i = 0; i < 400 && mail.UnRead; i++, Thread.Sleep(50))
                System.Windows.Forms.Application.DoEvents();
        });
        Assert.False(mail.UnRead);
        string spool = Path.Combine(m_f.Data, "spool");
        string job = File.ReadAllText(Directory.GetFiles(spool, "*.fmj").Single());
        Assert.Contains("VoiceAddress: \"8201\"", job);
        Assert.Contains("PhoneNumber: \"01701234567\"", job);
        Assert.Single(Directory.GetFiles(spool, "*_VoiceMessage.wav"));
    }
}

/// <summary>No server name, neither in the registry nor in the add-in's own settings.</summary>
public sealed class NoServerFixture : AddInFixture
{
    public NoServerFixture()
    {
        Profile.Set(@"Software\Priroza\fomclient", "fmsname", "");
        Profile.Set(@"Software\Priroza\fomclient\outlook\addin", "FmsrvServer", "");
        Start();
    }
}

public class NoServerNameTests : IClassFixture<NoServerFixture>
{
    private readonly NoServerFixture m_f;

    public NoServerNameTests(NoServerFixture f)
    {
        m_f = f;
    }

    [Fact]
    public void SettingsRefreshWithoutServerNameShowsItsMessage()
    {
        string message = null;
        m_f.Run(() =>
        {
            AddInFixture.InDialog(f =>
            {
                AddInFixture.Page(f, "Settings.General");
                AddInFixture.InDialog(box =>
                {
                    message = string.Join("\n", Dialogs.Describe(box));
                    Dialogs.Click(box, "OK");
                });
                Dialogs.Click(f, "btnRefreshFmsrvCfgSet");
                Dialogs.Click(f, "btnCancel");
            });
            m_f.Runner.Press(m_f.Outlook.ActiveExplorer(), "Mail_btnSettingsClientAddin");
        });
        Assert.Contains(AddInFixture.Resource("Settings.NoServerName.Msg"), message);
    }
}
