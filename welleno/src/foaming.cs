/*
 * Finds where the messaging server's components run and exchanges user settings with them for the
 * add-in. CreateFoamInitStrings asks the control server for its registered components and caches
 * their hosts and ports in static fields. InfoConn, VoiceConn and every other method read those
 * fields, so that method has to succeed before any of them connects. GetFmsrvCfgSets reads the
 * voiceclient configuration through GetConfigurationFile. GetUserInfo, SetUserInfo and
 * GetMsxCoverPages use those sets to fill in missing component names before they talk to the info
 * or voice server, while GetVoxProjectNames and GetVoxLanguageNames browse voice directories over
 * SNFS. Most failures are logged when a logger exists and come back as false or null.
 */
using System;
using System.IO;
using System.Security;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

using Microsoft.Win32;
using Microsoft.Office.Core;
using NSpring.Logging;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

using foam_cswrapper;
using snfs_cswrapper;

namespace BrareMex.Client.OutlookAddin
{
  /// <summary>
  /// Holds no instance state: every member is static. The server name and port fields act as a
  /// cache shared by all methods below, and each call to CreateFoamInitStrings refreshes it.
  /// </summary>
  public class foaming
  {
    private const string    FMS_COMPTAB_NAME = "comptab";
    private const string    FMS_CFG_DEFAULT  = "default";
    private const string    FMS_CTRL_FMTLIST = "FormatList";
    private const string    FMS_CTRL_ADDRTYPE= "AddrType";
    private const string    FMS_CTRL_FMTS    = "Formats";
    
    private const string    FMS_DIRTAB_NAME  = "DirTab";
    private const string    FMS_DIRTAB_COMP  = "Computer";
    private const string    FMS_DIRTAB_PATH  = "BasePath";
    
    private const string    FMS_CTRL_REC_CFG = "RecCfg";
    private const string    FMS_CTRL_SEND_CFG= "SendCfg";

    private const string    FMS_CMPLST       = "ComponentList";
    private const string    FMS_CMPLST_NAME  = "Name";
    private const string    FMS_CMPLST_EXE   = "Executable";
    private const string    FMS_CMPLST_PAR   = "Parameters";
    private const string    FMS_CMPLST_HOST  = "Host";
    private const string    FMS_CMPLST_RUN   = "Run";
    private const string    FMS_CMPLST_STOP_DELAY  = "StopDelay";
    private const string    FMS_CMPLST_ERR_NUM  = "ErrNum";
    private const string    FMS_CMPLST_ERR_TIME = "ErrTime";

    private const string    FMS_CMPLST_CFG_COMPTYPE = "CfgCompType";

    private const string    FMS_LOGDIR       = "log";
    private const string    FMS_CFGDIR       = "cfg";
    private const string    FMS_WORKDIR      = "work";
    private const string    FMS_INDIR        = "in";
    private const string    FMS_OUTDIR       = "out";
    private const string    FMS_DUMPDIR      = "dump";

    private const string    FMS_CFG_EXTENSION = ".cfg";
    private const string    FMS_CFG_LOCKEXT  = ".lck";
    private const string    FMS_CFG_UID      = "uid.uid";

    private const string    FMS_JOBFILE_EXT  = ".fmj";

    /// <summary>
    /// Field names used in control messages. MsgType selects the request, Result carries the
    /// reply's status code, and ErrText holds the error text that CreateFoamInitStrings logs when
    /// Result is not zero.
    /// </summary>
    private const string    FMS_MSG_TYPE     = "MsgType";
    private const string    FMS_MSG_RESULT   = "Result";
    private const string    FMS_MSG_ERRTEXT  = "ErrText";

    /// <summary>
    /// Alias passed to each CsSnfsClient opened by GetVoxProjectNames and GetVoxLanguageNames; both
    /// use this one value, so changing it affects both lookups.
    /// </summary>
    private const string    FOAM_SNFS_ALIAS  = "FMS-SNFS-EXPORT-A4D9WDJK";

    // config config commands
    private const int       FoamCfgCmdGet    = 0;
    /// <summary>
    /// Together with FoamCfgCmdGet above, these are the integer codes a configuration server
    /// request carries in its cmd field; GetConfigurationFile sends the Get code.
    /// </summary>
    private const int       FoamCfgCmdSet    = 1;
    private const int       FoamCfgCmdLock   = 2;
    private const int       FoamCfgCmdUnlock = 3;
    private const int       FoamCfgCmdDel    = 4;
    private const int       FoamCfgCmdEnum   = 5;
    private const int       FoamCfgStartNotify = 6;
    private const int       FoamCfgStopNotify  = 7;

    // config message fiels
    private const string    FOAM_CFG_CMD     = "cmd";
    /// <summary>
    /// Field names of configuration server messages. GetConfigurationFile sets cmd and name in the
    /// request and checks resp in the reply, and GetFmsrvCfgSets takes the file content from the
    /// data sub-unit.
    /// </summary>
    private const string    FOAM_CFG_NAME    = "name";
    private const string    FOAM_CFG_DATA    = "data";
    private const string    FOAM_CFG_RESP    = "resp";
    private const string    FOAM_CFG_FILE    = "file";
    private const string    FOAM_CFG_FILE_NUM= "file_num";
    private const string    FOAM_CFG_DIR     = "dir";
    private const string    FOAM_CFG_DIR_NUM = "dir_num";

    // bootstrap config fields
    private const string    FOAM_BCFG_MAIN_SERVER = "MainServer";
    private const string    FOAM_BCFG_CTRL_PORT   = "CtrlPort";
    private const string    FOAM_BCFG_CFG_PORT    = "CfgPort";
    private const string    FOAM_BCFG_BASE_DIR    = "BaseDir";
    private const string    FOAM_BCFG_BIN_DIR     = "BinDir";

    private const int       FMS_DEF_CTRL_PORT    = 3216;

    // ---------------------------------------------------------------------
    // static strings of control server, config server, data paths etc.
    // ---------------------------------------------------------------------
    private static String sCfgSvrPort;
    /// <summary>
    /// Hosts and ports, kept as strings, of components found in the control server's registration
    /// list. CreateFoamInitStrings writes them and the connection strings read them. A field stays
    /// null until a matching component has been seen, and it keeps its last value when a later list
    /// lacks that component.
    /// </summary>
    private static String sCfgSvrName;
    private static String sUIDSvrPort;
    private static String sUIDSvrName;
    private static String sSNFSServerName;
    private static String sSNFSServerPort;
    private static String sInfoServerName;
    private static String sInfoServerPort;
    private static String sVoiceServerName;
    private static String sVoiceServerPort;
    private static String sVoiceGwServerName;
    private static String sVoiceGwServerPort;

    #region foaming strings constants

    private const string    FMS_COMP_STARTER    = "Starter";

    /// <summary>
    /// Registered component names. CreateFoamInitStrings compares them after lowering both sides,
    /// so "cfg" or "Cfg" in the registration list also matches.
    /// </summary>
    private const string    FMS_COMP_UID        = "UID";
    private const string    FMS_COMP_CFG        = "CFG";
    private const string    FMS_COMP_CTRL       = "CTRL";
    private const string    FMS_COMP_SENDREC    = "SendRec";
    private const string    FMS_COMP_INOUT      = "InOut";

    private const string    FMS_COMP_CONV       = "Conv";
    private const string    FMS_COMP_DIST       = "Dist";
    private const string    FMS_COMP_SPLIT      = "Split";

    private const string    FMS_COMP_SNFS       = "SNFS";

