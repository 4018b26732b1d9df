using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

// Wire format of "tcp/<port>/<host>" connections: every request and every reply is one frame, a
// 4-byte big-endian payload length followed by the payload, the data unit's text form as the
// native FoamWriteBuffer writes it and FoamReadBuffer parses it (UTF-8, no trailing NUL). Each
// request gets one reply, and several exchanges may use one connection. A "file/<path>"
// connection holds the bare text, without the length.

namespace foam_cswrapper
{
    /// <summary>
    /// Connection to a foam server ("tcp/port/host") or to a foam file ("file/path")
    /// </summary>
    public class CsFoamConnection
    {
        #region dllimport of bindings

        /// <summary>
        /// Same twin import as in CsFoamDataUnit: only the library of the running bitness is
        /// loaded. The returned text belongs to the native side and goes back with FoamFreeBuffer.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamWriteBuffer")]
        private static extern IntPtr Foam32WriteBuffer(IntPtr hData, ref Int32 pLen);

        [DllImport("foam64", EntryPoint = "FoamWriteBuffer")]
        private static extern IntPtr Foam64WriteBuffer(IntPtr hData, ref Int32 pLen);

        internal static IntPtr FoamWriteBuffer(IntPtr hData, ref Int32 pLen)
        {
            if (IntPtr.Size == 8)
                return Foam64WriteBuffer(hData, ref pLen);
            else
                return Foam32WriteBuffer(hData, ref pLen);
        }


        [DllImport("foam", EntryPoint = "FoamFreeBuffer")]
        private static extern void Foam32FreeBuffer(IntPtr pBuffer);

        [DllImport("foam64", EntryPoint = "FoamFreeBuffer")]
        private static extern void Foam64FreeBuffer(IntPtr pBuffer);

        internal static void FoamFreeBuffer(IntPtr pBuffer)
        {
            if (IntPtr.Size == 8)
                Foam64FreeBuffer(pBuffer);
            else
                Foam32FreeBuffer(pBuffer);
        }

        #endregion


        #region properties

        /// <summary>
        /// how long the constructor waits for a tcp connection, in milliseconds
        /// </summary>
        private const int CONNECT_TIMEOUT = 5000;

        /// <summary>
        /// path of a "file/" connection, null for tcp
        /// </summary>
        private String m_sFileName;

        /// <summary>
        /// socket of a "tcp/" connection, null for files and after disconnectFromServer
        /// </summary>
        private Socket m_oSocket;

        private bool m_bOk;

        #endregion properties


        #region Constructors

        /// <summary>
        /// connects to "tcp/port/host" or opens "file/path"; a failure leaves isOk() false and the
        /// reason in CsFec.GetErrorString()
        /// </summary>
        /// <param name="arg_sConnection">connection string</param>
        public CsFoamConnection(String arg_sConnection)
        {
            m_bOk = false;
            try
            {
                int iPort = 0;
                String[] sParts = null;
                if ((arg_sConnection != null) && arg_sConnection.StartsWith("tcp/"))
                    sParts = arg_sConnection.Substring(4).Split(new char[] { '/' }, 2);

                if ((arg_sConnection != null) && arg_sConnection.StartsWith("file/") && (arg_sConnection.Length > 5))
                {
                    // The direction is not known yet: sendData writes the file, receiveData reads it.
                    m_sFileName = arg_sConnection.Substring(5);
                    m_bOk = true;
                }
                else if ((sParts != null) && (sParts.Length == 2) && Int32.TryParse(sParts[0], out iPort)
                    && (iPort > 0) && (iPort <= 65535) && (sParts[1].Length > 0))
                    connectTcp(sParts[1], iPort);
                else
                    CsFec.SetErrorString("invalid connection string \"" + arg_sConnection + "\"");
            }
            catch (Exception oExc)
            {
                CsFec.SetErrorString("cannot connect to " + arg_sConnection + ": " + oExc.Message);
                disconnectFromServer();
            }
        }

        #endregion Constructors


        #region public member functions

        /// <summary>
        /// determines whether the connection can be used
        /// </summary>
        /// <returns>true or false</returns>
        public bool isOk()
        {
            return m_bOk;
        }

