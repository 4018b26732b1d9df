using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrareMex.Client.OutlookAddin.welleno;
using Microsoft.Win32;
using OfficeStandIn;
using Xunit;

[CollectionDefinition("welleno")]
public class WellenoCollection : ICollectionFixture<AddIn> { }

/// <summary>The welleno add-in, started once for all tests (its globals are static) in a profile
/// without add-in settings of the user, against the server stand-in on a copy of its data, with
/// Outlook's main window already open. Disposing it quits Outlook and checks the shut-down.</summary>
public sealed class AddIn : IDisposable
{
    internal const string UserAddinKey = @"HKEY_CURRENT_USER\Software\Priroza\fomclient\outlook\addin";
    internal readonly OutlookApplication Outlook = new OutlookApplication();
    internal readonly AddInRunner Runner;
    internal readonly string Data = Path.Combine(Profile.Dir, "fmsdata");
    private readonly Process m_server;

    public AddIn()
    {
        // The add-in's forms must not take over the test threads' synchronization context.
        WindowsFormsSynchronizationContext.AutoInstall = false;
        string from = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fmsdata");
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Data + file.Substring(from.Length)));
            File.Copy(file, Data + file.Substring(from.Length));
        }
        string port = null;
        m_server = new Process { StartInfo = new ProcessStartInfo("mono", "FoamServer.exe 0 \"" + Data + "\"") { UseShellExecute = false, RedirectStandardOutput = true } };
        m_server.OutputDataReceived += (s, e) => { if (port == null && e.Data != null) port = e.Data.Split(' ')[4].TrimEnd(','); };
        m_server.Start();
        m_server.BeginOutputReadLine();
        Until(() => port != null);

        Profile.Set(@"Software\Priroza\fomclient", "fmsname", "127.0.0.1");
        Profile.Set(@"Software\Priroza\fomclient", "configurationset", "Zentrale");
        Profile.Set(@"Software\Priroza\fomclient", "username", @"BUERO\mmuster");
        Profile.Set(@"Software\Priroza\fomclient\program", "cfgpw", "1");
        // Settings of the machine for 32-bit Office; the item window toolbar was left docked on the left.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Wow6432Node\Priroza\fomclient\outlook\addin"))
        {
            key.SetValue("FmsrvPort", port);
            key.SetValue("InspectorTbPositionWasSaved", "1");
            key.SetValue("InspectorTbPosition", "msoBarLeft");
        }
        Outlook.OpenExplorer(null);
        Runner = AddInRunner.Start(Outlook, typeof(OMFlexAddin).Assembly);
    }

    internal string[] Spool()
    {
        string spool = Path.Combine(Data, "spool");
        return Directory.Exists(spool) ? Directory.GetFiles(spool, "*.fmj") : new string[0];
    }

    /// <summary>Waits (handling the window messages of this thread) until the condition holds.</summary>
    internal static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        Assert.True(condition());
    }

    /// <summary>The user's hand in the next modal dialog the add-in shows on this thread.</summary>
    internal static void Answer(Action<Form> act)
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form dialog = Dialogs.Active();
            if (dialog == null) return;
            timer.Dispose();
            act(dialog);
        };
        timer.Start();
    }

    public void Dispose()
    {
        Runner.Shutdown();
        m_server.Kill();
        Assert.EndsWith("---End !!!---", Profile.Log().Trim());
    }
}
