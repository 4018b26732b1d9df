using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using Microsoft.VisualStudio.Tools.Office.Runtime.Security;

namespace BrareMex.Client.OutlookAddin.solbeTix
{
	/// <summary>
	/// Trust installer.
	/// </summary>
	[RunInstaller(true)]
	public class TrustInstaller : Installer
	{
		// RSA public key copied & pasted from the .csproj file.
		private const string RSA_PublicKey = "<RSAKeyValue><Modulus>ve4vSN2mUf0kYOOMu0T11DWXpVDFPxV6K1zEK841yPbl+TOunUJIZmLQCckV3KTQI8/hbnWUTxXK3sm3ZG36GSr0fEKT6qFv7h4uoUR7eK5FbGBTZDTvsfxjdS2DlJwq0IkOGJnyza5dCqxhe3X6//++Eil4VyBpw570W/Kgd1c=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		/// <summary>
		/// Null means the bitness has not been read yet. After the first read the answer is cached
		/// for the life of this installer instance.
		/// </summary>
		private bool? m_bIsOutlook64 = null;

		// return true if Outlook is 64-bit.  We care about this because the
		// manifest path must be recorded somewhere underneath HKLM/Wow6432Node
		// in a Microsoft-defined way.
		private bool IsOutlook64 {
			get	{
				if (!m_bIsOutlook64.HasValue) {
					if (Settings.Is64Bit) {
						try {
							// If this key is missing, officeKey is null and the call below throws.
							// The catch then treats Outlook as 32-bit.
							using (RegistryKey officeKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Office\\14.0\\Outlook")) {
								// A missing Bitness value defaults to "x86", so an Office install
								// that does not record bitness counts as 32-bit.
								object bitness = officeKey.GetValue("Bitness", "x86");
								if (bitness != null) {
									// The comparison ignores case, so "X64" and "x64" both mean
									// 64-bit Outlook.
									m_bIsOutlook64 = (string.Compare(bitness.ToString(), "x64", true) == 0);
								} else {
									m_bIsOutlook64 = false;
								}
							}
						} catch {
							m_bIsOutlook64 = false;
						}
					} else {
						// OS is definitely 32-bit.
						m_bIsOutlook64 = false;
					}
				}
				// This logs on every access, not only on the first lookup.
				Context.LogMessage("Outlook64 = " + m_bIsOutlook64);
				return (m_bIsOutlook64 == true);
			}
		}

		public override void Install(IDictionary stateSaver)
		{
			// ensure that we can write to the location that we need to write to
			try	{
				// Demanding unrestricted SecurityPermission checks up front that the installer
				// runs with full trust. Failure becomes an InstallException, which aborts the
				// install with a hint to accept the trust prompt in Outlook instead.
				SecurityPermission permission = new SecurityPermission(PermissionState.Unrestricted);
				permission.Demand();
			}
			catch (SecurityException) {
				throw new InstallException(
					"You have insufficient privileges to register a trust relationship. " +
					"Start Outlook and confirm the trust dialog to run the addin."
				);
			}
			bool bAllUsers = GetAllUsers();
			Context.LogMessage("AllUsers = " + bAllUsers);
			// The base installers run before the registry work, so registration happens only once
			// they have not thrown.
			base.Install(stateSaver);
			RegisterOutlookAddin(bAllUsers);
		}

		public override void Commit(IDictionary savedState)
		{
			base.Commit(savedState);
		}

		public override void Rollback(IDictionary savedState)
		{
			bool bAllUsers = GetAllUsers();
			// Unregistration comes before the base rollback and uninstall, using the same allUsers
			// choice that was read at install time.
			UnregisterOutlookAddin(bAllUsers);
			base.Rollback(savedState);
		}

		public override void Uninstall(IDictionary savedState)
		{
			bool bAllUsers = GetAllUsers();
			UnregisterOutlookAddin(bAllUsers);
			base.Uninstall(savedState);
		}

		private void RegisterOutlookAddin(bool arg_bAllUsers)
		{
			Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): start ");

			Assembly currentAssembly = this.GetType().Assembly;
			string dllPath = currentAssembly.Location;
			// This is the folder part of the assembly path, up to the last separator. For example,
			// C:\App\x.dll gives C:\App. The .vsto manifest is expected next to the assembly.
			string dllDir = dllPath.Substring(0, dllPath.LastIndexOf(Path.DirectorySeparatorChar));

			string manifestPath = dllDir + "\\solbeTix.vsto";
			string friendlyName = "solbeTix";

			Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + manifestPath);

