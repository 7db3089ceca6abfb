using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Bootstrapper;
using Diagnostics2;
using Localization;

namespace App.Comparison
{
    /// <summary>
    /// Orders keys with a rank in the table first, in rank order, and every other key after them,
    /// with ties broken by case-insensitive ordinal text order.
    /// </summary>
    internal class IgnoreCaseComparer : IComparer<string>
    {
        private readonly Dictionary<string, int> ranks;

        public static object Default;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(string x, string y)
        {
            int result = CompareStrings(x, y, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
            {
                return 0;
            }

            // Rank lookups use the dictionary's own key comparison, so a key that differs only in
            // case may rank as unknown unless that dictionary ignores case.
            int rankX = GetRank(x);
            int rankY = GetRank(y);
            if (rankX == rankY)
            {
                return CompareStrings(x, y, StringComparison.OrdinalIgnoreCase);
            }

            // Rank subtraction is safe while ranks stay small; an unknown key takes the entry
            // count, so real ranks should stay below it.
            return rankX - rankY;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetRank(string key)
        {
            int rank;
            if (ranks.TryGetValue(key, out rank))
            {
                return rank;
            }

            // Every unknown key shares this rank, one past a table ranked 0 to Count-1, so unknown
            // keys sort after known ones and among themselves by text.
            return CountEntries(ranks);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static IgnoreCaseComparer()
        {
            RunComparerStartup();
            InitializeRuntime();
            // Default is assigned only after both startup calls have run.
            Default = new IgnoreCaseComparer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            Bootstrap.enb();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIgnoreCaseComparer()
        {
            return StringComparer.OrdinalIgnoreCase;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveResource(int id)
        {
            return StringTable.ejz(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareStrings(object x, object y, StringComparison comparison)
        {
            return String.Compare((string)x, (string)y, comparison);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CountEntries(object dictionary)
        {
            return ((Dictionary<string, int>)dictionary).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunComparerStartup()
        {
            StaticInitializer.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
