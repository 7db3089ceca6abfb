/*
 * Sorts strings so that eight fixed names come first, in the rank set in the constructor (1 to 8),
 * and every other string follows. Ties are broken case-insensitively. The dictionary lookup uses
 * its own equality comparer, so a name may match under that comparer's rules rather than under
 * exact equality.
 */
using System;
using System.Collections.Generic;

namespace Sorting
{
    [global::System.ComponentModel.LicenseProvider(typeof(global::qgxYdkeVJknOJS6nmKT.SmppLicenseProvider))]
    class PriorityStringComparer : IComparer<string>
    {
        private readonly System.Collections.Generic.Dictionary<string, int> priorities;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PriorityStringComparer()
        {
            // Each entry maps one name to its rank. The lowest rank sorts first.
            priorities = new System.Collections.Generic.Dictionary<string, int>((global::System.Collections.Generic.IEqualityComparer<string>)new global::eJ8cxslJHjtaWFJJ1K.LvfgPHwW5jw8B48DM8());
            priorities[gL2PuyyAmnjdYIaPlZx.c2CTCbykIHfC8mb9jhV.L0us9vfSns(1852)] = 1;
            priorities[gL2PuyyAmnjdYIaPlZx.c2CTCbykIHfC8mb9jhV.L0us9vfSns(1860)] = 2;
            priorities[gL2PuyyAmnjdYIaPlZx.c2CTCbykIHfC8mb9jhV.L0us9vfSns(1888)] = 3;
            priorities[gL2PuyyAmnjdYIaPlZx.c2CTCbykIHfC8mb9jhV.L0us9vfSns(1902)] = 4;
            priorities[gL2PuyyAmnjdYIaPlZx.c2CTCbykIHfC8mb9jhV.L0us9vfSns(1928)] = 5;
            priorities[gL2PuyyAmnjdYIaPlZx.c2CTCbykIHfC8mb9jhV.L0us9vfSns(1950)] = 6;
            priorities[gL2PuyyAmnjdYIaPlZx.c2CTCbykIHfC8mb9jhV.L0us9vfSns(1962)] = 7;
            priorities[gL2PuyyAmnjdYIaPlZx.c2CTCbykIHfC8mb9jhV.L0us9vfSns(1972)] = 8;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Compare(string x, string y) {
            // Strings that are equal ignoring case count as equal, whatever their rank.
            int result = string.Compare(x, y, System.StringComparison.OrdinalIgnoreCase);
            if (result == 0)
            {
                return 0;
            }

            int priorityX = GetPriority(x);
            int priorityY = GetPriority(y);
            if (priorityX == priorityY)
            {
                // Strings with the same rank are ordered alphabetically, ignoring case.
                return string.Compare(x, y, System.StringComparison.OrdinalIgnoreCase);
            }

            // The ranks run from 1 to 8, so this subtraction can't overflow. For example, ranks 2
            // and 5 give -3, so the rank-2 string sorts first.
            return priorityX - priorityY;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetPriority(string name) {
            int priority;
            if (priorities.TryGetValue(name, out priority))
            {
                return priority;
            }

            // Any name not in the table gets Count, which is 8. That is the same as the last
            // listed rank, so the eighth name is sorted alphabetically among the unlisted strings;
            // for example, comparing it with an unlisted string falls through to the alphabetical
            // tie-break above.
            return priorities.Count;
        }

        static PriorityStringComparer()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(PriorityStringComparer));
        }
    }
}
