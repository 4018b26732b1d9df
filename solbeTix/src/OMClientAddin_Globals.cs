/*
 * Holds the process-wide state of an Outlook add-in, along with the start-up, shutdown,
 * pipe-driven mail building and background search routines that use it. InitGlobalStuff opens a
 * file logger under a per-user work folder, loads the user settings and repairs them if needed,
 * captures the Outlook session, starts a per-user named-pipe server and creates a helper window
 * and a voice helper. Text arriving on the pipe is parsed on a new thread into attachments,
 * recipients, subject, preview flag and send time, then turned into a mail item that is either
 * sent or displayed. Two worker routines pull numbers out of mail subjects and bodies and search
 * contact folders recursively, reporting each hit through ReportProgress. DeInitGlobalStuff
 * unhooks and releases the shared pieces and closes the log as its last step, so most methods here
 * assume InitGlobalStuff has already run.
 */
using System;
using System.Text;

using System.Collections.Generic;
using System.Globalization;
using System.Collections.Specialized;

using System.Text.RegularExpressions;

using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Office.Tools.Outlook;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using NSpring.Logging;
using BrareMex.Client.OutlookAddin;

namespace BrareMex.Client.OutlookAddin
{
    /// <summary>
    /// Static-only holder: every field and method is static, so all callers share a single set of
    /// session, logger, settings and pipe objects for the whole process.
    /// </summary>
    class OMClientAddin_Globals
    {
        /// <summary>
        /// Set by InitGlobalStuff when it receives an application. The pipe handler refuses to
        /// build mail while it is null, and FindNumbersInOutlookItem starts its contact search from
        /// it. DeInitGlobalStuff clears it.
        /// </summary>
        internal static Microsoft.Office.Interop.Outlook.NameSpace g_MapiSession = null;
        /// <summary>
        /// Settings form reference that DeInitGlobalStuff closes, if present, and then sets to
        /// null.
        /// </summary>
        internal static frmAddinSettings g_frmAddinSettings = null;

        /// <summary>
        /// Raised for the whole run of FindNumbersInOutlookItem and lowered in its finally block,
        /// so an exception or a thread abort cannot leave it set.
        /// </summary>
        internal static bool g_bNoInspectorAttach = false;

        /// <summary>
        /// Created once, on the first InitGlobalStuff call. Nearly every method here logs through
        /// it without a null check, so InitGlobalStuff has to run before any of them.
        /// </summary>
        internal static Logger g_log = null;
        /// <summary>
        /// Created eagerly so that CheckValidUserSettings can call Load on it at once. That method
        /// also recreates it if it has become null.
        /// </summary>
        internal static Settings g_Settings = new Settings();
        /// <summary>
        /// Created once by InitGlobalStuff. Its creation is followed by a cleanup of the temporary
        /// voice directory, which DeInitGlobalStuff repeats.
        /// </summary>
        internal static Voxing g_vox = null;
        /// <summary>
        /// Created by InitGlobalStuff, where a constructor failure is only logged.
        /// DeInitGlobalStuff closes it and sets it to null.
        /// </summary>
        internal static frmDummy g_frmDummy = null;
        /// <summary>
        /// Pipe server whose read event drives mail creation. It is created at most once per
        /// process, and DeInitGlobalStuff detaches its handlers and disposes it.
        /// </summary>
        internal static FaxPipeServer g_pipeFaxSender = null;

        /// <summary>
        /// Cache behind MyWorkPath. While it is null or empty, every get resolves the path again,
        /// registry reads included.
        /// </summary>
        static string g_sMyWorkPath = null;

        /// <summary>
        /// Reads the pointer size of the running process: 4 bytes gives false, 8 bytes gives true,
        /// and any other size also gives false. For example, a 64-bit process reports 8.
        /// </summary>
        internal static bool Is64Bit
        {
            get
            {
                if (Marshal.SizeOf(typeof(IntPtr)) == 4)
                    return false;
                else
                {
                    if (Marshal.SizeOf(typeof(IntPtr)) == 8)
                        return true;
                    else
                        return false;
                }
            }
        }

        internal delegate void ThreadSafePipeReadDelegate(string readtext);

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~COMMON~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        internal static string MyWorkPath
        {
            // Resolves the folder in three steps. It takes a base folder from LOCALAPPDATA or the
            // local application data special folder, appends a fixed subfolder, and then lets a
            // registry WorkPath value replace or extend the result.
            get
            {
                // The result is computed once and cached, so later gets skip both the environment
                // lookups and the registry.
                if ((string.IsNullOrEmpty(g_sMyWorkPath)))
                {
                    string strPerUserAppData = Environment.GetEnvironmentVariable("LOCALAPPDATA");
                    if ((!string.IsNullOrEmpty(strPerUserAppData)))
                    {
                        // build per user path
                        string sLocalAppData = null;
                        if (!strPerUserAppData.Contains(":"))
                        {
                            strPerUserAppData = Environment.GetEnvironmentVariable("HOMEDRIVE");

                            sLocalAppData = strPerUserAppData;
                            sLocalAppData += Environment.GetEnvironmentVariable("HOMEPATH");
                        }
                        else
                        {
                            sLocalAppData = strPerUserAppData;
                        }

                        // The fixed subfolder name is appended to whichever base was chosen.
                        sLocalAppData = (System.IO.Path.Combine(sLocalAppData, "FFUMS"));

                        g_sMyWorkPath = sLocalAppData;
                    }
                    else
                    {
                        // Fallback for when LOCALAPPDATA is missing or empty. The special folder
                        // gives the same kind of per-user local path.
                        strPerUserAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                        g_sMyWorkPath = System.IO.Path.Combine(strPerUserAppData, "FFUMS");
                    }

                    // check has the path been overruled in the registry
                    object objWorkDir = null;

                    // The per-user registry value wins. The machine-wide value is read only when
                    // the per-user one is absent.
                    objWorkDir = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Priroza\fomclient", "WorkPath", null);
                    if (objWorkDir == null)
                        objWorkDir = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Priroza\fomclient", "WorkPath", null);

                    if (objWorkDir != null)
                    {
                        string sRegWorkDir = objWorkDir.ToString();
                        if (!string.IsNullOrEmpty(sRegWorkDir))
                        {
                            // 1st char is slash -> path is relative to current user directory
                            // 1st char is letter -> path is absolute
                            if (sRegWorkDir.Contains(":"))
                                // absolute path
                                g_sMyWorkPath = sRegWorkDir;
                            else
                            {
                                // seems to be a path
                            
                                if ( sRegWorkDir.StartsWith("/") || sRegWorkDir.StartsWith("\\") )
                                    g_sMyWorkPath = strPerUserAppData + sRegWorkDir;
                                else
                                    g_sMyWorkPath = strPerUserAppData + @"\" + sRegWorkDir;
                            }
                        }
                    }
                }

                return g_sMyWorkPath;
            }
        }

