/*
 * Maps numeric status and error codes to text taken from a resource string table, and maps text
 * back to codes. Both Hashtables start null, and each is built on the first call that needs it.
 * Status texts sit under keys 0 to 6 but are read as codes 1 to 7, while error texts use keys 1 to
 * 12 directly. The prefix methods and FindStatusCode work on the first three characters of each
 * text, so a status code can be found from a short abbreviation.
 */
#pragma warning disable 1591, 1570

// ReSharper disable All
namespace Resources
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Globalization;

    #endregion

    internal sealed class StringTable
    {
        /// <summary>
        /// Error texts keyed by the error codes 1 to 12; null until CreateErrorTable runs.
        /// </summary>
        private static Hashtable errorTable;
        /// <summary>
        /// Status texts keyed 0 to 6, one below the public status code; null until first use.
        /// </summary>
        private static Hashtable statusTable;

        static StringTable()
        {
            errorTable = null;
            statusTable = null;
        }

        /// <summary>
        /// Adds seven entries whose key is one less than the status code, so code 4 reads key 3.
        /// </summary>
        private static void CreateStatusTable()
        {
            if (statusTable == null)
            {
                statusTable = new Hashtable();
            }
            statusTable.Add(0, GetString(0x6666));
            AddEntry(statusTable, 1, GetString(0x6676));
            AddEntry(statusTable, 2, GetString(0x6686));
            AddEntry(statusTable, 3, GetString(0x6698));
            AddEntry(statusTable, 4, Resources3.StringTable.GetString(0x66AE));
            AddEntry(statusTable, 5, GetString(0x66C2));
            AddEntry(statusTable, 6, GetString(0x66D2));
        }

        /// <summary>
        /// Builds a new table on each call, with keys equal to the error codes 1 to 12.
        /// </summary>
        private static void CreateErrorTable()
        {
            errorTable = new Hashtable();
            AddEntry(errorTable, 1, GetString(0x66E6));
            AddEntry(errorTable, 2, GetString(0x66F8));
            AddEntry(errorTable, 3, Resources3.StringTable.GetString(0x670C));
            AddEntry(errorTable, 4, GetString(0x671A));
            AddEntry(errorTable, 5, GetString(0x6728));
            AddEntry(errorTable, 6, GetString(0x6732));
            AddEntry(errorTable, 7, GetString(0x673E));
            AddEntry(errorTable, 8, GetString(0x674A));
            AddEntry(errorTable, 9, GetString(0x675A));
            AddEntry(errorTable, 10, GetString(0x6770));
            AddEntry(errorTable, 11, GetString(0x6782));
            AddEntry(errorTable, 12, Resources3.StringTable.GetString(0x6796));
        }

        public static string GetStatusText(int code)
        {
            if (statusTable == null)
            {
                CreateStatusTable();
            }
            // Codes outside 1 to 7 throw before any lookup; code 1 is key 0.
            if (code < 1 || code > 7)
            {
                throw new ArgumentOutOfRangeException();
            }
            return (string)statusTable[code - 1];
        }

        /// <summary>
        /// Returns the first three characters of the status text, the form that FindStatusCode
        /// accepts; Substring throws if the text is shorter than three characters.
        /// </summary>
        public static string GetStatusPrefix(int code)
        {
            return GetStatusText(code).Substring(0, 3);
        }

        public static string GetErrorPrefix(int code)
        {
            return GetErrorText(code).Substring(0, 3);
        }

        public static string GetErrorText(int code)
        {
            if (errorTable == null)
            {
                CreateErrorTable();
            }
            // Unlike the status table there is no offset, so code 12 reads key 12.
            if (code < 1 || code > 12)
            {
                throw new ArgumentOutOfRangeException();
            }

            return (string)errorTable[code];
        }

        public static int FindErrorCode(object text)
        {
            if (errorTable == null)
            {
                CreateErrorTable();
            }
            // Unknown text throws here, so the scan below runs only when some entry holds this
            // text.
            if (!errorTable.ContainsValue(text))
            {
                throw new ArgumentException(Resources3.StringTable.GetString(0x67AA));
            }
            // Scans keys upward from 0 and returns the first key whose text equals the input,
            // which is the error code.
            for (int i = 0; i <= errorTable.Values.Count; i++)
            {
                if ((string)errorTable[i] == (string)text)
                {
                    return i;
                }
            }
            return 0;
        }

        public static int FindStatusCode(object text)
        {
            if (statusTable == null)
            {
                CreateStatusTable();
            }
            // Accepts at most three characters, the length of the prefixes compared below.
            if (((string)text).Length > 3)
            {
                throw new ArgumentException(GetString(0x67DE));
            }
            // Prefix and input are both lowered, so the match ignores case; for example "ABC"
            // matches "abc". The input is lowered once, with the same culture as the prefixes.
            string lowered = ((string)text).ToLower(new CultureInfo(Resources3.StringTable.GetString(0x6824)));
            // Counts from 1 so that i is the public code while key i - 1 is read; a match at key 2
            // returns 3.
            for (int i = 1; i <= statusTable.Count; i++)
            {
                string prefix = ((string)statusTable[i - 1]).Substring(0, 3).ToLower(new CultureInfo(Resources3.StringTable.GetString(0x6824)));
                if (prefix == lowered)
                {
                    return i;
                }
            }
            throw new ArgumentException(GetString(0x67AA));
        }

        internal static string GetString(int index)
        {
            return Resources3.StringTable.GetString(index);
        }

        /// <summary>
        /// Hashtable.Add throws on a duplicate key, so each key can be added once per table.
        /// </summary>
        internal static void AddEntry(object table, object key, object value)
        {
            ((Hashtable)table).Add(key, value);
        }
    }
}
