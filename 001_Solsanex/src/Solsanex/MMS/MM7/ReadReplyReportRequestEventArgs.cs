using System;
using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
    /// <summary>
    /// Represents data for the MM7Server.ReadReplyReportRequest event.
    /// </summary>
    public class ReadReplyReportRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the MM7 server, raised this event.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly MM7Server _Server;
        /// <summary>
        /// Server and Context are read-only, and no constructor here assigns them, so both read as
        /// null unless set elsewhere.
        /// </summary>
        public MM7Server Server => _Server;

        /// <summary>
        /// Gets a HTTP context associated with this event
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IHttpContext _Context;
        public IHttpContext Context => _Context;

        /// <summary>
        /// Gets or sets ReadReplyReportRequest object (request to process).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadReplyReportRequest _Request;
        /// <summary>
        /// Writable so a handler can swap in the request object to be processed; the setter does
        /// not check it for null.
        /// </summary>
        public ReadReplyReportRequest Request
        {
            get => _Request;
            set
            {
                _Request = value;
            }
        }
    }
}
