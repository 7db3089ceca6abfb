using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
    /// <summary>
    /// Represents a read reply report response.
    /// </summary>
    public class ReadReplyReportResponse : GenericResponse
    {
        /// <summary>
        /// Gets request, associated with this response.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ReadReplyReportRequest _Request;
        public ReadReplyReportResponse() { }

        /// <summary>
        /// Copies transaction id and version from the request so the reply matches it; a null
        /// request throws.
        /// </summary>
        public ReadReplyReportResponse(ReadReplyReportRequest request)
        {
            _Request = request;
            this.TransactionID = request.TransactionID;
            this.MM7Version = request.MM7Version;
        }

        /// <summary>
        /// Set only by the request constructor; it is not kept in step with the request's
        /// Response property.
        /// </summary>
        public ReadReplyReportRequest Request => _Request;
    }
}
