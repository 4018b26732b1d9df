using System;
using System.Text;
using System.IO.Pipes;
using System.IO;
using System.Threading;
using NSpring.Logging;

namespace BrareMex.Client.OutlookAddin
{
    class FaxPipeServer : IDisposable
    {
        internal bool m_bUnicodeEncoding;
        private String m_sPipeName;
        private Thread m_thrPipe;
        private static NamedPipeServerStream s_pipeserver;
        /// <summary>
        /// Every read of this property creates any missing folders on the path.
        /// </summary>
        internal static string TempFaxPath
        {
            get
            {
                string sTempFaxPath = OMClientAddin_Globals.MyWorkPath;
                Directory.CreateDirectory(sTempFaxPath);
                sTempFaxPath += "\\Clientoutl";
                Directory.CreateDirectory(sTempFaxPath);
                sTempFaxPath += "\\tempfax";
                Directory.CreateDirectory(sTempFaxPath);
                return sTempFaxPath;
            }
        }
        /// <summary>
        /// Errors are ignored, for example when a file in the folder is still in use.
        /// </summary>
        internal static void CleanupTempFax()
        {
            try
            {
                Directory.Delete(TempFaxPath, true);
                Directory.CreateDirectory(TempFaxPath);
            }
            catch
            {
            }
        }
        internal FaxPipeServer(String sPipeName)
        {
            OMClientAddin_Globals.g_log.Log(Level.Info, "Cleanup TempFax Directory");
            // This runs before the name is checked, so the folder is cleared even when the
            // constructor throws.
            CleanupTempFax();
            if (string.IsNullOrEmpty(sPipeName))
                throw new ArgumentNullException("sPipeName", "must not be empty");
            m_sPipeName = sPipeName;
            OMClientAddin_Globals.g_log.Log(Level.Info, string.Format("FaxPipeServer({0}) created", sPipeName));
            m_thrPipe = new Thread(StartPipeServer);
            m_thrPipe.IsBackground = true;
            m_thrPipe.Name = this.GetType().ToString();
            m_thrPipe.Priority = ThreadPriority.AboveNormal;
            m_thrPipe.Start(this);
        }
        ~FaxPipeServer()
        {
            this.Dispose();
        }
        internal delegate void OnConnectDelegate(object sender, NamedPipeServerStream arg_connectedpipe);
        internal event OnConnectDelegate OnConnect;
        internal delegate void OnPipeReadDelegate(object sender, NamedPipeServerStream arg_connectedpipe, string arg_readtext);
        internal event OnPipeReadDelegate OnPipeRead;
        internal static void StartPipeServer(object arg_pipe)
        {
            if (arg_pipe == null || arg_pipe is FaxPipeServer == false)
                return;
            OMClientAddin_Globals.g_log.Log(Level.Info, "FaxPipeServer: Thread started");
            FaxPipeServer mypipe = (arg_pipe as FaxPipeServer);
            while (mypipe.m_thrPipe.IsAlive)
            {
                try
                {
                    // One instance and message mode, so each Read returns at most one client
                    // message. Message mode exists only on Windows; elsewhere the pipe is in byte
                    // mode, where a Read returns what the client has written so far, and is
                    // asynchronous, so a read for more can be given up.
                    s_pipeserver = new NamedPipeServerStream(mypipe.m_sPipeName, PipeDirection.InOut, 1/*max connection*/, Environment.OSVersion.Platform == PlatformID.Win32NT ? PipeTransmissionMode.Message : PipeTransmissionMode.Byte, Environment.OSVersion.Platform == PlatformID.Win32NT ? PipeOptions.None : PipeOptions.Asynchronous);

                    OMClientAddin_Globals.g_log.Log(Level.Info, "FaxPipeServer: wait for connection");
                    s_pipeserver.WaitForConnection();
                    OMClientAddin_Globals.g_log.Log(Level.Info, "FaxPipeServer: client connected");
                    if (mypipe.OnConnect != null)
                        mypipe.OnConnect(mypipe, s_pipeserver);
                    String sReadtext = null;
                    if (s_pipeserver.CanRead)
                    {
                        // The reads go on until the message is complete (message mode), or, in
                        // byte mode, until the client, which waits for the reply, has written
                        // nothing more for a moment. The bytes are decoded once all are in, as a
                        // UTF-16 character can straddle two reads.
                        byte[] bytBuffer = new byte[256];
                        MemoryStream msRead = new MemoryStream();
                        int nRead = s_pipeserver.Read(bytBuffer, 0, 256);
                        while (nRead > 0)
                        {
                            msRead.Write(bytBuffer, 0, nRead);
                            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                                nRead = s_pipeserver.IsMessageComplete ? 0 : s_pipeserver.Read(bytBuffer, 0, 256);
                            else
                            {
                                try
                                {
                                    nRead = s_pipeserver.ReadAsync(bytBuffer, 0, 256, new CancellationTokenSource(200).Token).Result;
                                }
                                catch (AggregateException)
                                {
                                    nRead = 0;
                                }
                            }
                        }
                        bytBuffer = msRead.ToArray();
                        nRead = bytBuffer.Length;
                        if (nRead > 0)
                        {
                            if (nRead > 1)
                            {
                                // The second byte tells the two encodings apart. "close" in
                                // UTF-16LE starts 63 00 6C 00, but in ANSI it starts 63 6C. A
                                // one-byte read is always treated as ANSI.
                                if (bytBuffer[1] == 0)
                                {
                                    mypipe.m_bUnicodeEncoding = true;
                                    sReadtext += System.Text.Encoding.Unicode.GetString(bytBuffer, 0, nRead);
                                }
                                else
                                {
                                    mypipe.m_bUnicodeEncoding = false;
                                    sReadtext += System.Text.Encoding.Default.GetString(bytBuffer, 0, nRead);
                                }
                            }
                            else
                            {
                                mypipe.m_bUnicodeEncoding = false;
                                sReadtext += System.Text.Encoding.Default.GetString(bytBuffer, 0, nRead);
                            }
                        }

                        OMClientAddin_Globals.g_log.Log(Level.Info, "FaxPipeServer: client data read");
                    }
                    if (mypipe.OnPipeRead != null && !string.IsNullOrEmpty(sReadtext))
                        mypipe.OnPipeRead(mypipe, s_pipeserver, sReadtext);
                    else
                    {
                        String sOut = "NOT OK";
                        if (s_pipeserver.CanWrite)
                            s_pipeserver.Write(mypipe.m_bUnicodeEncoding ? System.Text.Encoding.Unicode.GetBytes(sOut) : System.Text.Encoding.Default.GetBytes(sOut), 0, mypipe.m_bUnicodeEncoding ? System.Text.Encoding.Unicode.GetByteCount(sOut) : System.Text.Encoding.Default.GetByteCount(sOut));
                    }
                    // The match is exact and case-sensitive. It counts only when a subscriber is
                    // attached.
                    if (mypipe.OnPipeRead != null && !string.IsNullOrEmpty(sReadtext) && sReadtext == "close")
                        break;
                    // Blocks until the client has read the reply, so it isn't dropped by the
                    // disconnect below. Only Windows has this; elsewhere the reply stays readable
                    // for the client after the disconnect.
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                        s_pipeserver.WaitForPipeDrain();
                }
                catch (IOException ex)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("FaxPipeServer Thread: EXCEPTION {0}", ex.Message));
                    // An IOException, such as the single pipe instance still being in use, delays
                    // the retry by one minute.
                    Thread.Sleep(60000);
                }
                catch (ThreadAbortException ex)
                {
                    // The runtime rethrows a ThreadAbortException at the end of this catch, so the
                    // abort from Dispose still ends the thread after this log line and the finally.
                    OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("FaxPipeServer Thread: EXCEPTION {0}", ex.Message));
                }
                finally
                {
                    // Also runs on the break after "close" and on the abort from Dispose.
                    if (s_pipeserver != null)
                    {
                        if (s_pipeserver.IsConnected)
                            s_pipeserver.Disconnect();
                        s_pipeserver.Close();
                    }
                }
            }
        }
        public void Dispose()
        {
            try
            {
                if (m_thrPipe != null && m_thrPipe.IsAlive)
                    m_thrPipe.Abort();
            }
            catch
            {
            }
            m_thrPipe = null;
        }
    }
}
