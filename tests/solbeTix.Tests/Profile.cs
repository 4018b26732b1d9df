using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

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
