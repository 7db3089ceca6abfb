/*
 * Event data for an incoming delivery report that bundles the server, the HTTP context and an
 * optional parsed request.
 */
using System;

namespace Solsanex.MMS.MM7
{
    public class DeliveryReportRequestEventArgs : EventArgs
    {
        private readonly MM7Server _server;

        private readonly IHttpContext _context;

        private DeliveryReportRequest _request;

        public DeliveryReportRequestEventArgs(MM7Server server, IHttpContext context, DeliveryReportRequest request = null)
        {
            _server = server;
            _context = context;
            _request = request;
        }

        public MM7Server Server { get { return _server; } }

        public IHttpContext Context { get { return _context; } }

        /// <summary>
        /// Request is the only mutable member, so it can be supplied or replaced after
        /// construction; it stays null if the constructor omits it.
        /// </summary>
        public DeliveryReportRequest Request { get { return _request; } set { _request = value; } }
    }
}
