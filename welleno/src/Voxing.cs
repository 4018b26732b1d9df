/*
 * Plays voice-message attachments of Outlook mail items on this machine, or asks a messaging
 * server to play them to a phone, with each action on its own background worker. Play and
 * ToMyPhone request cancellation of both workers, then start one worker. That worker's DoWork
 * handler calls the matching static method, which polls CancellationPending between steps.
 * Failures are raised as VoxException with an ErrorLevel, and the completion handlers show a
 * message box only for level "Error". Both actions save attachments into the directory from
 * TempVoxPath and read the global settings, which ToMyPhone may overwrite with values fetched from
 * the server.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using FoamWrapper = foam_cswrapper;

namespace BrareMex.Client.OutlookAddin
{
    class Voxing
    {
        /// <summary>
        /// Worker for local playback. It gets the mail item as its argument and runs PlayMessage.
        /// </summary>
        private OutlookBackgroundWorker m_bwPlayVox;
        /// <summary>
        /// Worker for playing a message to the phone. It gets the mail item as its argument and
        /// runs the static ToMyPhone.
        /// </summary>
        private OutlookBackgroundWorker m_bwToMyPhoneVox;

        #region constructor
        /// <summary>
        /// Both workers accept cancellation requests, which Play and ToMyPhone send before starting
        /// a run. The DoWork handlers pass the worker itself on, so the static methods can poll it.
        /// </summary>
        internal Voxing()
        {
            m_bwPlayVox = new OutlookBackgroundWorker();
            m_bwPlayVox.WorkerSupportsCancellation = true;
            m_bwPlayVox.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwPlayVox_RunWorkerCompleted);
            m_bwPlayVox.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwPlayVox_DoWork);
            m_bwToMyPhoneVox = new OutlookBackgroundWorker();
            m_bwToMyPhoneVox.WorkerSupportsCancellation = true;
            m_bwToMyPhoneVox.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwToMyPhoneVox_RunWorkerCompleted);
            m_bwToMyPhoneVox.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwToMyPhoneVox_DoWork);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Starts local playback of a mail item in the background; a null item is ignored.
        /// </summary>
        internal void Play(Object item)
        {
            if (item == null)
                return;
            // Cancellation is requested on both workers, so a pending phone call and a pending
            // playback give way to the new request. The request only takes effect where the static
            // methods check CancellationPending.
            m_bwPlayVox.CancelAsync();
            m_bwToMyPhoneVox.CancelAsync();
            m_bwPlayVox.CancelAsync();
            m_bwToMyPhoneVox.CancelAsync();
            // Requesting cancellation does not end a running PlayMessage by itself. If the worker
            // still reports busy, this item is neither started nor queued.
            if (!m_bwPlayVox.IsBusy)
                m_bwPlayVox.RunWorkerAsync(item);
            return;
        }
        /// <summary>
        /// Starts the play-to-phone request for a mail item in the background; a null item is
        /// ignored.
        /// </summary>
        internal void ToMyPhone(Object item)
        {
            if (item == null)
                return;
            m_bwPlayVox.CancelAsync();
            m_bwToMyPhoneVox.CancelAsync();
            m_bwToMyPhoneVox.CancelAsync();
            m_bwPlayVox.CancelAsync();
            // Same rule as Play: while the phone worker still reports busy, this item is dropped.
            if (!m_bwToMyPhoneVox.IsBusy)
                m_bwToMyPhoneVox.RunWorkerAsync(item);
            return;
        }
        #endregion

        #region Background worker
        /// <summary>
        /// The worker comes in as sender and the mail item as e.Argument. Result is set to 0
        /// whenever ToMyPhone returns, including its early returns on cancellation, a
        /// ThreadAbortException or a non-mail item.
        /// </summary>
        private void bwToMyPhoneVox_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (e.Argument == null)
                return;
            try
            {
                Voxing.ToMyPhone(sender as OutlookBackgroundWorker, e.Argument);
                e.Result = 0;
            }
            catch (Exception exc)
            {
                // Rethrown so the exception leaves the handler; the completion handler reads it
                // from e.Error.
                throw exc;
            }
            return;
        }
        /// <summary>
        /// Only errors of type VoxException are examined. Other exception types, successful runs
        /// and cancelled runs get no user feedback here.
        /// </summary>
        private void bwToMyPhoneVox_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                return;
            if ((e.Error != null) && ((e.Error as VoxException) != null))
            {
                VoxException voxEx = e.Error as VoxException;
                if (voxEx.Data != null)
                {
                    // The stored level decides what the user sees. "Error" shows a message box
                    // with the stored message as text and the function name as caption. "Warning"
                    // (such as a failed receive in ToMyPhone) and "Exception" (wrapped COM and
                    // other exceptions) stay silent apart from the logging done where they were
                    // thrown. A missing or unknown level matches no case.
                    switch (voxEx.Data["ErrorLevel"] as string)
                    {
                        case "Warning":
                            break;
                        case "Error":
                            System.Windows.Forms.MessageBox.Show(voxEx.Data["Message"] as string,
                                voxEx.Data["Function"] as string,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Error);
                            break;
                        case "Exception":
                            break;
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Unlike the phone handler there is no try block: exceptions from PlayMessage leave the
        /// handler directly. The temp path that PlayMessage returns is discarded.
        /// </summary>
        private void bwPlayVox_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (e.Argument == null)
                return;
            Voxing.PlayMessage(sender as OutlookBackgroundWorker, e.Argument);
            e.Result = 0;
            return;
        }
        /// <summary>
        /// Handles playback results the same way as the phone completion handler: a message box
        /// appears only for a VoxException with level "Error".
        /// </summary>
        private void bwPlayVox_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                return;
            if ((e.Error != null) && ((e.Error as VoxException) != null))
            {
                var voxEx = e.Error as VoxException;
                if (voxEx.Data != null)
                {
                    switch (voxEx.Data["ErrorLevel"] as string)
                    {
                        case "Warning":
                            break;
                        case "Error":
                            System.Windows.Forms.MessageBox.Show(voxEx.Data["Message"] as string,
                                voxEx.Data["Function"] as string,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Error);
                            break;
                        case "Exception":
                           break;
                    }
                }
            }
            return;
        }

        #endregion

        #region static
        /// <summary>
        /// Builds MyWorkPath\Clientoutl\tempvox, creating each level that is missing.
        /// </summary>
        internal static string TempVoxPath
        {
            get
            {
                string sTmpDir = OMClientAddin_Globals.MyWorkPath;
                // CreateDirectory does nothing for an existing directory. Each level is therefore
                // ensured in turn on every get, and every access touches the file system.
                Directory.CreateDirectory(sTmpDir);
                sTmpDir = sTmpDir + @"\Clientoutl";
                Directory.CreateDirectory(sTmpDir);
                sTmpDir = sTmpDir + @"\tempvox";
                Directory.CreateDirectory(sTmpDir);
                // The path is returned without a trailing separator; TempVoxFileName adds one.
                return sTmpDir;
            }
        }
        /// <summary>
        /// Builds the temp file path from the directory, a send-time prefix and the attachment
        /// name. For example, directory T, prefix P and name "sub\VoiceMessage.mp3" give
        /// T\PVoiceMessage.mp3.
        /// </summary>
        private static string TempVoxFileName(string arg_sTmpDir, string arg_sDT, string arg_sDispName)
        {
            // The base is normalized to a full path ending in exactly one separator, so the prefix
            // test below cannot match a sibling directory whose name merely starts with tempvox.
            string sBase = Path.GetFullPath(arg_sTmpDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Path.GetFileName drops any directory part of the attachment name before it is joined
            // to the base.
            string sFull = Path.GetFullPath(Path.Combine(sBase, arg_sDT + Path.GetFileName(arg_sDispName)));
            // The resolved path must still start with the base, ignoring case. Otherwise an
            // ArgumentException is thrown, which the general catch in PlayMessage and ToMyPhone
            // wraps as level "Exception", so the user gets no message box.
            if (!sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid attachment name", "arg_sDispName");
            return sFull;
        }
        /// <summary>
        /// Decides from the extension alone whether a file name is audio; the file itself is not
        /// opened.
        /// </summary>
        private static bool IsAudioFile(string arg_sFileName)
        {
            string sExt = Path.GetExtension(arg_sFileName);
            // A name without an extension is never audio.
            if (string.IsNullOrEmpty(sExt))
                return false;
            // .mp3 and .wav are accepted directly, in any letter case, without a registry lookup.
            if ((string.Compare(sExt, ".mp3", true) == 0) || (string.Compare(sExt, ".wav", true) == 0))
                return true;
            // Any other extension counts as audio only if its HKEY_CLASSES_ROOT key exists and its
            // PerceivedType value equals "audio", ignoring case. A missing key or value gives
            // false.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sExt))
            {
                if (key == null)
                    return false;
                return string.Compare(key.GetValue("PerceivedType") as string, "audio", true) == 0;
            }
        }
        /// <summary>
        /// Returns true when a mail item looks like a voice message, logging which test matched if
        /// a log is present.
        /// </summary>
        internal static bool IsVoiceMessage(Object arg_item)
        {
            // Without a configured server no item counts as a voice message, so both actions fail
            // their check before doing anything else.
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer))
            {
                return false;
            }
            if (arg_item == null)
                return false;
            // Only a MailItem is inspected; any other Outlook object reaches the false at the end.
            var item = arg_item as Outlook.MailItem;
            if (item != null)
            {
                string sMessageClass = item.MessageClass;
                string sSubject = item.Subject;
                // The tests run in order: the message class, then the sender's address type, then
                // the attachment names. The first match returns true. ToUpper plus CompareTo makes
                // the first two tests case-insensitive.
                if (!string.IsNullOrEmpty(sMessageClass) && (sMessageClass.ToUpper().CompareTo("IPM.NOTE.FFVOICE") == 0))
                {
                    if (OMClientAddin_Globals.g_log != null)
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "IPM.NOTE.FFVOICE found");
                    return true;
                }
                string sMessageType = item.SenderEmailType;
                if (!string.IsNullOrEmpty(sMessageType) && (sMessageType.ToUpper().CompareTo("VOX") == 0))
                {
                    if (OMClientAddin_Globals.g_log != null)
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "SenderType VOX found");
                    return true;
                }
                // An attachment's FileName must equal VoiceMessage.mp3 or VoiceMessage.wav,
                // ignoring case. PlayMessage and ToMyPhone later accept any display name that
                // merely contains "voicemessage".
                foreach (Outlook.Attachment attitem in item.Attachments)
                {
                    if (string.Compare(attitem.FileName, "VoiceMessage.mp3", true) == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "Attachment VoiceMessage.mp3 found");
                        return true;
                    }
                    if (string.Compare(attitem.FileName, "VoiceMessage.wav", true) == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "Attachment VoiceMessage.wav found");
                        return true;
                    }
                }
            }
            if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "Not a VoiceMessage");
            return false;
        }
        /// <summary>
        /// Saves the first playable voice attachment to the temp directory and opens it. Returns
        /// the saved path, or null when it stops early or finds nothing to play.
        /// </summary>
        internal static string PlayMessage(OutlookBackgroundWorker arg_worker, Object arg_item)
        {
            // This check sits outside the try block, so its VoxException reaches the caller
            // unwrapped and unlogged.
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer))
            {
                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                                       OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Msg"),
                                       "Error",
                                       null);
            }

            string sTmpFileName = null;
            try
            {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "PlayMessage: Start");
                // The check repeats the server test and rejects non-mail items, so the code below
                // only runs for recognized voice messages.
                if (IsVoiceMessage(arg_item) == false)
                {
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Warning, "PlayMessage: Is no voice message\n");
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                                           OMClientAddin_Resources.ResourceManager.GetString("Is no voice message"),
                                           "Error",
                                           null);
                }
                // A cancellation request at this point ends the method with null and without an
                // error.
                if ((arg_worker != null) && arg_worker.CancellationPending)
                    return null;
                var item = arg_item as Outlook.MailItem;
                if (item != null)
                {
                    string sSubject = item.Subject;
                    // A null Attachments collection ends in level "Error". An empty collection
                    // instead skips the loop and returns null at the end without raising anything.
                    if (item.Attachments != null)
                    {
                        string sTmpDir = TempVoxPath;
                        // The "u" format gives yyyy-MM-dd HH:mm:ssZ, and the colons are replaced
                        // because Windows file names cannot contain them. The result, yyyy-MM-dd
                        // HH_mm_ssZ, becomes the file-name prefix, so attachments from mails sent
                        // at different times do not collide.
                        string sDT = item.SentOn.ToString("u");
                        sDT = sDT.Replace(":", "_");
                        foreach (Outlook.Attachment attitem in item.Attachments)
                        {
                            if ((arg_worker != null) && arg_worker.CancellationPending)
                                break;
                            // The display name is preferred, and FileName is used when it is
                            // empty. That name feeds both the match and the temp file name.
                            string sDispName = attitem.DisplayName;
                            if (string.IsNullOrEmpty(sDispName))
                                sDispName = attitem.FileName;
                            // The match ignores case and needs only a substring:
                            // "VoiceMessage.wav" and "old voicemessage.mp3" both qualify.
                            if (sDispName.ToLower().Contains("voicemessage"))
                            {
                                sTmpFileName = TempVoxFileName(sTmpDir, sDT, sDispName);
                                // The extension of the built temp name decides whether the
                                // attachment is audio. A matching attachment that is not audio is
                                // logged and the loop moves on to the next one.
                                if (!IsAudioFile(sTmpFileName))
                                {
                                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Warning, string.Format("PlayMessage: Attachment '{0}' is no audio file", sDispName));
                                    continue;
                                }
                                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, string.Format("PlayMessage: save Attachment '{0}' as '{1}'", sDispName, sTmpFileName));
                                // An earlier copy with the same name is removed first, so the
                                // existence check after SaveAsFile reflects this save only.
                                if (File.Exists(sTmpFileName))
                                    File.Delete(sTmpFileName);
                                attitem.SaveAsFile(sTmpFileName);
                                if (File.Exists(sTmpFileName))
                                {
                                    // Process.Start on a file path opens it with the program
                                    // associated with its extension. The first attachment saved
                                    // successfully ends the method with its path, and the file
                                    // stays in the temp directory.
                                    System.Diagnostics.Process.Start(sTmpFileName);
                                    return sTmpFileName;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, string.Format("PlayMessage: save Attachment '{0}' as '{1}' failed", sDispName, sTmpFileName));
                                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                                                           OMClientAddin_Resources.ResourceManager.GetString("Save Attachment failed"),
                                                           "Error",
                                                           null);
                                }
                            }
                        }
                    }
                    else
                    {
                        OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Warning, string.Format("PlayMessage: No Attachments in '{0}'", sSubject));
                        throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                                               OMClientAddin_Resources.ResourceManager.GetString("No Attachments"),
                                               "Error",
                                               null);
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // COM failures from the Outlook object model are logged and wrapped with level
                // "Exception", which the completion handlers do not show.
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "PlayMessage COM:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.Source);
                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                                       "COMException",
                                       "Exception",
                                       ex);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // An aborted thread returns null instead of reporting an error.
                return null;
            }
            catch (VoxException vEx)
            {
                // VoxExceptions raised above are caught here before the general handler, so they
                // keep their own level and message instead of being wrapped.
                throw vEx;
            }
            catch (Exception ex)
            {
                // Anything else, including the ArgumentException from TempVoxFileName, is logged
                // with its stack trace and wrapped with level "Exception".
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "PlayMessage:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                                       "Exception",
                                       "Exception",
                                       ex);
            }
            // Reached when the item is not a MailItem, no attachment qualifies, or cancellation
            // broke the loop.
            return null;
        }

        /// <summary>
        /// Sends a voice attachment and call details to the messaging server, which plays the
        /// message to a configured phone. On success the mail is marked as read. All failures
        /// surface as VoxException.
        /// </summary>
        internal static void ToMyPhone(OutlookBackgroundWorker arg_worker, Object arg_item)
        {
            // As in PlayMessage, this check is outside the try, so its exception is neither logged
            // nor wrapped.
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer))
            {
                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                       OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Msg"),
                                       "Error",
                                       null);
            }

            try
            {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "ToMyPhone: Start");
                if (IsVoiceMessage(arg_item) == false)
                {
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Warning, "ToMyPhone: Is no voice message\n");
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                           OMClientAddin_Resources.ResourceManager.GetString("Is no voice message"),
                                           "Error",
                                           null);
                }

        // Component names are fetched from the server only when the voice or gateway component is
        // missing and a configuration set is named. Otherwise the stored values are used as they
        // are.
        if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvVoiceComp) ||
            string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
        {
          if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet)) //Try to get from Deployment Setting
          {
            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, "ToMyPhone: Get ConfigurationSets for Connection to Messaging Server");
            try
            {
              // Returns every configuration set on the server, keyed by set name; each set maps
              // keys to component names.
              Dictionary<string, Dictionary<string, string>> configdict = foaming.GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
              if (configdict != null)
              {
                Dictionary<string, string> cfgset = null;
                // If the named set is not among them, the settings keep their current values and
                // the connection setup below runs with them.
                if (configdict.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out cfgset))
                {
                  string sCompName = null;
                  // Each of the three keys is copied into the shared global settings, and a
                  // missing key clears that setting to null. Once VoiceComp and VoiceGwComp are
                  // filled, later calls skip this fetch.
                  if (cfgset.TryGetValue("InfoComp", out sCompName))
                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sCompName;
                  else
                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                  if (cfgset.TryGetValue("VoiceComp", out sCompName))
                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sCompName;
                  else
                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                  if (cfgset.TryGetValue("VoiceGW", out sCompName))
                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sCompName;
                  else
                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                }
              }
            }
            catch (Exception e)
            {
              // Any failure of the fetch becomes level "Error" with no inner exception attached;
              // only the log keeps the original details.
              OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "ToMyPhone: Can't get ConfigurationSets for Connection to Messaging Server\n" + e.Message + "\n" + e.InnerException + "\n" + e.StackTrace + "\n" + e.Source);
              throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                     OMClientAddin_Resources.ResourceManager.GetString("No Connection to FMSRV"),
                                     "Error",
                                     null);
            }
          }
        }

        // Runs whether or not the fetch happened, using whatever component names the settings now
        // hold. foaming.VoiceConn, used for the connection further down, is only read after this
        // call succeeds.
        if (foaming.CreateFoamInitStrings(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort,
            OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp,
            OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp) == false)
        {
          OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "ToMyPhone: Can't get Connection to Messaging Server\n");
          throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                  OMClientAddin_Resources.ResourceManager.GetString("No Connection to FMSRV"),
                                 "Error",
                                 null);
        }
        // The voicebox address falls back to the general phone number. If both are empty, the
        // method stops with level "Error".
        string sVoxNumber = OMClientAddin_Globals.g_Settings.VoxNumber;
        if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber))
        {
          OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Warning, "ToMyPhone: No VoxNumber given\n");
          sVoxNumber = OMClientAddin_Globals.g_Settings.VoxPhoneNumber;
          if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxPhoneNumber))
          {
            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "ToMyPhone: No PhoneNumber given\n");
            throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                   OMClientAddin_Resources.ResourceManager.GetString("No Voicebox number given"),
                                   "Error",
                                   null);
          }
        }
        // The target phone also falls back to the general phone number, so with only that setting
        // filled both values are the same number.
        string sToMyPhoneTelNumber = OMClientAddin_Globals.g_Settings.VoxToMyPhone;
        if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxToMyPhone))
        {
          OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Warning, "ToMyPhone: No ToMyPhoneNumber given\n");
          sToMyPhoneTelNumber = OMClientAddin_Globals.g_Settings.VoxPhoneNumber;
          if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxPhoneNumber))
          {
            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "ToMyPhone: No PhoneNumber given\n");
            throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                   OMClientAddin_Resources.ResourceManager.GetString("No Phonenumber given"),
                                   "Error",
                                   null);
          }
        }
        // A cancellation request here returns before any attachment is saved or any data is sent.
        if ((arg_worker != null) && arg_worker.CancellationPending)
          return;
        // A non-MailItem leaves the method without sending anything and without an error.
        var item = arg_item as Outlook.MailItem;
        if (item != null)
        {
          DateTime sentOn = item.SentOn;
          string sCallerNumber = string.Empty;

          // The request names the function PlaySingleMessage and the components to use, then the
          // voicebox, target phone and send time of the mail.
          FoamWrapper.CsFoamDataUnit dataToSent = new FoamWrapper.CsFoamDataUnit(true);
          dataToSent.setString("MessageType", "MSXVoiceClient");
          dataToSent.setLong("MsgType", 2);
          dataToSent.setString("Function", "MSXClientCall");

          dataToSent.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp);
          dataToSent.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp);
          dataToSent.setString("ClientFunction", "PlaySingleMessage");
          dataToSent.setString("VoiceAddress", sVoxNumber);
          dataToSent.setString("PhoneNumber", sToMyPhoneTelNumber);
          // The caller number is always sent empty.
          dataToSent.setString("CallerNumber", sCallerNumber);
          // Caller number reporting is enabled only when the setting is exactly "Y"; "y" or "Yes"
          // turn it off.
          dataToSent.setBool("EnableCallerNumberReporting", OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting == "Y");
          // Only year through minute of SentOn are sent; seconds are left out.
          dataToSent.setLong("Year", sentOn.Year);
          dataToSent.setLong("Month", sentOn.Month);
          dataToSent.setLong("Day", sentOn.Day);
          dataToSent.setLong("Hour", sentOn.Hour);
          dataToSent.setLong("Minute", sentOn.Minute);

          string sTmpDir = TempVoxPath;
          string sDT = item.SentOn.ToString("u");
          sDT = sDT.Replace(":", "_");
          // Only the first attachment whose name contains "voicemessage" is embedded, and the loop
          // ends after it. If none matches, or cancellation breaks the loop, the request is still
          // sent without FileName and MessageFile.
          foreach (Outlook.Attachment attitem in item.Attachments)
          {
            if ((arg_worker != null) && arg_worker.CancellationPending)
              break;
            string sDispName = attitem.DisplayName;
            if (string.IsNullOrEmpty(sDispName))
              sDispName = attitem.FileName;
            if (sDispName.ToLower().Contains("voicemessage"))
            {
              string sTmpFileName = TempVoxFileName(sTmpDir, sDT, sDispName);
              OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, string.Format("ToMyPhone: save Attachment '{0}' as '{1}'", sDispName, sTmpFileName));
              if (File.Exists(sTmpFileName))
                File.Delete(sTmpFileName);
              attitem.SaveAsFile(sTmpFileName);
              if (File.Exists(sTmpFileName))
              {
                dataToSent.setString("FileName", sDispName);
                // The file bytes are copied into the request, and the temp copy is deleted right
                // after, so nothing from this path stays in the temp directory.
                dataToSent.setBin("MessageFile", File.ReadAllBytes(sTmpFileName), 0);
                File.Delete(sTmpFileName);
                break;
              }
              else
              {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, string.Format("ToMyPhone: save Attachment '{0}' as '{1}' failed", sDispName, sTmpFileName));
                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                       OMClientAddin_Resources.ResourceManager.GetString("Save Attachment failed"),
                                       "Error",
                                       null);
              }
            }
          }
          // The whole request, including the embedded audio bytes, is dumped at Verbose level.
          OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("ToMyPhone: Data to send is '{0}'", dataToSent.DumpBuf()));
          {
            OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Info, string.Format("ToMyPhone: Connect to '{0}' ...", foaming.VoiceConn));
            // The connection uses the string held in foaming.VoiceConn after CreateFoamInitStrings
            // succeeded. isOk reports whether the connection was established.
            var conn = new FoamWrapper.CsFoamConnection(foaming.VoiceConn);
            {
              if (conn.isOk())
              {
                var dataReceived = new FoamWrapper.CsFoamDataUnit();
                {
                  // A failed send disconnects first and then raises level "Error" with the error
                  // text from CsFec.
                  if (conn.sendData(ref dataToSent) == false)
                  {
                    conn.disconnectFromServer();
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, string.Format("ToMyPhone: send data failed {0}", FoamWrapper.CsFec.GetErrorString()));
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                           string.Format("send data failed {0}", FoamWrapper.CsFec.GetErrorString()),
                                           "Error",
                                           null);
                  }
                  OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, "ToMyPhone: sent data");
                  // Waits for the reply with a timeout of 20. A failed receive is raised as level
                  // "Warning", so the user sees no message box even though the call may not
                  // happen.
                  if (conn.receiveDataTimeout(ref dataReceived, 20) == false)
                  {
                    conn.disconnectFromServer();
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Warning, string.Format("ToMyPhone: receive data failed {0}", FoamWrapper.CsFec.GetErrorString()));
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                           string.Format("receive data failed {0}", FoamWrapper.CsFec.GetErrorString()),
                                           "Warning",
                                           null);
                  }
                  OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, string.Format("ToMyPhone: received data is '{0}'", dataReceived.DumpBuf()));
                  // Disconnects as soon as the reply is in, before it is evaluated, so the error
                  // throws below leave no open connection.
                  conn.disconnectFromServer();
                  int iFound = 0;
                  // The reply must carry 0 for PlaySingleMessage and then 0 for Status. Any other
                  // value, such as 3, becomes level "Error" with that number in the text. iFound
                  // is filled by getLong and is not checked here.
                  int iRes = dataReceived.getLong("PlaySingleMessage", 1, ref iFound);
                  bool bOK = true;
                  if (iRes != 0)
                  {
                    bOK = false;
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, string.Format("ToMyPhone: Received gateway play error: {0}", iRes));
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                           string.Format("Received gateway play error: {0}", iRes),
                                           "Error",
                                           null);
                  }
                  iRes = dataReceived.getLong("Status", 1, ref iFound);
                  if (iRes != 0)
                  {
                    bOK = false;
                    OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, string.Format("ToMyPhone: Received gateway status error: {0}", iRes));
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                           string.Format("Received gateway status error: {0}", iRes),
                                           "Error",
                                           null);
                  }
                  if (bOK)
                  {
                    // The mail is marked as read and saved only after both reply values were 0.
                    item.UnRead = false;
                    item.Save();
                  }
                }
              }
              else
              {
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, string.Format("ToMyPhone: Connection to '{0}' failed '{1}'", foaming.VoiceConn, FoamWrapper.CsFec.GetErrorString()));
                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                       string.Format("Connection to '{0}' failed '{1}'", foaming.VoiceConn, FoamWrapper.CsFec.GetErrorString()),
                                       "Error",
                                       null);
              }
            }
          }
        }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // COM failures, for example while reading the mail or saving an attachment, are
                // wrapped with level "Exception", which the completion handler does not show.
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "ToMyPhone COM:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.Source);
                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                       "COMException",
                                       "Exception",
                                       ex);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // An aborted thread ends the method quietly.
                return;
            }
            catch (VoxException vEx)
            {
                // VoxExceptions raised above, including the "Warning" from a failed receive, keep
                // their level because they are caught before the general handler.
                throw vEx;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its stack trace and wrapped with level
                // "Exception".
                OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "ToMyPhone:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                       "Exception",
                                       "Exception",
                                       ex);
            }
        }
        /// <summary>
        /// Empties the temp directory by deleting it with all its contents and creating it again.
        /// </summary>
        internal static void CleanupTempVox()
        {
            // The TempVoxPath getter creates the directory before Delete runs, so a missing
            // directory does not make Delete fail. The recursive delete also removes files that
            // PlayMessage handed to a player, and any exception from it reaches the caller.
            Directory.Delete(Voxing.TempVoxPath, true);
            Directory.CreateDirectory(Voxing.TempVoxPath);
        }
        #endregion

    }
}
