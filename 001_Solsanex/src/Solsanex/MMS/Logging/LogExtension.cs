/*
 * Extension methods on ILog that turn each severity call into a single ILog.Write call, passing
 * the level, message template, an optional exception and the format arguments. The overloads that
 * take an exception forward it, and the others pass null. Warn maps to LogLevel.Warning, and Trace
 * writes at LogLevel.Verbose because it has no level of its own. None of these methods checks
 * IsEnabled first, so any filtering by level is left to the Write implementation.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Solsanex.MMS.Logging
{
    public static class LogExtension
    {
        /// <summary>
        /// NoInlining keeps each of these thin wrappers as its own stack frame instead of letting
        /// the JIT fold it into the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Fatal(this ILog log, Exception ex, string message, params object[] args)
        {
            log.Write(LogLevel.Fatal, message, ex, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Fatal(this ILog log, string message, params object[] args)
        {
            log.Write(LogLevel.Fatal, message, null, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Error(this ILog log, Exception ex, string message, params object[] args)
        {
            log.Write(LogLevel.Error, message, ex, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Error(this ILog log, string message, params object[] args)
        {
            log.Write(LogLevel.Error, message, null, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Warn(this ILog log, Exception ex, string message, params object[] args)
        {
            log.Write(LogLevel.Warning, message, ex, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Warn(this ILog log, string message, params object[] args)
        {
            log.Write(LogLevel.Warning, message, null, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Info(this ILog log, string message, params object[] args)
        {
            log.Write(LogLevel.Info, message, null, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Debug(this ILog log, string message, params object[] args)
        {
            log.Write(LogLevel.Debug, message, null, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Verbose(this ILog log, string message, params object[] args)
        {
            log.Write(LogLevel.Verbose, message, null, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Trace(this ILog log, string message, byte[] data)
        {
            // The message is passed as argument 0 and the UTF-8 text of data as argument 1, so the
            // template places the decoded data first and the message on the next line. For
            // example, with message "recv" and the bytes of "OK", the arguments are ("recv",
            // "OK"). A null data array makes Encoding.UTF8.GetString throw before Write is
            // reached.
            log.Write(LogLevel.Verbose, "{1}" + Environment.NewLine + "{0}", null, message, Encoding.UTF8.GetString(data));
        }
    }
}
