using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using BrareMex.Client.OutlookAddin.telriRio;
using Microsoft.Win32;
using OfficeStandIn;

// The add-in keeps static globals, so the test classes run one after the other.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh user profile (registry, which Mono keeps in files, and the work folder) in a
/// temporary directory, pointed at the server stand-in as the user BUERO\mmuster.</summary>
internal static class Profile
{
    internal static readonly string Dir = Path.Combine(Path.GetTempPath(), "telriRio.Tests." + Guid.NewGuid().ToString("N"));
    internal static readonly string TempVox = Path.Combine(Dir, "FFUMS", "Clientoutl", "tempvox");
    /// <summary>The server stand-in's port, free when the profile was made.</summary>
    internal static readonly int Port;

    static Profile()
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "machine"));
        Type store = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler");
        if (store != null)
            store.GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(Dir, "user"));
        Environment.SetEnvironmentVariable("LOCALAPPDATA", Dir);
        Environment.SetEnvironmentVariable("HOMEDRIVE", "");
        Environment.SetEnvironmentVariable("HOMEPATH", Dir);
        Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Set(@"Software\Priroza\fomclient", "configurationset", "Zentrale");
        Set(@"Software\Priroza\fomclient", "username", @"BUERO\mmuster");
        Set(@"Software\Priroza\fomclient\program", "cfgpw", "1");
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Set(@"Software\Priroza\fomclient\outlook\addin", "FmsrvPort", Port.ToString());
    }

    internal static void Set(string key, string name, string value)
    {
        using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
            k.SetValue(name, value);
    }
}

/// <summary>Outlook's UI thread: a message loop of its own, on which the add-in is started, its
/// controls are pressed and its workers report back, as in the host.</summary>
internal static class Ui
{
    private static readonly Control s_ui = Start();

    private static Control Start()
    {
        Control ui = null;
        ManualResetEvent ready = new ManualResetEvent(false);
        Thread t = new Thread(() => { ui = new Control(); ui.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
        t.SetApartmentState(ApartmentState.STA);
        t.Start();
        ready.WaitOne();
        return ui;
    }

    internal static T Run<T>(Func<T> f) { return (T)s_ui.Invoke(f); }
    internal static void Run(Action a) { s_ui.Invoke(a); }

    /// <summary>The value (read on the UI thread) once the condition holds, or after 10 s.</summary>
    internal static T Wait<T>(Func<T> value, Func<T, bool> done)
    {
        Stopwatch sw = Stopwatch.StartNew();
        T v = Run(value);
        while (!done(v) && sw.ElapsedMilliseconds < 10000)
        {
            Thread.Sleep(20);
            v = Run(value);
        }
        return v;
    }

    /// <summary>Runs the action, which opens a modal dialog, and lets the user act in it.</summary>
    internal static void WithDialog(Action a, Action<Form> user)
    {
        IAsyncResult running = s_ui.BeginInvoke(a);
        Form dialog = Wait(() => Dialogs.Active(), d => d != null);
        Run(() => user(dialog));
        s_ui.EndInvoke(running);
    }
}

/// <summary>telriRio started once in a stand-in Outlook with its main window open; the server
/// stand-in answers from a copy of its data.</summary>
public sealed class AddIn : IDisposable
{
    public readonly OutlookApplication Outlook;
    public readonly AddInRunner Runner;
    public readonly string Spool;
    private readonly Process m_server;

    public AddIn()
    {
        string data = Path.Combine(Profile.Dir, "fmsdata");
        Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/FoamServer/data"), data);
        Spool = Path.Combine(data, "spool");
        m_server = Process.Start(new ProcessStartInfo("mono", "FoamServer.exe " + Profile.Port + " \"" + data + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
        m_server.StandardOutput.ReadLine();
        Outlook = Ui.Run(() => new OutlookApplication());
        Ui.Run(() => Outlook.OpenExplorer(null));
        Runner = Ui.Run(() => AddInRunner.Start(Outlook, typeof(OMClientAddin).Assembly));
    }

    /// <summary>The calls the server stand-in has recorded.</summary>
    public string[] Calls()
    {
        return Directory.Exists(Spool) ? Directory.GetFiles(Spool, "*.fmj") : new string[0];
    }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    public void Dispose()
    {
        Ui.Run(() => Runner.Shutdown());
        m_server.Kill();
    }
}
