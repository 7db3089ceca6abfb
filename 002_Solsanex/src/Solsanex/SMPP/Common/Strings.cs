namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Exception texts of the reader and the client.
    /// </summary>
    internal static class Strings
    {
        /// <summary>{0}: the command id read.</summary>
        internal const string UnexpectedPDUCommand = "Unexpected PDU command: {0}";

        /// <summary>{0}: the sequence number.</summary>
        internal const string Error_SequenceAlreadyInUse = "A request with sequence number {0} is already pending.";
    }

    /// <summary>
    /// Log texts of the server side.
    /// </summary>
    internal static class Event
    {
        /// <summary>{0}: the refused request.</summary>
        internal const string IncorrectCommand = "Request refused: {0}";

        internal const string CallbackFailure = "An event handler failed.";
    }
}
