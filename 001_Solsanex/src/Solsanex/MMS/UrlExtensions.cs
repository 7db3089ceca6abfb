using System;
using System.Web;

namespace Solsanex.MMS
{
    public static class UrlExtensions
    {
        /// <summary>
        /// Retrieves name value pair from url.
        /// </summary>
        /// <param name="url">Url which contains name value pair.</param>
        /// <param name="parameterName">Name of parameter to be retrieved.</param>
        /// <returns>Value of mentioned parameter. Null if not exists.</returns>
        public static string QueryParameter(this Uri url, string parameterName)
        {
            // Try to obtain value from the query part.
            var query = url.Query;

            if (!string.IsNullOrEmpty(query))
            {
                // Uri.Query keeps the leading '?'. Empty segments, such as those from "&&", are
                // skipped below.
                string[] pairs = query.TrimStart('?').Split('&');

                foreach (var pair in pairs)
                {
                    if (string.IsNullOrEmpty(pair)) continue;

                    string[] nameVal = pair.Split(new[] { '=' }, 2);

                    // Names match ignoring case under the invariant culture. The first matching
                    // pair wins, and its value is URL-decoded; a name without '=' has an empty value.
                    if (string.Compare(nameVal[0], parameterName, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.CompareOptions.IgnoreCase) == 0)
                        return nameVal.Length > 1 ? HttpUtility.UrlDecode(nameVal[1]) : string.Empty;
                }
            }

            return null;
        }
    }
}
