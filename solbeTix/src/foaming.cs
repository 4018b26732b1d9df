/*
 * Resolves messaging-server endpoints through the foam wrapper and uses them to read and write a
 * user's voice, fax and SMS settings, to list cover pages and letterheads, and to list voice
 * project and language folders through the snfs wrapper. CreateFoamInitStrings is the common first
 * step: it asks the control server for its registration list and stores the host and port of the
 * configuration, UID, SNFS, info, voice and voice-gateway components in static fields. InfoConn
 * and VoiceConn turn those fields into connection strings. GetUserInfo, SetUserInfo and
 * GetMsxCoverPages may first call GetFmsrvCfgSets to learn component names from a configuration
 * set, then talk to the info or voice server and copy values into or out of
 * OMClientAddin_Globals.g_Settings. Requests and replies are CsFoamDataUnit key/value units sent
 * over CsFoamConnection; most failures are logged when a logger exists and reported as false or
 * null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Collections.Specialized;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools;
using System.IO;

using System.Security.Cryptography;

using snfs_cswrapper;
using foam_cswrapper;
using Microsoft.CSharp;
using System.Diagnostics;
using Microsoft.Win32;
using NSpring.Logging;
using System.Configuration;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace BrareMex.Client.OutlookAddin
{
    /// <summary>
    /// Every member is static, so all callers share one set of resolved endpoints and no instance
    /// is ever needed to use these methods.
    /// </summary>
    public class foaming
    {
        /* definitions for the comptab table */
        private const string FMS_COMPTAB_NAME       = "comptab";
        private const string FMS_CFG_DEFAULT        = "default";
        private const string FMS_CTRL_FMTLIST       = "FormatList";
        private const string FMS_CTRL_ADDRTYPE      = "AddrType";
        private const string FMS_CTRL_FMTS          = "Formats";

        /* definitions for the directory table */
        private const string FMS_DIRTAB_NAME        = "DirTab";
        private const string FMS_DIRTAB_COMP        = "Computer";
        private const string FMS_DIRTAB_PATH        = "BasePath";

        /* definitions for config file operatintgs */
        private const string FMS_CTRL_REC_CFG       = "RecCfg";
        private const string FMS_CTRL_SEND_CFG      = "SendCfg";

        private const string FMS_CMPLST             = "ComponentList";
        private const string FMS_CMPLST_NAME        = "Name";
        private const string FMS_CMPLST_EXE         = "Executable";
        private const string FMS_CMPLST_PAR         = "Parameters";
        private const string FMS_CMPLST_HOST        = "Host";
        private const string FMS_CMPLST_RUN         = "Run";
        private const string FMS_CMPLST_STOP_DELAY  = "StopDelay";
        private const string FMS_CMPLST_ERR_NUM     = "ErrNum";
        private const string FMS_CMPLST_ERR_TIME    = "ErrTime";
        private const string FMS_CMPLST_CFG_COMPTYPE= "CfgCompType";

        private const string FMS_LOGDIR             = "log";
        private const string FMS_CFGDIR             = "cfg";
        private const string FMS_WORKDIR            = "work";
        private const string FMS_INDIR              = "in";
        private const string FMS_OUTDIR             = "out";
        private const string FMS_DUMPDIR            = "dump";

        private const string FMS_CFG_EXTENSION      = ".cfg";
        private const string FMS_CFG_LOCKEXT        = ".lck";
        private const string FMS_CFG_UID            = "uid.uid";

        private const string FMS_JOBFILE_EXT        = ".fmj";

        /// <summary>
        /// Keys of the control-server exchange: MsgType names the request, Result is the status
        /// code in the reply where non-zero means failure, and ErrText carries the text that is
        /// logged when Result is non-zero.
        /// </summary>
        private const string FMS_MSG_TYPE           = "MsgType";
        private const string FMS_MSG_RESULT         = "Result";
        private const string FMS_MSG_ERRTEXT        = "ErrText";

        /// <summary>
        /// Passed unchanged as the third constructor argument of each CsSnfsClient created below,
        /// next to a per-call request identifier string.
        /// </summary>
        private const string FOAM_SNFS_ALIAS        = "FMS-SNFS-EXPORT-A4D9WDJK";

        /// <summary>
        /// Numeric command codes written under the "cmd" key of a configuration-server request;
        /// GetConfigurationFile sends FoamCfgCmdGet to fetch a named file.
        /// </summary>
        private const int FoamCfgCmdGet             = 0;
        private const int FoamCfgCmdSet             = 1;
        private const int FoamCfgCmdLock            = 2;
        private const int FoamCfgCmdUnlock          = 3;
        private const int FoamCfgCmdDel             = 4;
        private const int FoamCfgCmdEnum            = 5;
        private const int FoamCfgStartNotify        = 6;
        private const int FoamCfgStopNotify         = 7;

        /// <summary>
        /// Keys of the configuration-server exchange: cmd and name go out with the request, resp
        /// comes back as the status, and data holds the file content as a sub-unit that
        /// GetFmsrvCfgSets walks.
        /// </summary>
        private const string FOAM_CFG_CMD           = "cmd";
        private const string FOAM_CFG_NAME          = "name";
        private const string FOAM_CFG_DATA          = "data";
        private const string FOAM_CFG_RESP          = "resp";
        private const string FOAM_CFG_FILE          = "file";
        private const string FOAM_CFG_FILE_NUM      = "file_num";
        private const string FOAM_CFG_DIR           = "dir";
        private const string FOAM_CFG_DIR_NUM       = "dir_num";

        private const string FOAM_BCFG_MAIN_SERVER  = "MainServer";
        private const string FOAM_BCFG_CTRL_PORT    = "CtrlPort";
        private const string FOAM_BCFG_CFG_PORT     = "CfgPort";
        private const string FOAM_BCFG_BASE_DIR     = "BaseDir";
        private const string FOAM_BCFG_BIN_DIR      = "BinDir";

        private const int FMS_DEF_CTRL_PORT         = 3216;
        /// <summary>
        /// Component registration names; CreateFoamInitStrings compares the CFG, UID and SNFS names
        /// against each RegName in the registration list after lower-casing both sides.
        /// </summary>
        private const string FMS_COMP_STARTER       = "Starter";
        private const string FMS_COMP_UID           = "UID";
        private const string FMS_COMP_CFG           = "CFG";
        private const string FMS_COMP_CTRL          = "CTRL";
        private const string FMS_COMP_SENDREC       = "SendRec";
        private const string FMS_COMP_INOUT         = "InOut";
        private const string FMS_COMP_CONV          = "Conv";
        private const string FMS_COMP_DIST          = "Dist";
        private const string FMS_COMP_SPLIT         = "Split";
        private const string FMS_COMP_SNFS          = "SNFS";

        /// <summary>
        /// Keys of the registration list: the request carries MsgType RegListReq, and the reply
        /// holds RegListComp sub-units, each with RegName, RegComputer and RegPort.
        /// </summary>
        private const string FMS_CTRL_REGCOMP_REQ       = "RegCompReq";
        private const string FMS_CTRL_REGCOMP_CONF      = "RegCompConf";
        private const string FMS_CTRL_REGTYPE           = "RegType";
        private const string FMS_CTRL_REGNAME           = "RegName";
        private const string FMS_CTRL_REGPORT           = "RegPort";
        private const string FMS_CTRL_REGINITCREDIT     = "RegInitCredit";
        private const string FMS_CTRL_REG_ADDR_FMT_MAP  = "RegAddrFmtMap";
        private const string FMS_CTRL_REG_ADDR_TYPE     = "RegAddrType";
        private const string FMS_CTRL_REG_FMT_TYPE      = "RegFmtType";
        private const string FMS_CTRL_REG_ADDR_RANGE_MAP= "RegAddrRangeMap";
        private const string FMS_CTRL_REG_ADDR_RANGE    = "RegAddrRange";
        private const string FMS_CTRL_REG_CONV_CAPS     = "ConvCaps";
        private const string FMS_CTRL_REG_CONV_FROM     = "From";
        private const string FMS_CTRL_REG_CONV_TO       = "To";
        private const string FMS_CTRL_REGCHG_REQ        = "RegChgReq";
        private const string FMS_CTRL_REGCHG_CONF       = "RegChgConf";
        private const string FMS_CTRL_SUBCOMP           = "SubComponent";
        private const string FMS_CTRL_REGLIST_REQ       = "RegListReq";
        private const string FMS_CTRL_REGLIST_CONF      = "RegListConf";
        private const string FMS_CTRL_REGLIST_FILTER    = "RegListFilter";
        private const string FMS_CTRL_REGLIST_COMPONENT = "RegListComp";
        private const string FMS_CTRL_REGCOMPUTER       = "RegComputer";

        /// <summary>
        /// Filled by CreateFoamInitStrings and read by the later methods; they start null and keep
        /// their last values across calls, so a component missing from a later registration list
        /// keeps the host and port found earlier.
        /// </summary>
        private static string sCfgSvrPort;
        private static string sCfgSvrName;
        private static string sUIDSvrPort;
        private static string sUIDSvrName;
        private static string sSNFSServerName;
        private static string sSNFSServerPort;

        /// <summary>
        /// Updated only when the caller of CreateFoamInitStrings passes that component's name;
        /// GetFmsrvCfgSets and the two directory readers pass null for all three, so these fields
        /// are left as they were on those paths.
        /// </summary>
        private static string sInfoServerName;
        private static string sInfoServerPort;
        private static string sVoiceServerName;
        private static string sVoiceServerPort;
        private static string sVoiceGwServerName;
        private static string sVoiceGwServerPort;

        /// <summary>
        /// Connection string in the form tcp/port/host; for example host "srv1" and port "4711"
        /// give "tcp/4711/srv1", and if the fields were never filled the null values concatenate as
        /// empty text, giving "tcp//".
        /// </summary>
        internal static string InfoConn
        {
            get { return "tcp/" + sInfoServerPort + "/" + sInfoServerName; }
        }
        /// <summary>
        /// Built the same way from the voice server fields; it reflects whatever the most recent
        /// CreateFoamInitStrings call that named a voice component stored.
        /// </summary>
        internal static string VoiceConn
        {
            get { return "tcp/" + sVoiceServerPort + "/" + sVoiceServerName; }
        }

        /// <summary>
        /// Connects to the control server at tcp/port/name, sends a RegListReq, closes the
        /// connection and scans the returned registration list into the static endpoint fields.
        /// Returns false when connecting, building the request, sending, receiving or the status
        /// check fails, closing the connection on each path that had opened it. Returns true once
        /// the reply's Result is 0, even if none of the wanted components appear in the list, so
        /// callers cannot tell from the result alone that an endpoint was found.
        /// </summary>
        internal static bool CreateFoamInitStrings(string arg_sCtrlName, string arg_sCtrlPort, string arg_sInfoComp, string arg_sVoiceComp, string arg_sVoiceGwComp)
        {
            string sCompName;
            int iResult = 0;
            int iCompIdx = 0;

            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, 
                    string.Format("CreateFoamInitStrings - Ctrl Server: {0}", (arg_sCtrlName == null ? "" : arg_sCtrlName)));
                OMClientAddin_Globals.g_log.Log(Level.Verbose,
                    string.Format("CreateFoamInitStrings - Ctrl Port: {0}", (arg_sCtrlPort == null ? "" : arg_sCtrlPort)));
            }

            // An empty string is rejected just like null and raises ArgumentNullException instead
            // of returning false; every caller in this class wraps the call in try/catch and turns
            // the exception into a false or null result.
            if (string.IsNullOrEmpty(arg_sCtrlPort) || string.IsNullOrEmpty(arg_sCtrlName))
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "CreateFoamInitStrings - Ctrl Port or Server is Empty");
                }
                throw new System.ArgumentNullException();
            }

            /* analyze control connection */
            CsFoamConnection oCtrlConn = new CsFoamConnection("tcp/" + arg_sCtrlPort + "/" + arg_sCtrlName);
            // No disconnect is attempted on this path, unlike every later failure path in this
            // method.
            if (!oCtrlConn.isOk())
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "CreateFoamInitStrings: Connect to tcp/" + arg_sCtrlPort + "/" + arg_sCtrlName + " failed");
                }
                return false;
            }
            // The same unit is passed by ref to sendData and then to receiveDataTimeout, so after
            // the receive oRegList holds the server's reply rather than the request that was built
            // here.
            CsFoamDataUnit oRegList = new CsFoamDataUnit(true);
            if (!oRegList.isData())
            {
                oCtrlConn.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantCreateDataUnit");
                }
                return false;
            }
            if (!oRegList.setString(FMS_MSG_TYPE, FMS_CTRL_REGLIST_REQ))
            {
                oCtrlConn.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantSetString");
                }
                return false;
            }
            if (!oCtrlConn.sendData(ref oRegList))
            {
                oCtrlConn.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantSendData");
                }
                return false;
            }
            // The timeout argument of 60000 is far larger than the 10 passed for the info and
            // voice replies elsewhere in this class.
            if (!oCtrlConn.receiveDataTimeout(ref oRegList, 60000))
            {
                oCtrlConn.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantReceiveData");
                }
                return false;
            }
            // Result is read with a default of 1, so a reply that lacks Result fails exactly like
            // one carrying a non-zero code; the logged text comes from ErrText, or "Error" when
            // that key is absent.
            if (oRegList.getULong(FMS_MSG_RESULT, 1, ref iResult) != 0)
            {
                oCtrlConn.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("CreateFoamInitStrings - Error {0}", oRegList.getString(FMS_MSG_ERRTEXT, "Error", ref iResult)));
                }
                return false;
            }
            // The connection is closed before parsing because the whole registration list is
            // already held in oRegList and the loop below reads only from that unit.
            oCtrlConn.disconnectFromServer();

            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "CreateFoamInitStrings - Analyzing RegListReq");
            }

            /* iterate through registration list of control component to find cfg and uid connection */
            iCompIdx = 0;
            // Reads RegListComp sub-units by index 0, 1, 2 and so on until getSubUnit returns
            // false; with three entries, indexes 0 to 2 are processed and index 3 ends the loop.
            // oDataComp is allocated once and refilled by each call.
            for (CsFoamDataUnit oDataComp = new CsFoamDataUnit(); oRegList.getSubUnit(FMS_CTRL_REGLIST_COMPONENT, iCompIdx, ref oDataComp); iCompIdx++)
            {
                // A missing RegName gives "NONAME", which matches none of the fixed component
                // names. Names are compared after ToLower, so "cfg" and "Cfg" both match CFG; if
                // two entries share a name, the later one overwrites the earlier values.
                sCompName = oDataComp.getString(FMS_CTRL_REGNAME, "NONAME", ref iResult);
                if (sCompName.ToLower().CompareTo(FMS_COMP_CFG.ToLower()) == 0)
                {
                    // When RegComputer is missing, the control server's own name is used as the
                    // host.
                    sCfgSvrName = oDataComp.getString( FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref iResult);
                    
                    if (sCfgSvrName.CompareTo("127.0.0.1") == 0 || sCfgSvrName.CompareTo("0.0.0.0") == 0)
                    {
                        sCfgSvrName = arg_sCtrlName;
                    }
                    
                    // A missing RegPort yields the default 0, stored as the string "0", which then
                    // ends up in the connection string.
                    sCfgSvrPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult).ToString();
                }
                if (sCompName.ToLower().CompareTo(FMS_COMP_UID.ToLower())== 0 ) 
                {
                    sUIDSvrName = oDataComp.getString( FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref iResult);
                    sUIDSvrPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult).ToString();
                }
                if (sCompName.ToLower().CompareTo(FMS_COMP_SNFS.ToLower()) == 0)
                {
                    sSNFSServerName = oDataComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref iResult);
                    sSNFSServerPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult).ToString();
                }
                // Checked only when the caller supplied a name. The port is first read with the
                // four-argument getUShort; if that call leaves iResult at 0, the plain
                // three-argument read of RegPort replaces the value, so the port then comes from
                // the ordinary lookup.
                if (!string.IsNullOrEmpty(arg_sInfoComp) && sCompName.ToLower().CompareTo(arg_sInfoComp.ToLower()) == 0)
                {
                    sInfoServerName = oDataComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref iResult);
                    sInfoServerPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult,1).ToString();
                    if (iResult == 0)
                    {
                        sInfoServerPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult).ToString();
                    }
                }
                // Same two-step port read as for the info component, applied to the voice
                // component's entry.
                if (!string.IsNullOrEmpty(arg_sVoiceComp) && sCompName.ToLower().CompareTo(arg_sVoiceComp.ToLower()) == 0)
                {
                    sVoiceServerName = oDataComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref iResult);
                    sVoiceServerPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult, 1).ToString();
                    if (iResult == 0)
                    {
                        sVoiceServerPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult).ToString();
                    }
                }
                // Same two-step port read again, for the voice-gateway component; the caller's
                // name is compared case-insensitively like the others.
                if (!string.IsNullOrEmpty(arg_sVoiceGwComp) && sCompName.ToLower().CompareTo(arg_sVoiceGwComp.ToLower()) == 0)
                {
                    sVoiceGwServerName = oDataComp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref iResult);
                    sVoiceGwServerPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult, 1).ToString();
                    if (iResult == 0)
                    {
                        sVoiceGwServerPort = oDataComp.getUShort(FMS_CTRL_REGPORT, 0, ref iResult).ToString();
                    }
                }
            }
            // Reached whenever the reply status was 0, whether or not any entry matched; fields
            // for components that did not match keep their earlier values.
            return true;
        }
        /// <summary>
        /// Sends a Get command for the named file over an already open configuration connection and
        /// receives the reply into arg_oTargetData. On success the connection is left open and the
        /// caller must close it. Send or receive failures disconnect it here, while a bad resp
        /// returns false and leaves it open.
        /// </summary>
        internal static bool GetConfigurationFile ( ref CsFoamConnection arg_oConn, ref CsFoamDataUnit arg_oTargetData, string arg_sCfgFile)
        {
            int iRet = 0;
            
            // These checks run before anything is sent, and return false without touching the
            // connection.
            if (!arg_oConn.isOk() || string.IsNullOrEmpty(arg_sCfgFile))
            {
                return false;
            }
            CsFoamDataUnit oReqData = new CsFoamDataUnit(true);
            if (!oReqData.isData())
            {
                return false;
            }

            // The return values of setLong and setString are not checked; the request is sent as
            // built once isData has succeeded.
            oReqData.setLong(FOAM_CFG_CMD, FoamCfgCmdGet);
            oReqData.setString(FOAM_CFG_NAME, arg_sCfgFile);

            // A null target is replaced with a fresh unit, and because the parameter is ref, the
            // caller sees that new unit.
            if (arg_oTargetData == null) arg_oTargetData = new CsFoamDataUnit();

            if(!arg_oConn.sendData(ref oReqData))
            {
                arg_oConn.disconnectFromServer();
                return false;
            }
            
            // Called without a timeout argument, unlike every other receive in this class.
            if (!arg_oConn.receiveData(arg_oTargetData))
            {
                arg_oConn.disconnectFromServer();
                return false;
            }
            // resp is read with a default of 1, so a reply without resp counts as a failure, the
            // same as a non-zero code.
            if (arg_oTargetData.getLong(FOAM_CFG_RESP, 1, ref iRet) != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves endpoints, asks the info server for the user's id and then the user's record,
        /// copies the record into g_Settings, and finally reads the voice-server user properties
        /// when a voicebox number is known. Failures in the info-server exchange are only logged
        /// and do not stop the voice step. The method returns true only when the voice-server read
        /// succeeds, so it returns false whenever VoxNumber ends up empty, even if the info step
        /// worked.
        /// </summary>
        internal static bool GetUserInfo()
        {
            try
            {
                // check if configurationssets exist -> try to retrieve info-strings from msg-server if not
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp) && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
                {
                    // Runs only when no info component is configured but a configuration set is
                    // named. GetFmsrvCfgSets itself calls CreateFoamInitStrings, so on this path
                    // the control server is queried twice.
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Verbose, 
                            "GetUserInfo: Get ConfigurationSets for Connection to Messaging Server");
                    }
                    try
                    {
                        Dictionary<string, Dictionary<string,string>> dicCfgSets =
                            GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
                        if (dicCfgSets != null)
                        {
                            Dictionary<string, string> dicCfgSetElem = null;
                            // If the set list is null or the named set is absent, the settings
                            // stay unchanged and the method continues with whatever component
                            // names are already configured.
                            if (dicCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dicCfgSetElem))
                            {
                                string sCompName;

                                // GetFmsrvCfgSets adds every key with an empty default, so for any
                                // set it returns these lookups succeed; a component missing from
                                // the file becomes "" rather than null, and an empty InfoComp
                                // makes this lookup run again on the next call.
                                if (dicCfgSetElem.TryGetValue("InfoComp", out sCompName))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sCompName;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                                }
                                if (dicCfgSetElem.TryGetValue("VoiceComp", out sCompName))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sCompName;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                                }
                                if (dicCfgSetElem.TryGetValue("VoiceGW", out sCompName))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sCompName;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception,
                                "GetUserInfo: Can't get ConfigurationSets for Connection to Messaging Server\n"
                                + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                        }
                        // Returns from the inner catch so that the log names the configuration-set
                        // step; the outer catch would also return false, but with a more general
                        // message.
                        return false;
                    }
                }
                // Passes the configured component names so that the info, voice and gateway
                // endpoint fields are refreshed; a null or empty name leaves that component's
                // fields as earlier calls left them.
                if (!CreateFoamInitStrings(
                    OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort, 
                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: Can't get Connection to Messaging Server\n");
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "GetUserInfo: Can't get Connection to Messaging Server:\n"
                        + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                }
                return false;
            }

            // The user name is both the login query value and the fallback id if the info server
            // does not return one.
            string strUsername = OMClientAddin_Globals.g_Settings.UserName;
            CsFoamDataUnit oUserIdQuery = new CsFoamDataUnit(true);
            if (oUserIdQuery.isData())
            {
                oUserIdQuery.setString("Command", "GetUserId");
                oUserIdQuery.setString("MessageType", "rpcinfo");
                oUserIdQuery.setString("QueryString", strUsername);
                oUserIdQuery.setString("QueryType", "login");

                CsFoamConnection oInfoConn = null;
                // InfoConn is read only after CreateFoamInitStrings has run, so it reflects the
                // endpoint just stored for the info component.
                oInfoConn = new CsFoamConnection(InfoConn);
                if (oInfoConn.isOk())
                {
                    int iResult;

                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Debug,
                            string.Format("GetUserInfo: send GetUserId to InfoServer '{0}' '{1}'", InfoConn, oUserIdQuery.DumpBuf()));
                    }
                    if (oInfoConn.sendData(ref oUserIdQuery))
                    {
                        CsFoamDataUnit oUserIdResult = new CsFoamDataUnit();
                        if (oInfoConn.receiveDataTimeout(ref oUserIdResult, 10))
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Debug,
                                    string.Format("GetUserInfo: receive GetUserId '{0}'", oUserIdResult.DumpBuf()));
                            }
                            // Status is read first; only when it is absent (iResult left 0) is
                            // Result read instead. The reply fails when the value is non-zero or
                            // neither key exists. For example, Status=0 gives success, while a
                            // reply carrying neither key leaves iResult at 0 and is logged as a
                            // failure. Either way, this failure is only logged.
                            iResult = 0;
                            string strUserId = strUsername;
                            long lResult = oUserIdResult.getLong("Status", -1, ref iResult);
                            if (iResult == 0)
                            {
                                lResult = oUserIdResult.getLong(FMS_MSG_RESULT, -1, ref iResult);
                            }
                            if (lResult != 0 || iResult == 0)
                            {
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                                        string.Format("GetUserInfo: GetUserId failed --> trying Username '{0}' as Id", strUserId));
                                }
                            }
                            // UserId is read whatever the status was, with the user name as
                            // default; if the key is missing or the value is empty, the user name
                            // is used, so a failed GetUserId still leads to a GetUserInfo request.
                            strUserId = oUserIdResult.getString("UserId", strUserId, ref iResult);
                            if (iResult == 0 || string.IsNullOrEmpty(strUserId))
                            {
                                strUserId = strUsername;
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                                        string.Format("GetUserInfo: GetUserId failed --> trying Username '{0}' as Id", strUserId));
                                }
                            }
                            // The second request goes over the same open info connection, which is
                            // closed only after both exchanges are done.
                            CsFoamDataUnit oUserInfoQuery = new CsFoamDataUnit(true);
                            if (oUserInfoQuery.isData())
                            {
                                oUserInfoQuery.setString("Command", "GetUserInfo");
                                oUserInfoQuery.setString("MessageType", "rpcinfo");
                                oUserInfoQuery.setString("UserId", strUserId);

                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Debug,
                                        string.Format("GetUserInfo: send GetUserInfo to InfoServer '{0}' '{1}'", InfoConn, oUserInfoQuery.DumpBuf()));
                                }
                                if (oInfoConn.sendData(ref oUserInfoQuery))
                                {
                                    CsFoamDataUnit oUserInfoResult = new CsFoamDataUnit();
                                    if (oInfoConn.receiveDataTimeout(ref oUserInfoResult, 10))
                                    {
                                        if (OMClientAddin_Globals.g_log != null)
                                        {
                                            OMClientAddin_Globals.g_log.Log(Level.Debug,
                                                string.Format("GetUserInfo: receive GetUserInfo '{0}'", oUserInfoResult.DumpBuf()));
                                        }
                                        // Same status rule as for GetUserId: Status first, Result
                                        // as a fallback, and failure when the value is non-zero or
                                        // neither key is found.
                                        lResult = oUserInfoResult.getLong("Status", -1, ref iResult);
                                        if (iResult == 0)
                                        {
                                            lResult = oUserInfoResult.getLong(FMS_MSG_RESULT, -1, ref iResult);
                                        }
                                        if (lResult != 0 || iResult == 0)
                                        {
                                            if (OMClientAddin_Globals.g_log != null)
                                            {
                                                OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                    string.Format("GetUserInfo: GetUserInfo failed with rc='{0}'", lResult));
                                            }
                                        }
                                        else 
                                        {
                                            if (OMClientAddin_Globals.g_log != null)
                                            {
                                                OMClientAddin_Globals.g_log.Log(Level.Info,
                                                    string.Format("GetUserInfo: GetUserInfo with UserId '{0}' succeeded", strUserId));
                                            }
                                            // Most reads default to the current setting, so a key
                                            // missing from the reply keeps the old value.
                                            // ToMyPhoneOAD falls back to CtiOad, with an empty
                                            // default, when the result is empty.
                                            OMClientAddin_Globals.g_Settings.VoxPhoneNumber = oUserInfoResult.getString("CtiPhone", OMClientAddin_Globals.g_Settings.VoxPhoneNumber, ref iResult);
                                            OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn = oUserInfoResult.getString("ToMyPhoneOAD", OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn, ref iResult);
                                            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn))
                                            {
                                                OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn = oUserInfoResult.getString("CtiOad", "", ref iResult);
                                            }
                                            // VoxNumber defaults to "", so a reply lacking both
                                            // spellings of the voicebox key clears it, and the
                                            // voice step below is then skipped.
                                            OMClientAddin_Globals.g_Settings.VoxNumber = oUserInfoResult.getString("Voicebox", "", ref iResult);
                                            // The differently capitalized key is tried when
                                            // Voicebox is not present in the reply.
                                            if (iResult == 0)
                                            {
                                                OMClientAddin_Globals.g_Settings.VoxNumber = oUserInfoResult.getString("VoiceBox", "", ref iResult);
                                            }
                                            OMClientAddin_Globals.g_Settings.VoxMwi = oUserInfoResult.getString("MwiPhoneNumber", OMClientAddin_Globals.g_Settings.VoxMwi, ref iResult);
                                            OMClientAddin_Globals.g_Settings.FaxNumber = oUserInfoResult.getString("FaxNumber", OMClientAddin_Globals.g_Settings.FaxNumber, ref iResult);
                                            OMClientAddin_Globals.g_Settings.SmsNumber = oUserInfoResult.getString("SmsNumber", OMClientAddin_Globals.g_Settings.SmsNumber, ref iResult);
                                            // Read as a long with the current value as default.
                                            OMClientAddin_Globals.g_Settings.SmsMaxParts = oUserInfoResult.getLong("MaxSmsParts", OMClientAddin_Globals.g_Settings.SmsMaxParts, ref iResult);
                                        }
                                    }
                                    else
                                    {
                                        if (OMClientAddin_Globals.g_log != null)
                                        {
                                            OMClientAddin_Globals.g_log.Log(Level.Exception,
                                                "GetUserInfo: can't receive UserInfo");
                                        }
                                    }
                                }
                                else
                                {
                                    if (OMClientAddin_Globals.g_log != null)
                                    {
                                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                                            "GetUserInfo: can't send UserInfo request");
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Exception,
                                    "GetUserInfo: can't receive UserId");
                            }
                        }
                    }
                    else
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception,
                                "GetUserInfo: can't send UserId request");
                        }
                    }
                    // Runs whenever the connection was opened, whatever happened in the two
                    // exchanges above.
                    oInfoConn.disconnectFromServer();
                }
                else
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                            string.Format("GetUserInfo:  can't connect to Infoserver {0}", InfoConn));
                    }
                }
            }

            // The voice step runs only with a voicebox number, which may come from the reply above
            // or, if the info step failed, from the settings already stored. Without one, the
            // method falls through to return false.
            if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber))
            {
                CsFoamDataUnit oVoiceQuery = new CsFoamDataUnit(true);
                if (oVoiceQuery.isData())
                {
                    oVoiceQuery.setString("MessageType", "MSXVoiceClient");
                    oVoiceQuery.setString("Function", "MSXClientCall");
                    oVoiceQuery.setString("ClientFunction", "GetMSXUserProps");
                    // VoiceComp and VoiceConn carry the configured names of the voice component
                    // and the voice-gateway component, and VoiceAddress carries the voicebox
                    // number.
                    oVoiceQuery.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp);
                    oVoiceQuery.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp);
                    oVoiceQuery.setString("VoiceAddress", OMClientAddin_Globals.g_Settings.VoxNumber);

                    CsFoamConnection oVoiceConn = null;
                    oVoiceConn = new CsFoamConnection(VoiceConn);
                    if (oVoiceConn.isOk())
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Debug,
                                string.Format("GetUserInfo: send GetMsxUserInfo to VoiceServer '{0}' '{1}'", VoiceConn, oVoiceQuery.DumpBuf()));
                        }
                        if (oVoiceConn.sendData(ref oVoiceQuery))
                        {
                            CsFoamDataUnit oVoiceResult = new CsFoamDataUnit();
                            if (oVoiceConn.receiveDataTimeout(ref oVoiceResult, 10))
                            {
                                int iResult = 0;
                                int iFound = 0;
                                // Disconnecting right after the receive means both return paths
                                // below need no further cleanup; the disconnect after the else
                                // branches covers the send and receive failures.
                                oVoiceConn.disconnectFromServer();
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Debug,
                                        "GetUserInfo: receive GetMsxUserInfo");
                                }
                                iResult = oVoiceResult.getLong("ProcessFoamJob", -1, ref iFound);
                                // ProcessFoamJob must be present and equal to 0. A missing key
                                // (iFound left 0) counts as a failure just like a non-zero code.
                                if (iResult != 0 || iFound == 0)
                                {
                                    if (OMClientAddin_Globals.g_log != null)
                                    {
                                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                                            string.Format("GetUserInfo: GetMsxUserInfo failed with rc='{0}' {1}", iResult, oVoiceResult.getString("Error", "", ref iFound)));
                                    }
                                    return false;
                                }
                                // VoxAllowed is replaced with a new collection holding exactly
                                // three entries, each "" when its key is missing, so SetUserInfo
                                // later finds Count equal to 3. The remaining fields default to
                                // their current values.
                                OMClientAddin_Globals.g_Settings.VoxAllowed = new StringCollection();
                                OMClientAddin_Globals.g_Settings.VoxAllowed.Add(oVoiceResult.getString("AllowedNumber_1", "", ref iFound));
                                OMClientAddin_Globals.g_Settings.VoxAllowed.Add(oVoiceResult.getString("AllowedNumber_2", "", ref iFound)); 
                                OMClientAddin_Globals.g_Settings.VoxAllowed.Add(oVoiceResult.getString("AllowedNumber_3", "", ref iFound)); 
                                OMClientAddin_Globals.g_Settings.VoxPin = oVoiceResult.getString("User_Pin", OMClientAddin_Globals.g_Settings.VoxPin, ref iFound); 
                                OMClientAddin_Globals.g_Settings.VoxProject = oVoiceResult.getString("User_Script", OMClientAddin_Globals.g_Settings.VoxProject, ref iFound); 
                                OMClientAddin_Globals.g_Settings.VoxLogCall = oVoiceResult.getString("User_Log_Call", OMClientAddin_Globals.g_Settings.VoxLogCall, ref iFound); 
                                OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = oVoiceResult.getString("User_EnableCallerNumberReporting", OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting, ref iFound); 
                                OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = oVoiceResult.getString("User_EnableCalendarReporting", OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting, ref iFound); 
                                OMClientAddin_Globals.g_Settings.VoxMwiMode = oVoiceResult.getString("User_MWI", OMClientAddin_Globals.g_Settings.VoxMwiMode, ref iFound); 
                                OMClientAddin_Globals.g_Settings.VoxToMyPhone = oVoiceResult.getString("User_ToMyPhoneNumber", OMClientAddin_Globals.g_Settings.VoxToMyPhone, ref iFound); 
                                OMClientAddin_Globals.g_Settings.VoxLanguage = oVoiceResult.getString("User_Audio", OMClientAddin_Globals.g_Settings.VoxLanguage, ref iFound); 
                                
                               // This is the only path on which GetUserInfo returns true.
                               return true;
                            }
                            else
                            {
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Warning,
                                        "GetUserInfo: can't receive GetMsxUserInfo Result");
                                }
                            }
                        }
                        else
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Exception,
                                    "GetUserInfo: can't send SetUserInfo request");
                            }
                        }
                        oVoiceConn.disconnectFromServer();
                    }
                    else
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception,
                                string.Format("GetUserInfo:  can't connect to VoiceServer {0}", VoiceConn));
                        }
                    }
                }
            }
            // Reached when the voice-server read did not succeed, including when VoxNumber is
            // empty after a successful info step.
            return false;
        }

        /// <summary>
        /// Resolves endpoints the same way as GetUserInfo, then writes the current voice settings
        /// to the voice server with SetMSXUserProps. Returns true only when the reply holds
        /// ProcessFoamJob and its value is 0. There is no info-server exchange and no check of
        /// VoxNumber, so VoiceAddress is sent even when it is empty.
        /// </summary>
        internal static bool SetUserInfo()
        {
            try
            {
                // check if configurationssets exist -> try to retrieve info-strings from msg-server if not
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp) && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Verbose,
                            "SetUserInfo: Get ConfigurationSets for Connection to Messaging Server");
                    }
                    try
                    {
                        Dictionary<string, Dictionary<string, string>> dicCfgSets =
                            GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
                        if (dicCfgSets != null)
                        {
                            Dictionary<string, string> dicCfgSetElem = null;
                            if (dicCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dicCfgSetElem))
                            {
                                string sCompName;

                                if (dicCfgSetElem.TryGetValue("InfoComp", out sCompName))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sCompName;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                                }
                                if (dicCfgSetElem.TryGetValue("VoiceComp", out sCompName))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sCompName;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                                }
                                if (dicCfgSetElem.TryGetValue("VoiceGW", out sCompName))
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sCompName;
                                }
                                else
                                {
                                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception,
                                "SetUserInfo: Can't get ConfigurationSets for Connection to Messaging Server\n"
                                + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                        }
                        return false;
                    }
                }
                if (!CreateFoamInitStrings(
                    OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort,
                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "SetUserInfo: Can't get Connection to Messaging Server\n");
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "SetUserInfo: Can't get Connection to Messaging Server\n"
                        + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                }
                return false;
            }


            CsFoamDataUnit oVoiceQuery = new CsFoamDataUnit(true);
            if (oVoiceQuery.isData())
            {
                oVoiceQuery.setString("MessageType", "MSXVoiceClient");
                oVoiceQuery.setString("Function", "MSXClientCall");
                oVoiceQuery.setString("ClientFunction", "SetMSXUserProps");
                oVoiceQuery.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp);
                oVoiceQuery.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp);
                oVoiceQuery.setString("VoiceAddress", OMClientAddin_Globals.g_Settings.VoxNumber);

                // VoxAllowed must not be null here, because Count is read directly. The first
                // three entries fill the three slots and missing slots are sent as ""; for
                // example, a single number fills AllowedNumber_1 and sends 2 and 3 empty. Entries
                // past the third are not sent.
                if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 0)
                    oVoiceQuery.setString("AllowedNumber_1", OMClientAddin_Globals.g_Settings.VoxAllowed[0]);
                else
                    oVoiceQuery.setString("AllowedNumber_1", ""); 
                
                if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 1)
                    oVoiceQuery.setString("AllowedNumber_2", OMClientAddin_Globals.g_Settings.VoxAllowed[1]); 
                else
                    oVoiceQuery.setString("AllowedNumber_2", "");
                
                if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 2)
                    oVoiceQuery.setString("AllowedNumber_3", OMClientAddin_Globals.g_Settings.VoxAllowed[2]); 
                else
                     oVoiceQuery.setString("AllowedNumber_3", "");

                 // PIN, script and audio values are passed to setString exactly as stored, null
                 // included.
                 oVoiceQuery.setString("User_Pin", OMClientAddin_Globals.g_Settings.VoxPin); 
                 oVoiceQuery.setString("User_Script", OMClientAddin_Globals.g_Settings.VoxProject);
                 oVoiceQuery.setString("User_Audio", OMClientAddin_Globals.g_Settings.VoxLanguage);
                 // Blank flags are sent as "~D" rather than an empty string; PIN, project, language
                 // and ToMyPhone numbers are sent as they are.
                 oVoiceQuery.setString("User_Log_Call", string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.VoxLogCall) ? "~D" : OMClientAddin_Globals.g_Settings.VoxLogCall); 
                 oVoiceQuery.setString("User_EnableCallerNumberReporting", string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting) ? "~D" : OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting); 
                 oVoiceQuery.setString("User_EnableCalendarReporting", string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting) ? "~D" : OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting); 
                 oVoiceQuery.setString("User_MWI", string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.VoxMwiMode) ? "~D" : OMClientAddin_Globals.g_Settings.VoxMwiMode); 
                 oVoiceQuery.setString("User_ToMyPhoneNumber", OMClientAddin_Globals.g_Settings.VoxToMyPhone); 
                // The connection is opened only after the whole request has been built.
                CsFoamConnection oVoiceConn = null;
                oVoiceConn = new CsFoamConnection(VoiceConn);
                if (oVoiceConn.isOk())
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Debug,
                            string.Format("SetUserInfo: send SetMSXUserProps to VoiceServer '{0}'", VoiceConn));
                    }
                    if (oVoiceConn.sendData(ref oVoiceQuery))
                    {
                        CsFoamDataUnit oVoiceResult = new CsFoamDataUnit();
                        if (oVoiceConn.receiveDataTimeout(ref oVoiceResult, 10))
                        {
                            int iResult = 0;
                            int iFound = 0;
                            // Closed before the result is checked, so both return paths that
                            // follow need no cleanup.
                            oVoiceConn.disconnectFromServer();
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Debug,
                                    string.Format("SetUserInfo: receive SetMSXUserProps '{0}'", oVoiceResult.DumpBuf()));
                            }
                            iResult = oVoiceResult.getLong("ProcessFoamJob", -1, ref iFound);
                            // Same rule as in GetUserInfo: a missing ProcessFoamJob counts as a
                            // failure just like a non-zero code, and the Error text is logged.
                            if (iResult != 0 || iFound == 0)
                            {
                                if (OMClientAddin_Globals.g_log != null)
                                {
                                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                                        string.Format("SetUserInfo: SetMSXUserProps failed with rc='{0}' {1}", iResult, oVoiceResult.getString("Error", "", ref iFound)));
                                }
                                return false;
                            }
                            return true;
                        }
                        else
                        {
                            if (OMClientAddin_Globals.g_log != null)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Warning,
                                    "SetUserInfo: can't receive SetMSXUserProps Result");
                            }
                        }
                    }
                    else
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception,
                                "SetUserInfo: can't send SetMSXUserProps request");
                        }
                    }
                    // Runs only when the send or the receive failed, since a successful receive
                    // has already disconnected and returned.
                    oVoiceConn.disconnectFromServer();
                }
                else
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                            string.Format("SetUserInfo:  can't connect to VoiceServer {0}", VoiceConn));
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Builds a map from configuration-set name to the ten component names listed in the
        /// "voiceclient" configuration file. It calls CreateFoamInitStrings with null component
        /// names, so only the CFG, UID and SNFS endpoints change. Returns null on any connection or
        /// read failure, and an empty dictionary when the file holds no struct elements.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, string>> GetFmsrvCfgSets(string arg_sServer, string arg_sPort)
        {
            try
            {
                if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                            string.Format("GetFmsrvCfgSets: Can't get Connection to Messaging Server tcp/{0}/{1}  {2}\n", arg_sPort, arg_sServer, CsFec.GetErrorString()));
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "GetFmsrvCfgSets: Can't get Connection to Messaging Server:\n"
                        + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                }
                return null;
            }
        
            // Uses the configuration-server fields just stored; if the registration list had no
            // CFG entry they keep older values, or are null and produce "tcp//".
            CsFoamConnection oCfgConn = new CsFoamConnection("tcp/" + sCfgSvrPort + "/" + sCfgSvrName);
            if (!oCfgConn.isOk())
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        string.Format("GetFmsrvCfgSets: Can't get Configuration Connection to Messaging Server tcp/{0}/{1} {2}\n", sCfgSvrPort, sCfgSvrName, CsFec.GetErrorString()));
                }
                return null;
            }
            CsFoamDataUnit oFileInfo = new CsFoamDataUnit();
            // GetConfigurationFile leaves the connection open on success, which is why the success
            // branch disconnects before parsing.
            if (GetConfigurationFile(ref oCfgConn, ref oFileInfo, "voiceclient"))
            {
                oCfgConn.disconnectFromServer();
                // ptHandle carries the enumeration position from getFirstElement into each
                // getNextElement, and sElem receives the name of each element in turn.
                IntPtr ptHandle = new IntPtr();
                string sElem = null;
                Dictionary<string, Dictionary<string, string>> dicCfgSets = new Dictionary<string, Dictionary<string, string>>();
                
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Debug, 
                        string.Format("GetFmsrvCfgSets: Analyzing file data {0}\n", oFileInfo.DumpBuf()));
                }
                // The file content arrives as the data sub-unit of the reply; its elements are the
                // configuration sets.
                CsFoamDataUnit oFileData = new CsFoamDataUnit(oFileInfo.getSubUnit(FOAM_CFG_DATA));
                FOAM_DATA_TYPE eElemType = oFileData.getFirstElement(ref sElem, ref ptHandle);
                int iErrRec = 0;
                // Elements are walked until getNextElement reports FOAM_DATA_TYPE.FoamTypeInvalid, which ends
                // the enumeration; only sub-units become configuration sets and plain values are
                // skipped.
                while(eElemType != FOAM_DATA_TYPE.FoamTypeInvalid)
                {
                    if(eElemType == FOAM_DATA_TYPE.FoamTypeStruct)
                    {
                        // A struct element whose sub-unit is not data is skipped without an entry.
                        CsFoamDataUnit oCfgSet = new CsFoamDataUnit(oFileData.getSubUnit(sElem));
                        if(oCfgSet.isData())
                        {
                            // All ten keys are always added, with "" as default; iErrRec is not
                            // checked, so a missing key cannot be told apart from an empty value.
                            Dictionary<string, string> dicCompNames = new Dictionary<string, string>();
                            dicCompNames.Add("StoreComp", oCfgSet.getString("StoreComp", "", ref iErrRec));
                            dicCompNames.Add("VoiceComp", oCfgSet.getString("VoiceComp", "", ref iErrRec));
                            dicCompNames.Add("VoiceGW", oCfgSet.getString("VoiceGW", "", ref iErrRec));
                            dicCompNames.Add("CtiComp", oCfgSet.getString("CtiComp", "", ref iErrRec));
                            dicCompNames.Add("InfoComp", oCfgSet.getString("InfoComp", "", ref iErrRec));
                            dicCompNames.Add("FifoComp", oCfgSet.getString("FifoComp", "", ref iErrRec));
                            dicCompNames.Add("FaxNfyComp", oCfgSet.getString("FaxNfyComp", "", ref iErrRec));
                            dicCompNames.Add("FaxSndComp", oCfgSet.getString("FaxSndComp", "", ref iErrRec));
                            dicCompNames.Add("SmsNfyComp", oCfgSet.getString("SmsNfyComp", "", ref iErrRec));
                            dicCompNames.Add("DialStoreComp", oCfgSet.getString("DialStoreComp", "", ref iErrRec));
                   
                            // Add throws if two elements share a name; that exception is not
                            // caught here, and the callers in this class catch it and return
                            // false.
                            dicCfgSets.Add(sElem, dicCompNames);
                        }
                    }
                    eElemType = oFileData.getNextElement(ref sElem, ref ptHandle);
                }

                return dicCfgSets;
            }
            else
            {
                // Disconnects again because GetConfigurationFile closes the connection only on
                // send or receive failure, not when the file status is bad.
                oCfgConn.disconnectFromServer();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        string.Format("GetFmsrvCfgSets: Can't get Configuration File voiceclient.cfg {0}\n", CsFec.GetErrorString()));
                }
                return null;
            }


        }
        /// <summary>
        /// Returns a map from project display name to directory name under data/voice on the SNFS
        /// server. It refreshes the SNFS endpoint with CreateFoamInitStrings, opens a CsSnfsClient,
        /// lists the directories, reads each directory's event.ini and keeps those that pass the
        /// filters, then calls UMount. Returns null when the endpoint lookup, the client or the
        /// directory listing fails.
        /// </summary>
        internal static Dictionary<string, string> GetVoxProjectNames(string arg_sServer, string arg_sPort)
        {
            try
            {
                if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                            string.Format("GetVoxProjectNames: Can't get Connection to Messaging Server tcp/{0}/{1}  {2}\n", arg_sPort, arg_sServer, CsFec.GetErrorString()));
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "GetVoxProjectNames: Can't get Connection to Messaging Server:\n"
                        + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                }
                return null;
            }
            // Uses the SNFS fields just filled by CreateFoamInitStrings; when isData reports
            // failure the method returns without calling UMount.
            CsSnfsClient oSnfsData = new CsSnfsClient(sSNFSServerName, sSNFSServerPort, FOAM_SNFS_ALIAS, "FMSRVCFG_GET_VOICE_PROJECT_NAMES");
            if (!oSnfsData.isData())
            { 
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        string.Format("GetVoxProjectNames: Can't connect to snfs Server tcp/{0}/{1}  {2}\n", sSNFSServerPort, sSNFSServerName, oSnfsData.GetErrorString()));
                }
                return null;
            }
            string[] saDirs = null;
            string[] saFiles = null;
            // Only the directory names in saDirs are examined below; the listing failure path
            // calls UMount before returning null.
            if (!oSnfsData.GetDirectoryContent("data/voice", out saDirs, out saFiles))
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        string.Format("GetVoxProjectNames: Can't read snfs dir {0}\n", oSnfsData.GetErrorString()));
                }
                oSnfsData.UMount();
                return null;
            }
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, 
                    "GetVoxProjectNames: analyzing project directories");
            }

            // scProjectNames collects the same names as the keys of dicProjects but is not returned.
            StringCollection scProjectNames = new StringCollection();
            Dictionary<string, string> dicProjects= new Dictionary<string,string>();
            
            foreach (string sProdir in saDirs)
            {
                // Names starting with a dot, such as "." and "..", are skipped.
                if (sProdir.StartsWith("."))
                {
                    continue;
                }
                
                string sEventIni = null;
                Dictionary<string, string> dicEventIni = new Dictionary<string,string>();

                // A directory whose event.ini cannot be read is left out entirely, since the
                // filter and add steps sit inside this branch.
                if (oSnfsData.ReadTextFile("data/voice/" + sProdir + "/event.ini", out sEventIni))
                {
                    // Lines are split on "\n" with empty entries dropped, and the Trim below
                    // removes a trailing "\r", so files with CRLF line ends parse the same way.
                    string[] saEventIni = sEventIni.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sLine in saEventIni)
                    {
                        string sLineTrim = sLine.Trim();
                        // "Name = Main" gives key "Name" and value "Main"; "=x" and "x=" are
                        // rejected by this guard; "a=b=c" splits into three parts and is ignored;
                        // and "a==b" loses its empty middle part and is accepted as key "a", value
                        // "b".
                        if (sLineTrim.Contains("=") && !sLineTrim.StartsWith("=") && !sLineTrim.EndsWith("="))
                        {
                            string[] saKeyValue = sLineTrim.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (saKeyValue.Length == 2)
                            {
                                // Keys are case-sensitive, so "Name" and "name" are stored
                                // separately; a key repeated within one file makes Add throw
                                // ArgumentException out of this method.
                                dicEventIni.Add(saKeyValue[0].Trim(), saKeyValue[1].Trim());
                            }
                        }
                    }
                    string sVal = null;
                    // A filter key excludes a directory only when it is present with another
                    // value; absent keys exclude nothing. For example, Loadable=0 skips the
                    // directory, while a file with neither Loadable nor Type is kept. Both
                    // spellings are checked because the dictionary is case-sensitive.
                    if (dicEventIni.TryGetValue("Loadable", out sVal) && sVal != "1")
                    {
                        continue;
                    }
                    if (dicEventIni.TryGetValue("loadable", out sVal) && sVal != "1")
                    {
                        continue;
                    }
                    if (dicEventIni.TryGetValue("Type", out sVal) && sVal != "Project")
                    {
                        continue;
                    }
                    if (dicEventIni.TryGetValue("type", out sVal) && sVal != "Project")
                    {
                        continue;
                    }
                    // The display name comes from Name, then from name, and otherwise from the
                    // directory name; two directories with the same display name make Add throw.
                    if (dicEventIni.TryGetValue("Name", out sVal))
                    {
                        dicProjects.Add(sVal, sProdir);
                        scProjectNames.Add(sVal);
                    }
                    else if (dicEventIni.TryGetValue("name", out sVal))
                    {
                        dicProjects.Add(sVal, sProdir);
                        scProjectNames.Add(sVal);
                    }
                    else
                    {
                        dicProjects.Add(sProdir, sProdir);
                        scProjectNames.Add(sProdir);
                    }
                    
               }
            }
            // Releases the SNFS client before returning the projects.
            oSnfsData.UMount();
            return dicProjects;

        }

         /// <summary>
         /// Same flow as GetVoxProjectNames, but on data/voice/Audio: a directory is kept unless
         /// its event.ini has Type set to something other than Audio. Only the capitalized Type and
         /// Name keys are consulted, and there is no Loadable filter.
         /// </summary>
         internal static Dictionary<string, string> GetVoxLanguageNames(string arg_sServer, string arg_sPort)
        {
            try
            {
                if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception,
                            string.Format("GetVoxLanguageNames: Can't get Connection to Messaging Server tcp/{0}/{1}  {2}\n", arg_sPort, arg_sServer, CsFec.GetErrorString()));
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        "GetVoxLanguageNames: Can't get Connection to Messaging Server:\n"
                        + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                }
                return null;
            }
            CsSnfsClient oSnfsData = new CsSnfsClient(sSNFSServerName, sSNFSServerPort, FOAM_SNFS_ALIAS, "FMSRVCFG_GET_AUDIO_PROJECT_NAMES");
            if (!oSnfsData.isData())
            { 
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        string.Format("GetVoxLanguageNames: Can't connect to snfs Server tcp/{0}/{1}  {2}\n", sSNFSServerPort, sSNFSServerName, oSnfsData.GetErrorString()));
                }
                return null;
            }
            string[] saDirs = null;
            string[] saFiles = null;
            if (!oSnfsData.GetDirectoryContent("data/voice/Audio", out saDirs, out saFiles))
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception,
                        string.Format("GetVoxLanguageNames: Can't read snfs dir {0}\n", oSnfsData.GetErrorString()));
                }
                oSnfsData.UMount();
                return null;
            }
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, 
                    "GetVoxLanguageNames: analyzing project directories");
            }

            StringCollection scProjectNames = new StringCollection();
            Dictionary<string, string> dicProjects= new Dictionary<string,string>();
            
            foreach (string sProdir in saDirs)
            {
                if (sProdir.StartsWith("."))
                {
                    continue;
                }
                
                string sEventIni = null;
                Dictionary<string, string> dicEventIni = new Dictionary<string,string>();

                // As with projects, a directory whose event.ini cannot be read is not listed.
                if (oSnfsData.ReadTextFile("data/voice/Audio/" + sProdir + "/event.ini", out sEventIni))
                {
                    string[] saEventIni = sEventIni.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sLine in saEventIni)
                    {
                        string sLineTrim = sLine.Trim();
                        if (sLineTrim.Contains("=") && !sLineTrim.StartsWith("=") && !sLineTrim.EndsWith("="))
                        {
                            string[] saKeyValue = sLineTrim.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (saKeyValue.Length == 2)
                            {
                                // A key repeated within one file makes Add throw out of this
                                // method, as in GetVoxProjectNames.
                                dicEventIni.Add(saKeyValue[0].Trim(), saKeyValue[1].Trim());
                            }
                        }
                    }
                    string sVal = null;
                    // Value comparison is exact and case-sensitive, so "audio" excludes the
                    // directory.
                    if (dicEventIni.TryGetValue("Type", out sVal) && sVal != "Audio")
                    {
                        continue;
                    }
                    // A lowercase "name" key is not consulted here, so such a file falls back to
                    // the directory name.
                    if (dicEventIni.TryGetValue("Name", out sVal))
                    {
                        dicProjects.Add(sVal, sProdir);
                        scProjectNames.Add(sVal);
                    }
                    else
                    {
                        dicProjects.Add(sProdir, sProdir);
                        scProjectNames.Add(sProdir);
                    }
                    
               }
            }
            oSnfsData.UMount();
            return dicProjects;

        }

         /// <summary>
         /// Both out lists start null. After the same endpoint resolution as GetUserInfo, it sends
         /// GetBaseDocuments to the info server and appends the returned cover-page and letterhead
         /// names. Returns true only on a successful status; even then a list stays null when its
         /// key is absent from the reply.
         /// </summary>
         internal static bool GetMsxCoverPages(out ArrayList lstCoverPages, out ArrayList lstLetterHeads)
         {
             lstCoverPages = null;
             lstLetterHeads = null;

             try
             {
                 // check if configurationssets exist -> try to retrieve info-strings from msg-server if not
                 if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp) && !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
                 {
                     if (OMClientAddin_Globals.g_log != null)
                     {
                         OMClientAddin_Globals.g_log.Log(Level.Verbose,
                             "GetMsxCoverPages: Get ConfigurationSets for Connection to Messaging Server");
                     }
                     try
                     {
                         Dictionary<string, Dictionary<string, string>> dicCfgSets =
                             GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
                         if (dicCfgSets != null)
                         {
                             Dictionary<string, string> dicCfgSetElem = null;
                             if (dicCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dicCfgSetElem))
                             {
                                 string sCompName;

                                 if (dicCfgSetElem.TryGetValue("InfoComp", out sCompName))
                                 {
                                     OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sCompName;
                                 }
                                 else
                                 {
                                     OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                                 }
                                 if (dicCfgSetElem.TryGetValue("VoiceComp", out sCompName))
                                 {
                                     OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sCompName;
                                 }
                                 else
                                 {
                                     OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                                 }
                                 if (dicCfgSetElem.TryGetValue("VoiceGW", out sCompName))
                                 {
                                     OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sCompName;
                                 }
                                 else
                                 {
                                     OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                                 }
                             }
                         }
                     }
                     catch (Exception ex)
                     {
                         if (OMClientAddin_Globals.g_log != null)
                         {
                             OMClientAddin_Globals.g_log.Log(Level.Exception,
                                 "GetMsxCoverPages: Can't get ConfigurationSets for Connection to Messaging Server\n"
                                 + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                         }
                         return false;
                     }
                 }
                 if (!CreateFoamInitStrings(
                     OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort,
                     OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
                 {
                     if (OMClientAddin_Globals.g_log != null)
                     {
                         OMClientAddin_Globals.g_log.Log(Level.Exception, "GetMsxCoverPages: Can't get Connection to Messaging Server\n");
                     }
                     return false;
                 }
             }
             catch (Exception ex)
             {
                 if (OMClientAddin_Globals.g_log != null)
                 {
                     OMClientAddin_Globals.g_log.Log(Level.Exception,
                         "GetMsxCoverPages: Can't get Connection to Messaging Server:\n"
                         + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                 }
                 return false;
             }

             // The connection is opened before the request is built, so the closing disconnect
             // also runs when isData fails.
             CsFoamConnection oInfoConn = null;
             oInfoConn = new CsFoamConnection(InfoConn);
             if (oInfoConn.isOk())
             {
                 CsFoamDataUnit oCoverListQuery = new CsFoamDataUnit(true);
                 if (oCoverListQuery.isData())
                 {
                     oCoverListQuery.setString("Command", "GetBaseDocuments");
                     oCoverListQuery.setString("MessageType", "rpcinfo");
 
                     if (OMClientAddin_Globals.g_log != null)
                     {
                         OMClientAddin_Globals.g_log.Log(Level.Debug,
                             string.Format("GetMsxCoverPages: send GetCoverPages to InfoServer '{0}' '{1}'", InfoConn, oCoverListQuery.DumpBuf()));
                     }
                     if (oInfoConn.sendData(ref oCoverListQuery))
                     {
                         CsFoamDataUnit oCoverListResult = new CsFoamDataUnit();
                         if (oInfoConn.receiveDataTimeout(ref oCoverListResult, 10))
                         {
                             int iResult;

                             if (OMClientAddin_Globals.g_log != null)
                             {
                                 OMClientAddin_Globals.g_log.Log(Level.Debug,
                                     string.Format("GetMsxCoverPages: receive GetCoverPages '{0}'", oCoverListResult.DumpBuf()));
                             }
                             iResult = 0;
                             // Same status rule as in GetUserInfo: Status first, Result when
                             // Status is absent, and failure on a non-zero value or when neither
                             // key exists.
                             long lResult = oCoverListResult.getLong("Status", -1, ref iResult);
                             if (iResult == 0)
                             {
                                 lResult = oCoverListResult.getLong(FMS_MSG_RESULT, -1, ref iResult);
                             }
                             if (lResult != 0 || iResult == 0)
                             {
                                 if (OMClientAddin_Globals.g_log != null)
                                 {
                                     OMClientAddin_Globals.g_log.Log(Level.Exception,
                                         string.Format("GetMsxCoverPages: GetCoverPages failed with rc='{0}'", lResult));
                                 }
                             }
                             else
                             {
                                 if (OMClientAddin_Globals.g_log != null)
                                 {
                                     OMClientAddin_Globals.g_log.Log(Level.Info,
                                         string.Format("GetMsxCoverPages: GetCoverPages succeeded"));
                                 }
                                 // getStringArray defaults to null here, and a null array skips
                                 // allocating the list, which is how an out list can stay null on
                                 // success.
                                 string[] saCoverPages = oCoverListResult.getStringArray("Coverpages", null, ref iResult);
                                 if(saCoverPages != null)
                                 {
                                     if (lstCoverPages == null) lstCoverPages = new ArrayList();
                                     lstCoverPages.AddRange(saCoverPages);
                                 }
                                 string[] saLetterheads = oCoverListResult.getStringArray("Letterheads", null, ref iResult);
                                 if(saLetterheads != null)
                                 {
                                     if (lstLetterHeads == null) lstLetterHeads = new ArrayList();
                                     lstLetterHeads.AddRange(saLetterheads);
                                 }
                                 // Closed before the only true return; every other path reaches
                                 // the later disconnect or never opened the connection.
                                 oInfoConn.disconnectFromServer();
                                 return true;
                              }
                         }
                         else
                         {
                             if (OMClientAddin_Globals.g_log != null)
                             {
                                 OMClientAddin_Globals.g_log.Log(Level.Exception,
                                     "GetMsxCoverPages: can't receive GetCoverPages");
                             }
                         }
                     }
                     else
                     {
                         if (OMClientAddin_Globals.g_log != null)
                         {
                             OMClientAddin_Globals.g_log.Log(Level.Exception,
                                 "GetMsxCoverPages: can't send GetCoverPages request");
                         }
                     }
                 }
                 oInfoConn.disconnectFromServer();
             }
             else
             {
                 if (OMClientAddin_Globals.g_log != null)
                 {
                     OMClientAddin_Globals.g_log.Log(Level.Exception,
                         string.Format("GetMsxCoverPages:  can't connect to Infoserver {0}", InfoConn));
                 }
             }
             // Reached on every path except a successful GetBaseDocuments reply, with both out
             // lists still null.
             return false;
         }
    }
}