        /// <summary>
        /// sends a complete data unit; the unit is neither changed nor taken over
        /// </summary>
        /// <param name="arg_roData">the data unit to send</param>
        /// <returns>true when the whole unit has been written</returns>
        public bool sendData(ref CsFoamDataUnit arg_roData)
        {
            if (!isOk())
            {
                CsFec.SetErrorString("not connected");
                return false;
            }
            if ((arg_roData == null) || !arg_roData.isData())
            {
                CsFec.SetErrorString("no data to send");
                return false;
            }

            try
            {
                byte[] abText = writeBuffer(arg_roData.getDataUnit());
                if (m_sFileName != null)
                    File.WriteAllBytes(m_sFileName, abText);
                else
                {
                    byte[] abFrame = new byte[4 + abText.Length];
                    Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(abText.Length)), 0, abFrame, 0, 4);
                    Buffer.BlockCopy(abText, 0, abFrame, 4, abText.Length);
                    for (int iSent = 0; iSent < abFrame.Length; )
                        iSent += m_oSocket.Send(abFrame, iSent, abFrame.Length - iSent, SocketFlags.None);
                }
                return true;
            }
            catch (Exception oExc)
            {
                CsFec.SetErrorString("send failed: " + oExc.Message);
                disconnectFromServer();
            }
            return false;
        }

        /// <summary>
        /// receives a data unit, waiting for ever; the reply replaces the target's content
        /// </summary>
        /// <param name="arg_oTarget">the wrapper that gets the received unit</param>
        /// <returns>true or false</returns>
        public bool receiveData(CsFoamDataUnit arg_oTarget)
        {
            return receive(arg_oTarget, 0);
        }

        /// <summary>
        /// receives a data unit; the reply replaces the target's content. On timeout false is
        /// returned, the error is "timeout" and the connection is closed.
        /// </summary>
        /// <param name="arg_roTarget">the wrapper that gets the received unit, created if null</param>
        /// <param name="arg_iTimeout">timeout in seconds for the whole reply, &lt;= 0 waits for ever</param>
        /// <returns>true or false</returns>
        public bool receiveDataTimeout(ref CsFoamDataUnit arg_roTarget, int arg_iTimeout)
        {
            if (arg_roTarget == null)
                arg_roTarget = new CsFoamDataUnit();
            return receive(arg_roTarget, arg_iTimeout);
        }

        /// <summary>
        /// closes the connection gracefully; may be called more than once and keeps the last error
        /// </summary>
        public void disconnectFromServer()
        {
            m_bOk = false;
            if (m_oSocket != null)
            {
                try
                {
                    m_oSocket.Shutdown(SocketShutdown.Send);
                }
                catch
                {
                }
                m_oSocket.Close();
                m_oSocket = null;
            }
        }

        #endregion public member functions


        #region private member functions

        private void connectTcp(String arg_sHost, int arg_iPort)
        {
            Exception oLastExc = null;
            foreach (IPAddress oAddress in Dns.GetHostAddresses(arg_sHost))
            {
                Socket oSocket = new Socket(oAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    IAsyncResult oResult = oSocket.BeginConnect(oAddress, arg_iPort, null, null);
                    if (!oResult.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT))
                        throw new TimeoutException("timeout");
                    oSocket.EndConnect(oResult);
                    oSocket.NoDelay = true;
                    m_oSocket = oSocket;
                    m_bOk = true;
                    return;
                }
                catch (Exception oExc)
                {
                    oLastExc = oExc;
                    oSocket.Close();
                }
            }
            CsFec.SetErrorString("cannot connect to tcp/" + arg_iPort + "/" + arg_sHost + ": "
                + ((oLastExc != null) ? oLastExc.Message : "no address"));
        }

        private bool receive(CsFoamDataUnit arg_oTarget, int arg_iTimeout)
        {
            if (!isOk())
            {
                CsFec.SetErrorString("not connected");
                return false;
            }
            if (arg_oTarget == null)
            {
                CsFec.SetErrorString("no target for the received data");
                return false;
            }

            try
            {
                byte[] abText;
                if (m_sFileName != null)
                    abText = File.ReadAllBytes(m_sFileName);
                else
                {
                    DateTime dtEnd = (arg_iTimeout > 0) ? DateTime.UtcNow.AddSeconds(arg_iTimeout) : DateTime.MaxValue;
                    int iLength = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(receiveBytes(4, dtEnd), 0));
                    if (iLength < 0)
                        throw new IOException("bad frame length " + iLength);
                    abText = receiveBytes(iLength, dtEnd);
                }

                IntPtr hData = readBuffer(abText);
                if (!CsFoamDataUnit.isData(hData))
                {
                    CsFec.SetErrorString("parse error in the received data");
                    return false;
                }
                // The target may be an empty wrapper or hold the request: its content is replaced
                // and the received unit is owned by it.
                arg_oTarget.setDataUnit(hData);
                arg_oTarget.AutoDelete = true;
                return true;
            }
            catch (TimeoutException)
            {
                CsFec.SetErrorString("timeout");
                disconnectFromServer();
            }
            catch (Exception oExc)
            {
                CsFec.SetErrorString("receive failed: " + oExc.Message);
                disconnectFromServer();
            }
            return false;
        }

        private byte[] receiveBytes(int arg_iCount, DateTime arg_dtEnd)
        {
            byte[] abData = new byte[arg_iCount];
            int iRead = 0;
            while (iRead < arg_iCount)
            {
                TimeSpan tsLeft = arg_dtEnd - DateTime.UtcNow;
                if (tsLeft <= TimeSpan.Zero)
                    throw new TimeoutException("timeout");
                // Waits at most one second at a time, so long timeouts need no large poll values.
                if (!m_oSocket.Poll((int)Math.Min(tsLeft.Ticks / 10, 1000000), SelectMode.SelectRead))
                    continue;
                int iNow = m_oSocket.Receive(abData, iRead, arg_iCount - iRead, SocketFlags.None);
                if (iNow == 0)
                    throw new IOException("connection closed by peer");
                iRead += iNow;
            }
            return abData;
        }

        private static byte[] writeBuffer(IntPtr arg_hData)
        {
            Int32 iLength = 0;
            IntPtr pText = FoamWriteBuffer(arg_hData, ref iLength);
            if (pText == IntPtr.Zero)
                throw new InvalidOperationException("FoamWriteBuffer failed");
            byte[] abText = new byte[iLength];
            Marshal.Copy(pText, abText, 0, iLength);
            FoamFreeBuffer(pText);
            return abText;
        }

        private static IntPtr readBuffer(byte[] arg_abText)
        {
            // FoamReadBuffer reads NUL-terminated text.
            IntPtr pText = Marshal.AllocHGlobal(arg_abText.Length + 1);
            try
            {
                Marshal.Copy(arg_abText, 0, pText, arg_abText.Length);
                Marshal.WriteByte(pText, arg_abText.Length, 0);
                return CsFoamDataUnit.FoamReadBuffer(pText);
            }
            finally
            {
                Marshal.FreeHGlobal(pText);
            }
        }

        #endregion private member functions
    }
}
