/*
 * Turns socket failures into error codes and logs each code at a level chosen by its value.
 * GetSocketError pulls the code out of an exception, and LogSocketError takes that code, a logger
 * passed as object and a prefix, and writes a message built from the prefix and a looked-up text.
 * The small helpers below do the casts, string joins, formatting and lookups for both.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace SocketErrors
{
    internal static class SocketErrorHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogSocketError(this SocketError errorCode, object logger, string prefix = "")
        {
            // Success is 0 and the fallback SocketError.SocketError is -1, so both return here
            // without logging; an exception that GetSocketError cannot map therefore produces no
            // log entry.
            if ((int)errorCode <= 0)
                return;
            switch (errorCode)
            {
                case SocketError.Interrupted:
                    return;
                case SocketError.ConnectionReset:
                    // Reset, aborted and timed-out connections are logged at debug level, each
                    // with the prefix plus its own text and the numeric code as the format
                    // argument.
                    Solsanex.SMPP.Logging.LogExtension.Debug((Solsanex.SMPP.Logging.ILog)logger, (string)FormatMessage(string.Concat(prefix, (string)GetMessageText(12830)), (int)errorCode), new object[] { });
                    return;
                case SocketError.ConnectionAborted:
                    Solsanex.SMPP.Logging.LogExtension.Debug((Solsanex.SMPP.Logging.ILog)logger, (string)FormatMessage(string.Concat(prefix, Localization.StringTable.ejz(12738)), (int)errorCode), new object[] { });
                    return;
                case SocketError.TimedOut:
                    Solsanex.SMPP.Logging.LogExtension.Debug((Solsanex.SMPP.Logging.ILog)logger, string.Format((string)ConcatText(prefix, Localization.StringTable.ejz(12906)), (int)errorCode), new object[] { });
                    return;
                default:
                    // Any other positive code is logged at error level.
                    Solsanex.SMPP.Logging.LogExtension.Error((Solsanex.SMPP.Logging.ILog)logger, (string)FormatMessage(ConcatText(prefix, GetMessageText(13050)), (int)errorCode), new object[] { });
                    return;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SocketError GetSocketError(this object error)
        {
            // Only one level is unwrapped; if there is no inner exception, error becomes null and
            // the method falls through to the fallback.
            if (error is AggregateException)
                error = GetInnerException(error);

            var asSock = error as SocketException;
            if (asSock != null)
                return GetSocketErrorCode(asSock);

            if (error is IOException)
            {
                // An IOException counts only when its direct inner exception is a SocketException.
                asSock = GetInnerException(error) as SocketException;
                if (asSock != null)
                    return GetSocketErrorCode(asSock);
            }
            return SocketError.SocketError;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatMessage(object format, object argument)
        {
            return string.Format((string)format, argument);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMessageText(int id)
        {
            return Localization.StringTable.ejz(id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatText(object left, object right)
        {
            return string.Concat((string)left, (string)right);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInnerException(object exception)
        {
            return ((Exception)exception).InnerException;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SocketError GetSocketErrorCode(object exception)
        {
            return ((SocketException)exception).SocketErrorCode;
        }
    }
}
