using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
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
/// Outlook's main window already open. Outlook and the add-in live on one UI thread with its
/// message loop, as in Outlook; Ui runs the user's actions there. Disposing it quits Outlook and
/// checks the shut-down.</summary>
public sealed class AddIn : IDisposable
{
    internal const string UserAddinKey = @"HKEY_CURRENT_USER\Software\Priroza\fomclient\outlook\addin";
    internal readonly OutlookApplication Outlook = new OutlookApplication();
    internal AddInRunner Runner;
    internal readonly string Data = Path.Combine(Profile.Dir, "fmsdata");
    private readonly Process m_server;
    private Control m_ui;

    public AddIn()
    {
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

        Thread ui = new Thread(() =>
        {
            Control control = new Control();
            control.CreateControl();
            m_ui = control;
            Application.Run();
        }) { IsBackground = true };
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        Until(() => m_ui != null);
        Ui(() =>
        {
            Outlook.OpenExplorer(null);
            Runner = AddInRunner.Start(Outlook, typeof(OMFlexAddin).Assembly);
        });
    }

    /// <summary>Runs the action on the UI thread and waits for it.</summary>
    internal void Ui(Action act)
    {
        m_ui.Invoke(act);
    }

    internal T Ui<T>(Func<T> act)
    {
        return (T)m_ui.Invoke(act);
    }

    internal string[] Spool()
    {
        string spool = Path.Combine(Data, "spool");
        return Directory.Exists(spool) ? Directory.GetFiles(spool, "*.fmj") : new string[0];
    }

    /// <summary>Waits until the voice workers have reported back, as a user waits for the call or
    /// the player: a press while one of them runs is refused.</summary>
    internal void VoxDone()
    {
        object vox = typeof(OMFlexAddin).Assembly.GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Globals").GetField("g_vox", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Until(() => Ui(() => new[] { "m_bwPlayVox", "m_bwToMyPhoneVox" }.All(f => !((BackgroundWorker)vox.GetType().GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vox)).IsBusy)));
    }

    /// <summary>Waits until the condition holds, while the UI thread goes on with its messages.</summary>
    internal static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++)
            Thread.Sleep(50);
        Assert.True(condition());
    }

    /// <summary>The user's hand in the next modal dialog the add-in shows (called on the UI thread).</summary>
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
        Ui(() => Runner.Shutdown());
        Ui(() => Application.ExitThread());
        m_server.Kill();
        Assert.EndsWith("---End !!!---", Profile.Log().Trim());
    }
}
