using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OfficeStandIn;
using Xunit;
using Application = System.Windows.Forms.Application;

/// <summary>An add-in in a stand-in Outlook, in a profile of its own made for each test class
/// (fixture) or test: the registry (HKCU and HKLM, which Mono keeps in files), the work folder
/// (LOCALAPPDATA, HOMEPATH) and the fax pipe (Mono's pipes are sockets named alike in every
/// process) in a new temporary folder, with the add-in's globals as a new Outlook process has them
/// (their static initializers run again). The server stand-in's data goes there as well.</summary>
public class AddIn : IDisposable
{
    private const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic;
    internal readonly string Dir = Path.Combine(Path.GetTempPath(), "addin" + Guid.NewGuid().ToString("N").Substring(0, 8));
    internal readonly OutlookApplication Outlook;
    internal AddInRunner Runner;
    /// <summary>The server stand-in's copy of its data (and its SNFS export), and the lines it
    /// printed, one per request.</summary>
    internal readonly string Data;
    internal readonly List<string> Requests = new List<string>();
    private readonly Assembly m_addIn;
    private Process m_server;

    public AddIn(Assembly addIn)
    {
        m_addIn = addIn;
        Directory.CreateDirectory(Dir);
        // Mono keeps HKCU below user_store, HKLM below machine_store (MONO_REGISTRY_PATH), and the keys it has read.
        Type store = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler");
        store.GetField("user_store", Static).SetValue(null, Path.Combine(Dir, "user"));
        store.GetField("machine_store", Static).SetValue(null, Path.Combine(Dir, "machine"));
        foreach (string keys in new[] { "key_to_handler", "dir_to_handler" })
            ((Hashtable)store.GetField(keys, Static).GetValue(null)).Clear();
        Environment.SetEnvironmentVariable("LOCALAPPDATA", Dir);
        Environment.SetEnvironmentVariable("HOMEDRIVE", "");
        Environment.SetEnvironmentVariable("HOMEPATH", Dir);
        Data = Path.Combine(Dir, "fmsdata");
        Environment.SetEnvironmentVariable("SNFS_ROOT", Path.Combine(Data, "snfs"));
        typeof(PipeStream).GetField("s_pipePrefix", Static).SetValue(null, Path.Combine(Dir, "CoreFxPipe_"));
        addIn.GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Globals").TypeInitializer.Invoke(null, null);
        Outlook = Ui.Run(() => new OutlookApplication());
    }

    internal static void Set(string key, string name, string value)
    {
        using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
            k.SetValue(name, value);
    }

    /// <summary>Starts the add-in as the VSTO runtime does.</summary>
    internal AddInRunner Start()
    {
        return Runner = Ui.Run(() => AddInRunner.Start(Outlook, m_addIn));
    }

    /// <summary>Outlook quits and the add-in shuts down.</summary>
    internal void Stop()
    {
        Ui.Run(() => Runner.Shutdown());
        Runner = null;
    }

    /// <summary>Starts the server stand-in on a copy of its data, on a free port, and points the
    /// client configuration (fmsname, fmsport) at it as user BUERO\mmuster (voicebox 8201).</summary>
    internal void Serve()
    {
        string source = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(source, "stubs")))
            source = Path.GetDirectoryName(source.TrimEnd('/'));
        source = Path.Combine(source, "stubs/FoamServer/data");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Data + file.Substring(source.Length)));
            File.Copy(file, Data + file.Substring(source.Length));
        }
        m_server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FoamServer.exe") + "\" 0 \"" + Data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
        string port = Regex.Match(m_server.StandardOutput.ReadLine(), @"port (\d+)").Groups[1].Value;
        new Thread(() =>
        {
            for (string line; (line = m_server.StandardOutput.ReadLine()) != null; )
                lock (Requests) Requests.Add(line);
        }) { IsBackground = true }.Start();
        Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Set(@"Software\Priroza\fomclient", "fmsport", port);
        Set(@"Software\Priroza\fomclient", "configurationset", "Zentrale");
        Set(@"Software\Priroza\fomclient", "username", @"BUERO\mmuster");
        Set(@"Software\Priroza\fomclient\program", "cfgpw", "1");
    }

    /// <summary>The calls the server stand-in has recorded.</summary>
    internal string[] Calls()
    {
        string spool = Path.Combine(Data, "spool");
        return Directory.Exists(spool) ? Directory.GetFiles(spool, "*.fmj") : new string[0];
    }

    /// <summary>The log of the add-in's last start.</summary>
    internal string Log()
    {
        string log = File.ReadAllText(Directory.GetFiles(Dir, "Clientoutl.*.log", SearchOption.AllDirectories)[0]);
        return log.Substring(log.LastIndexOf("---Start !!!---"));
    }

    /// <summary>The mail's recipients as "name [TYPE:address]".</summary>
    internal static string Recipients(MailItem mail)
    {
        return string.Join("; ", mail.Recipients.Cast<Recipient>().Select(r => r.Name + " [" + r.AddressEntry.Type + ":" + r.AddressEntry.Address + "]"));
    }

    public virtual void Dispose()
    {
        if (Runner != null)
            Stop();
        if (m_server != null)
            m_server.Kill();
    }
}

/// <summary>Outlook's UI thread: a message loop of its own, on which Outlook and the add-in run,
/// the user acts and the add-in's workers report back, as in Outlook. A step that has not ended
/// after 30 s (a dialog nobody answers) fails its test, and the dialogs still open are closed.</summary>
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

    internal static T Run<T>(Func<T> step)
    {
        if (!s_ui.InvokeRequired)
            return step();
        IAsyncResult running = s_ui.BeginInvoke(step);
        if (!running.AsyncWaitHandle.WaitOne(30000))
        {
            s_ui.BeginInvoke(new Action(() => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToArray()) f.Close(); }));
            throw new TimeoutException("the step did not end within 30 s");
        }
        try { return (T)s_ui.EndInvoke(running); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
    }

    internal static void Run(Action step)
    {
        Run<object>(() => { step(); return null; });
    }

    /// <summary>The value (read on the UI thread) once it is done, or after 10 s.</summary>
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

    /// <summary>Fails unless the condition (read on the UI thread) holds within 10 s.</summary>
    internal static void Until(Func<bool> condition)
    {
        Assert.True(Wait(condition, done => done));
    }

    /// <summary>Runs the step, which opens a modal dialog, and the user's hand in that dialog once it
    /// shows; the step fails if it ends without one. Inside a user's hand, for a dialog opened
    /// from that dialog.</summary>
    internal static void WithDialog(Action step, Action<Form> user)
    {
        if (s_ui.InvokeRequired)
        {
            Run(() => WithDialog(step, user));
            return;
        }
        Form before = Dialogs.Active(), dialog = null;
        ExceptionDispatchInfo failure = null;
        using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
        {
            timer.Tick += (s, e) =>
            {
                if (Dialogs.Active() == before) return;
                timer.Stop();
                dialog = Dialogs.Active();
                try { user(dialog); }
                catch (System.Exception x) { failure = ExceptionDispatchInfo.Capture(x); dialog.Close(); }
            };
            timer.Start();
            step();
        }
        if (failure != null) failure.Throw();
        Assert.True(dialog != null, "no dialog showed");
    }
}
