using System;
using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
    /// <summary>
    /// Represents data for the MM7Server.ReadReplyReportRequest event.
    /// </summary>
    public class ReadReplyReportRequestEventArgs : EventArgs
    {
        public ReadReplyReportRequestEventArgs(MM7Server server, IHttpContext context, ReadReplyReportRequest request = null)
        {
            _Server = server;
            _Context = context;
            _Request = request;
        }

        /// <summary>
        /// Gets the MM7 server, raised this event.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly MM7Server _Server;
        /// <summary>
        /// Server and Context are read-only, fixed by the constructor.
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
