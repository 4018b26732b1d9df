using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

/// <summary>A fresh user profile for the add-in: the registry (HKCU and HKLM, which Mono keeps in
/// files), the work folder (LOCALAPPDATA, HOMEPATH) and the fax pipe in a temporary directory.</summary>
internal static class Profile
{
    internal static readonly string Dir = Path.Combine(Path.GetTempPath(), "welleno.Tests." + Guid.NewGuid().ToString("N"));

    static Profile()
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "machine"));
        // Mono keeps HKCU under $HOME/.mono/registry, read once at start: point it here instead.
        typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler").GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(Dir, "user"));
        Environment.SetEnvironmentVariable("LOCALAPPDATA", Dir);
        Environment.SetEnvironmentVariable("HOMEDRIVE", "");
        Environment.SetEnvironmentVariable("HOMEPATH", Dir);
        // Mono's pipes are sockets named alike in every process that starts an add-in.
        typeof(System.IO.Pipes.PipeStream).GetField("s_pipePrefix", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(Dir, "CoreFxPipe_"));
    }

    internal static void Set(string key, string name, string value)
    {
        using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
            k.SetValue(name, value);
    }

    internal static string Log()
    {
        return File.ReadAllText(Directory.GetFiles(Dir, "Clientoutl.*.log", SearchOption.AllDirectories)[0]);
    }
}
