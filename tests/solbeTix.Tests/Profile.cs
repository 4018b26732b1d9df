using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrareMex.Client.OutlookAddin.solbeTix;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Application = System.Windows.Forms.Application;
using OfficeStandIn;

/// <summary>A fresh user profile for the add-in: the registry (HKCU and HKLM, which Mono keeps in
/// files) and the work folder (LOCALAPPDATA, HOMEPATH) in a temporary directory.</summary>
internal static class Profile
{
    internal static readonly string Dir = Path.Combine(Path.GetTempPath(), "solbeTix.Tests." + Guid.NewGuid().ToString("N"));

    static Profile()
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "machine"));
        // Mono keeps HKCU under $HOME/.mono/registry, read once at start: point it here instead.
        Type store = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler");
        if (store != null)
            store.GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(Dir, "user"));
        Environment.SetEnvironmentVariable("LOCALAPPDATA", Dir);
        Environment.SetEnvironmentVariable("HOMEDRIVE", "");
        Environment.SetEnvironmentVariable("HOMEPATH", Dir);
        // Mono's pipes are sockets in the temporary folder, under one name for every process that
        // starts the add-in: this process keeps its fax pipe in the profile.
        typeof(System.IO.Pipes.PipeStream).GetField("s_pipePrefix", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(Dir, "CoreFxPipe_"));
    }

    internal static void Set(string key, string name, string value)
    {
        using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
            k.SetValue(name, value);
    }

    /// <summary>The log of the last start.</summary>
    internal static string Log()
    {
        string log = File.ReadAllText(Directory.GetFiles(Dir, "Clientoutl.*.log", SearchOption.AllDirectories)[0]);
        return log.Substring(log.LastIndexOf("---Start !!!---"));
    }

    /// <summary>Starts the add-in as the VSTO runtime does. Its globals outlive a shut-down (log
    /// closed, settings read): they are cleared so its InitGlobalStuff makes new ones from the
    /// registry.</summary>
    internal static AddInRunner Start(OutlookApplication outlook)
    {
        Type globals = typeof(OMClientAddin).Assembly.GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Globals");
        foreach (string name in new[] { "g_log", "g_Settings" })
            globals.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        return AddInRunner.Start(outlook, typeof(OMClientAddin).Assembly);
    }

    /// <summary>Lets the add-in's background work report back until the condition holds (5 s at most).</summary>
    internal static bool Until(Func<bool> condition)
    {
        for (int i = 0; i < 250 && !condition(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return condition();
    }

    /// <summary>The user's hand in the next modal dialog (form or message box) once it shows.</summary>
    internal static void InDialog(Action<Form> act)
    {
        EventHandler idle = null;
        idle = (s, e) =>
        {
            Form dialog = Dialogs.Active();
            if (dialog == null) return;
            Application.Idle -= idle;
            act(dialog);
        };
        Application.Idle += idle;
    }

    /// <summary>The mail's recipients as "name [TYPE:address]".</summary>
    internal static string Recipients(MailItem mail)
    {
        return string.Join("; ", mail.Recipients.Cast<Recipient>().Select(r => r.Name + " [" + r.AddressEntry.Type + ":" + r.AddressEntry.Address + "]"));
    }
}
