using System;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// This is a general exception class used in Smpp API 
    /// </summary>
    public class SmppException : Exception
    {
        /// <summary>
        /// Creates a new exception
        /// </summary>
        public SmppException() { }

        /// <summary>
        /// Creates a new exception with specified message
        /// </summary>
        /// <param name="message">Message</param>
        public SmppException(string message) : base(message) { }

        /// <summary>
        /// Creates a new exception with specified message and inner exception
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="innerException">Inner exception</param>
        public SmppException(string message, Exception innerException) : base(message, innerException) { }
    }
    /// <summary>
    /// This is an exception class used by SMPP Reader
    /// </summary>
    public partial class SmppReaderException : SmppException
    {
        /// <summary>Specifies the SubmitSm sequence number.</summary>
        public UInt32 Sequence { get; set; }

        /// <summary>Specifies the command status.</summary>        
        public CommandStatus Status { get; set; }

        /// <summary>
        /// This is an exception class used by SMPP Reader
        /// </summary>
        /// <param name="status">Command status</param>
        public SmppReaderException(CommandStatus status) : this(0u, status, (Exception)null)
        { }

        /// <summary>
        /// This is an exception class used by SMPP Reader
        /// </summary>
        /// <param name="sequence">Command sequence</param>
        /// <param name="status">Status</param>
        public SmppReaderException(UInt32 sequence, CommandStatus status) : this(sequence, status, (Exception)null)
        { }

        /// <summary>
        /// This is an exception class used by SMPP Reader
        /// </summary>
        /// <param name="sequence">Command sequence</param>
        /// <param name="status">Status</param>
        /// <param name="innerException">Inner exception</param>
        public SmppReaderException(UInt32 sequence, CommandStatus status, Exception innerException)
            : this(string.Format("PDU read error {0}, sequence {1}", status, sequence), sequence, status, innerException)
        { }


        /// <summary>
        /// This is an exception class used by SMPP Reader
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="sequence">Sequence</param>
        /// <param name="status">Status</param>
        /// <param name="innerException">Inner exception</param>
        public SmppReaderException(string message, UInt32 sequence, CommandStatus status, System.Exception innerException = null) : base(message, innerException)
        {
            // Sequence and Status are kept on the exception so the handler can build a reply
            // carrying the same sequence number and this status.
            Sequence = sequence;
            // Status carries the protocol error code for the reply, separate from the exception
            // message.
            Status = status;
        }
    }
    /// <summary>
    /// This is an exception class used by SMPP Connection and Connection Pool and throwed when the connection unavailable
    /// </summary>
    public class SmppConnectionException : SmppException
    {
        /// <summary>
        /// This is an exception class used by SMPP Connection and Connection Pool and throwed when the connection unavailable
        /// </summary>
        /// <param name="message">Message</param>
        public SmppConnectionException(string message) : base(message)
        { }
    }
}