			// add VSTO security entry
			AddInSecurityEntry securityEntry = new AddInSecurityEntry(new Uri(manifestPath), RSA_PublicKey);
			// Adding the manifest URL with its public key to the current user's inclusion list
			// lets the add-in load without the trust prompt. This is done in both per-user and
			// all-users mode.
			UserInclusionList.Add(securityEntry);

			Settings settings = new Settings();

			if (arg_bAllUsers) {
				// register in the local machine hive
				try {
					DoFancyGlobalRegisterAddIn14(friendlyName, manifestPath, dllPath);
				} catch (Exception ex) {
					Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + ex.Message);
				}
			} else {
				RegistryKey regkey = Registry.CurrentUser.CreateSubKey("Software");

				try {
					RegistryKey rkAddIns = regkey.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
					RegistryKey addInKey = rkAddIns.CreateSubKey(friendlyName);
					addInKey.SetValue("Description", settings.OutlookCaption + " Addin in Outlook 14", RegistryValueKind.String);
					addInKey.SetValue("FriendlyName", settings.OutlookCaption, RegistryValueKind.String);
					// LoadBehavior 3 makes Outlook load the add-in at startup.
					addInKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
					// The "|vstolocal" suffix makes the VSTO runtime load the add-in from this
					// folder instead of the ClickOnce cache.
					addInKey.SetValue("Manifest", manifestPath + "|vstolocal", RegistryValueKind.String);
				} catch (Exception ex) {
					Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + ex.Message);
				}

				// Office 2007 & later
				try {
					RegistryKey rkOutlook14 = regkey.CreateSubKey(@"Microsoft\Office\14.0\Outlook\");
					RegistryKey resiliencyKey = rkOutlook14.CreateSubKey("Resiliency");
					RegistryKey addinList = resiliencyKey.CreateSubKey("DoNotDisableAddinList");
					// A value of 1 under DoNotDisableAddinList keeps Outlook from disabling the
					// add-in for slow startup or crashes.
					addinList.SetValue(friendlyName, 1, RegistryValueKind.DWord);
				} catch (Exception ex) {
					Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + ex.Message);
				}
				Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): wrote to HKCU");
			}

			try {
				// always cleanup HKLM
				RegistryKey rkWorkingLocalMachine = Registry.LocalMachine.CreateSubKey("SOFTWARE");
				// On a 64-bit OS with 32-bit Outlook, the HKLM entries Outlook reads live under
				// Wow6432Node. Writing to the native view would go unseen.
				if ((Settings.Is64Bit) && (!IsOutlook64)) {
					RegistryKey rkSoftware = rkWorkingLocalMachine;
					rkWorkingLocalMachine = rkWorkingLocalMachine.OpenSubKey("Wow6432Node", true);
					rkSoftware.Close();
				}

				// remove the old addin registration
				RegistryKey rkAddIns = rkWorkingLocalMachine.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
				// A key or value that is already gone is passed over, so the remaining deletions
				// in the block still run.
				rkAddIns.DeleteSubKeyTree("BrareMexCTI.OutlookAddin", false);

				// Exchange extensions: many people use an old buggy version of the formcontrol.dll
				// that crashes Outlook. If Outlook refuses to start, things are too complicated to fix
				// for the general public.
				RegistryKey exchext = rkWorkingLocalMachine.CreateSubKey(@"Microsoft\Exchange\Client\Extensions");
				exchext.SetValue("Outlook Setup Extension", "4.0;Outxxx.dll;7;000000000000000;0000000000;OutXXX");
				exchext.DeleteValue("BrareMex™ Voice Client", false);
				exchext.DeleteValue("BrareMex™ Faxoptionen", false);
				exchext.DeleteValue("prirozaFAX Extensions", false);
				exchext.DeleteValue("AdressErweiterung", false);
				Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): removed old extension keys");
			} catch (Exception ex) {
				Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + ex.Message);
			}

			try {
				// always cleanup HCKU
				RegistryKey regkeyCU = Registry.CurrentUser.CreateSubKey("Software");
				RegistryKey rkAddIns = regkeyCU.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
				rkAddIns.DeleteSubKeyTree("BrareMexCTI.OutlookAddin");
				Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): removed old addin keys");
			} catch (Exception ex) {
				Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + ex.Message);
			}
		}

		private bool VSTOInstallOutlookAddin(bool arg_bAllUsers)
		{
			Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): start");

			// Only all-users mode runs the external installer. The method returns false for any
			// case where it did not run.
			if (!arg_bAllUsers) {
				// VSTOInstaller does not support per-user installation
				return false;
			}

			Assembly currentAssembly = this.GetType().Assembly;
			string dllPath = currentAssembly.Location;
			string dllDir = dllPath.Substring(0, dllPath.LastIndexOf("\\"));

			string manifestPath = dllDir + "\\solbeTix.vsto";
			Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + manifestPath);

			string vstoInstallerPath = System.Environment.GetEnvironmentVariable("CommonProgramFiles");
			Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + vstoInstallerPath);
			if (String.IsNullOrEmpty(vstoInstallerPath)) {
				return false;
			}
			vstoInstallerPath += "\\Microsoft Shared\\VSTO\\9.0\\VSTOInstaller.exe";
			Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + vstoInstallerPath);
			if (!File.Exists(vstoInstallerPath)) {
				return false;
			}

			// Install command
			Uri uri = new Uri(manifestPath);
			string args = "/Install " + "file:///" + uri.AbsolutePath.Replace("\\", "/");
			// Only the presence of the "silent" parameter counts. Its value is not checked.
			if (GetSilent()) {
				args = "/Silent " + args;
			}

			Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): run " + vstoInstallerPath + " " + args);
			Process p = new Process();
			p.StartInfo.Arguments = args;
			p.StartInfo.FileName = vstoInstallerPath;
			p.Start();
			// This blocks the install until VSTOInstaller exits. Exit code 0 is the only result
			// taken as success.
			p.WaitForExit();

			return (p.ExitCode == 0);
		}

		private void UnregisterOutlookAddin(bool arg_bAllUsers)
		{
			Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): start");
			string friendlyName = "solbeTix";
			Assembly currentAssembly = this.GetType().Assembly;
			string dllPath = currentAssembly.Location;
			string dllDir = dllPath.Substring(0, dllPath.LastIndexOf(Path.DirectorySeparatorChar));
			string manifestPath = dllDir + "\\solbeTix.vsto";

			Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + manifestPath);

			// remove VSTO security entry
			UserInclusionList.Remove(new Uri(manifestPath));

			if (arg_bAllUsers) {
				// unregister in the local machine hive
				try {
					DoFancyGlobalUnRegisterAddIn14(friendlyName);
				} catch (Exception ex) {
					Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + ex.Message);
				}
			} else {
				RegistryKey regkey = Registry.CurrentUser.CreateSubKey("Software");

				try	{
					RegistryKey rkAddIns = regkey.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
					rkAddIns.DeleteSubKeyTree(friendlyName);
				} catch (Exception ex) {
					Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + ex.Message);
				}

				try	{
					RegistryKey rkOutlook14 = regkey.CreateSubKey(@"Microsoft\Office\14.0\Outlook\");
					RegistryKey resiliencyKey = rkOutlook14.CreateSubKey("Resiliency");
					RegistryKey addinList = resiliencyKey.CreateSubKey("DoNotDisableAddinList");
					addinList.DeleteValue(friendlyName);
					Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): removed from HKCU");
				} catch (Exception ex) {
					Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + ex.Message);
				}
			}
		}

		private bool VSTOUninstallOutlookAddin(bool arg_bAllUsers)
		{
			Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): start");

			if (!arg_bAllUsers) {
				// VSTOInstaller does not support per-user installation
				return false;
			}

			Assembly currentAssembly = this.GetType().Assembly;
			string dllPath = currentAssembly.Location;
			string dllDir = dllPath.Substring(0, dllPath.LastIndexOf("\\"));

			string manifestPath = dllDir + "\\solbeTix.vsto";
			Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + manifestPath);

			string vstoInstallerPath = System.Environment.GetEnvironmentVariable("CommonProgramFiles");
			Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + vstoInstallerPath);
			if (String.IsNullOrEmpty(vstoInstallerPath)) {
				return false;
			}
			vstoInstallerPath += "\\Microsoft Shared\\VSTO\\9.0\\VSTOInstaller.exe";
			Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + vstoInstallerPath);
			if (!File.Exists(vstoInstallerPath)) {
				return false;
			}

			// Uninstall command
			Uri uri = new Uri(manifestPath);
			// This builds the same argument form as for install, with /Uninstall in place of
			// /Install.
			string args = "/Uninstall " + "file:///" + uri.AbsolutePath.Replace("\\", "/");
			if (GetSilent()) {
				args = "/Silent " + args;
			}

			Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): run " + vstoInstallerPath + " " + args);
			Process p = new Process();
			p.StartInfo.Arguments = args;
			p.StartInfo.FileName = vstoInstallerPath;
			p.Start();
			p.WaitForExit();

			return (p.ExitCode == 0);
		}

		private bool GetAllUsers()
		{
			// Only a missing or empty "allUsers", or exactly "0", selects per-user mode. Any other
			// text, such as "1" or "false", selects all users.
			string allUsers = Context.Parameters["allUsers"];
			bool bAllUsers = true;

			if (String.IsNullOrEmpty(allUsers)) {
				bAllUsers = false;
			} else if (allUsers.CompareTo("0") == 0) {
				bAllUsers = false;
			}
			return bAllUsers;
		}

		// VSTOInstaller /silent pops up failure messages
		private bool GetSilent()
		{
			// This uses ContainsKey, so "/silent=0" still turns silent mode on.
			return Context.Parameters.ContainsKey("silent");
		}

		public void IncrementCounter(RegistryKey instructionKey)
		{
			// A missing Count starts at 1. A Count at int.MaxValue wraps back to 1 instead of
			// overflowing. A stored value that is not a DWORD makes the cast throw.
			int count = 1;
			object oCurrent = instructionKey.GetValue("Count");
			if (oCurrent != null) {
				if ((int)oCurrent != (int.MaxValue)) {
					count = ((int)oCurrent) + 1;
				}
			}
			Context.LogMessage("IncrementCounter(" + instructionKey + "): " + count);
			instructionKey.SetValue("Count", count);
		}

		public void DecrementCounter(RegistryKey instructionKey)
		{
			// As with incrementing, a missing Count and int.MaxValue both give 1. Otherwise the
			// value drops by one, and it can go to zero or below.
			int count = 1;
			object oCurrent = instructionKey.GetValue("Count");
			if (oCurrent != null) {
				if ((int)oCurrent != (int.MaxValue)) {
					count = ((int)oCurrent) - 1;
				}
			}
			instructionKey.SetValue("Count", count);
			Context.LogMessage("DecrementCounter(" + instructionKey + "): " + count);
		}

		private string GetApplicationPath(string applicationName)
		{
			// The lookup ignores case. Unknown names throw an InstallException, which the callers
			// here catch and log.
			switch (applicationName.ToLower())
			{
				case "runonce":
					return "Software\\Microsoft\\Windows\\CurrentVersion\\RunOnce";
				case "usersettings":
					return "Microsoft\\Office\\14.0\\User Settings";
				case "excel":
					return "Software\\Microsoft\\Office\\Excel\\Addins\\";
				case "infopath":
					return "Software\\Microsoft\\Office\\InfoPath\\Addins\\";
				case "outlook":
					return "Software\\Microsoft\\Office\\Outlook\\Addins\\";
				case "outlookaddindonotdisable":
					return "Software\\Microsoft\\Office\\14.0\\Outlook\\Resiliency\\DoNotDisableAddinList\\";
				case "powerpoint":
					return "Software\\Microsoft\\Office\\PowerPoint\\Addins\\";
				case "word":
					return "Software\\Microsoft\\Office\\Word\\Addins\\";
				case "visio":
					return "Software\\Microsoft\\Visio\\Addins\\";
				case "project":
					return "Software\\Microsoft\\Office\\MS Project\\Addins\\";
				case "vsto":
					return "Software\\Microsoft\\VSTO\\Security\\Inclusion\\";
				default:
					throw new InstallException(applicationName + " is not a supported application", null);
			}
		}

		/// <summary>
		/// Registers the addin for all users through the Office User Settings instructions.
		/// </summary>
		/// <param name="addInName">Name of the addin key.</param>
		/// <param name="vstoPath">Path of the deployment manifest.</param>
		/// <param name="dllPath">Path of the addin assembly.</param>
		public void DoFancyGlobalRegisterAddIn14(string addInName, string vstoPath, string dllPath)
		{
			Context.LogMessage("DoFancyGlobalRegisterAddIn14(" + addInName + "," + vstoPath + "," + dllPath + "): start");
			
			RegistryKey regKey = null;
			RegistryKey subKey = null;
			RegistryKey keyInstruction = null;

			try {
				regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
				if ((Settings.Is64Bit) && (!IsOutlook64)) {
					RegistryKey rkSoftware = regKey;
					regKey = regKey.OpenSubKey("Wow6432Node", true);
					rkSoftware.Close();
				}

				// First, open the User Settings section
				RegistryKey rkParent = regKey;
				regKey = regKey.OpenSubKey(GetApplicationPath("usersettings"), true);
				rkParent.Close();

				// By using a standard ifelse tree we can see what the top parent key is doing and either
				// create one (if it doesn't exit) or store this into a registry counter to keep where
				// we are in the tree (so we can clean up later).
				if (regKey != null) {
					subKey = regKey.OpenSubKey(addInName, true);
					if (subKey == null)	{
						subKey = regKey.CreateSubKey(addInName);
					} else {
						// wipe out any pending delete instructions from a previous uninstall
						try {
							// DeleteSubKeyTree throws ArgumentException when there is no DELETE
							// subtree, as on a first install. That case is ignored so registration
							// continues.
							subKey.DeleteSubKeyTree("DELETE");
						} catch (ArgumentException) { }
					}

					// Next for outlook click down (or back up...) the Office HKLM reg tree
					string keyInstructionString = @"CREATE\" + GetApplicationPath("outlook") + "\\" +
						addInName;

					// The path is CREATE\ plus the Outlook add-in path plus the add-in name. For
					// example: CREATE\Software\Microsoft\Office\Outlook\Addins\\solbeTix.
					// The doubled backslash appears because GetApplicationPath already ends in
					// one.
					keyInstruction = subKey.CreateSubKey(keyInstructionString);
					// Count on the add-in key is raised on every register and unregister, so each
					// instruction set is marked as new compared with the last one.
					IncrementCounter(subKey);

					Settings settings = new Settings();

					keyInstruction.SetValue("Description", settings.OutlookCaption + " Addin in Outlook 14", RegistryValueKind.String);
					keyInstruction.SetValue("FriendlyName", settings.OutlookCaption, RegistryValueKind.String);
					keyInstruction.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
					keyInstruction.SetValue("Manifest", vstoPath + "|vstolocal", RegistryValueKind.String);
					keyInstruction.Close();
					
					// Next a header section...
					keyInstructionString = @"CREATE\" + GetApplicationPath("vsto") + "\\" + Guid.NewGuid().ToString();
					keyInstruction = subKey.CreateSubKey(keyInstructionString);
					// The manifest path is turned into a file URL by swapping slashes only. Spaces
					// are not escaped here, unlike the Uri form used for VSTOInstaller.
					keyInstruction.SetValue("Url", "file:///" + vstoPath.Replace("\\", "/"), RegistryValueKind.String);
					keyInstruction.SetValue("PublicKey", RSA_PublicKey, RegistryValueKind.String);
					keyInstruction.Close();

					// and finally the keyInstruction.
					keyInstructionString = @"CREATE\" + GetApplicationPath("outlookaddindonotdisable");
					keyInstruction = subKey.CreateSubKey(keyInstructionString);
					keyInstruction.SetValue(addInName, 1, RegistryValueKind.DWord);
				} else {
					Context.LogMessage("DoFancyGlobalRegisterAddIn14(" + addInName + "): " +
						 "Internal error: Office 14 User Settings key does not exist. Trying HKLM/Outlook/Addin");

					try {
						RegistryKey rkWorkingLocalMachine = null;

						rkWorkingLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
						if ((Settings.Is64Bit) && (!IsOutlook64)) {
							RegistryKey rkSoftware = rkWorkingLocalMachine;
							rkWorkingLocalMachine = rkWorkingLocalMachine.OpenSubKey("Wow6432Node", true);
							rkSoftware.Close();
						}
						RegistryKey rkAddIns =	rkWorkingLocalMachine.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
						RegistryKey addInKey = rkAddIns.CreateSubKey(addInName);

                        Settings settings = new Settings();
						addInKey.SetValue("Description", settings.OutlookCaption + " Addin in Outlook 14", RegistryValueKind.String);
						addInKey.SetValue("FriendlyName", settings.OutlookCaption, RegistryValueKind.String);
						addInKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                        addInKey.SetValue("Manifest", vstoPath + "|vstolocal", RegistryValueKind.String);

						addInKey.Close();
						rkAddIns.Close();
						rkWorkingLocalMachine.Close();
						Context.LogMessage("DoFancyGlobalRegisterAddIn14(" + addInName + "): wrote to HKLM/Outlook/Addin");
					} catch (Exception ex) {
						Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "): " + ex.Message);
					}

					try {
						RegistryKey rkWorkingLocalMachine = null;

						rkWorkingLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
						RegistryKey rkInclusion = rkWorkingLocalMachine.CreateSubKey(@"Microsoft\VSTO\Security\Inclusion");
						RegistryKey manifestKey = rkInclusion.CreateSubKey(Guid.NewGuid().ToString());
						manifestKey.SetValue("Url", "file:///" + vstoPath.Replace("\\", "/"), RegistryValueKind.String);
						manifestKey.SetValue("PublicKey", RSA_PublicKey, RegistryValueKind.String);

						Context.LogMessage("DoFancyGlobalRegisterAddIn14(" + addInName + "): wrote to HKLM/Vsto");
					} catch (Exception ex) {
						Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "): " + ex.Message);
					}
				}
			} catch (Exception ex) {
				Context.LogMessage("DoFancyGlobalRegisterAddIn14(" + addInName + "): " + ex.Message);
			} finally {
				// Clean up objects and close them out
				if (keyInstruction != null)
					keyInstruction.Close();
				// This runs in finally, so the keys are closed even when a registry call throws
				// partway through.
				if (subKey != null)
					subKey.Close();
				if (regKey != null)
					regKey.Close();
			}
		}

		/// <summary>
		/// Unregisters the addin for all users through the Office User Settings instructions.
		/// </summary>
		/// <param name="addInName">Name of the addin key.</param>
		public void DoFancyGlobalUnRegisterAddIn14(string addInName)
		{
			Context.LogMessage("DoFancyGlobalUnRegisterAddIn14(" + addInName + "): start");
			RegistryKey regKey = null;
			RegistryKey subKey = null;
			RegistryKey keyInstruction = null;

			try {
				regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
				if ((Settings.Is64Bit) && (!IsOutlook64)) {
					RegistryKey rkSoftware = regKey;
					regKey = regKey.OpenSubKey("Wow6432Node", true);
					rkSoftware.Close();
				}

				// First time, open the User Settings section
				RegistryKey rkParent = regKey;
				regKey = regKey.OpenSubKey(GetApplicationPath("usersettings"), true);
				rkParent.Close();

				// By using a standard ifelse tree we can see what the top parent key is doing and either
				// create one (if it doesn't exit) or store this into a registry counter to keep where
				// we are in the tree (so we can clean up later).
				subKey = regKey.OpenSubKey(addInName, true);
				if (subKey == null) {
					subKey = regKey.CreateSubKey(addInName);
				} else {
					// Same as above...
					try {
						// This drops pending CREATE instructions, so the registration is not
						// replayed for users after uninstall. A missing CREATE subtree throws
						// ArgumentException, which is ignored.
						subKey.DeleteSubKeyTree("CREATE");
					} catch (ArgumentException) { }
				}

				// Next for outlook click down (or back up...) the Office HKLM reg tree
				string keyInstructionString = @"DELETE\" + GetApplicationPath("outlook") + "\\" +
					addInName;

				// Only the Outlook add-in key gets a DELETE instruction. The CREATE instructions
				// for inclusion and DoNotDisable are just removed above.
				keyInstruction = subKey.CreateSubKey(keyInstructionString);
				IncrementCounter(subKey);
			} catch (Exception ex) {
				Context.LogMessage("DoFancyGlobalUnRegisterAddIn14(" + addInName + "): " + ex.Message);
			} finally {
				// Clean up objects and close them out
				if (keyInstruction != null)
					keyInstruction.Close();
				if (subKey != null)
					subKey.Close();
				if (regKey != null)
					regKey.Close();
			}

			try {
				RegistryKey rkWorkingLocalMachine = null;

				rkWorkingLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
				if ((Settings.Is64Bit) && (!IsOutlook64)) {
					RegistryKey rkSoftware = rkWorkingLocalMachine;
					rkWorkingLocalMachine = rkWorkingLocalMachine.OpenSubKey("Wow6432Node", true);
					rkSoftware.Close();
				}
				RegistryKey rkAddIns = rkWorkingLocalMachine.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
				// DeleteSubKey throws if the key is absent or still has subkeys. Either case is
				// only logged.
				rkAddIns.DeleteSubKey(addInName);

				Context.LogMessage("DoFancyGlobalUnRegisterAddIn14(" + addInName + "): deleted from HKLM/Outlook/Addin");
			} catch (Exception ex) {
				Context.LogMessage("DoFancyGlobalUnRegisterAddIn14(" + addInName + "): " + ex.Message);
			}
		}
	}
}
