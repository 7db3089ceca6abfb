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
        /// <summary>
        /// Read-only with no assignment shown here, so it reads as null unless set elsewhere; it is
        /// not kept in step with the request's Response property.
        /// </summary>
        public ReadReplyReportRequest Request => _Request;
    }
}