    /// <summary>
    /// Message types and fields of the control protocol. CreateFoamInitStrings sends RegListReq and
    /// reads the reply's indexed RegListComp sub-units through their RegName, RegPort and
    /// RegComputer fields.
    /// </summary>
    private const string    FMS_CTRL_REGCOMP_REQ   = "RegCompReq";
    private const string    FMS_CTRL_REGCOMP_CONF  = "RegCompConf";

    private const string    FMS_CTRL_REGTYPE         = "RegType";
    private const string    FMS_CTRL_REGNAME         = "RegName";
    private const string    FMS_CTRL_REGPORT         = "RegPort";
    private const string    FMS_CTRL_REGINITCREDIT   = "RegInitCredit";

    private const string    FMS_CTRL_REG_ADDR_FMT_MAP= "RegAddrFmtMap";
    private const string    FMS_CTRL_REG_ADDR_TYPE   = "RegAddrType";
    private const string    FMS_CTRL_REG_FMT_TYPE    = "RegFmtType";

    private const string    FMS_CTRL_REG_ADDR_RANGE_MAP  = "RegAddrRangeMap";
    private const string    FMS_CTRL_REG_ADDR_RANGE      = "RegAddrRange";

    private const string    FMS_CTRL_REG_CONV_CAPS       = "ConvCaps";
    private const string    FMS_CTRL_REG_CONV_FROM       = "From";
    private const string    FMS_CTRL_REG_CONV_TO         = "To";

    private const string    FMS_CTRL_REGCHG_REQ    = "RegChgReq";
    private const string    FMS_CTRL_REGCHG_CONF   = "RegChgConf";

    private const string    FMS_CTRL_SUBCOMP       = "SubComponent";

    private const string    FMS_CTRL_REGLIST_REQ        = "RegListReq";
    private const string    FMS_CTRL_REGLIST_CONF       = "RegListConf";
    private const string    FMS_CTRL_REGLIST_FILTER     = "RegListFilter";
    private const string    FMS_CTRL_REGLIST_COMPONENT  = "RegListComp";
    private const string    FMS_CTRL_REGCOMPUTER        = "RegComputer";

    #endregion

    #region foaming connection strings functions

    /// <summary>
    /// Builds an address of the form tcp/&lt;port&gt;/&lt;host&gt; from the cached info server
    /// fields; port 4000 and host srv1 give "tcp/4000/srv1". Until a CreateFoamInitStrings call
    /// with an info component name has matched, both fields are null, and the concatenation yields
    /// "tcp//".
    /// </summary>
    internal static string InfoConn
    {
      get
      {
        return  "tcp/" + sInfoServerPort + "/" + sInfoServerName;
      }
    }

    /// <summary>
    /// Same tcp/&lt;port&gt;/&lt;host&gt; form, built from the voice server fields.
    /// CreateFoamInitStrings fills them only when it is given a voice component name that appears
    /// in the registration list.
    /// </summary>
    internal static string VoiceConn
    {
      get
      {
        return "tcp/" + sVoiceServerPort  + "/" + sVoiceServerName;
      }
    }

    /// <summary>
    /// Queries the control server at the given host and port for its registered components. It
    /// caches where the CFG, UID and SNFS components run, plus the three components named by the
    /// arguments. Null or empty component names leave their fields untouched. Returns false on any
    /// connection or protocol failure, and true once the list has been walked, even when nothing
    /// matched.
    /// </summary>
    internal static bool CreateFoamInitStrings(string arg_sCtrlName, string arg_sCtrlPort, string arg_sInfoComp, string arg_sVoiceComp, string arg_sVoiceGwComp)
    {
      if (OMClientAddin_Globals.g_log != null)
      {
        OMClientAddin_Globals.g_log.Log(Level.Verbose, string.Format("CreateFoamInitStrings - Ctrl Server: {0}", (arg_sCtrlName == null ? "" : arg_sCtrlName)));
        OMClientAddin_Globals.g_log.Log(Level.Verbose, string.Format("CreateFoamInitStrings - Ctrl Port: {0}", (arg_sCtrlPort == null ? "" : arg_sCtrlPort)));
      }

      // An empty host or port is thrown rather than returned as false; the callers in this class
      // all wrap the call in a try block for that reason.
      if (string.IsNullOrEmpty(arg_sCtrlPort) || string.IsNullOrEmpty(arg_sCtrlName))
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Warning, "CreateFoamInitStrings - Ctrl Port or Server is Empty");
        throw new ArgumentNullException();
      }

      // ret_val receives the status of each getter call. As the code reads it, 0 means the
      // requested field was absent, and the port fallbacks below rely on that.
      int ret_val = 0;
      int lidx = 0;

