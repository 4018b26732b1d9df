// Stand-in for the .NET Framework's installutil.exe, the part of a setup that runs an assembly's
// [RunInstaller(true)] installers. Mono's installutil cannot run them: it gives an installer no
// InstallContext (Context stays null), refuses /name=value options and runs Install for /u too.
//
// usage: InstallUtil.exe [/u] [/name=value ...] <assembly>
//   The assembly comes last. Each option goes to the installers' Context.Parameters (its name
//   without the leading / or -; Mono's InstallContext turns the values 1 and yes into "true").
//   Messages logged through the Context are printed unless /LogToConsole=false.
//   Install runs Install on each installer, then Commit on each; when an Install throws, Rollback
//   runs on each installer that was started (an error there is shown and the rollback goes on)
//   and the exit code is 1. /u runs Uninstall on each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

public static class InstallUtil
{
    public static int Main(string[] args)
    {
        bool uninstall = false;
        List<string> options = new List<string> { "LogToConsole=true" };
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: InstallUtil.exe [/u] [/name=value ...] <assembly>");
            return 2;
        }
        // the assembly comes last: on Linux its path may begin with '/'
        string path = args[args.Length - 1];
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "/u" || args[i] == "-u" || args[i].ToLower() == "/uninstall")
                uninstall = true;
            else
                options.Add(args[i].TrimStart('/', '-'));
        }
        InstallContext context = new InstallContext(null, options.ToArray());
        List<Installer> installers = new List<Installer>();
        foreach (Type type in Assembly.LoadFrom(path).GetTypes())
        {
            RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (typeof(Installer).IsAssignableFrom(type) && run != null && run.RunInstaller)
            {
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                installers.Add(installer);
            }
        }
        List<Installer> started = new List<Installer>();
        try
        {
            foreach (Installer installer in installers)
            {
                Console.WriteLine((uninstall ? "Uninstall " : "Install ") + installer.GetType().FullName);
                started.Add(installer);
                if (uninstall)
                    installer.Uninstall(new Hashtable());
                else
                    installer.Install(new Hashtable());
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.GetType().Name + ": " + ex.Message);
            if (uninstall)
                return 1;
            foreach (Installer installer in started)
            {
                Console.WriteLine("Rollback " + installer.GetType().FullName);
                try
                {
                    installer.Rollback(new Hashtable());
                }
                catch (Exception rollbackEx)
                {
                    // as installutil does: the error is shown and the rollback goes on
                    Console.WriteLine(rollbackEx.GetType().Name + " in Rollback: " + rollbackEx.Message);
                }
            }
            return 1;
        }
        if (!uninstall)
            foreach (Installer installer in installers)
            {
                Console.WriteLine("Commit " + installer.GetType().FullName);
                installer.Commit(new Hashtable());
            }
        return 0;
    }
}
