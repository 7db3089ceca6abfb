/*
 * Reads a signed license, taken either from an assembly's embedded resource or from a Base32 key
 * string, and keeps the outcome in shared static state for the rest of the process. The loaders
 * verify each license body and record whether verification passed, along with the parsed license
 * data. The status, logging and enforcement methods then read that state and apply the same checks
 * in the same order: no data, failed signature, evaluation expiry, and a build-date limit. A
 * loader has to run before those methods if a license is to count; until one does, they treat the
 * library as a trial.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Solsanex.License;
using Solsanex.MMS.Logging;
using Solsanex.MMS.License;
using LicenseReading;
using Verification;

namespace Licensing
{
    internal abstract class LicenseGuard
    {
        /// <summary>
        /// Taken once when the type initializes and used as the build reference date for every
        /// ValidTill comparison. Evaluation expiry uses CurrentTime instead, which reads the clock
        /// on each call.
        /// </summary>
        private static readonly DateTime _today = DateTime.Now;
        /// <summary>
        /// Holds the LicenseData of the last body that passed verification. It stays null until a
        /// loader succeeds, and the status methods treat null as trial mode.
        /// </summary>
        private static object _data = null;
        /// <summary>
        /// Overwritten for each body checked, so it ends up holding the result for the last body in
        /// the envelope.
        /// </summary>
        private static bool _isFullVersion = false;
        internal static Throttling2.RateLimiter Provider = new Throttling2.RateLimiter();

        private static DateTime CurrentTime
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// When the provider's Current is null or RateLimiting.RateLimiter.Infinite, a background
        /// task waits 300 seconds, logs a warning, and then sets Current to a limiter built with 1
        /// and a five-second span. In every other case the same warning is logged at once and
        /// Current is left as it is.
        /// </summary>
        internal static void StartAsyncCheck()
        {
            object current = ((Throttling2.RateLimiter)Provider).Current;
            bool unthrottled = current == null || current == (object)RateLimiting.RateLimiter.Infinite;
            if (unthrottled)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(300));
                    ILog logger = (ILog)LogManager.GetLogger(GetLocalizedString(28748));
                    LogExtension.Warn(logger, GetLocalizedString(28790));
                    ((Throttling2.RateLimiter)Provider).Current = new RateLimiting.RateLimiter(1, TimeSpan.FromSeconds(5));
                });
                return;
            }

            LogExtension.Warn((ILog)LogManager.GetLogger(GetLocalizedString(28748)), GetLocalizedString(28790));
        }

        /// <summary>
        /// Returns false for a null assembly, for no matching resource name, and for a missing or
        /// empty stream. Otherwise the result comes from ReadLicenseStream.
        /// </summary>
        public static bool TryLoadLicenseResource(object assembly)
        {
            if ((Assembly)assembly == null) return false;
            string resourceName = FindLicenseResourceName(assembly);
            if (string.IsNullOrEmpty(resourceName)) return false;
            Stream stream = ((Assembly)assembly).GetManifestResourceStream(resourceName);
            bool hasData = stream != null && stream.Length > 0;
            if (hasData)
            {
                return ReadLicenseStream(stream);
            }
            return false;
        }

        /// <summary>
        /// Returns the first manifest resource name whose upper-cased form contains both looked-up
        /// strings, or null if none matches.
        /// </summary>
        private static string FindLicenseResourceName(object assembly)
        {
            if ((Assembly)assembly == null) return null;
            string[] names = (string[])Bootstrap4.RuntimeBootstrap.czf(assembly);
            for (int i = 0; i < names.Length; i++)
            {
                string item = names[i];
                if (item.ToUpper().Contains(GetLocalizedString(28938)) && item.ToUpper().Contains(GetLocalizedString(28956)))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes ownership of the stream and disposes it on every path. A null stream throws, but
        /// any parse or verification error is caught and reported as false.
        /// </summary>
        internal static bool ReadLicenseStream(object stream)
        {
            if (stream == null) throw new ArgumentNullException(GetLocalizedString(28982));
            using ((Stream)stream)
            {
                if (((Stream)stream).Length <= 0) return false;
                try
                {
                    LicenseReader reader = new LicenseReader();
                    byte[] bytes = ReadAllBytes(stream);
                    LicenseEnvelope envelope = (LicenseEnvelope)reader.ReadEnvelope(bytes);
                    // Every body is verified. _data is replaced only for bodies that pass, so
                    // after a failing last body, _data can still hold data from an earlier body
                    // while _isFullVersion is false.
                    foreach (LicenseBody item in envelope.Body)
                    {
                        _isFullVersion = SignatureVerifier.Verify(item);
                        if (!_isFullVersion)
                        {
                            continue;
                        }
                        _data = reader.ReadLicenseData(item.Data);
                    }
                    return _isFullVersion;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Follows the same verify-and-store loop as ReadLicenseStream, but parses the envelope
        /// from Base32 text. A null or empty key returns false without touching the shared state.
        /// </summary>
        internal static bool ValidateLicenseKey(object key)
        {
            if (string.IsNullOrEmpty((string)key))
            {
                return false;
            }

            try
            {
                LicenseReader reader = new LicenseReader();
                LicenseEnvelope envelope = reader.ReadEnvelopeFromBase32((string)key);
                foreach (LicenseBody item in envelope.Body)
                {
                    _isFullVersion = SignatureVerifier.Verify(item);
                    if (!_isFullVersion)
                    {
                        continue;
                    }
                    _data = reader.ReadLicenseData(item.Data);
                }
                return _isFullVersion;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A MemoryStream is copied in full through ToArray, whatever its position. Any other
        /// stream is copied from its current position onward.
        /// </summary>
        private static byte[] ReadAllBytes(object stream)
        {
            MemoryStream memory = stream as MemoryStream;
            if (memory != null)
            {
                return memory.ToArray();
            }
            using (memory = new MemoryStream())
            {
                ((Stream)stream).CopyTo(memory);
                memory.Seek(0, SeekOrigin.Begin);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Applies the same decision order as BuildStatusMessage, but writes the message to the
        /// log. Outcomes that mean the license fails are logged as errors, and the rest as info.
        /// </summary>
        internal static void LogLicenseStatus(object log, object unused)
        {
            Version version = typeof(LicenseGuard).GetTypeInfo().Assembly.GetName().Version;
            string message = string.Format(at.LicenseResources.LibraryVersion, version, _today);
            string separator = GetLocalizedString(1284);

            if (_data == null)
            {
                message = string.Concat(message, separator, at.LicenseResources.TrialVersion);
                LogExtension.Info((ILog)log, message);
                return;
            }

            if (!_isFullVersion)
            {
                message = string.Concat(message, separator, at.LicenseResources.LicenseIsNotValid);
                LogExtension.Error((ILog)log, message);
                return;
            }

            LicenseData data = (LicenseData)_data;
            if (data.ExpirationDate.HasValue)
            {
                message = string.Concat(message, separator, at.LicenseResources.EvaluationVersion);
                // Convert.ToInt32 rounds halves to even. A remaining span of 10.5 days prints as
                // 10, and 11.5 days prints as 12.
                TimeSpan remaining = data.ExpirationDate.Value - CurrentTime;
                if (remaining > TimeSpan.Zero)
                {
                    message = string.Concat(message, separator, string.Format(at.LicenseResources.ExpiresOn, data.ExpirationDate, Convert.ToInt32(remaining.TotalDays)));
                    LogExtension.Info((ILog)log, message);
                }
                else
                {
                    message = string.Concat(message, separator, at.LicenseResources.EvaluationExpired);
                    LogExtension.Error((ILog)log, message);
                }
                return;
            }

            if (data.ValidTill.HasValue)
            {
                // The check is against _today, so a license becomes invalid for this build only
                // when ValidTill falls before the moment the type was initialized.
                bool notValidForBuild = data.ValidTill.HasValue && data.ValidTill.GetValueOrDefault() < _today;
                if (notValidForBuild)
                {
                    message = string.Concat(message, separator, at.LicenseResources.LicenseIsNotValidForThisBuild);
                    LogExtension.Error((ILog)log, message);
                    return;
                }
            }

            message = string.Concat(message, separator, at.LicenseResources.FullVersion);
            if (!string.IsNullOrEmpty(data.Licensee))
            {
                message = string.Concat(message, separator, string.Format(at.LicenseResources.LicensedTo, data.Licensee));
            }
            LogExtension.Info((ILog)log, message);
        }

        /// <summary>
        /// Returns the text LogLicenseStatus would log, building it in the same order: trial,
        /// invalid signature, evaluation with days left or expired, not valid for this build, and
        /// otherwise full version with the licensee when one is present.
        /// </summary>
        internal static string BuildStatusMessage()
        {
            Version version = typeof(LicenseGuard).GetTypeInfo().Assembly.GetName().Version;
            string message = string.Format(at.LicenseResources.LibraryVersion, version, _today);
            string separator = GetLocalizedString(1284);

            if (_data == null)
            {
                message = string.Concat(message, separator, at.LicenseResources.TrialVersion);
                return message;
            }

            if (!_isFullVersion)
            {
                message = string.Concat(message, separator, at.LicenseResources.LicenseIsNotValid);
                return message;
            }

            LicenseData data = (LicenseData)_data;
            if (data.ExpirationDate.HasValue)
            {
                message = string.Concat(message, separator, at.LicenseResources.EvaluationVersion);
                TimeSpan remaining = data.ExpirationDate.Value - CurrentTime;
                if (remaining > TimeSpan.Zero)
                {
                    message = string.Concat(message, separator, string.Format(at.LicenseResources.ExpiresOn, data.ExpirationDate, Convert.ToInt32(remaining.TotalDays)));
                }
                else
                {
                    message = string.Concat(message, separator, at.LicenseResources.EvaluationExpired);
                }
                return message;
            }

            if (data.ValidTill.HasValue)
            {
                bool notValidForBuild = data.ValidTill.HasValue && data.ValidTill.GetValueOrDefault() < _today;
                if (notValidForBuild)
                {
                    message = string.Concat(message, separator, at.LicenseResources.LicenseIsNotValidForThisBuild);
                    return message;
                }
            }

            message = string.Concat(message, separator, at.LicenseResources.FullVersion);
            if (!string.IsNullOrEmpty(data.Licensee))
            {
                message = string.Concat(message, separator, string.Format(at.LicenseResources.LicensedTo, data.Licensee));
            }
            return message;
        }

        /// <summary>
        /// With no license data it returns quietly, so trial mode is never blocked. Otherwise it
        /// throws LicenseException on the first failing check. Unlike the status methods, it goes
        /// on to test ValidTill even after an evaluation expiry date has passed.
        /// </summary>
        internal static void EnforceLicense()
        {
            if (_data == null)
            {
                return;
            }

            if (!_isFullVersion)
            {
                throw new LicenseException(at.LicenseResources.LicenseIsNotValid);
            }

            LicenseData data = (LicenseData)_data;
            if (data.ExpirationDate.HasValue)
            {
                if (data.ExpirationDate.Value < CurrentTime)
                {
                    throw new LicenseException(at.LicenseResources.EvaluationPeriodIsExpired);
                }
            }

            if (data.ValidTill.HasValue)
            {
                if (data.ValidTill.Value < _today)
                {
                    throw new LicenseException(string.Format(at.LicenseResources.LicenseIsExpired, data.ValidTill, _today));
                }
            }
        }

        /// <summary>
        /// True only when data was stored and the most recent verification result passed.
        /// </summary>
        internal static bool HasValidLicense()
        {
            return _data != null && _isFullVersion;
        }

        internal static string GetLocalizedString(int id)
        {
            return (string)Resources3.StringTable.cvp(id);
        }
    }
}