      // Connect to the Foam Control Server
      CsFoamConnection ctrlConn = new CsFoamConnection("tcp/" + arg_sCtrlPort + "/" + arg_sCtrlName);
      // From here on, each failure path disconnects before returning false, so no control
      // connection is left open.
      if (!ctrlConn.isOk())
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Warning, "CreateFoamInitStrings: Connect to tcp/" + arg_sCtrlPort + "/" + arg_sCtrlName + " failed");
        return false;
      }

      // Create the data unit
      CsFoamDataUnit dataUnit = new CsFoamDataUnit(true);
      // The request is created with true and checked with isData before use; it carries only the
      // RegListReq message type. The same variable is then passed by reference to receive the
      // confirmation, with a wait limit of 60000, far longer than the 10 used for the info and
      // voice requests elsewhere.
      if (!dataUnit.isData())
      {
        ctrlConn.disconnectFromServer();

        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantCreateDataUnit");
        return false;
      }

      // Set the message type request for list of registered components
      if (!dataUnit.setString(FMS_MSG_TYPE, FMS_CTRL_REGLIST_REQ))
      {
        ctrlConn.disconnectFromServer();

        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantSetString");
        return false;
      }

      // Send the message to the server
      if (!ctrlConn.sendData(ref dataUnit))
      {
        ctrlConn.disconnectFromServer();

        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantSendData");
        return false;
      }

      // Receive the confirmation from the server
      if (!ctrlConn.receiveDataTimeout(ref dataUnit, 60000))
      {
        ctrlConn.disconnectFromServer();

        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "CreateFoamInitStrings - CantReceiveData");
        return false;
      }
      
      // Analyze the recevied data unit. First check the result and print the error string in case of failure
      if (dataUnit.getULong(FMS_MSG_RESULT, 1, ref ret_val) != 0)
      {
        // Result is read with a default of 1, so a reply that lacks Result lands here just like an
        // error reply. ErrText, or "Error" when it is absent, goes to the log.
        ctrlConn.disconnectFromServer();

        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("CreateFoamInitStrings - Error {0}", dataUnit.getString(FMS_MSG_ERRTEXT, "Error", ref ret_val)));
        return false;
      }

      // Closed before parsing, because everything needed is already in dataUnit.
      ctrlConn.disconnectFromServer();

      if (OMClientAddin_Globals.g_log != null)
        OMClientAddin_Globals.g_log.Log(Level.Verbose, "CreateFoamInitStrings - Analyzing RegListReq");

      lidx = 0;
      // Walks the RegListComp sub-units at index 0, 1, 2 and so on until getSubUnit returns false,
      // refilling the one comp object on each pass. One entry can match several branches below,
      // since each branch tests the name on its own.
      for (CsFoamDataUnit comp = new CsFoamDataUnit(); dataUnit.getSubUnit(FMS_CTRL_REGLIST_COMPONENT, lidx, ref comp); lidx++)
      {
        // extract component name
        string name = comp.getString(FMS_CTRL_REGNAME, "NONAME", ref ret_val);

        // extract Cfg component computer and port
        if (name.ToLower().CompareTo(FMS_COMP_CFG.ToLower()) == 0)
        {
          // The computer defaults to the control server's host name when the entry has none.
          sCfgSvrName = comp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref ret_val);
          // A loopback or any-address entry would send the client to its own machine, so the
          // control server's host name is used instead. The UID and SNFS entries below get no such
          // replacement.
          if (sCfgSvrName.CompareTo("127.0.0.1") == 0
              || sCfgSvrName.CompareTo("0.0.0.0") == 0)
          {
            sCfgSvrName = arg_sCtrlName;
          }

          // A missing port becomes 0 and is stored as the string "0".
          sCfgSvrPort = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val).ToString();
        }

        // extract UID component computer and port
        if (name.ToLower().CompareTo(FMS_COMP_UID.ToLower()) == 0)
        {
          sUIDSvrName = comp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref ret_val);

          sUIDSvrPort = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val).ToString();
        }

        // Extract SNFS server data
        if (name.ToLower().CompareTo(FMS_COMP_SNFS.ToLower()) == 0)
        {
          sSNFSServerName = comp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref ret_val);
          sSNFSServerPort = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val).ToString();
        }

        // Skipped when no info component name was given, which is how GetFmsrvCfgSets and the two
        // SNFS name lookups call this method.
        if (!String.IsNullOrEmpty(arg_sInfoComp) && name.ToLower().CompareTo(arg_sInfoComp.ToLower()) == 0)
        {
          sInfoServerName = comp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref ret_val);
          // The extra argument 1 selects the second RegPort value, the same way the AllowedNumber
          // reads use 0 to 2. If that index is absent (ret_val 0), the first value is used. A
          // component registered with ports 5000 and 5001 gets 5001; one with only 5000 gets 5000.
          ushort port = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val, 1);
          sInfoServerPort = port.ToString();

          if (ret_val == 0)
          {
            port = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val);
            sInfoServerPort = port.ToString();
          }
        }

        // Same second-port-then-first rule as for the info component.
        if (!String.IsNullOrEmpty(arg_sVoiceComp) && name.ToLower().CompareTo(arg_sVoiceComp.ToLower()) == 0)
        {
          sVoiceServerName = comp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref ret_val);
          ushort port = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val, 1);
          sVoiceServerPort = port.ToString();

          if (ret_val == 0)
          {
            port = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val);
            sVoiceServerPort = port.ToString();
          }
        }

        // Voice gateway entry, with the same second-port-then-first rule.
        if (!String.IsNullOrEmpty(arg_sVoiceGwComp) && name.ToLower().CompareTo(arg_sVoiceGwComp.ToLower()) == 0)
        {
          sVoiceGwServerName = comp.getString(FMS_CTRL_REGCOMPUTER, arg_sCtrlName, ref ret_val);
          ushort port = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val, 1);
          sVoiceGwServerPort = port.ToString();

          if (ret_val == 0)
          {
            sVoiceGwServerPort = comp.getUShort(FMS_CTRL_REGPORT, 0, ref ret_val).ToString();
          }
        }
      }

      // True only means the list arrived and was walked. Any component missing from it keeps its
      // earlier cached value, which may be null.
      return true;
    }
    #endregion

    #region get configuration files

    /// <summary>
    /// Requests one named configuration over an already open connection and leaves the reply in
    /// arg_oTargetData, creating a unit when the caller passed null. The caller owns the
    /// connection: it is closed here only when sending or receiving fails. After true, or after a
    /// server-side error, the caller must still close it.
    /// </summary>
    internal static bool GetConfigurationFile(ref CsFoamConnection arg_oConn, ref CsFoamDataUnit arg_oTargetData, string arg_sCfgFile)
    {
      int ret_val = 0;

      // An unusable connection is rejected, not reopened.
      if (!arg_oConn.isOk())  // do not use previous connection
      {
        return false;
      }

      if (String.IsNullOrEmpty(arg_sCfgFile))
        return false;

      // get configuration file
      // -------------------------
      CsFoamDataUnit cfgData = new CsFoamDataUnit(true);
      if (cfgData.isData())
      {
        // The name is sent without an extension; GetFmsrvCfgSets passes "voiceclient" and logs it
        // as voiceclient.cfg.
        cfgData.setLong(FOAM_CFG_CMD, FoamCfgCmdGet);
        cfgData.setString(FOAM_CFG_NAME,    arg_sCfgFile);
        if (arg_oTargetData == null)
          arg_oTargetData = new CsFoamDataUnit();

        if (!arg_oConn.sendData(ref cfgData))
        {
          arg_oConn.disconnectFromServer();
          return false;
        }

        // This receive takes no timeout argument, unlike the other receives in this class.
        if (!arg_oConn.receiveData(arg_oTargetData))
        {
          arg_oConn.disconnectFromServer();
          return false;
        }

        // resp defaults to 1, so a reply without it counts as a failure; only an explicit 0
        // returns true.
        if (arg_oTargetData.getLong(FOAM_CFG_RESP, 1, ref ret_val) != 0)  // Error during configuration
        {
          return false;
        }
        else
        {
          return true;
        }
      }
      // Reached when the request unit could not be created; the connection stays open for the
      // caller.
      return false;
    }
    
    #endregion

    #region UserInfo

    /// <summary>
    /// Loads the current user's settings in three stages. First it resolves component names and
    /// server locations, then it asks the info server for the user id and the user record, and
    /// finally, if a voicebox number is known, it asks the voice server for its user properties.
    /// Fields missing from a reply keep their existing setting. Returns true only when the voice
    /// stage succeeds. A failed info stage is only logged, and the voice stage still runs with the
    /// settings already held.
    /// </summary>
    internal static bool GetUserInfo()
    {
      Dictionary<string, Dictionary<string, string>> dicCfgSets;
      Dictionary<string, string> dicCfgSetInfo;
      string compName;

      try
      {
        // Names are resolved from a configuration set only when no info component is configured
        // yet and a set name is given. If the set name is not among the returned sets, the
        // settings stay as they are. GetFmsrvCfgSets always stores the three keys read here, with
        // an empty string for an absent entry, so an empty name can reach CreateFoamInitStrings,
        // which then skips that component.
        if (String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp) && !String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
        {
          // Get ConfigurationSets from Server
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Verbose, "GetUserInfo: Get ConfigurationSets for Connection to Messaging Server");
          
          try
          {
            // GetFmsrvCfgSets already runs CreateFoamInitStrings without component names. The call
            // after this block runs it again with the resolved names so that the info and voice
            // fields get filled.
            dicCfgSets = GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
            if (dicCfgSets != null)
            {
              dicCfgSetInfo = null;
              if (dicCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dicCfgSetInfo))
              {
                compName = null;
                if (dicCfgSetInfo.TryGetValue(@"InfoComp", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvInfoComp = compName;
                } 
                else
                {
                  OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                }

                if (dicCfgSetInfo.TryGetValue(@"VoiceComp", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = compName;
                } 
                else
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                }

                if (dicCfgSetInfo.TryGetValue(@"VoiceGW", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = compName;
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
              OMClientAddin_Globals.g_log.Log(Level.Exception, @"GetUserInfo: Can't get ConfigurationSets for Connection to Messaging Server" + "\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
            return false;
          }
        }

        // Runs whether or not a configuration set was consulted, using whatever component names
        // the settings hold. InfoConn and VoiceConn below depend on what it caches.
        if (!CreateFoamInitStrings(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort, OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
        {
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: Can't get Connection to Messaging Server" + "\n");
          return false;
        }
      }
      catch (Exception ex)
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: Can't get Connection to Messaging Server:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
        return false;
      }

      // The login name is both the search key for GetUserId and the fallback id when that search
      // yields nothing.
      string userName = OMClientAddin_Globals.g_Settings.UserName;
      
      // Get UserId from InfoServer
      CsFoamDataUnit userIdReq = new CsFoamDataUnit(true);

      if (userIdReq.isData())
      {
        // rpcinfo request that searches by login for this user name.
        userIdReq.setString("Command", "GetUserId");
        userIdReq.setString("MessageType", "rpcinfo");
        userIdReq.setString("QueryString", userName);
        userIdReq.setString("QueryType", "login");

        CsFoamConnection infoConn = new CsFoamConnection(InfoConn);

        if (infoConn.isOk())
        {
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("GetUserInfo: send GetUserId to InfoServer '{0}' '{1}'", InfoConn, userIdReq.DumpBuf()));

          if (infoConn.sendData(ref userIdReq))
          {
            CsFoamDataUnit gotUserId = new CsFoamDataUnit();

            // Waits with a limit of 10. The same connection is reused for the GetUserInfo request
            // that follows, and it is closed only once, after both exchanges.
            if (infoConn.receiveDataTimeout(ref gotUserId, 10))
            {
              if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("GetUserInfo: receive GetUserId '{0}'", gotUserId.DumpBuf()));

              int ret_val = 0;
              string userId = userName;

              // A reply carries its status in Status or, when that field is absent (ret_val 0), in
              // Result, with -1 as the default. Failure means a nonzero status or both fields
              // missing. On failure the method only logs and still tries to take a UserId from the
              // reply.
              long rpcResult = gotUserId.getLong("Status", -1, ref ret_val);
              if (ret_val == 0)
                rpcResult = gotUserId.getLong(FMS_MSG_RESULT, -1, ref ret_val);

              if ((rpcResult != 0) || (ret_val == 0))
              {
                if (OMClientAddin_Globals.g_log != null)
                  OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetUserInfo: GetUserId failed --> trying Username '{0}' as Id", userId));
              }

              // A missing or empty UserId falls back to the login name: for login "user1" with no
              // UserId in the reply, the next request asks for "user1".
              userId = gotUserId.getString("UserId", userId, ref ret_val);
              if ((ret_val == 0) || string.IsNullOrEmpty(userId))
              {
                userId = userName;
                if (OMClientAddin_Globals.g_log != null)
                  OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetUserInfo: GetUserId failed --> trying Username '{0}' as Id", userId));
              }

              // Second request on the open info connection, asking for the full user record by the
              // resolved id.
              CsFoamDataUnit userInfoReq = new CsFoamDataUnit(true);
              if (userInfoReq.isData())
              {
                userInfoReq.setString("Command", "GetUserInfo");
                userInfoReq.setString("MessageType", "rpcinfo");
                userInfoReq.setString("UserId", userId);

                if (OMClientAddin_Globals.g_log != null)
                  OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("GetUserInfo: send GetUserInfo to InfoServer '{0}' '{1}'", InfoConn, userInfoReq.DumpBuf()));

                if (infoConn.sendData(ref userInfoReq))
                {
                  CsFoamDataUnit responseUserInfo = new CsFoamDataUnit();

                  if (infoConn.receiveDataTimeout(ref responseUserInfo, 10))
                  {
                    if (OMClientAddin_Globals.g_log != null)
                      OMClientAddin_Globals.g_log.Log(Level.Debug, "GetUserInfo: receive GetUserInfo");

                    rpcResult = responseUserInfo.getLong("Status", -1, ref ret_val);
                    if (ret_val == 0)
                      rpcResult = responseUserInfo.getLong(FMS_MSG_RESULT, -1, ref ret_val);

                    // Same Status-then-Result rule as for the user id reply. On failure nothing in
                    // the settings changes.
                    if ((rpcResult != 0) || (ret_val == 0))
                    {
                      if (OMClientAddin_Globals.g_log != null)
                        OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetUserInfo: GetUserInfo failed with rc='{0}'", rpcResult));
                    }
                    else
                    {
                      if (OMClientAddin_Globals.g_log != null)
                        OMClientAddin_Globals.g_log.Log(Level.Info, string.Format("GetUserInfo: GetUserInfo with UserId '{0}' succeeded", userId));

                      // Each read passes the current setting as its default, so a field absent
                      // from the reply leaves that setting as it was.
                      OMClientAddin_Globals.g_Settings.VoxPhoneNumber = responseUserInfo.getString("CtiPhone", OMClientAddin_Globals.g_Settings.VoxPhoneNumber, ref ret_val);
                      OMClientAddin_Globals.g_Settings.VoxToMyPhone = responseUserInfo.getString("ToMyPhoneNumber", OMClientAddin_Globals.g_Settings.VoxToMyPhone, ref ret_val);
                      OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn = responseUserInfo.getString("ToMyPhoneOAD", OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn, ref ret_val);
                      // When ToMyPhoneOAD was missing and the setting is empty, CtiOad is tried
                      // next; if that is absent too, the setting stays an empty string.
                      if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn))
                      {
                        OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn = responseUserInfo.getString("CtiOad", "", ref ret_val);
                      }
                      // Voicebox is tried first and, when absent, VoiceBox, so either spelling
                      // fills VoxNumber. With neither, VoxNumber becomes empty, and the voice
                      // stage below is then skipped.
                      OMClientAddin_Globals.g_Settings.VoxNumber = responseUserInfo.getString("Voicebox", "", ref ret_val);
                      if (ret_val == 0)
                      {
                        OMClientAddin_Globals.g_Settings.VoxNumber = responseUserInfo.getString("VoiceBox", "", ref ret_val);
                      }
                      OMClientAddin_Globals.g_Settings.VoxPin = responseUserInfo.getString("Pin", OMClientAddin_Globals.g_Settings.VoxPin, ref ret_val);
                      // VoxAllowed is rebuilt from AllowedNumber at indexes 0 to 2, each an empty
                      // string when absent, so after this branch the list always holds exactly
                      // three items.
                      OMClientAddin_Globals.g_Settings.VoxAllowed = new StringCollection();
                      OMClientAddin_Globals.g_Settings.VoxAllowed.Add(responseUserInfo.getString("AllowedNumber", "", ref ret_val, 0));
                      OMClientAddin_Globals.g_Settings.VoxAllowed.Add(responseUserInfo.getString("AllowedNumber", "", ref ret_val, 1));
                      OMClientAddin_Globals.g_Settings.VoxAllowed.Add(responseUserInfo.getString("AllowedNumber", "", ref ret_val, 2));
                      OMClientAddin_Globals.g_Settings.VoxProject = responseUserInfo.getString("Project", OMClientAddin_Globals.g_Settings.VoxProject, ref ret_val);
                      OMClientAddin_Globals.g_Settings.VoxLanguage = responseUserInfo.getString("Language", OMClientAddin_Globals.g_Settings.VoxLanguage, ref ret_val);
                      OMClientAddin_Globals.g_Settings.VoxMwi = responseUserInfo.getString("MwiPhoneNumber", OMClientAddin_Globals.g_Settings.VoxMwi, ref ret_val);
                      // The boolean is stored as "Y" or "N", with "Y" when the field is absent;
                      // SetUserInfo sends this string form back as
                      // User_EnableCallerNumberReporting.
                      OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = responseUserInfo.getBool("CallerNumberReportingEnabled", true, ref ret_val) ? "Y" : "N";
                      OMClientAddin_Globals.g_Settings.FaxNumber = responseUserInfo.getString("FaxNumber", OMClientAddin_Globals.g_Settings.FaxNumber, ref ret_val);
                      OMClientAddin_Globals.g_Settings.SmsNumber = responseUserInfo.getString("SmsNumber", OMClientAddin_Globals.g_Settings.SmsNumber, ref ret_val);
                      OMClientAddin_Globals.g_Settings.SmsMaxParts = responseUserInfo.getLong("MaxSmsParts", OMClientAddin_Globals.g_Settings.SmsMaxParts, ref ret_val);
                    }
                  }
                  else if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't receive UserInfo");
                }
                else if (OMClientAddin_Globals.g_log != null)
                  OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't send UserInfo request");
              }
            }
            else if (OMClientAddin_Globals.g_log != null)
              OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't receive UserId");
          }
          else if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't send UserId request");

          // Closes the info connection on every path that got past a successful connect, including
          // failed sends and receives.
          infoConn.disconnectFromServer();
        }
        else if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetUserInfo:  can't connect to Infoserver {0}", InfoConn));
      }

      // The voice stage needs a voicebox number, either just read from the info server or already
      // in the settings. Without one, the method returns false even if the info stage succeeded.
      if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber))
      {
        CsFoamDataUnit voiceReq = new CsFoamDataUnit(true);
        if (voiceReq.isData())
        {
          voiceReq.setString("MessageType", "MSXVoiceClient");
          voiceReq.setString("Function", "MSXClientCall");
          voiceReq.setString("ClientFunction", "GetMSXUserProps");
          // VoiceComp and VoiceConn carry component names from the settings. The request itself
          // goes to the voice server address cached by CreateFoamInitStrings.
          voiceReq.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp);
          voiceReq.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp);
          voiceReq.setString("VoiceAddress", OMClientAddin_Globals.g_Settings.VoxNumber);

          CsFoamConnection voiceConn = new CsFoamConnection(VoiceConn);

          if (voiceConn.isOk())
          {
            if (OMClientAddin_Globals.g_log != null)
              OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("GetUserInfo: send GetMsxUserInfo to VoiceServer '{0}' '{1}'", VoiceConn, voiceReq.DumpBuf()));

            if (voiceConn.sendData(ref voiceReq))
            {
              CsFoamDataUnit gotUserInfo = new CsFoamDataUnit();

              // Same wait limit of 10 as the info server requests.
              if (voiceConn.receiveDataTimeout(ref gotUserInfo, 10))
              {
                int rpcResult = 0;

                int ret_val = 0;

                if (OMClientAddin_Globals.g_log != null)
                  OMClientAddin_Globals.g_log.Log(Level.Debug, "GetUserInfo: receive GetMsxUserInfo");

                // Disconnects as soon as the reply is in. Both outcomes below return, so the
                // disconnect after this block runs only after a failed send or receive.
                voiceConn.disconnectFromServer();

                // The voice server reports its status in ProcessFoamJob. Success needs the field
                // present (ret_val not 0) and equal to 0.
                rpcResult = gotUserInfo.getLong("ProcessFoamJob", -1, ref ret_val);

                if ((rpcResult != 0) || (ret_val == 0))
                {
                  if (OMClientAddin_Globals.g_log != null)
                    OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetUserInfo: GetMsxUserInfo failed with rc='{0}' {1}", rpcResult, gotUserInfo.getString("Error", "", ref ret_val)));
                  return false;
                }
                else
                {
                  // Overwrites values just taken from the info server. VoxAllowed is rebuilt from
                  // AllowedNumber_1 to AllowedNumber_3, and the other fields keep their current
                  // value when absent. These are the field names SetUserInfo sends.
                  OMClientAddin_Globals.g_Settings.VoxAllowed = new StringCollection();
                  OMClientAddin_Globals.g_Settings.VoxAllowed.Add(gotUserInfo.getString("AllowedNumber_1", "", ref ret_val));
                  OMClientAddin_Globals.g_Settings.VoxAllowed.Add(gotUserInfo.getString("AllowedNumber_2", "", ref ret_val));
                  OMClientAddin_Globals.g_Settings.VoxAllowed.Add(gotUserInfo.getString("AllowedNumber_3", "", ref ret_val));
                  OMClientAddin_Globals.g_Settings.VoxPin = gotUserInfo.getString("User_Pin", OMClientAddin_Globals.g_Settings.VoxPin, ref ret_val);
                  OMClientAddin_Globals.g_Settings.VoxProject = gotUserInfo.getString("User_Script", OMClientAddin_Globals.g_Settings.VoxProject, ref ret_val);
                  OMClientAddin_Globals.g_Settings.VoxLogCall = gotUserInfo.getString("User_Log_Call", OMClientAddin_Globals.g_Settings.VoxLogCall, ref ret_val);
                  OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = gotUserInfo.getString("User_EnableCallerNumberReporting", OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting, ref ret_val);
                  OMClientAddin_Globals.g_Settings.VoxToMyPhone = gotUserInfo.getString("User_ToMyPhoneNumber", OMClientAddin_Globals.g_Settings.VoxToMyPhone, ref ret_val);
                  OMClientAddin_Globals.g_Settings.VoxLanguage = gotUserInfo.getString("User_Audio", OMClientAddin_Globals.g_Settings.VoxLanguage, ref ret_val);
                  return true;
                }
              }
              else if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(Level.Warning, "GetUserInfo: can't receive GetMsxUserInfo Result");
            }
            else if (OMClientAddin_Globals.g_log != null)
              OMClientAddin_Globals.g_log.Log(Level.Exception, "GetUserInfo: can't send SetUserInfo request");

            voiceConn.disconnectFromServer();
          }
          else if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetUserInfo:  can't connect to VoiceServer {0}", VoiceConn));
        }
      }
      return false;
    }

    /// <summary>
    /// Writes the user's voice properties from the settings to the voice server as a
    /// SetMSXUserProps request. Before that it runs the same component resolution and server lookup
    /// as GetUserInfo. Returns true only when the reply has ProcessFoamJob present and equal to 0;
    /// every other outcome is logged and returns false.
    /// </summary>
    internal static bool SetUserInfo()
    {
      Dictionary<string, Dictionary<string, string>> dicCfgSets;
      Dictionary<string, string> dicCfgSetInfo;
      string compName;

      try
      {
        // Same resolution as in GetUserInfo, done only when no info component is set and a
        // configuration set name is.
        if (String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp) && !String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
        {
          // Get ConfigurationSets from Server
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Verbose, "SetUserInfo: Get ConfigurationSets for Connection to Messaging Server");

          try
          {
            dicCfgSets = GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
            if (dicCfgSets != null)
            {
              dicCfgSetInfo = null;
              if (dicCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dicCfgSetInfo))
              {
                compName = null;
                if (dicCfgSetInfo.TryGetValue(@"InfoComp", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvInfoComp = compName;
                }
                else
                {
                  OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                }

                if (dicCfgSetInfo.TryGetValue(@"VoiceComp", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = compName;
                }
                else
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                }

                if (dicCfgSetInfo.TryGetValue(@"VoiceGW", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = compName;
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
              OMClientAddin_Globals.g_log.Log(Level.Exception, @"SetUserInfo: Can't get ConfigurationSets for Connection to Messaging Server" + "\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
            return false;
          }
        }

        // Locates the voice server for VoiceConn. If this fails, the method ends before any
        // request is built.
        if (!CreateFoamInitStrings(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort, OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
        {
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, "SetUserInfo: Can't get Connection to Messaging Server\n");
          return false;
        }
      }
      catch (Exception ex)
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "SetUserInfo: Can't get Connection to Messaging Server\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
        return false;
      }
      
      // Mirrors the fields GetUserInfo reads back from the voice server, under the same User_
      // names.
      CsFoamDataUnit voiceReq = new CsFoamDataUnit(true);
      if (voiceReq.isData())
      {
        voiceReq.setString("MessageType", "MSXVoiceClient");
        voiceReq.setString("Function", "MSXClientCall");
        voiceReq.setString("ClientFunction", "SetMSXUserProps");
        voiceReq.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp);
        voiceReq.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp);
        voiceReq.setString("VoiceAddress", OMClientAddin_Globals.g_Settings.VoxNumber);
        // VoxAllowed must not be null here. Up to three allowed numbers are sent, and missing
        // positions go out as empty strings: a list holding only "123" sends "123", "" and "".
        // Entries past the third are not sent.
        if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 0)
        {
          voiceReq.setString("AllowedNumber_1", OMClientAddin_Globals.g_Settings.VoxAllowed[0]);
        }
        else
        {
          voiceReq.setString("AllowedNumber_1", "");
        }
        if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 1)
        {
          voiceReq.setString("AllowedNumber_2", OMClientAddin_Globals.g_Settings.VoxAllowed[1]);
        }
        else
        {
          voiceReq.setString("AllowedNumber_2", "");
        }
        if (OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 2)
        {
          voiceReq.setString("AllowedNumber_3", OMClientAddin_Globals.g_Settings.VoxAllowed[2]);
        }
        else
        {
          voiceReq.setString("AllowedNumber_3", "");
        }
        voiceReq.setString("User_Pin", OMClientAddin_Globals.g_Settings.VoxPin);
        voiceReq.setString("User_Script", OMClientAddin_Globals.g_Settings.VoxProject);
        voiceReq.setString("User_Audio", OMClientAddin_Globals.g_Settings.VoxLanguage);
        voiceReq.setString("User_Log_Call", OMClientAddin_Globals.g_Settings.VoxLogCall);
        voiceReq.setString("User_EnableCallerNumberReporting", OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting);
        voiceReq.setString("User_ToMyPhoneNumber", OMClientAddin_Globals.g_Settings.VoxToMyPhone);
        
        CsFoamConnection voiceConn = new CsFoamConnection(VoiceConn);

        if (voiceConn.isOk())
        {
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("SetUserInfo: send SetMSXUserProps to VoiceServer '{0}'", VoiceConn));

          if (voiceConn.sendData(ref voiceReq))
          {
            CsFoamDataUnit gotUserInfo = new CsFoamDataUnit();

            // Same wait limit of 10 as in GetUserInfo.
            if (voiceConn.receiveDataTimeout(ref gotUserInfo, 10))
            {
              int rpcResult = 0;
              int ret_val = 0;
              
              if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("SetUserInfo: receive SetMSXUserProps '{0}'", gotUserInfo.DumpBuf()));

              // Disconnects before parsing; the disconnect further down runs only after a failed
              // send or receive.
              voiceConn.disconnectFromServer();

              rpcResult = gotUserInfo.getLong("ProcessFoamJob", -1, ref ret_val);

              if ((rpcResult != 0) || (ret_val == 0))
              {
                if (OMClientAddin_Globals.g_log != null)
                  OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("SetUserInfo: SetMSXUserProps failed with rc='{0}' {1}", rpcResult, gotUserInfo.getString("Error", "", ref ret_val)));
                return false;
              }
              return true;
            }
            else if (OMClientAddin_Globals.g_log != null)
              OMClientAddin_Globals.g_log.Log(Level.Warning, "SetUserInfo: can't receive SetMSXUserProps Result");
          }
          else if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, "SetUserInfo: can't send SetMSXUserProps request");

          voiceConn.disconnectFromServer();
        }
        else if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("SetUserInfo:  can't connect to VoiceServer {0}", VoiceConn));
      }

      // Reached when the request unit cannot be created, the connection fails, or sending or
      // receiving fails.
      return false;
    }
    #endregion

    /// <summary>
    /// Reads the voiceclient configuration from the configuration server and returns a map from
    /// each configuration set name to its component names. It first runs CreateFoamInitStrings
    /// without component names, just to locate the configuration server, and then opens its own
    /// connection there. Returns null when locating, connecting or fetching fails.
    /// </summary>
    internal static Dictionary<string, Dictionary<string, string>> GetFmsrvCfgSets(string arg_sServer, string arg_sPort)
    {
      try
      {
        if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
        {
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetFmsrvCfgSets: Can't get Connection to Messaging Server tcp/{0}/{1}  {2}\n", arg_sPort, arg_sServer, CsFec.GetErrorString()));
          return null;
        }
      }
      catch (Exception ex)
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "GetFmsrvCfgSets: Can't get Connection to Messaging Server:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
        return null;
      }

      // Connect to the Foam Configuration Server
      CsFoamConnection cfgConn = new CsFoamConnection("tcp/" + sCfgSvrPort + "/" + sCfgSvrName);
      // The address comes from the configuration server location just cached by
      // CreateFoamInitStrings, where a loopback entry has already been replaced by the control
      // server host.
      if (!cfgConn.isOk())
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetFmsrvCfgSets: Can't get Configuration Connection to Messaging Server tcp/{0}/{1} {2}\n", sCfgSvrPort, sCfgSvrName, CsFec.GetErrorString()));
        return null;
      }

      // Create output buffer
      CsFoamDataUnit fileData = new CsFoamDataUnit();

      // Fetch FOAM Configuration File
      if (GetConfigurationFile(ref cfgConn, ref fileData, "voiceclient"))
      {
        // The connection is closed on both branches, because GetConfigurationFile leaves it open
        // when it returns.
        cfgConn.disconnectFromServer();

        IntPtr pos;
        string element;
        FOAM_DATA_TYPE ret_type;

        pos = IntPtr.Zero;
        element = null;
        Dictionary<string, Dictionary<string, string>> rslt = new Dictionary<string, Dictionary<string, string>>();

        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("GetFmsrvCfgSets: Analyzing file data {0}\n", fileData.DumpBuf()));

        // The file content sits in the reply's data sub-unit. Its top-level elements are walked
        // with getFirstElement and getNextElement, with pos keeping the position between calls,
        // until FoamTypeInvalid marks the end.
        CsFoamDataUnit rdata = new CsFoamDataUnit(fileData.getSubUnit(FOAM_CFG_DATA));
        ret_type = rdata.getFirstElement(ref element, ref pos);

        int ret_val = 0;
        while (ret_type != FOAM_DATA_TYPE.FoamTypeInvalid)
        {
          // Only struct elements become configuration sets; elements of any other type are passed
          // over.
          if (ret_type == FOAM_DATA_TYPE.FoamTypeStruct)
          {
            CsFoamDataUnit cfgSet = new CsFoamDataUnit(rdata.getSubUnit(element));
            if (cfgSet.isData())
            {
              // Each set always gets all ten keys, with an empty string for any component the set
              // does not name, so callers always find the key even when its value is empty.
              Dictionary<string, string> dicCompNames = new Dictionary<string, string>();
              dicCompNames.Add("StoreComp", cfgSet.getString("StoreComp", "", ref ret_val));
              dicCompNames.Add("VoiceComp", cfgSet.getString("VoiceComp", "", ref ret_val));
              dicCompNames.Add("VoiceGW", cfgSet.getString("VoiceGW", "", ref ret_val));
              dicCompNames.Add("CtiComp", cfgSet.getString("CtiComp", "", ref ret_val));
              dicCompNames.Add("InfoComp", cfgSet.getString("InfoComp", "", ref ret_val));
              dicCompNames.Add("FifoComp", cfgSet.getString("FifoComp", "", ref ret_val));
              dicCompNames.Add("FaxNfyComp", cfgSet.getString("FaxNfyComp", "", ref ret_val));
              dicCompNames.Add("FaxSndComp", cfgSet.getString("FaxSndComp", "", ref ret_val));
              dicCompNames.Add("SmsNfyComp", cfgSet.getString("SmsNfyComp", "", ref ret_val));
              dicCompNames.Add("DialStoreComp", cfgSet.getString("DialStoreComp", "", ref ret_val));
              // The element name becomes the set name that callers look up with FmsrvCfgSet. The
              // lookup is case-sensitive, because the dictionary uses the default string comparer.
              rslt.Add(element, dicCompNames);
            }
          }

          //Nchstes Element
          ret_type = rdata.getNextElement(ref element, ref pos);
        }

        return rslt;
      }
      else
      {
        cfgConn.disconnectFromServer();

        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetFmsrvCfgSets: Can't get Configuration File voiceclient.cfg {0}\n", CsFec.GetErrorString()));
        return null;
      }
    }

    /// <summary>
    /// Lists the voice projects stored under data/voice on the SNFS server and returns a map from
    /// each project's display name to its directory name. The SNFS location comes from
    /// CreateFoamInitStrings, called without component names. Returns null when locating the
    /// server, opening the SNFS client or reading the directory fails; an empty map means no
    /// directory qualified.
    /// </summary>
    internal static Dictionary<string, string> GetVoxProjectNames(string arg_sServer, string arg_sPort)
    {
      try
      {
        if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
        {
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetVoxProjectNames: Can't get Connection to Messaging Server tcp/{0}/{1}  {2}\n", arg_sPort, arg_sServer, CsFec.GetErrorString()));
          return null;
        }
      }
      catch (Exception ex)
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "GetVoxProjectNames: Can't get Connection to Messaging Server:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
        return null;
      }

      // isData reports whether the client could be opened. Once it has been, every return path
      // calls UMount.
      CsSnfsClient snfsClient = new CsSnfsClient(sSNFSServerName, sSNFSServerPort, FOAM_SNFS_ALIAS, "FMSRVCFG_GET_VOICE_PROJECT_NAMES");
      if (!snfsClient.isData())
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetVoxProjectNames: Can't connect to snfs Server tcp/{0}/{1}  {2}\n", sSNFSServerPort, sSNFSServerName, snfsClient.GetErrorString()));
        return null;
      }

      string[] files = null;
      string[] dirs = null;
      if (!snfsClient.GetDirectoryContent("data/voice", out dirs, out files))
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetVoxProjectNames: Can't read snfs dir {0}\n", snfsClient.GetErrorString()));
        snfsClient.UMount();
        return null;
      }

      if (OMClientAddin_Globals.g_log != null)
        OMClientAddin_Globals.g_log.Log(Level.Debug, @"GetVoxProjectNames: analyzing project directories");

      StringCollection ProjectName = new StringCollection();
      Dictionary<string, string> ProjDictionary = new Dictionary<string, string>();

      // Directories whose names start with a dot are passed over, as are directories without a
      // readable event.ini.
      foreach (string projDir in dirs)
      {
        if (!projDir.StartsWith(@"."))
        {
          string eventIni = null;

          Dictionary<string, string> ProjDic = new Dictionary<string, string>();
          if (snfsClient.ReadTextFile("data/voice/" + projDir + "/event.ini", out eventIni))
          {
            string[] lines;
            // The text is split on line feeds, and the trim removes any trailing carriage return,
            // so both line endings parse alike. A line is kept only when it splits into exactly
            // two non-empty parts around "=": "Name = Sales" gives Name → Sales, while "a=b=c"
            // yields three parts and is dropped.
            lines = eventIni.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int ii = 0; ii < lines.Length; ii++)
            {
              string lineTrim = lines[ii].Trim();
              if (lineTrim.Contains("=") && !lineTrim.StartsWith("=") && !lineTrim.EndsWith("="))
              {
                string[] keyValue;
                keyValue = lineTrim.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue.Length == 2)
                {
                  // Keys must be unique within one event.ini, because Dictionary.Add throws
                  // ArgumentException on a repeated key.
                  ProjDic.Add(keyValue[0].Trim(), keyValue[1].Trim());
                }
              }
            }

            string iniValue = null;
            // A directory is listed unless it says otherwise. Loadable and loadable must each be
            // "1", and Type and type must each be "Project", whenever present; an absent key
            // passes. Type=Prompt excludes a directory, while a file holding only Name=Sales
            // includes it.
            if ((!ProjDic.TryGetValue(@"Loadable", out iniValue) || iniValue == @"1") &&
                (!ProjDic.TryGetValue(@"loadable", out iniValue) || iniValue == @"1") &&
                (!ProjDic.TryGetValue(@"Type", out iniValue) || iniValue == @"Project") &&
                (!ProjDic.TryGetValue(@"type", out iniValue) || iniValue == @"Project"))
            {
              // The display name comes from Name, then name, then the directory name itself. It
              // becomes the map key, so display names must be unique across projects or Add
              // throws.
              if (ProjDic.TryGetValue(@"Name", out iniValue))
              {
                ProjDictionary.Add(iniValue, projDir);
                ProjectName.Add(iniValue);
              }
              else if (ProjDic.TryGetValue(@"name", out iniValue))
              {
                ProjDictionary.Add(iniValue, projDir);
                ProjectName.Add(iniValue);
              }
              else
              {                
                ProjDictionary.Add(projDir, projDir);
                ProjectName.Add(projDir);
              }
            }
          }
        }
      }

      // Unmounts before returning the collected map.
      snfsClient.UMount();

      return ProjDictionary;
    }

    /// <summary>
    /// Lists the audio language directories under data/voice/Audio on the SNFS server, following
    /// the same open, list, parse and unmount sequence as GetVoxProjectNames. It returns display
    /// name → directory name, or null on any locate, open or read failure.
    /// </summary>
    internal static Dictionary<string, string> GetVoxLanguageNames(string arg_sServer, string arg_sPort)
    {
      try
      {
        if (!CreateFoamInitStrings(arg_sServer, arg_sPort, null, null, null))
        {
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetVoxLanguageNames: Can't get Connection to Messaging Server tcp/{0}/{1}  {2}\n", arg_sPort, arg_sServer, CsFec.GetErrorString()));
          return null;
        }
      }
      catch (Exception ex)
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "GetVoxLanguageNames: Can't get Connection to Messaging Server:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
        return null;
      }

      // Opens a separate SNFS client for this lookup; it is unmounted on every return after a
      // successful open.
      CsSnfsClient snfsClient = new CsSnfsClient(sSNFSServerName, sSNFSServerPort, FOAM_SNFS_ALIAS, "FMSRVCFG_GET_AUDIO_PROJECT_NAMES");
      if (!snfsClient.isData())
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetVoxLanguageNames: Can't connect to snfs Server tcp/{0}/{1}  {2}\n", sSNFSServerPort, sSNFSServerName, snfsClient.GetErrorString()));
        return null;
      }

      string[] files = null;
      string[] dirs = null;
      if (!snfsClient.GetDirectoryContent("data/voice/Audio", out dirs, out files))
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetVoxLanguageNames: Can't read snfs dir {0}\n", snfsClient.GetErrorString()));
        snfsClient.UMount();
        return null;
      }

      if (OMClientAddin_Globals.g_log != null)
        OMClientAddin_Globals.g_log.Log(Level.Debug, @"GetVoxLanguageNames: analyzing project directories");

      StringCollection ProjectName = new StringCollection();
      Dictionary<string, string> ProjDictionary = new Dictionary<string, string>();

      foreach (string projDir in dirs)
      {
        if (!projDir.StartsWith(@"."))
        {
          string eventIni = null;

          Dictionary<string, string> ProjDic = new Dictionary<string, string>();
          // Directories starting with a dot, or without a readable event.ini, are skipped. The
          // file is parsed into key/value pairs with the same rules as for projects.
          if (snfsClient.ReadTextFile("data/voice/Audio/" + projDir + "/event.ini", out eventIni))
          {
            string[] lines;
            lines = eventIni.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int ii = 0; ii < lines.Length; ii++)
            {
              string lineTrim = lines[ii].Trim();
              if (lineTrim.Contains("=") && !lineTrim.StartsWith("=") && !lineTrim.EndsWith("="))
              {
                string[] keyValue;
                keyValue = lineTrim.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue.Length == 2)
                {
                  ProjDic.Add(keyValue[0].Trim(), keyValue[1].Trim());
                }
              }
            }

            string iniValue = null;
            // Only the capitalised Type key is checked, and it must equal "Audio" when present. A
            // lower-case type key or any Loadable key has no effect here.
            if ((!ProjDic.TryGetValue(@"Type", out iniValue) || iniValue == @"Audio"))
            {
              // The display name comes from Name only, otherwise from the directory name;
              // lower-case name is not consulted. Display names must be unique, because Add throws
              // on a repeated key.
              if (ProjDic.TryGetValue(@"Name", out iniValue))
              {
                ProjDictionary.Add(iniValue, projDir);
                ProjectName.Add(iniValue);
              }
              else
              {
                ProjDictionary.Add(projDir, projDir);
                ProjectName.Add(projDir);
              }
            }
          }
        }
      }

      // Unmounts before returning the map, which may be empty.
      snfsClient.UMount();

      return ProjDictionary;
    }


    #region GetMsxCoverPages

    /// <summary>
    /// Fetches base document names from the info server, cover pages followed by letterheads, into
    /// one list. It first runs the same component resolution and server lookup as GetUserInfo.
    /// lstCoverPages is created only when at least one of the two arrays is present, so a true
    /// return can still leave it null.
    /// </summary>
    internal static bool GetMsxCoverPages(out ArrayList lstCoverPages)
    {
      // Assigned first so that the out parameter is null on every false return.
      lstCoverPages = null;

      Dictionary<string, Dictionary<string, string>> dicCfgSets;
      Dictionary<string, string> dicCfgSetInfo;
      string compName;

      try
      {
        // Same resolution as in GetUserInfo, done only when no info component is set and a
        // configuration set name is.
        if (String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvInfoComp) && !String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet))
        {
          // Get ConfigurationSets from Server
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Verbose, "GetMsxCoverPages: Get ConfigurationSets for Connection to Messaging Server");

          try
          {
            dicCfgSets = GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
            if (dicCfgSets != null)
            {
              dicCfgSetInfo = null;
              if (dicCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dicCfgSetInfo))
              {
                compName = null;
                if (dicCfgSetInfo.TryGetValue(@"InfoComp", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvInfoComp = compName;
                }
                else
                {
                  OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                }

                if (dicCfgSetInfo.TryGetValue(@"VoiceComp", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = compName;
                }
                else
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                }

                if (dicCfgSetInfo.TryGetValue(@"VoiceGW", out compName))
                {
                  OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = compName;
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
              OMClientAddin_Globals.g_log.Log(Level.Exception, @"GetMsxCoverPages: Can't get ConfigurationSets for Connection to Messaging Server" + "\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
            return false;
          }
        }

        if (!CreateFoamInitStrings(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort, OMClientAddin_Globals.g_Settings.FmsrvInfoComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp))
        {
          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, "GetMsxCoverPages: Can't get Connection to Messaging Server\n");
          return false;
        }
      }
      catch (Exception ex)
      {
        if (OMClientAddin_Globals.g_log != null)
          OMClientAddin_Globals.g_log.Log(Level.Exception, "GetMsxCoverPages: Can't get Connection to Messaging Server:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
        return false;
      }

      // Get Cover Pages from InfoServer
      CsFoamConnection infoConn = new CsFoamConnection(InfoConn);

      // Requests the base documents through the info server address cached by
      // CreateFoamInitStrings.
      if (infoConn.isOk())
      {
        CsFoamDataUnit reqCoverPages = new CsFoamDataUnit(true);

        if (reqCoverPages.isData())
        {
          // The request carries only the command and the message type.
          reqCoverPages.setString("Command", "GetBaseDocuments");
          reqCoverPages.setString("MessageType", "rpcinfo");

          if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("GetMsxCoverPages: send GetCoverPages to InfoServer '{0}' '{1}'", InfoConn, reqCoverPages.DumpBuf()));

          if (infoConn.sendData(ref reqCoverPages))
          {
            CsFoamDataUnit gotCoverPages = new CsFoamDataUnit();

            // Same wait limit of 10 as the other info server requests.
            if (infoConn.receiveDataTimeout(ref gotCoverPages, 10))
            {
              int ret_val = 0;

              // Disconnects as soon as the reply is in, before parsing it.
              infoConn.disconnectFromServer();

              if (OMClientAddin_Globals.g_log != null)
                OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("GetMsxCoverPages: receive GetCoverPages '{0}'", gotCoverPages.DumpBuf()));

              // Same Status-then-Result rule as in GetUserInfo. On failure the method falls
              // through to return false with lstCoverPages still null.
              long rpcResult = gotCoverPages.getLong("Status", -1, ref ret_val);
              if (ret_val == 0)
                rpcResult = gotCoverPages.getLong(FMS_MSG_RESULT, -1, ref ret_val);

              if ((rpcResult != 0) || (ret_val == 0))
              {
                if (OMClientAddin_Globals.g_log != null)
                  OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetMsxCoverPages: GetCoverPages failed with rc='{0}'", rpcResult));
              }
              else
              {
                if (OMClientAddin_Globals.g_log != null)
                  OMClientAddin_Globals.g_log.Log(Level.Info, string.Format("GetMsxCoverPages: GetCoverPages succeeded"));
                string[] docNames;
                // Cover pages are added first and letterheads after them: Coverpages {A, B} and
                // Letterheads {L} give A, B, L.
                docNames = gotCoverPages.getStringArray("Coverpages", null, ref ret_val);

                if (docNames != null)
                {
                  if (lstCoverPages == null)
                    lstCoverPages = new ArrayList();
                  lstCoverPages.AddRange(docNames);
                }

                docNames = gotCoverPages.getStringArray("Letterheads", null, ref ret_val);

                if (docNames != null)
                {
                  if (lstCoverPages == null)
                    lstCoverPages = new ArrayList();
                  lstCoverPages.AddRange(docNames);
                }

                // True means the status was good, whether or not either array was present.
                return true;
              }
            }
            else if (OMClientAddin_Globals.g_log != null)
              OMClientAddin_Globals.g_log.Log(Level.Exception, "GetMsxCoverPages: can't receive GetCoverPages");
          }
          else if (OMClientAddin_Globals.g_log != null)
            OMClientAddin_Globals.g_log.Log(Level.Exception, "GetMsxCoverPages: can't send GetCoverPages request");
        }

        infoConn.disconnectFromServer();
      }
      else if (OMClientAddin_Globals.g_log != null)
        OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("GetMsxCoverPages:  can't connect to Infoserver {0}", InfoConn));

      // Reached on any connection, request creation, send, receive or status failure.
      return false;
    }
    #endregion
  }
}
