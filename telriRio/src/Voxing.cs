/*
 * Plays a voice-message mail item in one of two ways: PlayMessage saves its voice attachment to a
 * temporary folder and opens it with the associated program, and ToMyPhone sends the attachment to
 * a messaging server that plays it on a configured phone. Play and ToMyPhone ask both background
 * workers to cancel and start their own worker only when it is idle. That worker's DoWork calls
 * the static method of the same name. Failures travel as VoxException into e.Error, and the
 * completed handlers show a message box only for level Error. ToMyPhone may rewrite global
 * settings from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;  
using System.ComponentModel;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.IO;

using NSpring.Logging;

using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace BrareMex.Client.OutlookAddin
{
    // class for handle Voice Messages 
    // 
    // One can play a Voice message in default audio player, or
    // send a Voice Message to my phone

    internal class Voxing
    {
        /// <summary>
        /// Runs PlayMessage off the calling thread; one instance is created and reused, so a Play
        /// while it is still busy does not start a second run.
        /// </summary>
        OutlookBackgroundWorker m_bwPlayVox;
        /// <summary>
        /// Runs the static ToMyPhone off the calling thread, with the same single-run rule as
        /// m_bwPlayVox.
        /// </summary>
        OutlookBackgroundWorker m_bwToMyPhoneVox;

        internal Voxing()
        {
            // Worker Thread for PlayVox
            m_bwPlayVox = new OutlookBackgroundWorker();
            // Play and ToMyPhone call CancelAsync on this worker, and PlayMessage polls its
            // CancellationPending between steps.
            m_bwPlayVox.WorkerSupportsCancellation = true;
            // The completed handler turns a VoxException of level Error into a message box; the
            // DoWork handler does the actual work.
            m_bwPlayVox.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwPlayVox_RunWorkerCompleted);
            m_bwPlayVox.DoWork += new DoWorkEventHandler(bwPlayVox_DoWork);

            // Worker Thread for ToMyPhoneVox
            m_bwToMyPhoneVox = new OutlookBackgroundWorker();
            // Cancellation on this worker is polled by the static ToMyPhone before it reads the
            // item and inside the attachment loop.
            m_bwToMyPhoneVox.WorkerSupportsCancellation = true;
            m_bwToMyPhoneVox.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwToMyPhoneVox_RunWorkerCompleted);
            m_bwToMyPhoneVox.DoWork += new DoWorkEventHandler(bwToMyPhoneVox_DoWork);
        }



        //
        // external called functions
        //
        internal void Play(object item)
        {
            // A null item returns at once and leaves any running worker untouched.
            if (item == null) return;

            // Both workers are told to cancel so only one action runs at a time. CancelAsync only
            // sets a flag, so a running worker stays busy until its method notices it, and the
            // IsBusy test then skips the new item. Example: pressing Play while ToMyPhone runs
            // cancels ToMyPhone and starts playback; pressing Play twice quickly cancels the first
            // playback and starts nothing.
            m_bwPlayVox.CancelAsync();
            m_bwToMyPhoneVox.CancelAsync();
            
            // Start the BackgroundWorker.
            if (!m_bwPlayVox.IsBusy)
                m_bwPlayVox.RunWorkerAsync(item);
        }

        internal void ToMyPhone(object item)
        {
            // Null items are ignored, as in Play.
            if (item == null) return;

            // Same cancel-then-start-if-idle order as Play, with the two workers' roles swapped; a
            // request made while this worker is still busy only cancels it.
            m_bwPlayVox.CancelAsync();
            m_bwToMyPhoneVox.CancelAsync();

            // Start the BackgroundWorker.
            if (!m_bwToMyPhoneVox.IsBusy)
                m_bwToMyPhoneVox.RunWorkerAsync(item);
        }



        //
        // Background Thread for ToMyPhone
        //
        void bwToMyPhoneVox_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the argument is the item passed to RunWorkerAsync.
            if (e.Argument == null) return;

            try
            {
                // The sender is handed through so the static method can poll CancellationPending;
                // any exception it throws leaves DoWork and reaches the completed handler as
                // e.Error.
                ToMyPhone(sender as OutlookBackgroundWorker, e.Argument);
                e.Result = 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Background Thread for ToMyPhone Completed
        //
        void bwToMyPhoneVox_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run produces no message.
            if (e.Cancelled == true) return;

            if (e.Error != null)
            {
                // Only VoxException is reported; any other error type is dropped without a
                // message.
                if (e.Error is VoxException)
                {
                    VoxException vex = e.Error as VoxException;

                    if (vex.Data != null)
                    {
                        // The level string stored by the VoxException constructor picks the
                        // reaction; a missing key gives null, which matches no case.
                        switch (vex.Data["ErrorLevel"] as string)
                        {
                            // Warnings are not shown to the user.
                            case "Warning":
                                break;

                            case "Error":
                                // Message text and caption come from the Data entries, not from
                                // Exception.Message, so the function name becomes the box title.
                                System.Windows.Forms.MessageBox.Show(vex.Data["Message"] as string, vex.Data["Function"] as string, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                break;

                            // Level Exception marks a wrapped COM or other unexpected error; the
                            // static methods have already logged it, and nothing is shown here.
                            case "Exception":
                                break;
                        }
                    }
                }
            }
        }






        //
        // Background Thread for PlayMessage
        //
        void bwPlayVox_DoWork(object sender, DoWorkEventArgs e)
        {
            // Mirrors bwToMyPhoneVox_DoWork without the try block; an exception still ends up in
            // e.Error.
            if (e.Argument == null) return;

            // The returned file path is discarded, because the static method has already started
            // playback.
            PlayMessage(sender as OutlookBackgroundWorker, e.Argument);
            e.Result = 0;
        }


        // Background Thread for PlayMessage Completed
        //
        void bwPlayVox_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Same reporting rules as bwToMyPhoneVox_RunWorkerCompleted: cancelled runs, errors
            // other than VoxException and levels other than Error show nothing.
            if (e.Cancelled == true) return;

            if (e.Error != null)
            {
                if (e.Error is VoxException)
                {
                    VoxException vex = e.Error as VoxException;

                    if (vex.Data != null)
                    {
                        switch (vex.Data["ErrorLevel"] as string)
                        {
                            case "Warning":
                                break;

                            case "Error":
                                System.Windows.Forms.MessageBox.Show(vex.Data["Message"] as string, vex.Data["Function"] as string, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                break;

                            case "Exception":
                                break;
                        }
                    }
                }
            }
        }

        //
        // support functions
        //

        //
        //  get Temp Vox Path
        //
        internal static string TempVoxPath
        {
            get
            {
                // Builds MyWorkPath\Clientoutl\tempvox and creates each level on every read;
                // CreateDirectory does nothing for folders that already exist, so repeated reads
                // are harmless but touch the file system each time.
                string stmpdir = OMClientAddin_Globals.MyWorkPath;

                Directory.CreateDirectory(stmpdir);

                stmpdir += "\\" + "Clientoutl";
                Directory.CreateDirectory(stmpdir);

                stmpdir += "\\" + "tempvox";
                Directory.CreateDirectory(stmpdir);

                // Returned without a trailing backslash, so callers add one before the file name.
                return stmpdir;
            }
        }

        // Check Item for FMSRV Voice Message
        //
        internal static bool IsVoiceMessage(object arg_item)
        {
            // Without a configured server name no item counts as a voice message.
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer)) return false;

            // Null items are not voice messages.
            if (arg_item == null) return false;

            // Only Outlook mail items are examined, and anything else falls through to the false
            // result at the end. The checks run in order and the first hit wins: header field,
            // message class, sender address type, then attachment names.
            if (arg_item is Microsoft.Office.Interop.Outlook.MailItem)
            {
                Outlook.MailItem oitem = arg_item as Outlook.MailItem;

                // Check for priroza xheader for called voicemail messages
                try
                {
                    // Reads a string property by its MAPI tag and treats the value as header text
                    // to split into lines; items without it throw, and the catch below absorbs
                    // that.
                    object oheader = oitem.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E");

                    if (oheader is string)
                    {
                        // Splitting on both CR and LF leaves empty entries between them, which
                        // never match the prefix test.
                        string[] headerlines = (oheader as string).Split(new char[] { '\r', '\n' });
                        foreach (string sheaderline in headerlines)
                        {
                            // Case-insensitive prefix test for the header name.
                            if (sheaderline.ToLower().StartsWith("X-Priroza-Information".ToLower()))
                            {
                                // The comma split keeps spaces, so only a field that is exactly
                                // VOX in any case matches. Example: 'X-Priroza-Information:
                                // a,b,c,VOX' splits into four fields and the fourth matches, while
                                // ' VOX' with a leading space would not.
                                string[] prirozaheader = sheaderline.Split(new char[] { ',' });
                                foreach (string prirozaitem in prirozaheader)
                                {
                                    if (prirozaitem.ToUpper().CompareTo("VOX") == 0)
                                    {
                                        // found a voice message
                                        if (OMClientAddin_Globals.g_log != null) OMClientAddin_Globals.g_log.Log(Level.Debug, "X-Priroza-Information VOX found");
                                        return true;
                                    }
                                }
                                // Only the first header line with this name is examined, whether
                                // or not it held VOX.
                                break;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    // can happen at copiers, etc.
                }

                // Check for voicemail 
                string sm_class = oitem.MessageClass;
                string s_subject = oitem.Subject;
                // The message class must equal IPM.NOTE.FFVOICE after upper-casing, so a longer
                // class that merely starts with it does not count.
                if (!string.IsNullOrEmpty(sm_class) && (sm_class.ToUpper().CompareTo("IPM.NOTE.FFVOICE") == 0))
                {
                    if (OMClientAddin_Globals.g_log != null) OMClientAddin_Globals.g_log.Log(Level.Debug, "IPM.NOTE.FFVOICE found");

                    return true;
                }

                // fax or voice messges (by sender email type) 
                string ss_sendertype = oitem.SenderEmailType;
                // Sender address type VOX, compared case-insensitively, is the third marker.
                if (!string.IsNullOrEmpty(ss_sendertype) )
                {
                    if (ss_sendertype.ToUpper().CompareTo("VOX") == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null) OMClientAddin_Globals.g_log.Log(Level.Debug, "SenderType VOX found");
                        return true;
                    }
                }

                // Check for Mp3 Attachment Header
                foreach (Outlook.Attachment oatt in oitem.Attachments)
                {
                    // Attachment names are compared whole and case-insensitively:
                    // 'voicemessage.MP3' matches, 'VoiceMessage1.mp3' does not.
                    if (string.Compare(oatt.FileName, "VoiceMessage.mp3", true) == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null) OMClientAddin_Globals.g_log.Log(Level.Debug, "Attachment VoiceMessage.mp3 found");
                        return true;
                    }
                    if (string.Compare(oatt.FileName, "VoiceMessage.wav", true) == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null) OMClientAddin_Globals.g_log.Log(Level.Debug, "Attachment VoiceMessage.wav found");
                        return true;
                    }
                }
            }

            // Reached for non-mail items and for mail items with none of the markers.
            if (OMClientAddin_Globals.g_log != null) OMClientAddin_Globals.g_log.Log(Level.Debug, "Not a VoiceMessage");
            return false;
        }

        //
        // Play Message locally
        //
        internal static string PlayMessage(OutlookBackgroundWorker arg_worker, object arg_item)
        {
            // Checked before the try block, so this Error-level VoxException reaches the caller
            // directly rather than through the catch chain.
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer)) throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Msg"), "Error", null);

            try
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, "PlayMessage: Start");

                // A non-voice item raises an Error-level VoxException, which the completed handler
                // shows to the user.
                if (!IsVoiceMessage(arg_item)) 
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "PlayMessage: Is no voice message\n");
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"), OMClientAddin_Resources.ResourceManager.GetString("Is no voice message"), "Error", null);
                }
                
                
                // Cancellation before any file work returns null, and no file is written.
                if ((arg_worker != null) && (arg_worker.CancellationPending == true)) return null;

                // IsVoiceMessage only returns true for mail items, so this test holds for every
                // item that got this far.
                if (arg_item is Microsoft.Office.Interop.Outlook.MailItem)
                {
                    Outlook.MailItem oitem = arg_item as Outlook.MailItem;

                    string ssubject = oitem.Subject;
                    
                    if (oitem.Attachments != null)
                    {
                        // Reading TempVoxPath also creates the folder chain.
                        string savepath = TempVoxPath;

                        // The 'u' pattern gives yyyy-MM-dd HH:mm:ssZ and formats the value as it
                        // is, without converting it to UTC; colons are not allowed in Windows file
                        // names, so they become underscores, giving a prefix like yyyy-MM-dd
                        // HH_mm_ssZ.
                        string sdate = oitem.SentOn.ToString("u");
                        sdate = sdate.Replace(":", "_");

                        // Check for voicemail message attachments
                        foreach (Outlook.Attachment oatt in oitem.Attachments)
                        {
                            // Cancellation stops the search, and the method then returns null.
                            if ((arg_worker != null) && (arg_worker.CancellationPending == true)) break;

                            string sdispname = oatt.DisplayName;
                            // DisplayName is preferred, and FileName is the fallback when it is
                            // empty.
                            if (string.IsNullOrEmpty(sdispname)) sdispname = oatt.FileName;
                            // Any attachment whose name contains voicemessage in any case is a
                            // candidate; the first one that is an audio file is played and the
                            // rest are ignored.
                            if (sdispname.ToLower().Contains("voicemessage"))
                            {
                                // Strips any directory part so the name can be appended to the
                                // temp folder.
                                sdispname = Path.GetFileName(sdispname);
                                // Non-audio candidates are skipped with a warning instead of
                                // failing the whole call.
                                if (!IsAudioFile(sdispname))
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Warning, String.Format("PlayMessage: Attachment '{0}' is no audio file", sdispname));
                                    continue;
                                }

                                // save as temp file
                                // Important: Outlook does not support overwriting, so it throws an expection if the file already exists!
                                string sfullfilename = savepath;
                                // Example: prefix yyyy-MM-dd HH_mm_ssZ and name VoiceMessage.mp3
                                // give tempvox\yyyy-MM-dd HH_mm_ssZVoiceMessage.mp3, so playing
                                // the same message again targets the same path, which the delete
                                // below clears first.
                                sfullfilename = sfullfilename + "\\" + sdate + sdispname;
                                OMClientAddin_Globals.g_log.Log(Level.Debug, String.Format("PlayMessage: save Attachment '{0}' as '{1}'", sdispname, sfullfilename));

                                if (System.IO.File.Exists(sfullfilename))
                                {
                                    File.Delete(sfullfilename);
                                }

                                // COM failures while saving land in the COMException handler and
                                // become a level Exception error, which is not shown.
                                oatt.SaveAsFile(sfullfilename);

                                // might have no access rights, cause exception if file does not exist
                                if (System.IO.File.Exists(sfullfilename))
                                {
                                    // Opens the file with the program the shell associates with
                                    // its extension and returns without waiting, so the file stays
                                    // in the temp folder until CleanupTempVox runs.
                                    Process.Start(sfullfilename);
                                    return sfullfilename;
                                }

                                // The save returned but no file is there, which is reported as an
                                // Error-level VoxException.
                                OMClientAddin_Globals.g_log.Log(Level.Exception, String.Format("PlayMessage: save Attachment '{0}' as '{1}' failed", sdispname, sfullfilename));
                                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"), OMClientAddin_Resources.ResourceManager.GetString("Save Attachment failed"), "Error", null);
                            }
                        }
                    }
                    else
                    {
                        // log exception
                        OMClientAddin_Globals.g_log.Log(Level.Warning, String.Format("PlayMessage: No Attachments in '{0}'", ssubject));
                        // A null Attachments collection gives an Error-level VoxException; an item
                        // with attachments but no playable one instead falls through to return
                        // null.
                        throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"), OMClientAddin_Resources.ResourceManager.GetString("No Attachments"), "Error", null);
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException comex)
            {
                // COM errors are logged and wrapped with level Exception, so the user sees no
                // message box.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "PlayMessage COM:\n" + comex.Message + "\n" + comex.InnerException + "\n" + comex.Source);

                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"), "COMException", "Exception", comex);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // ignore
            }
            catch (VoxException vox_ex)
            {
                // VoxExceptions raised above are passed on unchanged; without this clause the
                // general handler below would wrap them again as level Exception and hide them
                // from the user.
                throw vox_ex;
            }
            catch (Exception ex)
            {
                // Anything else is logged with its stack trace and wrapped with level Exception,
                // as COM errors are.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "PlayMessage:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);

                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"), "Exception", "Exception", ex);
            }
            // Null means nothing was started: cancellation, no playable audio attachment, or a
            // swallowed ThreadAbortException.
            return null;
        }


        // Play Message at remote phone
        internal static void ToMyPhone(OutlookBackgroundWorker arg_worker, object arg_item)
        {
            // Same up-front server check as PlayMessage, thrown outside the try block.
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer)) throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Msg"), "Error", null);

            try
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, "ToMyPhone: Start");

                // A non-voice item stops here, before any setting is touched or the server is
                // contacted.
                if (!IsVoiceMessage(arg_item))
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "ToMyPhone: Is no voice message\n");
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), OMClientAddin_Resources.ResourceManager.GetString("Is no voice message"), "Error", null);
                }

                // retrieve config sets 
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvVoiceComp) || string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
                {
                    // only if no voice component set
                    if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
                    {
                        // only if set
                        OMClientAddin_Globals.g_log.Log(Level.Verbose, "ToMyPhone: Get ConfigurationSets for Connection to Messaging Server");
                        // Config sets are fetched only while the voice component or the gateway
                        // component is missing and a set name is configured; once both are stored
                        // in the settings, later calls skip this server round trip.
                        try
                        {
                            // The result maps each set name to its key/value pairs; a null result
                            // leaves the settings as they were.
                            Dictionary<string, Dictionary<string, string>> dcfgsets = foaming.GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
                            if (dcfgsets != null)
                            {
                                Dictionary<string, string> cfgset = null;
                                // If the configured set name is absent, the settings also stay
                                // unchanged and the values already stored are used for the
                                // connection.
                                if (dcfgsets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out cfgset))
                                {
                                    string scompname;
                                    // Each of InfoComp, VoiceComp and VoiceGW is copied into the
                                    // global settings, or cleared to null when the set lacks it; a
                                    // set without VoiceGW leaves FmsrvVoiceGwComp null, so the
                                    // next call fetches again.
                                    if (cfgset.TryGetValue("InfoComp", out scompname))
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvInfoComp = scompname;
                                    }
                                    else
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                                    }

                                    if (cfgset.TryGetValue("VoiceComp", out scompname))
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = scompname;
                                    }
                                    else
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                                    }

                                    if (cfgset.TryGetValue("VoiceGW", out scompname))
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = scompname;
                                    }
                                    else
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Any failure while fetching is logged and reported to the user as a
                            // missing connection; the original exception is not attached as inner
                            // exception.
                            OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone: Can't get ConfigurationSets for Connection to Messaging Server\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                            throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), OMClientAddin_Resources.ResourceManager.GetString("No Connection to FMSRV"), "Error", null);
                        }
                    }
                }

                // Get Connection 
                if (!foaming.CreateFoamInitStrings(OMClientAddin_Globals.g_Settings.FmsrvServer,
                                                     OMClientAddin_Globals.g_Settings.FmsrvPort,
                                                     OMClientAddin_Globals.g_Settings.FmsrvInfoComp,
                                                     OMClientAddin_Globals.g_Settings.FmsrvVoiceComp,
                                                     OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
                {
                    // A false result from CreateFoamInitStrings is reported the same way as a
                    // failed config fetch.
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone: Can't get Connection to Messaging Server\n");
                    throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), OMClientAddin_Resources.ResourceManager.GetString("No Connection to FMSRV"), "Error", null);
                }

                // get my voicebox (always send own Voicebox number)        
                string s_to = OMClientAddin_Globals.g_Settings.VoxNumber;
                // The voicebox address falls back to VoxPhoneNumber, and the call fails only when
                // both are empty.
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber))
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "ToMyPhone: No VoxNumber given\n");
                    s_to = OMClientAddin_Globals.g_Settings.VoxPhoneNumber;
                    if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxPhoneNumber))
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone: No PhoneNumber given\n");
                        throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), OMClientAddin_Resources.ResourceManager.GetString("No Voicebox number given"), "Error", null);
                    }
                }

                // get my phone
                string s_play = OMClientAddin_Globals.g_Settings.VoxToMyPhone;
                // The phone to ring follows the same fallback. Example: with only VoxPhoneNumber
                // set, it serves both as voicebox address and as the phone to call.
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxToMyPhone))
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "ToMyPhone: No ToMyPhoneNumber given\n");
                    s_play = OMClientAddin_Globals.g_Settings.VoxPhoneNumber;
                    if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxPhoneNumber))
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone: No PhoneNumber given\n");
                        throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), OMClientAddin_Resources.ResourceManager.GetString("No Phonenumber given"), "Error", null);
                    }
                }

                // Last cancellation check before the item is read; after this only the attachment
                // loop checks again.
                if ((arg_worker != null) && (arg_worker.CancellationPending == true)) return;

                // As in PlayMessage, every item that passed IsVoiceMessage is a mail item.
                if (arg_item is Microsoft.Office.Interop.Outlook.MailItem)
                {
                    Outlook.MailItem oitem = arg_item as Outlook.MailItem;

                    // get voicebox date
                    DateTime vtime = oitem.SentOn;

                    // get CallerInfo from xheader
                    string scallerinfo = string.Empty;
                    // The caller number is optional; any failure reading the header leaves it
                    // empty and the call goes on.
                    try
                    {
                        object oheader = oitem.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E");

                        if (oheader is string)
                        {
                            string[] headerlines = (oheader as string).Split(new char[] { '\r', '\n' });
                            foreach (string sheaderline in headerlines)
                            {
                                if (sheaderline.ToLower().StartsWith("X-Priroza-Information".ToLower()))
                                {
                                    string[] prirozaheader = sheaderline.Split(new char[] { ',' });
                                    // Unlike IsVoiceMessage, VOX must be the fourth comma field,
                                    // and the third field is taken as the caller number. Example:
                                    // 'X-Priroza-Information: a,b,c,VOX' yields caller number c,
                                    // while 'X-Priroza-Information: VOX' has too few fields and
                                    // yields none.
                                    if ((prirozaheader.Length > 3) && !string.IsNullOrWhiteSpace(prirozaheader[3]))
                                    {
                                        if (prirozaheader[3].ToUpper().CompareTo("VOX") == 0)
                                        {
                                            // found a voice message
                                            if (OMClientAddin_Globals.g_log != null)
                                            {
                                                OMClientAddin_Globals.g_log.Log(Level.Debug, "X-Priroza-Information VOX found");

                                                // The caller number is read inside the g_log null
                                                // check, so it is only picked up while logging is
                                                // set up.
                                                if (!string.IsNullOrWhiteSpace(prirozaheader[2]))
                                                {
                                                    OMClientAddin_Globals.g_log.Log(Level.Debug, "X-Priroza-Information CallerNumber found");

                                                    // found caller number
                                                    scallerinfo = prirozaheader[2];
                                                }
                                            }
                                        }
                                    }
                                    // Only the first header line with this name is used.
                                    break;
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // can happen at copiers, etc.
                    }

                    // convert Office data to Foam client data

                    // send voicebox method
                    foam_cswrapper.CsFoamDataUnit fdu_client = new foam_cswrapper.CsFoamDataUnit(true);

                    // Builds the request data unit: fixed routing fields first, then the
                    // components, addresses, caller number, reporting flag and the message time.
                    fdu_client.setString("MessageType", "MSXVoiceClient");
                    fdu_client.setLong("MsgType", 2);
                    fdu_client.setString("Function", "MSXClientCall");
                    fdu_client.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp);
                    fdu_client.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp);
                    fdu_client.setString("ClientFunction", "PlaySingleMessage");
                    // VoiceAddress is the voicebox resolved above, and PhoneNumber is the phone to
                    // ring.
                    fdu_client.setString("VoiceAddress", s_to);
                    fdu_client.setString("PhoneNumber", s_play);
                    fdu_client.setString("CallerNumber", scallerinfo);
                    // Reporting is enabled only when the setting is exactly Y; y or Yes turn it
                    // off.
                    fdu_client.setBool("EnableCallerNumberReporting", OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting == "Y");
                    // The send time goes out as separate fields down to the minute, and seconds
                    // are not sent.
                    fdu_client.setLong("Year", vtime.Year);
                    fdu_client.setLong("Month", vtime.Month);
                    fdu_client.setLong("Day", vtime.Day);
                    fdu_client.setLong("Hour", vtime.Hour);
                    fdu_client.setLong("Minute", vtime.Minute);

                    // The temporary copy uses the same folder and timestamp prefix as PlayMessage.
                    string savepath = TempVoxPath;

                    // every voicebox has a unique timestamp 
                    string s_date = oitem.SentOn.ToString("u");
                    s_date = s_date.Replace(":", "_");

                    // save all email attachments which are voice files besides the message
                    foreach (Outlook.Attachment oatt in oitem.Attachments)
                    {
                        if ((arg_worker != null) && (arg_worker.CancellationPending == true)) break;

                        // get mp3 file name
                        string sdispname = oatt.DisplayName;

                        if (string.IsNullOrEmpty(sdispname)) sdispname = oatt.FileName;
                        // The first attachment whose name contains voicemessage is sent; unlike
                        // PlayMessage there is no audio-type check here.
                        if (sdispname.ToLower().Contains("voicemessage"))
                        {
                            sdispname = Path.GetFileName(sdispname);
                            // save as temp file
                            // Important: Outlook does not support overwriting, so it throws an expection if the file already exists!
                            string sfullfilename = savepath;
                            sfullfilename = sfullfilename + "\\" + s_date + sdispname;
                            OMClientAddin_Globals.g_log.Log(Level.Debug, String.Format("ToMyPhone: save Attachment '{0}' as '{1}'", sdispname, sfullfilename));

                            // Removes a copy left by an earlier run of the same message so the
                            // save can succeed.
                            if (System.IO.File.Exists(sfullfilename))
                            {
                                File.Delete(sfullfilename);
                            }

                            // Outlook does not provide overwrite, so maybe an exception will be thrown  
                            oatt.SaveAsFile(sfullfilename);

                            // might have no access rights, cause exception if file does not exist
                            if (System.IO.File.Exists(sfullfilename))
                            {
                                // The short name and the whole file, read into memory, go into the
                                // request.
                                fdu_client.setString("FileName", sdispname);
                                fdu_client.setBin("MessageFile", System.IO.File.ReadAllBytes(sfullfilename), 0);

                                // clean up temp file
                                System.IO.File.Delete(sfullfilename);
                                // The temp copy is deleted right after reading, and the loop stops
                                // at the first saved attachment.
                                break;
                            }

                            // The save returned without a file, which gives an Error-level
                            // VoxException.
                            OMClientAddin_Globals.g_log.Log(Level.Exception, String.Format("ToMyPhone: save Attachment '{0}' as '{1}' failed", sdispname, sfullfilename));
                            throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), OMClientAddin_Resources.ResourceManager.GetString("Save Attachment failed"), "Error", null);
                        }
                    }

                    // If no attachment matched, the request still goes out without FileName and
                    // MessageFile.
                    OMClientAddin_Globals.g_log.Log(Level.Verbose, String.Format("ToMyPhone: Data to send is '{0}'", fdu_client.DumpBuf()));


                    // open a client connect stub in default mode (i.e. bidirectional in non-blocking mode)
                    OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("ToMyPhone: Connect to '{0}' ...", foaming.VoiceConn));
                    // Connects to the address held in foaming.VoiceConn, read after
                    // CreateFoamInitStrings has succeeded above.
                    foam_cswrapper.CsFoamConnection connvoice = new foam_cswrapper.CsFoamConnection(foaming.VoiceConn);
                    // A failed connection is reported to the user with the wrapper's last error
                    // string.
                    if (connvoice.isOk())
                    {
                        foam_cswrapper.CsFoamDataUnit fdu_recv = new foam_cswrapper.CsFoamDataUnit();

                        // send the client function request
                        if (!connvoice.sendData(ref fdu_client))
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, String.Format("ToMyPhone: send data failed {0}", foam_cswrapper.CsFec.GetErrorString()));
                            connvoice.disconnectFromServer();
                            // The connection is closed before throwing, and the error text carries
                            // the wrapper's error string.
                            throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), String.Format("send data failed {0}", foam_cswrapper.CsFec.GetErrorString()), "Error", null);
                        }
                        OMClientAddin_Globals.g_log.Log(Level.Verbose, "ToMyPhone: sent data");

                        //Receive the reply, disconnect from the server and exit.
                        connvoice.receiveDataTimeout(ref fdu_recv, 20);
                        // The connection is closed whatever arrived. An empty reply skips both
                        // status checks below, so nothing is reported and the item stays unread.
                        connvoice.disconnectFromServer();

                        // evaluate connection status
                        int i_found = 0;

                        // evaluate connection status
                        if (fdu_recv.isData())
                        {
                            // A nonzero PlaySingleMessage value becomes an Error-level
                            // VoxException with that number in its text.
                            int i_connstatus = fdu_recv.getLong("PlaySingleMessage", 1, ref i_found);
                            bool fwecanmark = true;
                            if (i_connstatus != 0)
                            {
                                fwecanmark = false;
                                OMClientAddin_Globals.g_log.Log(Level.Exception, String.Format("ToMyPhone: Received gateway play error: {0}", i_connstatus));
                                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), String.Format("Received gateway play error: {0}", i_connstatus), "Error", null);
                            }

                            // The Status field must also be zero.
                            i_connstatus = fdu_recv.getLong("Status", 1, ref i_found);
                            if (i_connstatus != 0)
                            {
                                fwecanmark = false;
                                OMClientAddin_Globals.g_log.Log(Level.Exception, String.Format("ToMyPhone: Received gateway status error: {0}", i_connstatus));
                                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), String.Format("Received gateway status error: {0}", i_connstatus), "Error", null);
                            }

                            // mark as read
                            if (fwecanmark)
                            {
                                // The item is marked read and saved back only after both checks
                                // pass.
                                oitem.UnRead = false;
                                oitem.Save();
                            }
                        }
                    }
                    else
                    {
                        // The message names the target address, so the user can see which
                        // connection failed.
                        OMClientAddin_Globals.g_log.Log(Level.Exception, String.Format("ToMyPhone: Connection to '{0}' failed '{1}'", foaming.VoiceConn, foam_cswrapper.CsFec.GetErrorString()));
                        throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), String.Format("Connection to '{0}' failed '{1}'", foaming.VoiceConn, foam_cswrapper.CsFec.GetErrorString()), "Error", null);
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException comex)
            {
                // COM and other errors are wrapped with level Exception as in PlayMessage and are
                // not shown.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone COM:\n" + comex.Message + "\n" + comex.InnerException + "\n" + comex.Source);

                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), "COMException", "Exception", comex);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // ignore
            }
            catch (VoxException vox_ex)
            {
                // Passes VoxExceptions on unchanged so the catch below does not wrap them again.
                throw vox_ex;
            }
            catch (Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);

                throw new VoxException(OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"), "Exception", "Exception", ex);
            }
        }


        // Check file extension for an audio file
        private static bool IsAudioFile(string arg_sFileName)
        {
            // GetExtension keeps the dot, as in .mp3; a name without an extension is not audio.
            string sext = Path.GetExtension(arg_sFileName);
            if (string.IsNullOrEmpty(sext)) return false;
            // mp3 and wav are accepted without a registry lookup.
            if ((string.Compare(sext, ".mp3", true) == 0) || (string.Compare(sext, ".wav", true) == 0)) return true;

            // Other extensions are looked up under HKEY_CLASSES_ROOT, and the using block closes
            // the key. Example: an extension whose key has PerceivedType audio in any case counts
            // as audio; no key or another type does not.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sext))
            {
                if (key == null) return false;
                return string.Compare(key.GetValue("PerceivedType") as string, "audio", true) == 0;
            }
        }

        //  clean up Temp Vox Path
        internal static void CleanupTempVox()
        {
            // Any failure, such as a file that cannot be deleted, is ignored, so some files may
            // stay behind.
            try
            {
                // Deletes the folder tree with everything in it, then recreates it; TempVoxPath
                // rebuilds the chain on each read, so the delete always starts from an existing
                // folder.
                Directory.Delete(TempVoxPath, true);
                Directory.CreateDirectory(TempVoxPath);
            }
            catch 
            {
            }
        }
    }
}