        /// <summary>
        /// Loads the user settings and reads LogLevel to force the configuration to be parsed. If
        /// the user config file is broken, it deletes that file, copies the .config that sits
        /// beside the add-in assembly into its place, and reloads. A second configuration failure
        /// deletes the file again and ends the process.
        /// </summary>
        internal static void CheckValidUserSettings()
        {
            try
            {
                if (g_Settings == null)
                    g_Settings = new Settings();

                // Load throws ConfigurationException when the stored user settings cannot be
                // parsed, and that sends control into the repair path below.
                g_Settings.Load();

                // if no error while accessing these is fine
                g_Settings.LogLevel.ToString();
            }
            catch (System.Configuration.ConfigurationException e)
            {
                // Logs through g_log, which InitGlobalStuff creates before it calls this method.
                g_log.Log(Level.Exception, "OmClientAddin CheckValidUserSettings:\n" +
                    e.Message + "\n" + e.InnerException + "\n" + e.StackTrace + "\n" + e.Source);

                try
                {
                    if (e.InnerException != null)
                    {
                        // The inner exception is cast to ConfigurationException to get the broken
                        // file's name. An inner exception of any other type throws
                        // InvalidCastException here, which the general catch below only logs.
                        string strFilename = ((System.Configuration.ConfigurationException)(e.InnerException)).Filename;
                        // The damaged user config file is removed before the default copy replaces
                        // it.
                        System.IO.File.Delete(strFilename);

                        System.Reflection.Assembly ExecutingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                        string strExecutableName = ExecutingAssembly.CodeBase;

                        if (strExecutableName.Contains("/"))
                        {
                            if (strExecutableName.StartsWith("file:///"))
                                strExecutableName = strExecutableName.Substring(8);
                            string strPath = strExecutableName.Substring(0, strExecutableName.LastIndexOf("/"));
                            string strSource = strExecutableName + ".config";

                            System.IO.FileInfo finSourceConfig = new System.IO.FileInfo(strSource);
                            if (finSourceConfig.Exists)
                                // default dest
                                System.IO.File.Copy(strSource, strFilename, true);
                        }
                        else if (strExecutableName.Contains("\\"))
                        {
                            // Branch for a CodeBase that holds backslashes instead of URI slashes.
                            // Here the ".config" name is formed directly from that path.
                            string strPath = strExecutableName.Substring(0, strExecutableName.LastIndexOf(@"\"));
                            string strSource = strExecutableName + ".config";

                            if (System.IO.File.Exists(strSource))
                                // default dest
                                System.IO.File.Copy(strSource, strFilename, true);
                        }
                    }

                    // Reloads the default settings and then reads LogLevel again. A second
                    // ConfigurationException from either call goes to the next handler.
                    Settings.Default.Reload();

                    // if no error while accessing these is fine
                    g_Settings.LogLevel.ToString();
                }
                catch (System.Configuration.ConfigurationException ex)
                {
                    // The file is deleted again and the current process is killed. Because the
                    // add-in runs inside the host's process, this ends the host application, not
                    // only the add-in.
                    if (ex.InnerException != null)
                    {
                        string strFilename = ((System.Configuration.ConfigurationException)(ex.InnerException)).Filename;
                        System.IO.File.Delete(strFilename);

                        Process procCurrent = Process.GetCurrentProcess();
                        procCurrent.Kill();
                    }
                }
                catch (System.Exception ex)
                {
                    // Any other failure during repair is only logged. Settings stay as whatever
                    // Load produced.
                    g_log.Log(Level.Exception, "OmClientAddin CheckValidUserSettings:\n" +
                    ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                }
            }

        }

        /// <summary>
        /// Each resource is guarded by a null check, so a repeated call only reloads the settings,
        /// reapplies the log level and captures the session again, while the logger, pipe, window
        /// and voice helper stay as they are.
        /// </summary>
        internal static void InitGlobalStuff(Microsoft.Office.Interop.Outlook.Application arg_application)
        {
            if (g_log == null)
            {
                // init logging
                string strLogFile = MyWorkPath;

                // The log lives in a fixed sub-path of MyWorkPath. The braced tokens in the file
                // name and in the line format are placeholders that the logger fills in.
                strLogFile += @"\Clientoutl\log\Clientoutl.{weekday}.log";
                g_log = Logger.CreateFileLogger(strLogFile, "{timestamp}: ({threadid}) {levelname}: {message}\r");
                // Flushes exception entries at once and sets a short auto-flush interval, so
                // entries written just before the host ends are less likely to be lost.
                g_log.IsExceptionAutoFlushEnabled = true;
                g_log.AutoFlushInterval = 1;
                g_log.IsContextEnabled = true;
                g_log.Open();
                g_log.Log(Level.Info, "\n---Start !!!---");

                // Writes the assembly's location and version at start-up so each log session shows
                // which build produced it.
                System.Reflection.Assembly ExecutingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string strExecutableName = ExecutingAssembly.CodeBase;
                g_log.Log(Level.Info, string.Format("Path:'{0}'", strExecutableName));
                g_log.Log(Level.Info, string.Format("Version:'{0}'", ExecutingAssembly.GetName().Version.ToString()));
                try
                {
                    // GetVersionInfo is handed the CodeBase URI, and it may throw. The empty catch
                    // lets start-up go on without the FileVersion line.
                    System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(strExecutableName);
                    g_log.Log(Level.Info, string.Format("FileVersion: '{0}'", fvi.FileVersion));
                }
                catch { }
            }

            g_log.Log(Level.Info, "Read Settings");
            // Settings must be loaded and repaired before their LogLevel is used to set the
            // logger's level on the next line.
            CheckValidUserSettings();
            g_log.Level = Level.GetLevel(g_Settings.LogLevel);

            if (arg_application != null)
            {
                // Passing a null application keeps whatever session an earlier call captured.
                g_MapiSession = arg_application.Session;
            }


            if (g_pipeFaxSender == null)
            {
                // Adds the Windows user name to the pipe name. For example, user "u1" gets
                // "FaxOutlAddinPipeServer_u1", so each logged-on user has a separate pipe.
                string strServerPipeName = string.Format("{0}_{1}", "FaxOutlAddinPipeServer", Environment.UserName);
                g_log.Log(Level.Info, string.Format("Create FaxPipeServer({0})", strServerPipeName));
                g_pipeFaxSender = new FaxPipeServer(strServerPipeName);
                // Both handlers are attached once, together with the server. DeInitGlobalStuff
                // detaches these same two methods.
                g_pipeFaxSender.OnConnect += new FaxPipeServer.OnConnectDelegate(pipeFaxSender_OnConnect);
                g_pipeFaxSender.OnPipeRead += new FaxPipeServer.OnPipeReadDelegate(pipeFaxSender_OnPipeRead);
            }

            try
            {
                // A failure to create the window is logged and start-up continues, leaving
                // g_frmDummy null.
                if (g_frmDummy == null)
                {
                    g_log.Log(Level.Info, "Create Dummy window");
                    g_frmDummy = new frmDummy();
                }
            }
            catch (Exception ex)
            {
                g_log.Log(Level.Exception, string.Format("Create Dummy window failed: {0}", ex.Message));
            }

            if (g_vox == null)
            {
                g_log.Log(Level.Info, "Init Voxing");
                // Voxing is constructed once. The temporary voice directory is then cleared so
                // files left by an earlier session do not build up.
                g_vox = new Voxing();

                // Cleanup
                g_log.Log(Level.Info, "Cleanup TempVox Directory");
                Voxing.CleanupTempVox();
            }
        }

        /// <summary>
        /// Runs on the pipe server's callback. It hands the text to a new thread and then writes
        /// "ThreadOK" back at once, so the client gets its reply before any parsing or mail work
        /// happens.
        /// </summary>
        private static void pipeFaxSender_OnPipeRead(object sender, NamedPipeServerStream arg_connectedpipe, string arg_readtext)
        {
            // This is necessary because this function will do invalidate calls on the outlook ui elements
            // These elements don't like to be invalidated from a thread different from that which created them

            try
            {
                // thats why we spawn out asynch again
                System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ThreadSafe_PipeFaxSender_OnPipeRead));
                // The text goes to the thread as an object, and the worker converts it back with
                // ToString.
                t.Start(arg_readtext);

                // we have to answer back (blocking call) otherwise pipe might be disconnected before answe
                if (arg_connectedpipe != null)
                {
                    // Bytes and byte count use the same encoding, chosen by the sender's
                    // m_bUnicodeEncoding flag. For example, "ThreadOK" is 16 bytes in UTF-16 and 8
                    // bytes in the default ANSI code page.
                    string strAnswer = "ThreadOK";
                    if (arg_connectedpipe.CanWrite)
                        arg_connectedpipe.Write(((FaxPipeServer)sender).m_bUnicodeEncoding ? Encoding.Unicode.GetBytes(strAnswer) : Encoding.Default.GetBytes(strAnswer), 0, ((FaxPipeServer)sender).m_bUnicodeEncoding ? Encoding.Unicode.GetByteCount(strAnswer) : Encoding.Default.GetByteCount(strAnswer));
                }
            }
            catch (Exception e)
            {
                // Failures while answering are only logged. The worker thread has already started,
                // so the mail is still processed.
                g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while answering pipe:\n" + e.Message + "\n" + e.Source);
            }
        }


        /// <summary>
        /// Parses one semicolon-separated message and builds a mail from it in stages: parse,
        /// create the item, set recipients, attach files, then send or display. A failure in any of
        /// the first three stages ends the method. An attachment failure is logged and the mail
        /// still goes on to be sent or displayed.
        /// </summary>
        private static void ThreadSafe_PipeFaxSender_OnPipeRead(object arg_readtext)
        {
            try
            {
                // A null argument is logged as empty text, but the check on the next line calls
                // ToString on it. The resulting NullReferenceException lands in the outer catch.
                g_log.Log(Level.Info, string.Format("pipeClientSender_OnPipeRead({0})", arg_readtext != null ? arg_readtext.ToString() : ""));

                if (string.IsNullOrEmpty(arg_readtext.ToString()))
                    return;
                
                // Token layout: an optional attachment count followed by that many file paths,
                // then tagged tokens. For example, "1;C:\t\a.tif;@@MAILADDRESS@@FAX:H+1
                // 555-0100;@@MAILNAME@@Bob;@@SUBJECT@@Hi;@@PREVIEW@@false" gives one attachment,
                // one recipient named Bob, subject "Hi", and no preview.
                string[] saParams = (arg_readtext.ToString()).Split(new char[] { ';'});

                // to send 1st param contains number of attachments to send
                // and first n entries are fullpaths of attachments
                StringCollection strAttachments = new StringCollection();

                // recipient params
                StringCollection strAddress = new StringCollection();
                // Parallel to strAddress. Each address adds exactly one name, an empty one when no
                // @@MAILNAME@@ follows, so both lists keep the same indexes.
                StringCollection strAddressName = new StringCollection();

                // mail params
                string strSentOnIfFaxDelegate = null;
                string strSubject = String.Empty;
                // MinValue stands for no scheduled time. Only a value later than the current time
                // is written to the mail.
                DateTime dtTimeSend = DateTime.MinValue;
                // When false, the mail is sent without being shown, provided every recipient
                // resolves.
                bool bPreview = false;

                try
                {
                    // The loop index is moved forward inside the body to consume attachment paths
                    // and name tokens, so not every token is visited on its own.
                    for (int i = 0; i < saParams.Length; i++)
                    {
                        string strParam = saParams[i];
                        if (!string.IsNullOrEmpty(strParam))
                        {
                            switch (i)
                            {
                                // A numeric first token is an attachment count, and the next N
                                // tokens are stored as paths. For "2;a;b;x": i runs 1 and 2, adds
                                // "a" and "b", stops at 3, drops back to 2, and the loop's
                                // increment resumes at "x". A count larger than the number of
                                // tokens throws IndexOutOfRangeException, which aborts the whole
                                // message in the catch below.
                                case 0:
                                    int iNrOfAttachments = 0;
                                    if (int.TryParse(strParam, out iNrOfAttachments))
                                    {
                                        i = 1;
                                        for (; i < (iNrOfAttachments + 1); i++)
                                            strAttachments.Add(saParams[i]);
                                        i--;
                                    }
                                    break;
                            }

                            // Tag checks run on the current token. A non-numeric first token is
                            // also tested here. A @@MAILNAME@@ token directly after an address is
                            // consumed with it. @@MAILSENT@@ is stored, and only logged later.
                            // Repeated @@SUBJECT@@ tokens are joined, so "A" and then "B" give
                            // "AB".
                            if (strParam.StartsWith("@@MAILADDRESS@@"))
                            {
                                strAddress.Add(strParam.Substring("@@MAILADDRESS@@".Length));
                                // Looks ahead one token only, and checks the bound first so that
                                // an address in the last token does not read past the array.
                                if (i + 1 < saParams.Length && (saParams[i + 1].StartsWith("@@MAILNAME@@")))
                                {
                                    strAddressName.Add(saParams[i + 1].Substring("@@MAILNAME@@".Length));
                                    i++;
                                }
                                else
                                {
                                    strAddressName.Add("");
                                }
                            }
                            else if (strParam.StartsWith("@@MAILSENT@@"))
                                strSentOnIfFaxDelegate = strParam.Substring("@@MAILSENT@@".Length);
                            else if (strParam.StartsWith("@@SUBJECT@@"))
                                strSubject = strSubject + strParam.Substring("@@SUBJECT@@".Length);
                            else if (strParam.StartsWith("@@PREVIEW@@"))
                            {
                                // bool.TryParse accepts "true" or "false" in any letter case.
                                // Values it rejects, such as "1" or "yes", never equal "TRUE", so
                                // they leave bPreview false.
                                string strPreview = strParam.Substring("@@PREVIEW@@".Length);
                                bool boolPreview = false;

                                if (!bool.TryParse(strPreview, out boolPreview))
                                    bPreview = strPreview == "TRUE";
                                else
                                    bPreview = boolPreview;
                            }
                            // new in 2.0.2.1
                            else if (strParam.StartsWith("@@DATETIME@@"))
                            {
                                // Only the exact invariant pattern "yyyy-MM-dd HH:mm" is accepted.
                                // On failure, TryParseExact sets dtTimeSend to MinValue, so a
                                // later bad @@DATETIME@@ token also clears an earlier good one.
                                string strTimeSend = strParam.Substring("@@DATETIME@@".Length);
                                DateTime.TryParseExact(strTimeSend, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out dtTimeSend);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A parse failure stops the work before any mail item exists. Attachment files
                    // are left in place.
                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while parsing params\n" + e.Message + "\n" + e.Source);
                    return;
                }
                
                // build mail with optional preview 
                if (g_MapiSession != null)
                {
                    g_log.Log(Level.Info, string.Format("pipeClientSender_OnPipeRead - prepare eMail: AttachmentCount={0} ReceiverCount={1} ReceiverNameCount={2} SenderName={3} Subject={4}", strAttachments.Count, strAddress.Count, strAddressName.Count, strSentOnIfFaxDelegate, strSubject));
                    
                    Microsoft.Office.Interop.Outlook.MailItem outlMailItem = null;
                    try
                    {
                        // The item is created through the captured session's Application. A null
                        // result after the cast is logged and ends the method.
                        outlMailItem = g_MapiSession.Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as Microsoft.Office.Interop.Outlook.MailItem;
                        if (outlMailItem == null)
                        {
                            g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - can't create mail item");
                            return;
                        }

                        outlMailItem.Subject = strSubject;
                        // A future send time is stored twice in "HH:mm dd.MM.yyyy" form: once as
                        // the FSendTime user property, and once as a named string property through
                        // PropertyAccessor. The input pattern is year first, but the stored text
                        // is time first.
                        if (dtTimeSend > DateTime.Now)
                        {
                            // new in 2.2.2.1
                            Microsoft.Office.Interop.Outlook.UserProperty upSendTime = outlMailItem.UserProperties.Find("FSendTime", true);
                            // An existing FSendTime property is reused, so the property is not
                            // added twice to an item that already carries it.
                            if (upSendTime != null)
                            {
                                upSendTime.Value = dtTimeSend.ToString("HH:mm dd.MM.yyyy");
                                outlMailItem.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", dtTimeSend.ToString("HH:mm dd.MM.yyyy"));
                            }
                            else
                            {
                                // The property is added as text. The false argument keeps it out
                                // of the folder's field list, and Missing.Value leaves the display
                                // format at its default.
                                upSendTime = outlMailItem.UserProperties.Add("FSendTime", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, System.Reflection.Missing.Value);
                                upSendTime.Value = dtTimeSend.ToString("HH:mm dd.MM.yyyy");
                                outlMailItem.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", dtTimeSend.ToString("HH:mm dd.MM.yyyy"));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The mail is abandoned if creation or the send-time properties fail. Any
                        // item already created is never shown.
                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while creating mailitem\n" + e.Message + "\n" + e.Source);
                        return;
                    }


                    try
                    {
                        // All recipients go into one semicolon-separated string that is assigned
                        // to To in a single step.
                        StringBuilder sbRecipients = new StringBuilder();
                        // Named path, used when the name list is non-empty. Since parsing adds one
                        // name per address, both lists hold the same count whenever any address
                        // was parsed.
                        if (strAddress.Count > 0 && strAddressName.Count > 0)
                        {
                            for (int iAddressCount = 0; iAddressCount < strAddress.Count; iAddressCount++)
                            {
                                // The separator is written before every entry after the first,
                                // including entries that later turn out to add no text.
                                if (sbRecipients.Length > 0)
                                    sbRecipients.Append(";");

                                // Keeps the text after the first colon. For example, "FAX:H+1
                                // 555-0100" gives "H+1 555-0100". A string with no colon gives
                                // IndexOf -1, so the whole string is kept.
                                string strCurrentMAPIAddress = strAddress[iAddressCount].Substring(strAddress[iAddressCount].IndexOf(":") + 1);
                                // A leading priority letter is removed: H sets high importance, L
                                // sets low, and M is removed with no change. Any other character
                                // stays. Because every address can set Importance, the last H or L
                                // wins. Raw addresses that start with "@" skip this step.
                                if (!strAddress[iAddressCount].StartsWith("@") && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                {
                                    switch (strCurrentMAPIAddress.Substring(0, 1))
                                    {
                                        case "H":
                                        case "h":
                                            strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
                                            outlMailItem.Importance = Microsoft.Office.Interop.Outlook.OlImportance.olImportanceHigh;
                                            break;

                                        case "L":
                                        case "l":
                                            strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
                                            outlMailItem.Importance = Microsoft.Office.Interop.Outlook.OlImportance.olImportanceLow;
                                            break;

                                        case "M":
                                        case "m":
                                            strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
                                            break;

                                        default:
                                            break;
                                    }
                                }

                                if (!string.IsNullOrEmpty(strAddressName[iAddressCount]))
                                {
                                    // Removes everything except digits and plus signs. For
                                    // example, "+1 (555) 010-99" becomes "+155501099".
                                    Regex nondigitRegex = new Regex(@"[^\d\+]");
                                    
                                    // For a named fax entry with a prefix or postfix configured, a
                                    // name holding "<...>" is wrapped whole; otherwise only the
                                    // digits are wrapped. A result containing "@" is written as
                                    // "Name <address>", and any other result as the name followed
                                    // directly by the address. With no prefix or postfix set, the
                                    // entry becomes "Name[number]".
                                    if (strAddress[iAddressCount].StartsWith("FAX:"))
                                    {
                                        if (!string.IsNullOrEmpty(g_Settings.AddrExtFaxPrefix) || !string.IsNullOrEmpty(g_Settings.AddrExtFaxPostfix))
                                        {
                                            if (strAddressName[iAddressCount].Contains("<") && strAddressName[iAddressCount].Contains(">") && strAddressName[iAddressCount].IndexOf("<") < strAddressName[iAddressCount].IndexOf(">"))
                                            {
                                                strCurrentMAPIAddress = string.Format("{0}{1}{2}", g_Settings.AddrExtFaxPrefix, strAddressName[iAddressCount], g_Settings.AddrExtFaxPostfix);
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                                    strCurrentMAPIAddress = string.Format("{0}{1}{2}", g_Settings.AddrExtFaxPrefix, nondigitRegex.Replace(strCurrentMAPIAddress, ""), g_Settings.AddrExtFaxPostfix);
                                            }


                                            if (strCurrentMAPIAddress.Contains("@"))
                                                sbRecipients.AppendFormat("{0} <{1}>", strAddressName[iAddressCount], strCurrentMAPIAddress);
                                            else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                                sbRecipients.AppendFormat("{0}{1}", strAddressName[iAddressCount], strCurrentMAPIAddress);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                            sbRecipients.AppendFormat("{0}[{1}]", strAddressName[iAddressCount], strCurrentMAPIAddress);
                                    }
                                    else if (strAddress[iAddressCount].StartsWith("SMS:"))
                                    {
                                        // Same rules as the fax branch above, using the SMS prefix
                                        // and postfix settings.
                                        if (!string.IsNullOrEmpty(g_Settings.AddrExtSmsPrefix) || !string.IsNullOrEmpty(g_Settings.AddrExtSmsPostfix))
                                        {
                                            if (strAddressName[iAddressCount].Contains("<") && strAddressName[iAddressCount].Contains(">") && strAddressName[iAddressCount].IndexOf("<") < strAddressName[iAddressCount].IndexOf(">"))
                                            {
                                                strCurrentMAPIAddress = string.Format("{0}{1}{2}", g_Settings.AddrExtSmsPrefix, strAddressName[iAddressCount], g_Settings.AddrExtSmsPostfix);
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                                    strCurrentMAPIAddress = string.Format("{0}{1}{2}", g_Settings.AddrExtSmsPrefix, nondigitRegex.Replace(strCurrentMAPIAddress, ""), g_Settings.AddrExtSmsPostfix);
                                            }

                                            if (strCurrentMAPIAddress.Contains("@"))
                                                sbRecipients.AppendFormat("{0} <{1}>", strAddressName[iAddressCount], strCurrentMAPIAddress);
                                            else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                                sbRecipients.AppendFormat("{0}{1}", strAddressName[iAddressCount], strCurrentMAPIAddress);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                            sbRecipients.AppendFormat("{0}[{1}]", strAddressName[iAddressCount], strCurrentMAPIAddress);
                                    }
									else if (strAddress[iAddressCount].Contains(":") && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                    {
                                        // Any other typed entry, "TYPE:value", has its leading "@"
                                        // characters removed and is wrapped in square brackets,
                                        // written as "Name <[value]>". For example, "EX:@@abc"
                                        // gives "[abc]". An entry without a colon falls to the
                                        // last branch and becomes "Name <address>".
                                        while (strCurrentMAPIAddress.StartsWith("@"))
											strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
										if (!strCurrentMAPIAddress.StartsWith("["))
											strCurrentMAPIAddress = "[" + strCurrentMAPIAddress;
										if (!strCurrentMAPIAddress.EndsWith("]"))
											strCurrentMAPIAddress = strCurrentMAPIAddress + "]";
											
                                        if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                            sbRecipients.AppendFormat("{0} <{1}>", strAddressName[iAddressCount], strCurrentMAPIAddress);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                        sbRecipients.AppendFormat("{0} <{1}>", strAddressName[iAddressCount], strCurrentMAPIAddress);
                                }
                                else
                                {
                                    // For a nameless fax entry, a configured prefix or postfix is
                                    // wrapped around the number without filtering its digits.
                                    // Otherwise the number is written as "[number]".
                                    if (strAddress[iAddressCount].StartsWith("FAX:"))
                                    {
                                        if ((!string.IsNullOrEmpty(g_Settings.AddrExtFaxPrefix) || !string.IsNullOrEmpty(g_Settings.AddrExtFaxPostfix)) && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                        {
                                            
											strCurrentMAPIAddress = string.Format("{0}{1}{2}", g_Settings.AddrExtFaxPrefix, strCurrentMAPIAddress, g_Settings.AddrExtFaxPostfix);

                                            sbRecipients.AppendFormat("{0}", strCurrentMAPIAddress);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                            sbRecipients.AppendFormat("[{0}]", strCurrentMAPIAddress);
                                    }
                                    else if (strAddress[iAddressCount].StartsWith("SMS:"))
                                    {
                                        // Nameless SMS entries follow the fax rules, using the SMS
                                        // prefix and postfix settings.
                                        if ((!string.IsNullOrEmpty(g_Settings.AddrExtSmsPrefix) || !string.IsNullOrEmpty(g_Settings.AddrExtSmsPostfix)) && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                        {
                                            strCurrentMAPIAddress = string.Format("{0}{1}{2}", g_Settings.AddrExtSmsPrefix, strCurrentMAPIAddress, g_Settings.AddrExtSmsPostfix); 
                                            sbRecipients.AppendFormat("{0}", strCurrentMAPIAddress);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                            sbRecipients.AppendFormat("[{0}]", strCurrentMAPIAddress);
                                    }
									else if (strAddress[iAddressCount].Contains(":") && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                    {
                                        // A nameless typed entry is reduced to its bracketed
                                        // value, such as "[abc]". A nameless entry without a colon
                                        // is written exactly as it stands.
                                        while (strCurrentMAPIAddress.StartsWith("@"))
											strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
										if (!strCurrentMAPIAddress.StartsWith("["))
											strCurrentMAPIAddress = "[" + strCurrentMAPIAddress;
										if (!strCurrentMAPIAddress.EndsWith("]"))
											strCurrentMAPIAddress = strCurrentMAPIAddress + "]";
											
                                        if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                            sbRecipients.AppendFormat("{0}", strCurrentMAPIAddress);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
                                        sbRecipients.Append (strCurrentMAPIAddress);
                                }
                            }
                        }
						else if (strAddress.Count > 0)
                        {
							// Path for addresses when no names were collected. It applies the same
							// priority-letter and nameless formatting rules as above. Here the
							// separator is added after the priority letter has been handled.
							foreach(string strRawAddress in strAddress)
                            {
								// Same extraction after the first colon as in the named path. A
								// raw address with no colon is kept whole.
								string strCurrentMAPIAddress = strRawAddress.Substring(strRawAddress.IndexOf(":") + 1);

								if (!strRawAddress.StartsWith("@") && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
								{
									switch (strCurrentMAPIAddress.Substring(0, 1))
									{
										case "H":
										case "h":
											strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
											outlMailItem.Importance = Microsoft.Office.Interop.Outlook.OlImportance.olImportanceHigh;
											break;

										case "L":
										case "l":
											strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
											outlMailItem.Importance = Microsoft.Office.Interop.Outlook.OlImportance.olImportanceLow;
											break;

										case "M":
										case "m":
											strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
											break;

										default:
											break;
									}
								}

                                // Separator before each entry after the first, so "FAX:1;SMS:2"
                                // yields two entries joined by ";".
                                if (sbRecipients.Length > 0)
									sbRecipients.Append(";");

								if (strRawAddress.StartsWith("FAX:") && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
								{
									if (!string.IsNullOrEmpty(g_Settings.AddrExtFaxPrefix) || !string.IsNullOrEmpty(g_Settings.AddrExtFaxPostfix))
									{
										strCurrentMAPIAddress = string.Format("{0}{1}{2}", g_Settings.AddrExtFaxPrefix, strCurrentMAPIAddress, g_Settings.AddrExtFaxPostfix);
										sbRecipients.AppendFormat("{0}", strCurrentMAPIAddress);
									}
									else
										sbRecipients.AppendFormat("[{0}]", strCurrentMAPIAddress);
								}
								else if (strRawAddress.StartsWith("SMS:") && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
								{
									if (!string.IsNullOrEmpty(g_Settings.AddrExtSmsPrefix) || !string.IsNullOrEmpty(g_Settings.AddrExtSmsPostfix))
									{
										strCurrentMAPIAddress = string.Format("{0}{1}{2}", g_Settings.AddrExtSmsPrefix, strCurrentMAPIAddress, g_Settings.AddrExtSmsPostfix);
										sbRecipients.AppendFormat("{0}", strCurrentMAPIAddress);
									}
									else
										sbRecipients.AppendFormat("[{0}]", strCurrentMAPIAddress);
								}
								else if (strRawAddress.Contains(":") && !string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
								{
									while (strCurrentMAPIAddress.StartsWith("@"))
										strCurrentMAPIAddress = strCurrentMAPIAddress.Substring(1);
									if (!strCurrentMAPIAddress.StartsWith("["))
										strCurrentMAPIAddress = "[" + strCurrentMAPIAddress;
									if (!strCurrentMAPIAddress.EndsWith("]"))
										strCurrentMAPIAddress = strCurrentMAPIAddress + "]";

									if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
										sbRecipients.AppendFormat("{0}", strCurrentMAPIAddress);
								}
								else if (!string.IsNullOrWhiteSpace(strCurrentMAPIAddress))
									sbRecipients.Append(strCurrentMAPIAddress);
                            }
						}
                        
                        // The whole recipient string is assigned once. Recipients are resolved
                        // later by ResolveAll, before sending.
                        outlMailItem.To = sbRecipients.ToString();
                    }
                    catch (Exception e)
                    {
                        // A failure while formatting or assigning recipients ends the method, and
                        // the item is neither sent nor shown.
                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while adding recipients to mailitem\n" + e.Message + "\n" + e.Source);
                        return;
                    }

                    try
                    {
                        if (strAttachments.Count > 0)
                        {
                            for (int iAttachment = 0; iAttachment < strAttachments.Count; iAttachment++)
                            {
                                // added for new Fax via Preview feature (the .mailsync file)
                                FileInfo finMailSync = new FileInfo(strAttachments[iAttachment] + ".mailsync");

                                // A companion "path.mailsync" file takes precedence. Its content
                                // is copied to TempFaxPath under the original file's name, and the
                                // companion is then deleted. Without a companion, the original
                                // file itself is copied to TempFaxPath.
                                FileInfo fin2Attach = new FileInfo(strAttachments[iAttachment]);
                                if (!finMailSync.Exists)
                                {
                                    // With neither the original file nor a companion present, the
                                    // entry is logged and skipped, and the remaining attachments
                                    // are still processed.
                                    if (!fin2Attach.Exists)
                                    {
                                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fin2Attach.FullName + " does not exist. can't create attachment item");
                                        continue;
                                    }
                                    // old style
                                    try
                                    {
                                        // The copy overwrites any file of the same name. On an IO
                                        // or access error, it is retried once under 8 hex
                                        // characters taken from a new GUID plus the original
                                        // extension, such as "3fa9c01b.tif". A failure of the
                                        // retry reaches the outer catch and stops the remaining
                                        // attachments.
                                        fin2Attach = fin2Attach.CopyTo(System.IO.Path.Combine(FaxPipeServer.TempFaxPath, fin2Attach.Name), true);
                                    }
                                    catch (IOException ioex)
                                    {
                                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fin2Attach.FullName + " could not be copied to " + System.IO.Path.Combine(FaxPipeServer.TempFaxPath, fin2Attach.Name) + " because: " + ioex.Message);
                                        // generate "unique name" and try again
                                        fin2Attach = fin2Attach.CopyTo(System.IO.Path.Combine(FaxPipeServer.TempFaxPath, System.Guid.NewGuid().ToString("N").Substring(4, 8) + fin2Attach.Extension), true);
                                    }
                                    catch (UnauthorizedAccessException uaex)
                                    {
                                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fin2Attach.FullName + " could not be copied to " + System.IO.Path.Combine(FaxPipeServer.TempFaxPath, fin2Attach.Name) + " because: " + uaex.Message);
                                        // generate "unique name" and try again
                                        fin2Attach = fin2Attach.CopyTo(System.IO.Path.Combine(FaxPipeServer.TempFaxPath, System.Guid.NewGuid().ToString("N").Substring(4, 8) + fin2Attach.Extension), true);
                                    }
                                }
                                else
                                {
                                    // new 2.11.06.2013 style

                                    try
                                    {
                                        // The companion is copied under the original file's name.
                                        // On error, the retry takes a different 8-character slice
                                        // of the GUID.
                                        fin2Attach = finMailSync.CopyTo(System.IO.Path.Combine(FaxPipeServer.TempFaxPath, fin2Attach.Name), true);
                                    }
                                    catch (System.IO.IOException ioex)
                                    {
                                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + finMailSync.FullName + " could not be copied to " + System.IO.Path.Combine(FaxPipeServer.TempFaxPath, fin2Attach.Name) + " because: " + ioex.Message);
                                        // generate "unique name" and try again
                                        fin2Attach = finMailSync.CopyTo(System.IO.Path.Combine(FaxPipeServer.TempFaxPath, System.Guid.NewGuid().ToString("N").Substring(18, 8) + fin2Attach.Extension), true);
                                    }
                                    catch (System.UnauthorizedAccessException uaex)
                                    {
                                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + finMailSync.FullName + " could not be copied to " + System.IO.Path.Combine(FaxPipeServer.TempFaxPath, fin2Attach.Name) + " because: " + uaex.Message);
                                        // generate "unique name" and try again
                                        fin2Attach = finMailSync.CopyTo(System.IO.Path.Combine(FaxPipeServer.TempFaxPath, System.Guid.NewGuid().ToString("N").Substring(18, 8) + fin2Attach.Extension), true);
                                    }

                                    // The companion file is removed once its copy exists. The
                                    // original path is deleted further down, and only after a
                                    // successful attach.
                                    System.IO.File.Delete(strAttachments[iAttachment] + ".mailsync");
                                }

                                // Checks the temporary copy, not the source. A missing copy is
                                // logged and no attachment is added.
                                if (!fin2Attach.Exists)
                                {
                                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fin2Attach.FullName + " does not exist. can't create attachment item");
                                }
                                else
                                {
                                    // By-value attachment from the temporary copy, placed at
                                    // position 1. Its display name is the copy's file name, which
                                    // is the original name unless a retry renamed it.
                                    Microsoft.Office.Interop.Outlook.Attachment oAttach = outlMailItem.Attachments.Add(fin2Attach.FullName, Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, 1, fin2Attach.Name);
                                    if (oAttach == null)
                                    {
                                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - can't create attachment item");
                                    }
                                    else
                                    {
                                        // The source file is deleted only when Attachments.Add
                                        // returned an item. The temporary copy stays in
                                        // TempFaxPath.
                                        System.IO.File.Delete(strAttachments[iAttachment]);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Attachment errors are logged but do not end the method, so a mail with
                        // only some of its files can still be sent or displayed.
                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while attaching files to mail:\n" + e.Message + "\n" + e.Source);
                    }

                    try
                    {
                        // The mail is sent only when To is non-empty, at least one file is
                        // attached, ResolveAll succeeds, and preview is off. Every other case
                        // shows the item with Display(false), which is not modal. The _MailItem
                        // cast selects the Send method rather than the Send event of the same
                        // name.
                        if (!string.IsNullOrEmpty(outlMailItem.To) && outlMailItem.Attachments.Count > 0)
                        {
                            if (outlMailItem.Recipients.ResolveAll() && bPreview == false)
                                ((Microsoft.Office.Interop.Outlook._MailItem)outlMailItem).Send();
                            else
                                ((Microsoft.Office.Interop.Outlook._MailItem)outlMailItem).Display(false);
                        }
                        else
                            // just blindy display can't be fully resolved email
                            ((Microsoft.Office.Interop.Outlook._MailItem)outlMailItem).Display(false);
                    }
                    catch (Exception e)
                    {
                        // Errors from sending or displaying are only logged. The item may still
                        // exist as an unsent draft.
                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while sending or displaying mail:\n" + e.Message + "\n" + e.Source);
                    }
                }
                else
                {
                    // Without a captured session, no mail is built and the attachment files stay
                    // in place.
                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - mapi session handle null -> abort");
                }   
            }
            catch (Exception e)
            {
                // Catches anything outside the staged handlers, such as the null-argument case,
                // and logs its stack trace.
                g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - " + e.Message + "\n" + e.Source + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Intentionally empty connect handler. It is attached in InitGlobalStuff and detached in
        /// DeInitGlobalStuff.
        /// </summary>
        private static void pipeFaxSender_OnConnect(object sender, NamedPipeServerStream arg_connectedpipe)
        {
        }


        /// <summary>
        /// Expects InitGlobalStuff to have run, since g_log and g_pipeFaxSender are used without
        /// null checks. It clears the temporary fax files, releases the pipe, clears the voice
        /// files, closes both forms and drops the session, and closes the log last so that every
        /// earlier step can still write to it.
        /// </summary>
        internal static void DeInitGlobalStuff()
        {
            // Cleanup
            g_log.Log(Level.Info, "Cleanup TempFax Directory");
            FaxPipeServer.CleanupTempFax();


            // Removing a new delegate instance works because delegates compare equal when they
            // share a target and a method. Both handlers are static here.
            g_pipeFaxSender.OnConnect -= new FaxPipeServer.OnConnectDelegate(pipeFaxSender_OnConnect);
            g_pipeFaxSender.OnPipeRead -= new FaxPipeServer.OnPipeReadDelegate(pipeFaxSender_OnPipeRead);
            // Disposes the pipe server but keeps the field reference, so a later InitGlobalStuff
            // would not create a new server.
            g_pipeFaxSender.Dispose();

            // Cleanup
            g_log.Log(Level.Info, "Cleanup TempVox Directory");
            Voxing.CleanupTempVox();

            g_log.Log(Level.Info, "Release call handling Dummy window");
            if (g_frmDummy != null)
                g_frmDummy.Close();

            g_frmDummy = null;

            g_log.Log(Level.Info, "Release settings window");
            if (g_frmAddinSettings != null)
                g_frmAddinSettings.Close();

            g_frmAddinSettings = null;

            // destroy outlook functionalites
            g_log.Log(Level.Info, "Release MAPI Session");
            // Only the reference is dropped. No COM release is performed on the session here.
            g_MapiSession = null;

            g_log.Log(Level.Info, "---End !!!---\n");
            g_log.Close();
        }

        /// <summary>
        /// Searches contact folders for items whose given fields match the given values, and
        /// reports each match through the worker. A null parent starts from the session's top-level
        /// folders; otherwise the search covers the parent's subfolders, recursing into every
        /// folder. A contact matching several values is reported once per matching value.
        /// </summary>
        internal static void FindPrivateAddressEmailEntries(OutlookBackgroundWorker worker, Microsoft.Office.Interop.Outlook.NameSpace arg_session, Microsoft.Office.Interop.Outlook.MAPIFolder arg_fldParent, StringCollection arg_lstFieldsToLookIn, StringCollection arg_lstFieldValuesToLookFor, StringCollection arg_lstFoldersToLookIn)
        {
            if (arg_session == null && arg_fldParent == null)
                return;
            if (arg_lstFieldsToLookIn == null || arg_lstFieldValuesToLookFor == null)
                return;
            if (arg_lstFieldsToLookIn.Count == 0 || arg_lstFieldValuesToLookFor.Count == 0)
                return;

            // kill recursive calls outside of scope in case of scope reduction;
            if (worker == null || !(worker.IsBusy) || worker.CancellationPending )
                return;

            // The worker must be busy and not cancelled. This check runs at every recursion level,
            // so a cancel stops further descent quickly.
            Microsoft.Office.Interop.Outlook.Folders fldrs = null;

            if (arg_fldParent != null)
                fldrs = arg_fldParent.Folders;
            else if (arg_session != null)
                fldrs = arg_session.Folders;
            else
                return;
                        
            // Iterate the Folder in AddressLists and finde the E-mail Address of AddressEntry
            try
            {
                foreach (Microsoft.Office.Interop.Outlook.MAPIFolder objfldr in fldrs)
                {
                    try
                    {
                        // Only folders whose default item type is contact are queried, but the
                        // recursion below still reaches their subfolders and the subfolders of
                        // every other folder.
                        if (objfldr != null && !worker.CancellationPending && objfldr.DefaultItemType == Microsoft.Office.Interop.Outlook.OlItemType.olContactItem)
                        {
                            string strCurFolder = objfldr.FullFolderPath;

                            // filter folders
                            if (arg_lstFoldersToLookIn != null && arg_lstFoldersToLookIn.Count > 0)
                            {
                                // The folder filter is an exact, case-sensitive match on
                                // FullFolderPath, such as "\\Mailbox\Contacts".
                                if (!arg_lstFoldersToLookIn.Contains(strCurFolder))
                                {
                                    g_log.Log(Level.Verbose, string.Format("FindEmailEntries: Folder {0} is excluded by filter", strCurFolder));
                                    // Continue also skips the recursive call below, so subfolders
                                    // of an excluded contact folder are never searched.
                                    continue;
                                }
                            }

                            Microsoft.Office.Interop.Outlook.Items folderItems = objfldr.Items;
                            string sFind = string.Empty;
                            foreach (string strFieldValueToLookFor in arg_lstFieldValuesToLookFor)
                            {
                                if (!string.IsNullOrEmpty(strFieldValueToLookFor))
                                {
                                    sFind = string.Empty;
                                    foreach (string strFieldToLookIn in arg_lstFieldsToLookIn)
                                    {
                                        if (!string.IsNullOrEmpty(strFieldToLookIn))
                                        {
                                            if (sFind.Length > 0)
                                                sFind += " OR ";
                                            // Builds one OR filter for each value. For example,
                                            // fields "Email1Address" and "FullName" with value
                                            // "O'Neil" give "[Email1Address] = 'O''Neil' OR
                                            // [FullName] = 'O''Neil'", where the quote is doubled
                                            // to escape it.
                                            sFind = sFind + "[" + strFieldToLookIn + "] = '" + strFieldValueToLookFor.Replace("'", "''") + "'";
                                        }
                                    }
                                    
                                    if (!string.IsNullOrEmpty(sFind))
                                    {
                                        g_log.Log(Level.Debug, string.Format("FindEmailEntries: Query={0} in Folder {1}", sFind, strCurFolder));
                                        // Find returns the first match and FindNext continues the
                                        // same query, until it returns null.
                                        Microsoft.Office.Interop.Outlook.ContactItem item = (Microsoft.Office.Interop.Outlook.ContactItem)folderItems.Find(sFind);
                                        while (item != null)
                                        {
                                            // Each match is reported with progress 0, and the
                                            // ContactItem is passed as the user state.
                                            worker.ReportProgress(0, item);
                                            item = (Microsoft.Office.Interop.Outlook.ContactItem)folderItems.FindNext();
                                        }
                                    }
                                }
                            }
                        }

                        // Recurses into every subfolder, passing the same field, value and folder
                        // lists down the tree.
                        FindPrivateAddressEmailEntries(worker, null, objfldr, arg_lstFieldsToLookIn, arg_lstFieldValuesToLookFor, arg_lstFoldersToLookIn);
                    }
                    catch (COMException comex)
                    {
                        // A failure in one folder is logged and the loop moves on to the next
                        // sibling.
                        g_log.Log(Level.Exception, "FindAddressEntries MAPIFolder COM:\n" +
                        comex.Message + "\n" + comex.InnerException + "\n" + comex.Source + "\nMapifolder: " + objfldr.FullFolderPath);
                    }
                }
            }
            catch (COMException comex)
            {
                // A COM failure while enumerating the folders ends only the current level.
                g_log.Log(Level.Exception, "FindAddressEntries COM:\n" +
                    comex.Message + "\n" + comex.InnerException + "\n" + comex.Source);
            }
        }

        /// <summary>
        /// For a mail item, reads the sender, the sender address, the subject and the body,
        /// extracts numbers from the subject and from the body, and reports each number as a
        /// CallButtonDesc. It then optionally searches contacts by the sender's name and address. A
        /// contact item is reported unchanged. The shared inspector flag is raised for the whole
        /// run.
        /// </summary>
        internal static void FindNumbersInOutlookItem(OutlookBackgroundWorker worker, object arg_item, int arg_iMin, int arg_iMax)
        {
            try
            {
                if (arg_item == null)
                    return;

                g_log.Log(Level.Debug, "FindNumbersInOutlookItem: Start");

                // Set before any item property is read, and cleared in the finally block below.
                g_bNoInspectorAttach = true;

                // SUBJECT
                string strSubject = string.Empty;
                // BODY
                string strBody = string.Empty;
                // SENDERNAME
                string strSender = string.Empty;
                // SENDERADDRESS
                string strSenderAddress = string.Empty;
                
                bool bVoiceMessage = false;
                bool bLookupContactByMailItem = false;

                StringCollection scRelevantNumbers_inMailItem = new StringCollection();
                StringCollection scLookupSender_Contacts = new StringCollection();

                if (arg_item is Microsoft.Office.Interop.Outlook.MailItem && !worker.CancellationPending)
                {
                    g_log.Log(Level.Debug, "FindNumbersInOutlookItem: OutlookObject is MailItem");

                    Microsoft.Office.Interop.Outlook.MailItem maiItem = (Microsoft.Office.Interop.Outlook.MailItem)arg_item;

                    // sender name
                    strSender = maiItem.SenderName;
                    strSenderAddress = maiItem.SenderEmailAddress;

                    // subject
                    strSubject = maiItem.Subject;
                    // body
                    try
                    {
                        switch (maiItem.BodyFormat)
                        {
                            case Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatUnspecified:
                                break;
                            case Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain:
                                break;
                            case Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML:
                                break;
                            case Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatRichText:
                                break;
                        }

                        // Waits 200 ms before reading Body. An AccessViolationException from the
                        // read is logged and leaves the body empty, while the subject and sender
                        // data are kept.
                        System.Threading.Thread.Sleep(200);
                        strBody = maiItem.Body;
                    }
                    catch (AccessViolationException avioEx)
                    {
                        g_log.Log(Level.Exception, "Find Numbers AccessViolation:\n" +
                        avioEx.Message + "\n" + avioEx.InnerException + "\n" + avioEx.Source);
                    }

                    // Voice message check
                    bVoiceMessage = Voxing.IsVoiceMessage(maiItem);
                    
                    // The sender name and address become the values searched in the configured
                    // contact fields. Empty values are skipped.
                    if (!string.IsNullOrEmpty(strSender))
                        scLookupSender_Contacts.Add(strSender);
                    if (!string.IsNullOrEmpty(strSenderAddress))
                        scLookupSender_Contacts.Add(strSenderAddress);

                    // Only mail items enable the contact lookup at the end of the method.
                    bLookupContactByMailItem = true;
                }
                else if (arg_item is Microsoft.Office.Interop.Outlook.ContactItem && !worker.CancellationPending)
                {
                    g_log.Log(Level.Debug, "FindNumbersInOutlookItem: OutlookObject is ContactItem");

                    Microsoft.Office.Interop.Outlook.ContactItem cntItem = (Microsoft.Office.Interop.Outlook.ContactItem)arg_item;
                    // The contact itself is reported. Its subject and body stay empty, so no
                    // numbers are extracted for it.
                    worker.ReportProgress(0, cntItem);
                }                

                if (!string.IsNullOrEmpty(strSubject))
                {
                    g_log.Log(Level.Debug, string.Format("FindNumbersInOutlookItem: OutlookObject's Subject={0}", strSubject));
                    List<String> scTempNumbers = new List<String> { };
                    // NumberGrab receives the min and max bounds. A positive return count means
                    // the output list holds numbers to add.
                    if (OMClient_Globals.NumberGrab(strSubject, arg_iMin, arg_iMax, out scTempNumbers) > 0)
                        scRelevantNumbers_inMailItem.AddRange(scTempNumbers.ToArray());
                }
                else
                {
                    g_log.Log(Level.Debug, string.Format("FindNumbersInOutlookItem: OutlookObject's Suject=<empty>"));
                }

                if (!string.IsNullOrEmpty(strBody))
                {
                    // The full body is logged only at Level.All, the most verbose setting, to keep
                    // mail text out of normal logs.
                    g_log.Log(Level.All, string.Format("FindNumbersInOutlookItem: OutlookObject's Body={0}", strBody));
                    List<string> scTempNumbers = new List<string> { };
                    if (OMClient_Globals.NumberGrab(strBody, arg_iMin, arg_iMax, out scTempNumbers) > 0)
                    {
                        // At most 10 body numbers are kept: with 14 found, only the first 10 are
                        // used. Subject numbers have no such cap.
                        if (scTempNumbers.Count < 10)
                            scRelevantNumbers_inMailItem.AddRange(scTempNumbers.ToArray());
                        else
                            for (int i = 0; i < 10; i++)
                                scRelevantNumbers_inMailItem.Add(scTempNumbers[i]);
                    }
                }
                else
                {
                    g_log.Log(Level.Debug, string.Format("FindNumbersInOutlookItem: OutlookObject's Body=<empty>"));
                }

                
                g_log.Log(Level.Verbose, string.Format("FindNumbersInOutlookItem: Found {0} Numbers with NumberGrab", scRelevantNumbers_inMailItem.Count));

                if (scRelevantNumbers_inMailItem.Count > 0)
                {
                    foreach (string sznumber in scRelevantNumbers_inMailItem)
                    {
                        if (worker.CancellationPending)
                            break;

                        // For voice messages with a prefix set, mode 1 prepends the prefix. Mode
                        // 0, and any value other than 1, reports only numbers that start with the
                        // prefix, with the prefix removed, and drops the rest. With prefix "9",
                        // "9123" becomes "123" in mode 0, and "123" becomes "9123" in mode 1.
                        if (bVoiceMessage)
                        {
                            if (g_Settings.VoicePrefix != null && g_Settings.VoicePrefix != string.Empty)
                            {
                                switch (g_Settings.VoicePrefixCut)
                                {
                                    default:
                                    case 0:
                                        if (sznumber.StartsWith(g_Settings.VoicePrefix))
                                            worker.ReportProgress(0, new CallButtonDesc(sznumber.Substring(g_Settings.VoicePrefix.Length)));
                                        break;
                                    case 1:
                                        worker.ReportProgress(0, new CallButtonDesc(g_Settings.VoicePrefix + sznumber));
                                        break;
                                }
                            }
                            else
                                worker.ReportProgress(0, new CallButtonDesc(sznumber));
                        }
                        else
                            worker.ReportProgress(0, new CallButtonDesc(sznumber));
                    }
                }

                // The count logged here is of sender name and address entries, not of numbers.
                g_log.Log(Level.Verbose, string.Format("FindNumbersInOutlookItem: Found {0} Numbers to look for in AddressBooks", scLookupSender_Contacts.Count));

                // Runs only for mail items, when the setting is enabled and no cancel is pending.
                // It starts from the session root and uses the configured columns and folder
                // filter.
                if (bLookupContactByMailItem && !worker.CancellationPending && g_Settings.FindEmailInContactEnabled)
                {
                    FindPrivateAddressEmailEntries(worker, g_MapiSession, null, g_Settings.FindEmailInContactColumns, scLookupSender_Contacts, g_Settings.FindEmailContactFolders);
                }
            }
            catch (COMException comex)
            {
                g_log.Log(Level.Exception, "Find Numbers COM:\n" +
                comex.Message + "\n" + comex.InnerException + "\n" + comex.Source);
            }
            // The Thread was interrupted
            catch (System.Threading.ThreadAbortException)
            { 
            }
            catch (Exception ex)
            {
                // Other failures are logged with a stack trace. The finally block still clears the
                // inspector flag.
                g_log.Log(Level.Exception, "Find Numbers:\n" +
                    ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);

            }
            finally
            {
                // Runs on every exit path, including a thread abort, which the runtime raises
                // again after its empty catch.
                g_bNoInspectorAttach = false;
            }
        }

        /// <summary>
        /// When a voice message is forwarded, the forwarded item gets the fixed message class
        /// "IPM.NOTE.FFVOICE". Cancel is never changed, so the forward goes ahead. Non-voice items
        /// are left untouched.
        /// </summary>
        internal static void VoiceMessage_Forward(object Forward, ref bool Cancel)
        {
            if (Forward != null && Voxing.IsVoiceMessage(Forward))
            {
                // IsVoiceMessage has already accepted the object, and it is then cast directly to
                // MailItem.
                Microsoft.Office.Interop.Outlook.MailItem itemMailItem = (Microsoft.Office.Interop.Outlook.MailItem)Forward;
                string messageClass = itemMailItem.MessageClass;
                g_log.Log(Level.Verbose, string.Format("VoiceMessage_Forward"));               
                messageClass = "IPM.NOTE.FFVOICE";
                itemMailItem.MessageClass = messageClass;
            }
        }

        /// <summary>
        /// Get Name from Contact with name format
        /// </summary>
        /// <param name="contactItem"></param>
        /// <returns></returns>
        internal static string GetNameFromContact(Microsoft.Office.Interop.Outlook.ContactItem contactItem)
        {
            if (contactItem == null)
            {
                return "";
            }

            // ReturnNameFormat chooses the contact property: 1 for full name and company, 2 for
            // last name then first, 3 for last and first with space only, 4 for last and first
            // with suffix, and 5 for the space-only form with company. Zero and any unknown value
            // give FullName.
            switch (g_Settings.ReturnNameFormat)
            {
                case 1:
                    return contactItem.FullNameAndCompany;
                case 2:
                    return contactItem.LastNameAndFirstName;
                case 3:
                    return contactItem.LastFirstSpaceOnly;
                case 4:
                    return contactItem.LastFirstAndSuffix;
                case 5:
                    return contactItem.LastFirstSpaceOnlyCompany;
                case 0:
                default:
                    return contactItem.FullName;
            }
        }
    }
}
