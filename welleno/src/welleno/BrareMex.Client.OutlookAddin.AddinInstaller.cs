/*
 * Installer that registers the add-in with Outlook and grants its files code access security
 * trust, and that undoes both on rollback or uninstall. The allUsers context parameter picks the
 * scope: when set, the registry keys go under HKLM and the code group into the Machine policy
 * level; otherwise they go under HKCU and into the User level. Install writes the COM class,
 * ProgID and Outlook Addins keys that load the assembly through the VSTO add-in loader, then adds
 * a code group that gives the install directory Execution and four named DLLs in it FullTrust.
 * Rollback and Uninstall remove the same registry trees and the code group by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace BrareMex.Client.OutlookAddin.welleno
{
   using System.ComponentModel;
   using Microsoft.Win32;
   using System.Configuration.Install;
   using System.Security.Policy;
   using System.Security;

   /// <summary>
   /// RunInstaller(true) lets installer tools find and run this class.
   /// </summary>
   [RunInstaller(true)]
   public class AddinInstaller : Installer
   {
      /// <summary>
      /// A component container that is only created and disposed; no components are added to it.
      /// </summary>
      private IContainer components;

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         components = new Container();
      }

      public AddinInstaller()
      {
         InitializeComponent();
      }

      public override void Install(System.Collections.IDictionary stateSaver)
      {
         base.Install(stateSaver);

         // Get Addin Parameter
         bool allUsers = GetAllUsers();

         // Register Addin in Outlook
         RegisterOutlookAddin(allUsers);

         // If no AdminInstaller is registered, then ClickOnce-Deployment isn't a FullTrust App
         CreatePolicy(allUsers, "LANRORIA.BrareMex.Client", "BrareMex Client Codegroup");
      }

      public override void Commit(System.Collections.IDictionary savedState)
      {
         base.Commit(savedState);
      }

      public override void Rollback(System.Collections.IDictionary savedState)
      {
         // Rollback and Uninstall have to get the same allUsers value that Install got, since that
         // value decides which hive and which policy level are cleaned.
         base.Rollback(savedState);

         // Get Addin Parameter
         bool allUsers = GetAllUsers();

         // Remove Registryentries
         UnregisterOutlookAddin(allUsers);
         // Remove Security Informations
         RemovePolicy(allUsers, "LANRORIA.BrareMex.Client");
      }

      public override void Uninstall(IDictionary savedState)
      {
         base.Uninstall(savedState);

         // Get Addin Parameter
         bool allUsers = GetAllUsers();

         // Remove Registryentries
         UnregisterOutlookAddin(allUsers);
         // Remove Security Informations
         RemovePolicy(allUsers, "LANRORIA.BrareMex.Client");
      }

      private void CreatePolicy(bool bAllUsers, string CodeGroupName, string CodeGroupDescription)
      {
         // Chooses the policy level to edit: Machine for all users, User otherwise.
         string policyLabel = bAllUsers ? "Machine" : "User";
         
         Assembly ownAssembly = this.GetType().Assembly;
         string assemblyDirectory = ownAssembly.Location;
         // Cuts off the file name, so C:\App\welleno.dll becomes C:\App.
         assemblyDirectory = assemblyDirectory.Substring(0, assemblyDirectory.LastIndexOf(System.IO.Path.DirectorySeparatorChar));

         PolicyLevel pLevel = null;
         // Walks the policy hierarchy until a level with a matching label appears; if none
         // matches, pLevel is left holding the last level enumerated.
         IEnumerator ie = SecurityManager.PolicyHierarchy();
         while (ie.MoveNext())
         {
            pLevel = (PolicyLevel)ie.Current;
            if (pLevel.Label == policyLabel)
               break;
         }

         UnionCodeGroup ugRoot = (UnionCodeGroup)pLevel.RootCodeGroup;

         PermissionSet fullTrust = pLevel.GetNamedPermissionSet("FullTrust");
         PermissionSet execution = pLevel.GetNamedPermissionSet("Execution");

         // Everything under the install directory gets only Execution; because union groups add up
         // their children's grants, the four child groups below raise just their own DLLs to
         // FullTrust.
         UrlMembershipCondition ccCodeGroup = new UrlMembershipCondition(assemblyDirectory + "\\*");
         UnionCodeGroup ugClientCodeGroup = new UnionCodeGroup(ccCodeGroup, new PolicyStatement(execution));
         ugClientCodeGroup.Name = CodeGroupName;
         ugClientCodeGroup.Description = CodeGroupDescription;

         UrlMembershipCondition ccOutlookDll = new UrlMembershipCondition(assemblyDirectory + @"\welleno.dll");
         UnionCodeGroup ugOutlookDll = new UnionCodeGroup(ccOutlookDll, new PolicyStatement(fullTrust));
         ugOutlookDll.Name = "welleno.dll";
         ugOutlookDll.Description = CodeGroupDescription;
         ugClientCodeGroup.AddChild(ugOutlookDll);

         UrlMembershipCondition ccNSpringDll = new UrlMembershipCondition(assemblyDirectory + @"\nspring.dll");
         UnionCodeGroup ugNSpringDll = new UnionCodeGroup(ccNSpringDll, new PolicyStatement(fullTrust));
         ugNSpringDll.Name = "nspring.dll";
         ugNSpringDll.Description = CodeGroupDescription;
         ugClientCodeGroup.AddChild(ugNSpringDll);

         UrlMembershipCondition ccFOAMDll = new UrlMembershipCondition(assemblyDirectory + @"\foam_cs.dll");
         UnionCodeGroup ugFOAMDll = new UnionCodeGroup(ccFOAMDll, new PolicyStatement(fullTrust));
         ugFOAMDll.Name = "foam_cs.dll";
         ugFOAMDll.Description = CodeGroupDescription;
         ugClientCodeGroup.AddChild(ugFOAMDll);

         UrlMembershipCondition ccSNFSDll = new UrlMembershipCondition(assemblyDirectory + @"\snfs_cs.dll");
         UnionCodeGroup ugSNFSDll = new UnionCodeGroup(ccSNFSDll, new PolicyStatement(fullTrust));
         ugSNFSDll.Name = "snfs_cs.dll";
         ugSNFSDll.Description = CodeGroupDescription;
         ugClientCodeGroup.AddChild(ugSNFSDll);

         // The new group hangs under the level's root and is written out only by SavePolicy.
         ugRoot.AddChild(ugClientCodeGroup);

         SecurityManager.SavePolicy();
      }

      private void RemovePolicy(bool bAllUsers, string CodeGroupName)
      {
         string policyLabel = bAllUsers ? "Machine" : "User";

         PolicyLevel pLevel = null;
         IEnumerator ie = SecurityManager.PolicyHierarchy();
         while (ie.MoveNext())
         {
            pLevel = (PolicyLevel)ie.Current;
            if (pLevel.Label == policyLabel)
               break;
         }

         UnionCodeGroup ugRoot = (UnionCodeGroup)pLevel.RootCodeGroup;

         // Remove Addincodegroup
         IEnumerator e = ugRoot.Children.GetEnumerator();
         while (e.MoveNext())
         {
            CodeGroup cg = (CodeGroup)e.Current;

            // Matches by name alone, so any root child with that name is removed, and the policy
            // is saved after each removal.
            if (cg.Name == CodeGroupName)
            {
               ugRoot.RemoveChild(cg);
               SecurityManager.SavePolicy();
            }
         }
      }

      private void RegisterOutlookAddin(bool arg_bAllUsers)
      {
         // Getting Manifest-Location
         Assembly ownAssembly = this.GetType().Assembly;
         string assemblyPath = ownAssembly.Location;
         // The manifest path is the DLL path with .manifest added, for example
         // C:\App\welleno.dll.manifest.
         string assemblyManifestPath = assemblyPath + ".manifest";
         string assemblyDirectory = assemblyPath.Substring(0, assemblyPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));

         // Addin Constants
         string CLSID = "{8C2660C9-30A5-4FAA-BE25-BE3AC395370D}";
         // The simple assembly name serves as the ProgID, as the Addins subkey name and as the
         // prefix of the manifest name.
         string AddinName = ownAssembly.GetName().Name;

         RegistryKey subKey = null;
         if (arg_bAllUsers)
            subKey = Registry.LocalMachine.CreateSubKey("SOFTWARE");
         else
            subKey = Registry.CurrentUser.CreateSubKey("Software");

         // Basic Informations
         RegistryKey classesKey = subKey.CreateSubKey("Classes");

         RegistryKey progidKey = classesKey.CreateSubKey(AddinName);
         // A new Settings instance supplies OutlookCaption for the descriptive texts below.
         Settings ProgramSettings = new Settings();
         progidKey.SetValue("", ProgramSettings.OutlookCaption + " Addin for Outlook 11", RegistryValueKind.String);
         RegistryKey progidClsidKey = progidKey.CreateSubKey("CLSID");
         progidClsidKey.SetValue("", CLSID, RegistryValueKind.String);

         RegistryKey clsidKey = classesKey.CreateSubKey("CLSID");
         RegistryKey addinClsidKey = clsidKey.CreateSubKey(CLSID);
         RegistryKey inprocKey = addinClsidKey.CreateSubKey("InprocServer32");

         RegistryKey progidAliasKey = addinClsidKey.CreateSubKey("ProgID");
         RegistryKey programmableKey = addinClsidKey.CreateSubKey("Programmable");
         RegistryKey vindProgidAliasKey = addinClsidKey.CreateSubKey("VersionIndependentProgID");

         // ExpandString keeps %CommonProgramFiles% unexpanded in the registry, so it is resolved
         // when the value is read; the COM class loads through the VSTO loader, which uses
         // ManifestLocation and ManifestName to find this add-in's manifest.
         inprocKey.SetValue("", @"%CommonProgramFiles%\Microsoft Shared\VSTO\8.0\AddinLoader.dll", RegistryValueKind.ExpandString);
         inprocKey.SetValue("ManifestLocation", assemblyDirectory, RegistryValueKind.String);
         inprocKey.SetValue("ManifestName", AddinName + ".dll.manifest", RegistryValueKind.String);
         inprocKey.SetValue("ThreadingModel", "Both", RegistryValueKind.String);

         progidAliasKey.SetValue("", AddinName, RegistryValueKind.String);
         vindProgidAliasKey.SetValue("", AddinName, RegistryValueKind.String);

         // Add-in Location in Outlook-Addin Registry
         RegistryKey outlookAddinsKey = subKey.CreateSubKey("Microsoft\\Office\\Outlook\\Addins");
         RegistryKey outlookAddinKey = outlookAddinsKey.CreateSubKey(AddinName);

         // LoadBehavior 3 makes Outlook load the add-in at startup; Manifest gives it the full
         // manifest path.
         outlookAddinKey.SetValue("CommandLineSafe", 1, RegistryValueKind.DWord);
         outlookAddinKey.SetValue("Description", ProgramSettings.OutlookCaption + " Addin in Outlook 11", RegistryValueKind.String);
         outlookAddinKey.SetValue("FriendlyName", ProgramSettings.OutlookCaption, RegistryValueKind.String);
         outlookAddinKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
         outlookAddinKey.SetValue("Manifest", assemblyManifestPath, RegistryValueKind.String);


         //
         //
         // Cleanup Outlook 9
         //
         //
         try
         {
            // Closes the keys and reopens HKLM whatever the chosen scope, to delete an older
            // add-in's entries; any failure, such as a missing key, ends this block early and is
            // ignored.
            outlookAddinsKey.Close();
            subKey.Close();
            subKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE");
            outlookAddinsKey = subKey.CreateSubKey("Microsoft\\Office\\Outlook\\Addins");
            outlookAddinsKey.DeleteSubKeyTree("BrareMexCTI.OutlookAddin");

            // Zweifelhaft diese entfernung...
            RegistryKey subExchangeKey = subKey.CreateSubKey("Microsoft\\Exchange\\Client\\Extensions");
            subExchangeKey.SetValue("Outlook Setup Extension", "4.0;Outxxx.dll;7;000000000000000;0000000000;OutXXX", RegistryValueKind.String);
            subExchangeKey.DeleteValue("BrareMex™ Voice Client");
            subExchangeKey.DeleteValue("BrareMex™ Faxoptionen");
         }
         catch
         {
            // Do nothing
         }

         //
         //
         // Cleanup Outlook 11
         //
         //
         try
         {
            // Repeats the removal of that older Addins entry under HKCU, again ignoring any
            // failure.
            outlookAddinsKey.Close();
            subKey.Close();
            subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software");
            outlookAddinsKey = subKey.CreateSubKey("Microsoft\\Office\\Outlook\\Addins");
            outlookAddinsKey.DeleteSubKeyTree("BrareMexCTI.OutlookAddin");

         }
         catch
         {
            // Do nothing
         }
      }

      /// <summary>
      /// Deletes the ProgID, the CLSID and the Outlook Addins entry. A tree that is already absent
      /// is skipped, so the removal goes on with the next one.
      /// </summary>
      private void UnregisterOutlookAddin(bool arg_bAllUsers)
      {
         // Addin Constants
         string CLSID = "{8C2660C9-30A5-4FAA-BE25-BE3AC395370D}";
         Assembly ownAssembly = this.GetType().Assembly;
         string assemblyPath = ownAssembly.Location;
         string assemblyManifestPath = assemblyPath + ".manifest";
         string assemblyDirectory = assemblyPath.Substring(0, assemblyPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
         string AddinName = ownAssembly.GetName().Name;

         try
         {
            RegistryKey subKey = null;
            // Opens the same root that RegisterOutlookAddin uses for the same flag; CreateSubKey
            // also creates the Classes or Addins keys if they are missing, so the deletions below
            // always have a parent.
            if (arg_bAllUsers)
               subKey = Registry.LocalMachine.CreateSubKey("SOFTWARE");
            else
               subKey = Registry.CurrentUser.CreateSubKey("Software");

            // Remove Basic Informations
            RegistryKey classesKey = subKey.CreateSubKey("Classes");
            classesKey.DeleteSubKeyTree(AddinName, false);

            RegistryKey clsidKey = classesKey.CreateSubKey("CLSID");
            clsidKey.DeleteSubKeyTree(CLSID, false);

            // Remove Add-in Location in Outlook-Addin Registry
            RegistryKey outlookAddinsKey = subKey.CreateSubKey("Microsoft\\Office\\Outlook\\Addins");
            outlookAddinsKey.DeleteSubKeyTree(AddinName, false);
         }
         catch (ArgumentException )
         {
         }
      }

      private bool GetAllUsers()
      {
         // Returns true unless allUsers is missing, empty or exactly "0"; for example, "1" or
         // "yes" give true, while "0" or no parameter give false.
         string allUsersParam = this.Context.Parameters["allUsers"];
         bool allUsers = true;
         if (String.IsNullOrEmpty(allUsersParam))
         {
            allUsers = false;
         }
         else
         {
            if (allUsersParam.CompareTo("0") == 0)
               allUsers = false;
         }
         return allUsers;
      }
   }
}
