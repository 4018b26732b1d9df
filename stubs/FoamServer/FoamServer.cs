// Stand-in for the fax / SMS / voice server (fmsrv), which drives telephone lines and cannot be
// had here. One process on one loopback port plays every component the add-ins talk to over
// FOAM: control (RegListReq), configuration (cfg Get), info (rpcinfo) and voice (MSXVoiceClient).
// The registration list points all components, SNFS included, back at this port; requests are
// told apart by their content. Transport: CsFoamConnection's tcp frames (4-byte big-endian
// length + the unit's text), one thread per connection, any number of exchanges on each.
//
// usage: FoamServer.exe <port> <datafolder> [host]
//   port 0 takes a free port (printed at start); host is sent as RegComputer, by default the
//   address the client reached. The server writes into the data folder: give it a copy of
//   stubs/FoamServer/data.
//
// Data folder (FOAM text files):
//   components.foam                 RegName: the registered component names
//   cfg/<name>.cfg                  configuration files (cfg Get); voiceclient.cfg holds the sets
//   users.foam                      User: Login, UserId and the fields GetUserInfo answers with
//   basedocuments.foam              Coverpages, Letterheads
//   mailboxes/<VoiceAddress>.foam   the mailbox properties (GetMSXUserProps, SetMSXUserProps)
//   spool/                          PlaySingleMessage: <job>.fmj (the request without the
//                                   message) and <job>_<FileName> (the message); no call is made
//   snfs/                           the SNFS export, SNFS_ROOT for the SNFS stand-in
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using foam_cswrapper;

class FoamServer
{
    [DllImport("foam64")]
    private static extern IntPtr FoamWriteBuffer(IntPtr hData, ref Int32 pLen);

    [DllImport("foam64")]
    private static extern void FoamFreeBuffer(IntPtr pBuffer);

    private static String m_sDataDir;
    private static String m_sHost;
    private static int m_iPort;
    private static int m_iJobCount;
    private static readonly object m_oLock = new object();

    static int Main(String[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: FoamServer.exe <port> <datafolder> [host]");
            return 2;
        }
        m_sDataDir = Path.GetFullPath(args[1]);
        m_sHost = (args.Length > 2) ? args[2] : null;
        TcpListener oListener = new TcpListener(IPAddress.Loopback, Int32.Parse(args[0]));
        oListener.Start();
        m_iPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
        Console.WriteLine("FoamServer listening on port {0}, data folder {1}", m_iPort, m_sDataDir);
        while (true)
        {
            Thread oThread = new Thread(serve);
            oThread.IsBackground = true;
            oThread.Start(oListener.AcceptSocket());
        }
    }

    private static void serve(object arg_oSocket)
    {
        Socket oSocket = (Socket)arg_oSocket;
        try
        {
            byte[] abLength, abText;
            while (((abLength = receive(oSocket, 4)) != null)
                && ((abText = receive(oSocket, IPAddress.NetworkToHostOrder(BitConverter.ToInt32(abLength, 0)))) != null))
            {
                using (CsFoamDataUnit oRequest = new CsFoamDataUnit(CsFoamDataUnit.createDataUnitFromBuffer(Encoding.UTF8.GetString(abText)), true))
                using (CsFoamDataUnit oReply = new CsFoamDataUnit(true))
                {
                    Console.WriteLine("{0}: {1}", oSocket.RemoteEndPoint, answer(oRequest, oReply, ((IPEndPoint)oSocket.LocalEndPoint).Address));
                    send(oSocket, oReply);
                }
            }
        }
        catch (Exception oExc)
        {
            // the client went away, also without reading its reply
            Console.WriteLine("{0}: {1}", oSocket.RemoteEndPoint, oExc.Message);
        }
        oSocket.Close();
    }

    /// <summary>
    /// fills the reply to one request; returns a line for the log
    /// </summary>
    private static String answer(CsFoamDataUnit arg_oRequest, CsFoamDataUnit arg_oReply, IPAddress arg_oLocal)
    {
        int iErr = 0;
        if (!arg_oRequest.isData())
            return result(arg_oReply, "request", "Result", "ErrText", "cannot parse the request");
        if (arg_oRequest.getString("MsgType", "", ref iErr) == "RegListReq")
            return regList(arg_oReply, (m_sHost != null) ? m_sHost : arg_oLocal.ToString());
        if (arg_oRequest.isElementSet("cmd"))
            return config(arg_oRequest, arg_oReply);
        String sMessageType = arg_oRequest.getString("MessageType", "", ref iErr);
        if (sMessageType == "rpcinfo")
            return info(arg_oRequest, arg_oReply, arg_oRequest.getString("Command", "", ref iErr));
        if ((sMessageType == "MSXVoiceClient") && (arg_oRequest.getString("Function", "", ref iErr) == "MSXClientCall"))
            return voice(arg_oRequest, arg_oReply, arg_oRequest.getString("ClientFunction", "", ref iErr));
        return result(arg_oReply, "request", "Result", "ErrText", "unknown request");
    }

