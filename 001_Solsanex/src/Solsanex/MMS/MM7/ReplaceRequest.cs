using System;

namespace Solsanex.MMS.MM7
{
    /// <summary>
    /// Represents an replace request, according 3GPP TS 23.140 (rel. 6) Release 6.
    /// </summary>
    public class ReplaceRequest : VASPGenericRequest
    {
        /// <summary>
        /// Public fields rather than properties, with no validation of the mandatory MessageID or
        /// ServiceCode.
        /// </summary>
        public string MessageID;

        /// <summary>
        /// Specifies in this element which MMS Service Code to replace (mandatory).
        /// </summary>
        public string ServiceCode;

        /// <summary>
        /// Specifies a replacement for the TimeStamp relayed by the MMSC to MMS Recipients for
        /// this MM. The timestamp is optional. If TimeStamp is absent or an older value than previously,
        /// MMS Server keeps the previous time value.
        /// </summary>
        public DateTime TimeStamp;

        /// <summary>
        /// Specifies a replacement for the 'Read Reply' attribute in the MM. See 3GPP
        /// TS 23.140.
        /// </summary>
        public bool ReadReply;

        /// <summary>
        /// Specifies a replacement for the 'EST' attribute in the MM. See 3GPP TS 23.140.
        /// </summary>
        public string EarliestDeliveryTime;

        /// <summary>
        /// Specifies a replacement for the 'DI' attribute in the MM. See 3GPP TS 23.140.
        /// </summary>
        public bool DistributionIndicator;

        /// <summary>
        /// Specifies a replacement for the 'A' attribute in the MM. See 3GPP TS 23.140.
        /// </summary>
        public bool Adaptations;

        /// <summary>
        /// Specifies a replacement for the 'CT' (Content address) attribute in the
        /// MM.
        /// </summary>
        public string ContentHref;
    }
}
