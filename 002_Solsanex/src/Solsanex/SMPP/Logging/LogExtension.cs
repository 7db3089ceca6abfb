/*
 * Adds level-named shortcuts to ILog. Each method forwards to ILog.Write with a fixed LogLevel,
 * passing the caller's exception or null and the format arguments unchanged. Warn maps to
 * LogLevel.Warning, and Trace writes a byte buffer as a Verbose entry.
 */
namespace Solsanex.SMPP.Logging
{
	using System;
	using System.Runtime.CompilerServices;
	using Solsanex.SMPP.Common;

	public static class LogExtension
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Fatal(this ILog log, Exception ex, string message, params object[] args)
		{
			log.Write(LogLevel.Fatal, message, ex, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Fatal(this ILog log, string message, params object[] args)
		{
			// Overloads without an exception parameter pass null as the exception argument to
			// Write.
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
			// The data argument must not be null, because its Length is read here. The hex string
			// is built before Write runs, whether or not Verbose is enabled. For message "Sent"
			// and a 4-byte buffer, the format becomes "Sent ({0} bytes):\n{1}" with arguments 4
			// and the hex string.
			log.Write(LogLevel.Verbose, message + " ({0} bytes):\n{1}", null, data.Length, ByteArray.ToHexString(data));
		}
	}
}