    private static String regList(CsFoamDataUnit arg_oReply, String arg_sHost)
    {
        String[] asNames = components();
        if (asNames == null)
            return result(arg_oReply, "RegListReq", "Result", "ErrText", "no components.foam in " + m_sDataDir);
        arg_oReply.setString("MsgType", "RegListConf");
        arg_oReply.setULong("Result", 0);
        for (int i = 0; i < asNames.Length; i++)
        {
            CsFoamDataUnit oComp = new CsFoamDataUnit(arg_oReply.createSubUnit("RegListComp", i));
            oComp.setString("RegName", asNames[i]);
            oComp.setString("RegComputer", arg_sHost);
            oComp.setUShort("RegPort", (UInt16)m_iPort);
        }
        return "RegListReq: " + String.Join(" ", asNames) + " at " + arg_sHost + ":" + m_iPort;
    }

    private static String config(CsFoamDataUnit arg_oRequest, CsFoamDataUnit arg_oReply)
    {
        int iErr = 0;
        String sName = arg_oRequest.getString("name", "", ref iErr);
        CsFoamDataUnit oData = new CsFoamDataUnit();
        if (arg_oRequest.getLong("cmd", -1, ref iErr) != 0)
            return result(arg_oReply, "cfg " + sName, "resp", "ErrText", "only Get is served");
        if (!oData.readData(Path.Combine(m_sDataDir, "cfg", sName + ".cfg")))
            return result(arg_oReply, "cfg Get " + sName, "resp", "ErrText", "no configuration " + sName);
        arg_oReply.setLong("resp", 0);
        arg_oReply.setString("name", sName);
        arg_oReply.insertElementAsSubUnit(ref oData, "data");
        return "cfg Get " + sName;
    }

    private static String info(CsFoamDataUnit arg_oRequest, CsFoamDataUnit arg_oReply, String arg_sCommand)
    {
        int iErr = 0;
        String sLog = "rpcinfo " + arg_sCommand;
        if (arg_sCommand == "GetBaseDocuments")
        {
            CsFoamDataUnit oDocs = new CsFoamDataUnit();
            if (!oDocs.readData(Path.Combine(m_sDataDir, "basedocuments.foam")))
                return result(arg_oReply, sLog, "Status", "ErrText", "no basedocuments.foam");
            arg_oReply.setLong("Status", 0);
            arg_oReply.copyElementFrom(ref oDocs, null);
            oDocs.Dispose();
            return sLog;
        }
        if ((arg_sCommand != "GetUserId") && (arg_sCommand != "GetUserInfo"))
            return result(arg_oReply, sLog, "Status", "ErrText", "unknown command");

        // GetUserId looks the login up, GetUserInfo the user id
        String sKey = (arg_sCommand == "GetUserId") ? "Login" : "UserId";
        String sWanted = arg_oRequest.getString((arg_sCommand == "GetUserId") ? "QueryString" : "UserId", "", ref iErr);
        sLog += " " + sWanted;
        CsFoamDataUnit oUsers = new CsFoamDataUnit();
        CsFoamDataUnit oUser = new CsFoamDataUnit();
        if (oUsers.readData(Path.Combine(m_sDataDir, "users.foam")))
            for (int i = 0; oUsers.getSubUnit("User", i, ref oUser); i++)
                if (String.Equals(oUser.getString(sKey, null, ref iErr), sWanted, StringComparison.OrdinalIgnoreCase))
                    break;
        if (!oUser.isData())
            sLog = result(arg_oReply, sLog, "Status", "ErrText", "unknown user " + sWanted);
        else
        {
            arg_oReply.setLong("Status", 0);
            if (arg_sCommand == "GetUserId")
                arg_oReply.setString("UserId", oUser.getString("UserId", "", ref iErr));
            else
                arg_oReply.copyElementFrom(ref oUser, null);
        }
        oUsers.Dispose();
        return sLog;
    }

