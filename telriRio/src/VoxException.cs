/*
 * Carries a function name, message and error level in the exception's Data dictionary, so a
 * completion handler can read them back by key.
 */
using System;

namespace BrareMex.Client.OutlookAddin
{
    class VoxException : Exception
    {
        internal VoxException(string arg_sFunction, string arg_sMessage, string arg_sLevel, Exception arg_exInnerException) : base(arg_sMessage, arg_exInnerException)
        {
            base.Data.Add("Function", arg_sFunction);
            base.Data.Add("Message", arg_sMessage);
            base.Data.Add("ErrorLevel", arg_sLevel);
        }
    }
}
