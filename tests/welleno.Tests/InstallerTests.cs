using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using BrareMex.Client.OutlookAddin.welleno;
using Microsoft.Win32;
using Xunit;

/// <summary>The AddinInstaller's steps as installutil runs them, in the test profile's registry.
/// Its last install step saves a code group in the CAS policy, which Mono cannot save: Install
/// throws, and Rollback removes what Install wrote. Install reads the add-in's settings (and the user
/// info from the server into its globals): not while another test drives the add-in.</summary>
[Collection("welleno")]
public class InstallerTests
{
    private readonly Welleno m_addIn;

    public InstallerTests(Welleno addIn)
    {
        m_addIn = addIn;
    }

    [Theory]
    [InlineData("allUsers=0", @"HKEY_CURRENT_USER\Software\")]
    [InlineData("allUsers=1", @"HKEY_LOCAL_MACHINE\SOFTWARE\")]
    public void InstallRegistersTheAddinAndRollbackRemovesIt(string option, string root)
    {
        // Mono saves every policy level, the machine's under /etc/mono: point them at a folder that is not there
        IEnumerator levels = SecurityManager.PolicyHierarchy();
        while (levels.MoveNext())
            typeof(PolicyLevel).GetField("_location", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(levels.Current, Path.Combine(m_addIn.Dir, "none", "policy"));
        AddinInstaller installer = new AddinInstaller { Context = new InstallContext(null, new[] { option }) };

        Assert.ThrowsAny<Exception>(() => installer.Install(new Hashtable()));
        Assert.Equal(3, Registry.GetValue(root + @"Microsoft\Office\Outlook\Addins\welleno", "LoadBehavior", null));
        Assert.Equal("{8C2660C9-30A5-4FAA-BE25-BE3AC395370D}", Registry.GetValue(root + @"Classes\welleno\CLSID", "", null));
        Assert.Equal("welleno.dll.manifest", Registry.GetValue(root + @"Classes\CLSID\{8C2660C9-30A5-4FAA-BE25-BE3AC395370D}\InprocServer32", "ManifestName", null));

        Assert.ThrowsAny<Exception>(() => installer.Rollback(new Hashtable()));
        Assert.Null(Registry.GetValue(root + @"Microsoft\Office\Outlook\Addins\welleno", "LoadBehavior", null));
        Assert.Null(Registry.GetValue(root + @"Classes\welleno\CLSID", "", null));
        // An uninstall of what is not installed: the installer skips each missing key, quietly.
        installer.Uninstall(new Hashtable());
    }
}
