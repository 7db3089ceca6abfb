using System;
using System.Xml.Serialization;

namespace Solsanex.MMS.MM7 {
    /// <summary>
    /// Submit.REQ operation for MM7.
    /// </summary>
    public class SubmitRequest:VASPGenericRequest {

        /// <summary>
        /// Defaults: informational class, normal priority, current local time and an empty
        /// recipient list, so Recipients is never null on a new request.
        /// </summary>
        public SubmitRequest() {
            MessageClass = MessageClass.Informational;
            Priority=Priorities.Normal;
            // DateTime.Now is local time, not UTC; callers needing UTC must overwrite TimeStamp.
            TimeStamp = DateTime.Now;
            this.Recipients = new Recipients();
        }

        public Recipients Recipients { get; set; }
        public string ServiceCode { get; set; }
        public string LinkedID { get; set; }
        public MessageClass MessageClass { get; set; }
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// ReplyDeadline and ReplyChargingSize apply only when reply charging is requested; both
        /// are plain values with no unset state.
        /// </summary>
        public Indicator ReplyCharging { get; set; }
        /// <summary>
        /// If repliy charging is request in message.
        /// </summary>
        public DateTime ReplyDeadline { get; set; }
        /// <summary>
        /// Max size of Submit.Response.
        /// </summary>
        public int ReplyChargingSize { get; set; }
        /// <summary>
        /// Nullable, so leaving these null means no earliest delivery time or expiry is given.
        /// </summary>
        public DateTime? EarliestDeliveryTime { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public Indicator DeliveryReport { get; set; }
        /// <summary>
        /// Request read message response.
        /// </summary>
        public Indicator ReadReply { get; set; }
        public Indicator Adaptations { get; set; }
        public Priorities Priority { get; set; }
        public string Subject { get; set; }
        public ChargedParty ChargedParty { get; set; }
        /// <summary>
        /// ID that activates the prepaid/postpaid account.
        /// </summary>
        public string ChargedPartyID { get; set; }
        public Indicator DistributionIndicator { get; set; }
        /// <summary>
        /// Null by default; the constructor creates no array here.
        /// </summary>
        public int[] DeliveryCondition { get; set; }
        /// <summary>
        /// "An identifier adequate to identify the application instance uniquely within an Originator MMSR 
        /// for this specific application
        /// </summary>
        public string ApplicID { get; set; }
        /// <summary>
        /// An identifier that is adequate to identify uniquely the Application Instance supposed to 
        /// get the Origination Application's instance...".
        /// In scenarios BAP-16 and BAP-16c in RS-270-E(MMS-ARCH-290) document is not used.
        /// The message in those scenarios are cancelation of MMS delivery, so AppID cannot be known.
        /// </summary>
        public string ReplyApplicID { get; set; }
        public string AuxApplicInfo { get; set; }
        public ContentClass ContentClass { get; set; }
        public Indicator DRMContent { get; set; }

        /// <summary>
        /// URI of message.
        /// </summary>
        public string ContentHref { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public SubmitResponse Response { get; set; }
    }
}
