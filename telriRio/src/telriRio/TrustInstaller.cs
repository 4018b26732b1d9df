#region Using Directives

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.VisualStudio.Tools.Office.Runtime.Security;

#endregion

namespace BrareMex.Client.OutlookAddin.telriRio
{
    [RunInstaller(true)]
    public class TrustInstaller : Installer
    {
		// Public Key Token for the private key used to sign the manifests.
		// The public key is compiled into the setup.exe but it must also be
		// compiled into the main executable so that EqualTo will work
		// correctly.
		private const string RSA_PublicKey =
			"<RSAKeyValue><Modulus>ve4vSN2mUf0kYOOMu0T11DWXpVDFPxV6K1zEK841yPbl+TOunUJIZmLQCckV3KTQI8/hbnWUTxXK3sm3ZG36GSr0fEKT6qFv7h4uoUR7eK5FbGBTZDTvsfxjdS2DlJwq0IkOGJnyza5dCqxhe3X6//++Eil4VyBpw570W/Kgd1c=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public override void Install(IDictionary stateSaver)
        {
            // Make sure the user has sufficient permissions
            SecurityPermission policyPermission
                = new SecurityPermission(PermissionState.Unrestricted);

            try
            {
                policyPermission.Demand();
            }
            catch (SecurityException)
            {
                throw new InstallException("You have insufficient privileges to register " +
                    "a trust relationship. Start Outlook and confirm the " +
                    "trust dialog to run the addin.");
            }

            bool bAllUsers = GetAllUsers();

            base.Install(stateSaver);

            RegisterOutlookAddin(bAllUsers);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            bool allUsers = GetAllUsers();

            UnregisterOutlookAddin(allUsers);

            base.Rollback(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
			bool allUsers = GetAllUsers();

            UnregisterOutlookAddin(allUsers);

            base.Uninstall(savedState);
        }

        private void RegisterOutlookAddin(bool arg_bAllUsers)
        {
            Assembly assembly = GetType().Assembly;
            string location = assembly.Location;
            string directory = location.Substring(0, location.LastIndexOf(Path.DirectorySeparatorChar));
            string manifestPath = directory + "\\telriRio.vsto";

            string registryKeyName =
                "telriRio";

            // Add the URL to the security inclusion list.
            AddInSecurityEntry entry = new AddInSecurityEntry(
                new Uri(manifestPath), RSA_PublicKey);
            UserInclusionList.Add(entry);

            if (arg_bAllUsers)
            {
                //////////////// Set everything for all users /////////////////////////
				try
				{
					DoFancyGlobalRegisterAddIn12(registryKeyName, manifestPath, location);
				}
				catch
				{
				}


            }
            else
            {
                // Register Outlook Add-in for the current user only.
                RegistryKey outlookAddinRegKey = Registry.CurrentUser.
                    CreateSubKey("Software")
                    .CreateSubKey("Microsoft")
                    .CreateSubKey("Office")
                    .CreateSubKey("Outlook")
                    .CreateSubKey("Addins")
                    .CreateSubKey(registryKeyName);

                outlookAddinRegKey.SetValue("Description",
					OMClientAddin_Globals.g_Settings.OutlookCaption + " Addin in Outlook 12",

					RegistryValueKind.String);
				outlookAddinRegKey.SetValue("FriendlyName", OMClientAddin_Globals.g_Settings.OutlookCaption, RegistryValueKind.String);
                outlookAddinRegKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                outlookAddinRegKey.SetValue("Manifest", manifestPath + "|vstolocal", RegistryValueKind.String);
            }

            try
            {
                RegistryKey rkWorkingLocalMachine = Registry.LocalMachine.CreateSubKey("SOFTWARE");
                if (Settings.Is64Bit) //64-Bit??
                {
                    rkWorkingLocalMachine = rkWorkingLocalMachine.OpenSubKey("Wow6432Node", true);
                }

				RegistryKey rkAddIns = rkWorkingLocalMachine.CreateSubKey("Microsoft\\Office\\Outlook\\Addins");
				rkAddIns.DeleteSubKeyTree("BrareMexCTI.OutlookAddin");

                RegistryKey rkExts = rkWorkingLocalMachine.CreateSubKey("Microsoft\\Exchange\\Client\\Extensions");
                rkExts.SetValue("Outlook Setup Extension", "4.0;Outxxx.dll;7;000000000000000;0000000000;OutXXX");
                rkExts.DeleteValue("BrareMex™ Voice Client");
                rkExts.DeleteValue("BrareMex™ Faxoptionen");
                rkExts.DeleteValue("prirozaFAX Extensions");
            }
            catch
            {
            }

            try
            {
                RegistryKey rkAddIns = Registry.CurrentUser.CreateSubKey("Software");
                rkAddIns = rkAddIns.CreateSubKey("Microsoft\\Office\\Outlook\\Addins");
                rkAddIns.DeleteSubKeyTree("BrareMexCTI.OutlookAddin");
            }
            catch
            {
            }
        }

        private bool VSTOInstallOutlookAddin(bool arg_bAllUsers)
        {
            if (arg_bAllUsers == false)
            {
                return false;
            }

            Assembly assembly = GetType().Assembly;
            string location = assembly.Location;
            string directory = location.Substring(0, location.LastIndexOf("\\"));
            string manifestPath = directory + "\\telriRio.vsto";

            string commonProgramFiles = Environment.GetEnvironmentVariable("CommonProgramFiles");
            if (string.IsNullOrEmpty(commonProgramFiles))
            {
                return false;
            }

            commonProgramFiles += @"\Microsoft Shared\VSTO\9.0\VSTOInstaller.exe";
            if (File.Exists(commonProgramFiles) == false)
            {
                return false;
            }

            Uri uriManifest = new Uri(manifestPath);
            string strCommandLine = "/Install file:///" + uriManifest.AbsolutePath.Replace(@"\", @"/");
            if (GetSilent())
            {
                strCommandLine = "/Silent " + strCommandLine;
            }

            System.Diagnostics.Process p = new Process();
            p.StartInfo.Arguments = strCommandLine;
            p.StartInfo.FileName = commonProgramFiles;
            p.Start();
            p.WaitForExit();

            return p.ExitCode == 0;
        }

        private void UnregisterOutlookAddin(bool arg_bAllUsers)
        {
            string registryKeyName = "telriRio";

            Assembly assembly = GetType().Assembly;
            string location = assembly.Location;
            string directory = location.Substring(0, location.LastIndexOf(Path.DirectorySeparatorChar));
            string manifestPath = directory + @"\telriRio.vsto";

            // Remove this installation from the inclusion list.
            UserInclusionList.Remove(
                new Uri(manifestPath));

            if (arg_bAllUsers)
            {
                /////////// Remove full install Outlook Add-in for all users ///////////
				try
				{
					DoFancyGlobalUnRegisterAddIn12(registryKeyName);
				}
				catch
				{
				}
            }
            else
            {
                /////////// Remove full install Outlook Add-in for the current user only /////////
				try
				{
					RegistryKey outlookAddinRegKey = Registry.CurrentUser.
						CreateSubKey("Software").
						CreateSubKey("Microsoft").
						CreateSubKey("Office").
						CreateSubKey("Outlook").
						CreateSubKey("Addins");

					outlookAddinRegKey.DeleteSubKeyTree(registryKeyName);
				}
				catch
				{
				}
            }
        }

        private bool VSTOUninstallOutlookAddin(bool arg_bAllUsers)
        {
            if (arg_bAllUsers == false)
            {
                return false;
            }

            Assembly assembly = GetType().Assembly;
            string location = assembly.Location;
            string directory = location.Substring(0, location.LastIndexOf("\\"));
            string manifestPath = directory + "\\telriRio.vsto";

            string commonProgramFiles = Environment.GetEnvironmentVariable("CommonProgramFiles");
            if (string.IsNullOrEmpty(commonProgramFiles))
            {
                return false;
            }

            commonProgramFiles += @"\Microsoft Shared\VSTO\9.0\VSTOInstaller.exe";
            if (File.Exists(commonProgramFiles) == false)
            {
                return false;
            }

            Uri uriManifest = new Uri(manifestPath);
            string strCommandLine = "/Uninstall file:///" + uriManifest.AbsolutePath.Replace(@"\", @"/");
            if (GetSilent())
            {
                strCommandLine = "/Silent " + strCommandLine;
            }

            System.Diagnostics.Process p = new Process();
            p.StartInfo.Arguments = strCommandLine;
            p.StartInfo.FileName = commonProgramFiles;
            p.Start();
            p.WaitForExit();

            return p.ExitCode == 0;
        }
        private bool GetAllUsers()
        {
            string strAllUsers = Context.Parameters["allUsers"];
            bool bAllUsers = true;
            if (string.IsNullOrEmpty(strAllUsers))
            {
                bAllUsers = false; // it's not provied for the current user, default to local
            }
            else if (strAllUsers.CompareTo("0") == 0)
            {
                bAllUsers = false; // it's given the value 0, default to local
            }
            return bAllUsers;
        }
		private bool GetSilent()
		{
			return Context.Parameters.ContainsKey("silent");
		}


        #region code for world installations
        // Office 12 apps store information about addins in special subkeys (instruction keys)
        // under the addin registry key. These subkeys specify what actions to take on the addin.
        // See http://msdn2.microsoft.com/en-us/library/bb165979(office.12).aspx for details.

        /// <summary>
        /// Increments the counter in an Office 12 addin instruction key.
        /// </summary>
        /// <param name="instructionKey">The instruction key to increment.</param>
        /// <remarks>This code was copied from the Visual Studio Tools for Office
        /// architecture code to remove any limitations of the apparently
        /// non-functional ArchAddins.dll assembly.</remarks>
        public void IncrementCounter(RegistryKey instructionKey)
        {
            int counter = 1;
            object counterValue = instructionKey.GetValue("Count");
            if (null != counterValue)
            {
                if ((int)counterValue != Int32.MaxValue)
                {
                    counter = (int)counterValue + 1;
                }
            }
            instructionKey.SetValue("Count", counter);
        }

        /// <summary>
        /// Decrements the counter in an Office 12 addin instruction key.
        /// </summary>
        /// <param name="instructionKey">The instruction key to decrement.</param>
        /// <remarks>This code was copied from the Visual Studio Tools for Office
        /// architecture code to remove any limitations of the apparently
        /// non-functional ArchAddins.dll assembly.</remarks>
        public void DecrementCounter(RegistryKey instructionKey)
        {
            int counter = 1;
            object counterValue = instructionKey.GetValue("Count");
            if (null != counterValue)
            {
                if ((int)counterValue != Int32.MaxValue)
                {
                    counter = (int)counterValue - 1;
                }
            }
            instructionKey.SetValue("Count", counter);
        }

        /// <summary>
        /// Gets the value of an Office 12 application path key.
        /// </summary>
        /// <param name="applicationName">The registered name of the application for which you want the path key.</param>
        /// <returns>The value of an Office 12 application path key.</returns>
        /// <remarks>This code was copied from the Visual Studio Tools for Office
        /// architecture code to remove any limitations of the apparently
        /// non-functional ArchAddins.dll assembly.</remarks>
        private string GetApplicationPath(string applicationName)
        {
            switch (applicationName.ToLower())
            {
                case "runonce":
                    return @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
                case "usersettings":
                    return @"Microsoft\Office\12.0\User Settings";
                case "excel":
                    return @"Software\Microsoft\Office\Excel\Addins\";
                case "infopath":
                    return @"Software\Microsoft\Office\InfoPath\Addins\";
                case "outlook":
                    return @"Software\Microsoft\Office\Outlook\Addins\";
                case "powerpoint":
                    return @"Software\Microsoft\Office\PowerPoint\Addins\";
                case "word":
                    return @"Software\Microsoft\Office\Word\Addins\";
                case "visio":
                    return @"Software\Microsoft\Visio\Addins\";
                case "project":
                    return @"Software\Microsoft\Office\MS Project\Addins\";
                case "vsto":
                    return @"Software\Microsoft\VSTO\Security\Inclusion\";
                default:
                    // throw because the applicationName parameter must be incorrect
                    throw new InstallException(applicationName + " is not a supported application", null);
            }
        }

        /// <summary>
        /// Does a bunch of stuff like register an Add-in for all users.
        /// </summary>
        /// <param name="addInName"></param>
        /// <param name="vstoPath"></param>
        /// <param name="dllPath"></param>
        /// <remarks>This code was copied from the Visual Studio Tools for Office
        /// architecture code to remove any limitations of the apparently
        /// non-functional ArchAddins.dll assembly.</remarks>
        public void DoFancyGlobalRegisterAddIn12(string addInName, string vstoPath, string dllPath)
        {
            RegistryKey rkPreferences = null;
            RegistryKey rkAddInPreferences = null;
            RegistryKey rkInstructionKey = null;
            try
            {
                /////////////////////////// Create User Preferences For Add-In //////////////////////////////
                // Open the preferences
                //      HKLM\SOFTWARE(\Wow6432Node)\Microsoft\Office\12.0\User Settings
                /////////////////////////////////////////////////////////////////////////////////////

                // First open LOCAL MACHINE\SOFTWARE key. Need elevated priviledges for this...
                rkPreferences = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);

                if (Settings.Is64Bit) //64-Bit??
                {
                    rkPreferences = rkPreferences.OpenSubKey("Wow6432Node", true);
                }

                // Then open the 'User Settings' key at HKLM\SOFTWARE(\Wow6432Node)\Microsoft\Office\12.0\User Settings (child of given Microsoft key).
                rkPreferences = rkPreferences.OpenSubKey(GetApplicationPath("usersettings"), true);

                // If that doesn't work, we're probably not running Office 12, or Office 12 has been
                // updated and the path to the key is not the same, so we throw.
                if (null == rkPreferences)
                {
                    throw new InstallException("Internal error: Office 12 User Settings key does not exist", null);
                }

                // Open the user preferences for the add-in.
                rkAddInPreferences = rkPreferences.OpenSubKey(addInName, true);
                
                // If addin preference does not exist ...
                if (null == rkAddInPreferences)
                {
                    // We didn't find preferences for it, so we have to create them.
                    // Since we didn't find preferences, there isn't anything to
                    // remove either.
                    rkAddInPreferences = rkPreferences.CreateSubKey(addInName);
                }
                else
                {
                    // We did find preferences for the add-in, since an installation
                    // was in progress. To clean up, we need to call the
                    // DeleteSubKeyTree method on the preference key before we use it
                    // again. We also must ignore ArgumentExceptions thrown
                    // if the preference key was empty.
                    try
                    {
                        rkAddInPreferences.DeleteSubKeyTree("DELETE");
                    }
                    catch (ArgumentException)
                    {
                    }
                }

                /////////////////////////// Create Instructions For Outlook Add-In ////////////////////////////////
                // Create instruction key for outlook
                //      HKLM\SOFTWARE(\Wow6432Node)\Microsoft\Office\12.0\User Settings\<Add-in Name>\CREATE\Software\Microsoft\Office\Outlook
                // Create another sub key to store the location of the Add-In
                //      HKLM\SOFTWARE(\Wow6432Node)\Microsoft\Office\12.0\User Settings\<Add-in Name>\CREATE\Software\Microsoft\Office\Outlook\<Add-in Name>
                // Set values on that key to point to the .vsto file and dll.
                /////////////////////////////////////////////////////////////////////////////////

                Settings settings = new Settings();

                // Define create instruction
                string strCreateKeyName = "CREATE\\" + GetApplicationPath("outlook") + "\\" + addInName;        
                rkInstructionKey = rkAddInPreferences.CreateSubKey(strCreateKeyName);

                // Increment the Counter value so the Add-In will load.

                IncrementCounter(rkAddInPreferences);

                // Create entries for this Add-In that define the Description,
                // FriendlyName, LoadBehavior, and Manifest.
                rkInstructionKey.SetValue("Description",
					settings.OutlookCaption + " Addin in Outlook 12",
			    RegistryValueKind.String);
				
				rkInstructionKey.SetValue("FriendlyName", settings.OutlookCaption, RegistryValueKind.String);
                rkInstructionKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                rkInstructionKey.SetValue("Manifest", vstoPath + "|vstolocal", RegistryValueKind.String);

                // Close the last instruction key so that we can create a new one.
                rkInstructionKey.Close();

                /////////////////////// Create Instructions For Trust Information /////////////////////////////
                // Create instruction key for trust data (child of addin preference key):
                //      HKLM\SOFTWARE(\Wow6432Node)\Microsoft\Office\12.0\User Settings\<Add-in Name>\CREATE\Microsoft\VSTO\Security\Inclusion\<GUID>
                // Set values on that key to provide the trust information (URL and public key).
                /////////////////////////////////////////////////////////////////////////////////

                // Create the part that defines what we need to do for the trust
                // information.
				strCreateKeyName = "CREATE\\" + GetApplicationPath("vsto") + "\\" + Guid.NewGuid().ToString();
                rkInstructionKey = rkAddInPreferences.CreateSubKey(strCreateKeyName);

                // Set values for the URL and public key.
                rkInstructionKey.SetValue("Url", "file:///" + vstoPath.Replace("\\", "/"), RegistryValueKind.String);
                rkInstructionKey.SetValue("PublicKey", RSA_PublicKey, RegistryValueKind.String);
            }
            finally
            {
                if (null != rkInstructionKey)
                {
                    rkInstructionKey.Close();
                }
                if (null != rkAddInPreferences)
                {
                    rkAddInPreferences.Close();
                }
                if (null != rkPreferences)
                {
                    rkPreferences.Close();
                }
            }
        }

        /// <summary>
        /// Does a bunch of stuff like unregister an Add-in for all users.
        /// </summary>
        /// <param name="addInName"></param>
        /// <remarks>This code was copied from the Visual Studio Tools for Office
        /// architecture code to remove any limitations of the apparently
        /// non-functional ArchAddins.dll assembly.</remarks>
        public void DoFancyGlobalUnRegisterAddIn12(string addInName)
        {
            RegistryKey rkPreferences = null;
            RegistryKey rkAddInPreferences = null;
            RegistryKey rkInstructionKey = null;
            try
            {
                /////////////////////////// Create User Preferences For Add-In //////////////////////////////
                // Open the 'User Settings' key at 
                //      HKLM\SOFTWARE(\Wow6432Node)\Microsoft\Office\12.0\User Settings
                // If that doesn't work, we're probably not running Office 12, or Office 12 has been
                // updated and the path to the key is not the same, so we throw.
                /////////////////////////////////////////////////////////////////////////////////

                // Open the 'User Settings' key (child of given Microsoft key).
                rkPreferences = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);

                if (Settings.Is64Bit) //64-Bit??
                {
                    rkPreferences = rkPreferences.OpenSubKey("Wow6432Node", true);
                }

                rkPreferences = rkPreferences.OpenSubKey(GetApplicationPath("usersettings"), true);

                // If that doesn't work, we're probably not running Office 12, or Office 12 has been
                // updated and the path to the key is not the same, so we throw.
                if (null == rkPreferences)
                {
                    throw new InstallException("Internal error: Office 12 User Settings key does not exist", null);
                }

                // Open the user preferences for the add-in.
                rkAddInPreferences = rkPreferences.OpenSubKey(addInName, true);
                // If it doesn't exist...
                if (null == rkAddInPreferences)
                {
                    // We didn't find preferences for it, so we have to create them.
                    // Since we didn't find preferences, there isn't anything to
                    // remove either.
                    rkAddInPreferences = rkPreferences.CreateSubKey(addInName);
                }
                else
                {
                    // We did find preferences for the add-in, since an installation
                    // was in progress. To clean up, we need to call the
                    // DeleteSubKeyTree method on the preference key before we use it
                    // again. We also must ignore ArgumentExceptions thrown
                    // if the preference key was empty.
                    try
                    {
                        rkAddInPreferences.DeleteSubKeyTree("CREATE");
                    }
                    catch (ArgumentException)
                    {
                    }
                }

                /////////////////////////// Create Instructions For Outlook Add-In ////////////////////////////////
                // Create instruction key for outlook
                //      HKLM\SOFTWARE(\Wow6432Node)\Microsoft\Office\12.0\User Settings\<Add-in Name>\DELETE\Software\Microsoft\Office\Outlook
                // Create another sub key to store the location of the Add-In
                //      HKLM\SOFTWARE(\Wow6432Node)\Microsoft\Office\12.0\User Settings\<Add-in Name>\DELETE\Software\Microsoft\Office\Outlook\<Add-in Name>
                /////////////////////////////////////////////////////////////////////////////////

                // Define the delete instructions.
                string strDeleteKeyName = "DELETE\\" + GetApplicationPath("outlook") + "\\" + addInName;
                rkInstructionKey = rkAddInPreferences.CreateSubKey(strDeleteKeyName);

                // Increment the Counter value so the instructions get applied.
                IncrementCounter(rkAddInPreferences);
            }
            finally
            {
                if (null != rkInstructionKey)
                {
                    rkInstructionKey.Close();
                }
                if (null != rkAddInPreferences)
                {
                    rkAddInPreferences.Close();
                }
                if (null != rkPreferences)
                {
                    rkPreferences.Close();
                }
            }
        }
        #endregion
    }
}