    private static String voice(CsFoamDataUnit arg_oRequest, CsFoamDataUnit arg_oReply, String arg_sFunction)
    {
        int iErr = 0;
        String sGateway = arg_oRequest.getString("VoiceConn", "", ref iErr);
        String sAddress = arg_oRequest.getString("VoiceAddress", "", ref iErr);
        String sMailbox = Path.Combine(m_sDataDir, "mailboxes", sAddress + ".foam");
        String sLog = "MSXVoiceClient " + arg_sFunction + " " + sAddress;
        String sError = null;

        if (Array.FindIndex(components() ?? new String[0], s => String.Equals(s, sGateway, StringComparison.OrdinalIgnoreCase)) < 0)
            sError = "unknown voice gateway " + sGateway;
        else if (arg_sFunction == "PlaySingleMessage")
        {
            sLog += " to " + arg_oRequest.getString("PhoneNumber", "", ref iErr);
            sError = play(arg_oRequest);
        }
        else if ((arg_sFunction != "GetMSXUserProps") && (arg_sFunction != "SetMSXUserProps"))
            sError = "unknown client function";
        else
            lock (m_oLock)
            {
                CsFoamDataUnit oProps = new CsFoamDataUnit();
                if (!oProps.readData(sMailbox))
                    sError = "unknown voice address " + sAddress;
                else if (arg_sFunction == "GetMSXUserProps")
                    arg_oReply.copyElementFrom(ref oProps, null);
                else
                {
                    // the mailbox properties are stored, "~D" deletes one
                    String sName = null;
                    IntPtr oEnum = CsFoamDataUnit.NULLEnumHandle;
                    for (FOAM_DATA_TYPE nType = arg_oRequest.getFirstElement(ref sName, ref oEnum);
                        nType != FOAM_DATA_TYPE.FoamTypeInvalid;
                        nType = arg_oRequest.getNextElement(ref sName, ref oEnum))
                    {
                        if (!sName.StartsWith("User_") && !sName.StartsWith("AllowedNumber_"))
                            continue;
                        String sValue = arg_oRequest.getString(sName, "", ref iErr);
                        if (sValue == "~D")
                            oProps.removeElement(sName);
                        else
                            oProps.setString(sName, sValue);
                    }
                    if (!oProps.writeData(sMailbox))
                        sError = "cannot store the properties: " + CsFec.GetErrorString();
                }
                oProps.Dispose();
            }

        if (arg_sFunction == "PlaySingleMessage")
        {
            arg_oReply.setLong("PlaySingleMessage", (sError == null) ? 0 : 1);
            arg_oReply.setLong("Status", (sError == null) ? 0 : 1);
        }
        else
            arg_oReply.setLong("ProcessFoamJob", (sError == null) ? 0 : 1);
        if (sError != null)
            arg_oReply.setString("Error", sError);
        return sLog + ((sError == null) ? "" : " failed: " + sError);
    }

    /// <summary>
    /// records the call request in the spool folder in place of the call; returns null or an error
    /// </summary>
    private static String play(CsFoamDataUnit arg_oRequest)
    {
        int iErr = 0;
        if (arg_oRequest.getString("PhoneNumber", "", ref iErr).Length == 0)
            return "no phone number";
        if (!arg_oRequest.isElementSet("MessageFile"))
            return "no message file";
        lock (m_oLock)
        {
            String sSpool = Path.Combine(m_sDataDir, "spool");
            Directory.CreateDirectory(sSpool);
            String sJob = Path.Combine(sSpool, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + (++m_iJobCount));
            if (!arg_oRequest.getFile("MessageFile", sJob + "_" + Path.GetFileName(arg_oRequest.getString("FileName", "", ref iErr)), ref iErr))
                return "cannot store the message file";
            arg_oRequest.removeElement("MessageFile");
            if (!arg_oRequest.writeData(sJob + ".fmj"))
                return "cannot store the job: " + CsFec.GetErrorString();
        }
        return null;
    }

    private static String[] components()
    {
        int iErr = 0;
        CsFoamDataUnit oComponents = new CsFoamDataUnit();
        if (!oComponents.readData(Path.Combine(m_sDataDir, "components.foam")))
            return null;
        String[] asNames = oComponents.getStringArray("RegName", null, ref iErr);
        oComponents.Dispose();
        return asNames;
    }

    private static String result(CsFoamDataUnit arg_oReply, String arg_sLog, String arg_sKey, String arg_sErrKey, String arg_sError)
    {
        if (arg_sKey == "Result")
            arg_oReply.setULong(arg_sKey, 1);
        else
            arg_oReply.setLong(arg_sKey, 1);
        arg_oReply.setString(arg_sErrKey, arg_sError);
        return arg_sLog + " failed: " + arg_sError;
    }

    private static byte[] receive(Socket arg_oSocket, int arg_iCount)
    {
        byte[] abData = new byte[arg_iCount];
        for (int iRead = 0, iNow; iRead < arg_iCount; iRead += iNow)
            if ((iNow = arg_oSocket.Receive(abData, iRead, arg_iCount - iRead, SocketFlags.None)) == 0)
                return null;
        return abData;
    }

    private static void send(Socket arg_oSocket, CsFoamDataUnit arg_oReply)
    {
        Int32 iLength = 0;
        IntPtr pText = FoamWriteBuffer(arg_oReply.getDataUnit(), ref iLength);
        byte[] abFrame = new byte[4 + iLength];
        Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iLength)), 0, abFrame, 0, 4);
        Marshal.Copy(pText, abFrame, 4, iLength);
        FoamFreeBuffer(pText);
        for (int iSent = 0; iSent < abFrame.Length; )
            iSent += arg_oSocket.Send(abFrame, iSent, abFrame.Length - iSent, SocketFlags.None);
    }
}
