/*
 * Loads a signed license from an assembly's embedded resource or from a key string, keeps the
 * outcome in shared static state, and reports or enforces it. The static constructor runs startup
 * checks, creates the logger and reads the build date from an embedded resource next to this type.
 * ParseLicenseStream and ValidateLicenseKey deserialize an archive, check each chunk's signature
 * and set hasLicense and license. LogLicenseStatus, GetLicenseStatusText, EnsureLicenseValid and
 * HasLicense then read that state. Most small helpers wrap a single framework or library call
 * behind object-typed parameters.
 */
namespace Solsanex.SMPP.Checks
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using App.Signing;
	using BinarySerialization;
	using Bootstrapper;
	using Diagnostics2;
	using Solsanex.SMPP.Logging;
	using Localization;
	using Resources;
	using be;
	using bf;
	using bg;

	/// <summary>
	/// All members are static, so one loaded license is shared by every caller in the process, and
	/// a later load overwrites an earlier one.
	/// </summary>
	internal abstract class LicenseChecker
	{
		/// <summary>
		/// Stays DateTime.MinValue when the resource is missing or does not parse, and then no
		/// eet() value can be earlier than it, so the build checks never reject.
		/// </summary>
		private static readonly DateTime buildDate;
		/// <summary>
		/// Record deserialized from the last chunk whose signature passed. While null, the status
		/// methods report trial and EnsureLicenseValid returns without throwing.
		/// </summary>
		private static object license;
		/// <summary>
		/// Holds the signature result of the last chunk processed, not whether any chunk passed.
		/// </summary>
		private static bool hasLicense;
		private static object logger;
		private static object guard;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static LicenseChecker()
		{
			// Both calls run before the GetString lookups below, so the string table is used only
			// after they return.
			StaticInitializer.kLjw4iIsCLsZtxc4lksN0j();
			RunStartupChecks();
			logger = GetLogger(StringTable.ejz(28));
			Type anchor = typeof(LicenseChecker);
			// The resource name is this type's namespace followed by a table string, so moving the
			// class to another namespace changes which resource is looked up.
			Stream stream = (Stream)OpenResourceStream(((Type)ToTypeInfo(anchor)).Assembly, CombineResourceName(anchor.Namespace, GetString(72)));
			// A missing resource leaves buildDate at its default; no reader is created, so there
			// is nothing to dispose.
			if (stream == null)
			{
				return;
			}
			StreamReader reader = new StreamReader(stream);
			try
			{
				string text = reader.ReadToEnd();
				// Trimming lets a trailing newline still match the exact format. With
				// AssumeUniversal alone, the parsed value is converted to local time. On failure
				// TryParseExact writes DateTime.MinValue, and the bool result is not checked.
				DateTime.TryParseExact((string)TrimString(text), (string)GetString(124), (IFormatProvider)GetInvariantCulture(), DateTimeStyles.AssumeUniversal, out buildDate);
			}
			finally
			{
				if (reader != null)
				{
					// Disposing the StreamReader also closes the resource stream it wraps.
					DisposeObject(reader);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryLoadLicense(object assembly)
		{
			if (AssemblyEquals(assembly, null))
			{
				return false;
			}
			string resourceName = (string)GetLicenseKey(assembly);
			if (IsNullOrEmptyString(resourceName))
			{
				return false;
			}
			Stream stream = (Stream)OpenResourceStream(assembly, resourceName);
			if (stream != null && GetStreamLength(stream) > 0L)
			{
				return ReadLicenseFromStream(stream);
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string FindLicenseResourceName(object assembly)
		{
			if (AssemblyEquals(assembly, null))
			{
				return null;
			}
			string[] names = (string[])GetLicenseLines(assembly);
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				if (ContainsText(ToUpperText(name), GetString(158)) && ContainsText(ToUpperText(name), GetString(176)))
				{
					return name;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ParseLicenseStream(object stream)
		{
			if (stream == null)
			{
				return false;
			}
			Stream input = (Stream)stream;
			// The finally disposes the stream on every path, including the zero-length early
			// return, so callers must not use it afterwards.
			try
			{
				if (((Stream)stream).Length <= 0L)
				{
					return false;
				}
				try
				{
					BinaryDataReader reader = new BinaryDataReader();
					byte[] data = ReadAllBytes(stream);
					Archive archive = (Archive)DecryptLicenseBlock(reader, data);
					foreach (Chunk chunk in archive.eff())
					{
						// Overwritten for each chunk. For chunks [valid, invalid], license is set
						// from the first but hasLicense ends false, so status reports not valid
						// and EnsureLicenseValid throws.
						hasLicense = ValidateLicenseEntry(chunk);
						if (hasLicense)
						{
							// With several valid chunks, the last one's record replaces the
							// earlier ones.
							license = reader.DeserializeRecord((byte[])GetLicenseBytes(chunk));
						}
					}
					return hasLicense;
				}
				catch (Exception ex)
				{
					// Any failure in reading, deserializing or verifying becomes false after
					// logging. Shared state keeps whatever chunks before the failure set, so
					// hasLicense can stay true while this returns false.
					LogExtension.Error((ILog)logger, ex, (string)GetString(204), new object[0]);
				}
				return false;
			}
			finally
			{
				if (input != null)
				{
					DisposeObject(input);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ValidateLicenseKey(object key)
		{
			if (IsNullOrEmptyString(key))
			{
				return false;
			}
			try
			{
				BinaryDataReader reader = new BinaryDataReader();
				Archive archive = reader.ReadFromString((string)key);
				foreach (Chunk chunk in archive.eff())
				{
					hasLicense = ValidateLicenseEntry(chunk);
					if (hasLicense)
					{
						license = reader.DeserializeRecord((byte[])GetLicenseBytes(chunk));
					}
				}
				return hasLicense;
			}
			catch (Exception ex)
			{
				LogExtension.Error((ILog)logger, ex, (string)GetString(204), new object[0]);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static byte[] ReadAllBytes(object stream)
		{
			MemoryStream memory = stream as MemoryStream;
			if (memory != null)
			{
				return (byte[])ToByteArray(memory);
			}
			using (MemoryStream copy = new MemoryStream())
			{
				CopyStreamTo(stream, copy);
				SeekStream(copy, 0L, SeekOrigin.Begin);
				return copy.ToArray();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogLicenseStatus(object log, object state)
		{
			// GetTypeHandle always returns this class's handle, so this is the version of the
			// assembly holding LicenseChecker.
			Version version = (Version)GetAssemblyVersion(GetAssemblyName(((Type)ToTypeInfo(ToType(GetTypeHandle(33554440)))).Assembly));
			string text = (string)FormatText(GetLibraryVersion(), version, buildDate);
			if (license == null)
			{
				text = (string)ConcatText(text, GetString(258), GetTrialVersion());
				LogExtension.Info((ILog)log, text, new object[0]);
				return;
			}
			if (!hasLicense)
			{
				text = (string)ConcatText(text, GetString(258), GetNotValidMessage());
				LogExtension.Error((ILog)log, text, new object[0]);
				return;
			}
			DateTime? expiration = ((LicenseInfo)license).eev();
			if (expiration.HasValue)
			{
				text = string.Concat(text, (string)GetString(258), (string)GetEvaluationVersion());
				TimeSpan remaining = ((LicenseInfo)license).eev().Value - GetCurrentTime();
				// A remaining time of exactly zero falls to the expired branch.
				if (remaining > TimeSpan.Zero)
				{
					text = (string)ConcatText(text, GetString(258), FormatText(GetExpiresOn(), ((LicenseInfo)license).eev(), ToWholeDays(remaining.TotalDays)));
					LogExtension.Info((ILog)log, text, new object[0]);
				}
				else
				{
					text = (string)ConcatText(text, GetString(258), GetEvaluationExpiredMessage());
					LogExtension.Error((ILog)log, text, new object[0]);
				}
				return;
			}
			DateTime? buildExpiration = ((LicenseInfo)license).eet();
			// Reached only when eev() is empty, so an evaluation license is never checked against
			// buildDate here, unlike in EnsureLicenseValid.
			if (buildExpiration.HasValue && buildExpiration.GetValueOrDefault() < buildDate)
			{
				text = (string)ConcatText(text, GetString(258), FormatText(LicenseMessages.LicenseIsNotValidForThisBuild, ((LicenseInfo)license).eet(), buildDate));
				LogExtension.Error((ILog)log, text, new object[0]);
				return;
			}
			text = (string)ConcatText(text, GetString(258), LicenseMessages.FullVersion);
			// The licensee part is added only when eel() is non-empty.
			if (!IsNullOrEmptyString(GetLicenseName(license)))
			{
				text = (string)ConcatText(text, GetString(258), FormatWith(GetLicensedTo(), ((LicenseInfo)license).eel()));
			}
			LogExtension.Info((ILog)log, text, new object[0]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetLicenseStatusText()
		{
			Version version = (Version)GetAssemblyVersion(GetAssemblyName(((Type)ToTypeInfo(Type.GetTypeFromHandle(GetTypeHandle(33554440)))).Assembly));
			string text = (string)FormatText(GetLibraryVersion(), version, buildDate);
			if (license == null)
			{
				return (string)ConcatText(text, GetString(258), GetTrialVersion());
			}
			if (!hasLicense)
			{
				return (string)ConcatText(text, GetString(258), GetNotValidMessage());
			}
			DateTime? expiration = ((LicenseInfo)license).eev();
			if (expiration.HasValue)
			{
				text = (string)ConcatText(text, GetString(258), GetEvaluationVersion());
				expiration = ((LicenseInfo)license).eev();
				TimeSpan remaining = SubtractDates(expiration.Value, GetLocalNow());
				if (remaining > TimeSpan.Zero)
				{
					return (string)ConcatText(text, GetString(258), FormatText(GetExpiresOn(), ((LicenseInfo)license).eev(), ToWholeDays(remaining.TotalDays)));
				}
				return (string)ConcatText(text, GetString(258), GetEvaluationExpiredMessage());
			}
			DateTime? buildExpiration = ((LicenseInfo)license).eet();
			if (buildExpiration.HasValue && IsBefore(buildExpiration.GetValueOrDefault(), buildDate))
			{
				return (string)ConcatText(text, GetString(258), string.Format((string)GetBuildNotValidMessage(), ((LicenseInfo)license).eet(), buildDate));
			}
			text = (string)ConcatText(text, GetString(258), GetFullVersion());
			if (!IsNullOrEmptyString(((LicenseInfo)license).eel()))
			{
				text = (string)ConcatText(text, GetString(258), FormatWith(GetLicensedTo(), GetLicenseName(license)));
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static DateTime GetLocalNow()
		{
			return GetSystemNow();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureLicenseValid()
		{
			if (license == null)
			{
				return;
			}
			if (!hasLicense)
			{
				throw new LicenseException((string)GetNotValidMessage());
			}
			DateTime? expiration = ((LicenseInfo)license).eev();
			if (expiration.HasValue)
			{
				expiration = ((LicenseInfo)license).eev();
				// Only a strictly earlier expiry throws; an expiry equal to now passes.
				if (expiration.Value < GetLocalNow())
				{
					throw new LicenseException((string)GetExpiredMessage());
				}
			}
			DateTime? buildExpiration = ((LicenseInfo)license).eet();
			if (buildExpiration.HasValue)
			{
				buildExpiration = ((LicenseInfo)license).eet();
				if (IsBefore(buildExpiration.Value, buildDate))
				{
					throw new LicenseException(string.Format((string)GetBuildNotValidMessage(), ((LicenseInfo)license).eet(), buildDate));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HasLicense()
		{
			// True only when a record exists and the last chunk's signature check passed.
			return license != null ? hasLicense : false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RunStartupChecks()
		{
			Bootstrap.enb();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLogger(object name)
		{
			return LogManager.GetLogger((string)name);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type ToType(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToTypeInfo(Type type)
		{
			return IntrospectionExtensions.GetTypeInfo(type);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetString(int id)
		{
			return StringTable.ejz(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CombineResourceName(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object OpenResourceStream(object assembly, object name) => ((Assembly)assembly).GetManifestResourceStream((string)name);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TrimString(object text) => ((string)text).Trim();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInvariantCulture()
		{
			return CultureInfo.InvariantCulture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object value) => ((IDisposable)value).Dispose();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsGuardUnset() => guard == null;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static LicenseChecker GetGuard() => (LicenseChecker)guard;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AssemblyEquals(object first, object second)
		{
			// Uses Assembly's == operator, so comparing with null tests for a missing assembly.
			return (Assembly)first == (Assembly)second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLicenseKey(object assembly)
		{
			return FindLicenseResourceName(assembly);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyString(object text)
		{
			return string.IsNullOrEmpty((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long GetStreamLength(object stream) => ((Stream)stream).Length;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReadLicenseFromStream(object stream)
		{
			return ParseLicenseStream(stream);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLicenseLines(object assembly)
		{
			return StaticInitializer.enq(assembly);
		}

		/// <summary>
		/// ToUpper uses the current culture, so matching resource names depends on the culture's
		/// casing rules.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToUpperText(object text) => ((string)text).ToUpper();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ContainsText(object text, object part) => ((string)text).Contains((string)part);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DecryptLicenseBlock(object reader, object data) => ((BinaryDataReader)reader).Deserialize((byte[])data);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ValidateLicenseEntry(object chunk)
		{
			return SignatureVerifier.VerifySignature(chunk);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLicenseBytes(object chunk) => ((Chunk)chunk).efr();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToByteArray(object stream) => ((MemoryStream)stream).ToArray();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CopyStreamTo(object source, object target) => ((Stream)source).CopyTo((Stream)target);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long SeekStream(object stream, long offset, SeekOrigin origin) => ((Stream)stream).Seek(offset, origin);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyName(object assembly) => ((Assembly)assembly).GetName();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyVersion(object name) => ((AssemblyName)name).Version;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLibraryVersion()
		{
			return LicenseMessages.LibraryVersion;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatText(object format, object first, object second)
		{
			return string.Format((string)format, first, second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTrialVersion()
		{
			return LicenseMessages.TrialVersion;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatText(object first, object second, object third)
		{
			return string.Concat((string)first, (string)second, (string)third);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNotValidMessage()
		{
			return LicenseMessages.LicenseIsNotValid;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEvaluationVersion()
		{
			return LicenseMessages.EvaluationVersion;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetCurrentTime()
		{
			return GetLocalNow();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExpiresOn()
		{
			return LicenseMessages.ExpiresOn;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ToWholeDays(double days)
		{
			return Convert.ToInt32(days);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEvaluationExpiredMessage()
		{
			return LicenseMessages.EvaluationExpired;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLicenseName(object info) => ((LicenseInfo)info).eel();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLicensedTo()
		{
			return LicenseMessages.LicensedTo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatWith(object format, object value)
		{
			return string.Format((string)format, value);
		}

		/// <summary>
		/// The token argument has no effect on the result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeTypeHandle GetTypeHandle(int token)
		{
			// The token named a type of this assembly, whose version is logged.
			return typeof(LicenseChecker).TypeHandle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static TimeSpan SubtractDates(DateTime first, DateTime second)
		{
			return first - second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsBefore(DateTime first, DateTime second)
		{
			return first < second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBuildNotValidMessage()
		{
			return LicenseMessages.LicenseIsNotValidForThisBuild;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFullVersion()
		{
			return LicenseMessages.FullVersion;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetSystemNow()
		{
			// DateTime comparison ignores Kind, so the eev() and eet() values compared against
			// this local time are treated as local too.
			return DateTime.Now;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExpiredMessage()
		{
			return LicenseMessages.EvaluationPeriodIsExpired;
		}
	}
}
