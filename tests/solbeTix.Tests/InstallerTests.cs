using System.Linq;
using BrareMex.Client.OutlookAddin.solbeTix;
using Microsoft.Win32;
using Xunit;

/// <summary>The TrustInstaller run as a setup runs it (stubs/InstallUtil) in the test profile's
/// registry, with HKLM\SOFTWARE\Wow6432Node as on 64-bit Windows (32-bit Outlook).</summary>
public class InstallerTests : AddIn
{
    private const string Addin = @"Software\Microsoft\Office\Outlook\Addins\solbeTix";
    private const string Wow = @"SOFTWARE\Wow6432Node\";
    private const string UserSettings = Wow + @"Microsoft\Office\14.0\User Settings\solbeTix";

    public InstallerTests() : base(typeof(TrustInstaller).Assembly) { }

    private static int InstallUtil(params string[] options)
    {
        return global::InstallUtil.Main(options.Concat(new[] { typeof(TrustInstaller).Assembly.Location }).ToArray());
    }

    private static RegistryKey Machine(string office)
    {
        Registry.LocalMachine.CreateSubKey(Wow + office).Close();
        return Registry.LocalMachine;
    }

    [Fact]
    public void InstallForTheUserThenUninstall()
    {
        Machine("");
        RegistryKey user = Registry.CurrentUser;
        string inclusion = @"Software\Microsoft\VSTO\Security\Inclusion";
        string resiliency = @"HKEY_CURRENT_USER\Software\Microsoft\Office\14.0\Outlook\Resiliency\DoNotDisableAddinList";
        Assert.Equal(0, InstallUtil());
        Assert.Equal(3, user.OpenSubKey(Addin).GetValue("LoadBehavior"));
        Assert.EndsWith("solbeTix.vsto|vstolocal", (string)user.OpenSubKey(Addin).GetValue("Manifest"));
        Assert.Equal(1, Registry.GetValue(resiliency, "solbeTix", null));
        string entry = user.OpenSubKey(inclusion).GetSubKeyNames().Single();
        Assert.EndsWith("/solbeTix.vsto", (string)user.OpenSubKey(inclusion + @"\" + entry).GetValue("Url"));

        Assert.Equal(0, InstallUtil("/u"));
        Assert.Null(user.OpenSubKey(Addin));
        Assert.Null(Registry.GetValue(resiliency, "solbeTix", null));
        Assert.Empty(user.OpenSubKey(inclusion).GetSubKeyNames());
        // Once more: nothing is left to remove; the installer logs that and ends well.
        Assert.Equal(0, InstallUtil("/u"));
    }

    [Fact]
    public void InstallForAllUsersThenUninstallLeaveInstructionsInOfficesUserSettings()
    {
        RegistryKey machine = Machine(@"Microsoft\Office\14.0\User Settings");
        Assert.Equal(0, InstallUtil("/allUsers=1"));
        Assert.Equal(1, machine.OpenSubKey(UserSettings).GetValue("Count"));
        Assert.Equal(3, machine.OpenSubKey(UserSettings + @"\CREATE\" + Addin).GetValue("LoadBehavior"));
        Assert.Single(machine.OpenSubKey(UserSettings + @"\CREATE\Software\Microsoft\VSTO\Security\Inclusion").GetSubKeyNames());

        Assert.Equal(0, InstallUtil("/u", "/allUsers=1"));
        Assert.Equal(2, machine.OpenSubKey(UserSettings).GetValue("Count"));
        Assert.Null(machine.OpenSubKey(UserSettings + @"\CREATE"));
        Assert.NotNull(machine.OpenSubKey(UserSettings + @"\DELETE\" + Addin));
    }

    [Fact]
    public void InstallForAllUsersWithoutUserSettingsWritesTheAddinAndTheMachineInclusionList()
    {
        RegistryKey machine = Machine("");
        Assert.Equal(0, InstallUtil("/allUsers=1"));
        Assert.Equal(3, machine.OpenSubKey(Wow + @"Microsoft\Office\Outlook\Addins\solbeTix").GetValue("LoadBehavior"));
        Assert.Single(machine.OpenSubKey(@"SOFTWARE\Microsoft\VSTO\Security\Inclusion").GetSubKeyNames());

        Assert.Equal(0, InstallUtil("/u", "/allUsers=1"));
        Assert.Null(machine.OpenSubKey(Wow + @"Microsoft\Office\Outlook\Addins\solbeTix"));
    }
}
