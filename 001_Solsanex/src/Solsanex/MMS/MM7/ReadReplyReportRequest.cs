using System;
using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
    /// <summary>
    /// Represents a read reply report request.
    /// </summary>
    public class ReadReplyReportRequest : RSGenericRequest
    {
        /// <summary>
        /// Specifies the message identifier of the Read-Reply MM for which a status is reported (mandatory).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MessageID;
        /// <summary>
        /// The setter stores the value as given, with no check for null or empty, so the mandatory
        /// rule must be enforced by whoever builds or sends the request.
        /// </summary>
        public string MessageID
        {
            get => _MessageID;
            set
            {
                _MessageID = value;
            }
        }

        /// <summary>
        /// Specifies the recipient of the Read-Reply MM (mandatory).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Address _Recipient;
        /// <summary>
        /// Recipient and Sender are both Address references assigned as given; nothing here
        /// requires either to be set before use.
        /// </summary>
        public Address Recipient
        {
            get => _Recipient;
            set
            {
                _Recipient = value;
            }
        }

        /// <summary>
        /// Specifies the recipient, to whom the Read-Reply MM has been forwarded. 
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Address _Sender;
        /// <summary>
        /// Despite its name, this holds the party to whom the Read-Reply MM was forwarded, as the
        /// summary above states.
        /// </summary>
        public Address Sender
        {
            get => _Sender;
            set
            {
                _Sender = value;
            }
        }

        /// <summary>
        /// Specifies the time at which the Read-Reply MM was returned by the MMS Recipient.
        /// If TimeStamp is absent, the receiving MMS Relay/Server Sets the TimeStamp before further 
        /// routing of the read reply report message (Read-Reply MM).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _TimeStamp;
        /// <summary>
        /// DateTime is a value type, so an unset TimeStamp reads as DateTime.MinValue rather than
        /// null; code that serializes it must treat that value as absent if the relay is to fill
        /// the time in.
        /// </summary>
        public DateTime TimeStamp
        {
            get => _TimeStamp;
            set
            {
                _TimeStamp = value;
            }
        }

        /// <summary>
        /// Indicates whether or not the receiving MMS Recipient has read the referenced MM.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadStatus _MMStatus;
        /// <summary>
        /// An unset MMStatus holds the ReadStatus member whose value is zero, so a report never
        /// carries "no status".
        /// </summary>
        public ReadStatus MMStatus
        {
            get => _MMStatus;
            set
            {
                _MMStatus = value;
            }
        }

        /// <summary>
        /// If present, the recipient application may clarify the reason for the “Error-Unrecognised” or
        /// “Error-Permanent-Failure” error code in the response i.e. explain why the MM is deleted without 
        /// being read. If the “Status-Text” is absent, the receiving MMS Relay/Server may generate a 
        /// standard text related to the “Error-Unrecognised” or “Error-Permanent-.Failure” error code.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _StatusText;
        /// <summary>
        /// Only meaningful alongside an error status; nothing here ties StatusText to MMStatus, so
        /// a stale text can stay after the status changes.
        /// </summary>
        public string StatusText
        {
            get => _StatusText;
            set
            {
                _StatusText = value;
            }
        }

        /// <summary>
        /// Specifies the identification of the application that has read the MM.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ApplicID;
        /// <summary>
        /// ApplicID, ReplyApplicID and AuxApplicInfo are free strings with no format or length
        /// check applied here.
        /// </summary>
        public string ApplicID
        {
            get => _ApplicID;
            set
            {
                _ApplicID = value;
            }
        }

        /// <summary>
        /// Specifies the identification of the reply-application that has read the MM. It is enclosed
        /// in case the MM has been read with a reply-application included in the MMS Client capabilities.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ReplyApplicID;
        public string ReplyApplicID
        {
            get => _ReplyApplicID;
            set
            {
                _ReplyApplicID = value;
            }
        }
        /// <summary>
        /// Auxiliary Information from Application.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _AuxApplicInfo;
        public string AuxApplicInfo
        {
            get => _AuxApplicInfo;
            set
            {
                _AuxApplicInfo = value;
            }
        }

        /// <summary>
        /// Gets response, associated with this request
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadReplyReportResponse _Response;
        /// <summary>
        /// Settable so the response can be attached after processing; this property does not set
        /// the response's own Request back to this object.
        /// </summary>
        public ReadReplyReportResponse Response
        {
            get => _Response;
            set
            {
                _Response = value;
            }
        }
    }

}
