using System;

namespace foam_cswrapper
{
    /// <summary>
    /// Foam error handling: keeps the text of the last foam failure of the calling thread
    /// </summary>
    public static class CsFec
    {
        /// <summary>
        /// Last error text, one per thread, so a background worker and the UI thread do not
        /// overwrite each other's error.
        /// </summary>
        [ThreadStatic]
        private static String m_sLastError;

        /// <summary>
        /// records the exception's message as the last error and reports it on the error console
        /// </summary>
        /// <param name="e">the exception caught</param>
        public static void DisplayError(Exception e)
        {
            if (e == null)
                return;
            m_sLastError = e.Message;
            try
            {
                Console.Error.WriteLine("foam: {0}", e.Message);
            }
            catch
            {
            }
        }

        /// <summary>
        /// returns the text of the last foam failure
        /// </summary>
        /// <returns>the error text, "" if there was none</returns>
        public static String GetErrorString()
        {
            return (m_sLastError != null) ? m_sLastError : "";
        }

        /// <summary>
        /// records an error text as the last error
        /// </summary>
        /// <param name="arg_sError">the error text</param>
        internal static void SetErrorString(String arg_sError)
        {
            m_sLastError = arg_sError;
        }
    }
}
