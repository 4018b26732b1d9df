using System.Linq;
using BrareMex.Client.OutlookAddin.telriRio;
using Microsoft.Win32;
using Xunit;

/// <summary>The TrustInstaller run as a setup runs it (stubs/InstallUtil) in the test profile's
/// registry, with HKLM\SOFTWARE\Wow6432Node as on 64-bit Windows.</summary>
public class InstallerTests : AddIn
{
    private const string Addin = @"Software\Microsoft\Office\Outlook\Addins\telriRio";
    private const string Inclusion = @"Software\Microsoft\VSTO\Security\Inclusion";
    private const string UserSettings = @"SOFTWARE\Wow6432Node\Microsoft\Office\12.0\User Settings";

    public InstallerTests() : base(typeof(TrustInstaller).Assembly) { }

    private static int InstallUtil(params string[] options)
    {
        return global::InstallUtil.Main(options.Concat(new[] { typeof(TrustInstaller).Assembly.Location }).ToArray());
    }

    [Fact]
    public void InstallForTheUserThenUninstall()
    {
        Assert.Equal(0, InstallUtil());
        Assert.Equal(3, Registry.CurrentUser.OpenSubKey(Addin).GetValue("LoadBehavior"));
        Assert.EndsWith("telriRio.vsto|vstolocal", (string)Registry.CurrentUser.OpenSubKey(Addin).GetValue("Manifest"));
        string entry = Registry.CurrentUser.OpenSubKey(Inclusion).GetSubKeyNames().Single();
        Assert.EndsWith("/telriRio.vsto", (string)Registry.CurrentUser.OpenSubKey(Inclusion + @"\" + entry).GetValue("Url"));

        Assert.Equal(0, InstallUtil("/u"));
        Assert.Null(Registry.CurrentUser.OpenSubKey(Addin));
        Assert.Empty(Registry.CurrentUser.OpenSubKey(Inclusion).GetSubKeyNames());
    }

    [Fact]
    public void InstallForAllUsersThenUninstallLeaveInstructionsInOfficesUserSettings()
    {
        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node").Close();
        // Without Office 2007's User Settings key the installer gives up on it (an InstallException it catches).
        Assert.Equal(0, InstallUtil("/allUsers=1"));
        Assert.Null(Registry.LocalMachine.OpenSubKey(UserSettings));

        Registry.LocalMachine.CreateSubKey(UserSettings).Close();
        Assert.Equal(0, InstallUtil("/allUsers=1"));
        RegistryKey instructions = Registry.LocalMachine.OpenSubKey(UserSettings + @"\telriRio");
        Assert.Equal(1, instructions.GetValue("Count"));
        Assert.Equal(3, instructions.OpenSubKey(@"CREATE\" + Addin).GetValue("LoadBehavior"));
        Assert.Single(instructions.OpenSubKey(@"CREATE\" + Inclusion).GetSubKeyNames());

        Assert.Equal(0, InstallUtil("/u", "/allUsers=1"));
        instructions = Registry.LocalMachine.OpenSubKey(UserSettings + @"\telriRio");
        Assert.Equal(2, instructions.GetValue("Count"));
        Assert.Null(instructions.OpenSubKey("CREATE"));
        Assert.NotNull(instructions.OpenSubKey(@"DELETE\" + Addin));
    }
}
