namespace Solsanex.SMPP.PDU
{
    using Solsanex.SMPP.Common;

    /// <summary>
    /// The reply to a replace_sm. It adds no fields of its own and carries only the header.
    /// </summary>
    public class ReplaceSmResp : SmppResponse<ReplaceSm>
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ReplaceSmResp"/> class.
        /// </summary>
        /// <param name="header">The header.</param>
        public ReplaceSmResp(SmppHeader header)
            : base( header )
        { }

        public ReplaceSmResp(ReplaceSm request) : this(new SmppHeader(request.Header))
        {
            Request = request;
        }
        #endregion
    }
}
