/*
 * Event data for a submit request that bundles the server, the HTTP context, the parsed request
 * and its MMS message, all fixed at construction.
 */
using System;

namespace Solsanex.MMS.MM7
{
    public class SubmitReqEventArgs : EventArgs
    {
        private readonly MM7Server _server;

        private readonly IHttpContext _context;

        private readonly SubmitRequest _request;

        private readonly MMSMessage _message;

        public MM7Server Server { get { return _server; } }

        public IHttpContext Context { get { return _context; } }

        public SubmitRequest Request { get { return _request; } }

        public MMSMessage Message { get { return _message; } }

        public SubmitReqEventArgs(MM7Server server, IHttpContext context, SubmitRequest request, MMSMessage message)
        {
            _server = server;
            _context = context;
            _request = request;
            _message = message;
            // Attaches a fresh response built from the request so that handlers find one ready; a
            // null request throws here.
            _request.Response = new SubmitResponse(request);
        }
    }
}
