/*
 * Defines the exception raised by the voice-message code; it copies the function name, message
 * text and severity level into Data for the completion handlers.
 */
using System;

namespace BrareMex.Client.OutlookAddin
{
    internal class VoxException : Exception
    {
        internal VoxException(string arg_sFunction, string arg_sMessage, string arg_sLevel, Exception arg_exInnerException)
            : base(arg_sMessage, arg_exInnerException)
        {
            this.Data.Add("Function", arg_sFunction);
            this.Data.Add("Message", arg_sMessage);
            this.Data.Add("ErrorLevel", arg_sLevel);
        }
    }
}
