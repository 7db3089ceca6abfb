/*
 * Maps CommandSet and CommandStatus values to their declared names through dictionaries that the
 * static constructor fills once, before any lookup runs. The two lookup methods read those
 * dictionaries and fall back to the enum's own text for values that have no entry.
 */
using Solsanex.SMPP.Common;
using System;
using System.Collections.Generic;
namespace CommandLookup
{
    internal class CommandNameCache
    {
        internal static readonly Dictionary<CommandStatus, string> StatusNames;

        internal static readonly CommandSet[] CommandSets;

        internal static readonly Dictionary<CommandSet, string> CommandSetNames;

        public static string GetStatusName(CommandStatus status)
        {
            string text;
            if (StatusNames.TryGetValue(status, out text))
            {
                return text;
            }
            // A value with no declared name, such as a cast integer, still gets text here, usually
            // its number.
            return status.ToString();
        }

        public static string GetCommandSetName(CommandSet commandSet)
        {
            string text;
            if (CommandSetNames.TryGetValue(commandSet, out text))
            {
                return text;
            }
            return commandSet.ToString();
        }

        static CommandNameCache()
        {
            CommandSetNames = new Dictionary<CommandSet, string>();
            // Enum.GetValues and Enum.GetNames return members in the same order, so index i in
            // both arrays describes the same member.
            CommandSets = (CommandSet[])Enum.GetValues(typeof(CommandSet));
            string[] setNames = Enum.GetNames(typeof(CommandSet));
            for (int i = 0; i < CommandSets.Length; i++)
            {
                CommandSetNames.Add(CommandSets[i], setNames[i]);
            }

            StatusNames = new Dictionary<CommandStatus, string>();
            CommandStatus[] statuses = (CommandStatus[])Enum.GetValues(typeof(CommandStatus));
            string[] statusNames = Enum.GetNames(typeof(CommandStatus));
            for (int i = 0; i < statuses.Length; i++)
            {
                StatusNames.Add(statuses[i], statusNames[i]);
            }
        }
    }
}
