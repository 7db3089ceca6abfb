/*
 * Collects the settings for an SMPP submit_sm request through chained calls and turns them into a
 * SubmitSm PDU in CreatePdu. Each setter stores its value in a field and returns the same builder,
 * so calls can be chained in any order before the build. CreatePdu copies those fields onto a new
 * PDU, along with the service type, addresses and data coding held by the base builder. Receipt,
 * acknowledgement and intermediate-notification choices are OR-ed into one registered-delivery
 * byte. Schedule and expiry times are kept as strings produced by SmppTime.Format.
 */
using System;
using Solsanex.SMPP.Builders;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;
using Sms;

namespace Submission
{
    class SubmitSmBuilder : SmppRequestBuilderBase<ISubmitSmBuilder, SubmitSm>, ISubmitSmBuilder, IBuilder<SubmitSm>, ISourceAddressBuilder<ISubmitSmBuilder>, IDestinationAddressBuilder<ISubmitSmBuilder>, IParametersBuilder<ISubmitSmBuilder>, IRegisteredDeliveryBuilder<ISubmitSmBuilder>
    {
        private string scheduledDeliveryTime;
        private string validityPeriod;
        /// <summary>
        /// Bit flags from the receipt, acknowledgement and notification setters; it starts at 0,
        /// and these methods only add bits, never clear them.
        /// </summary>
        private byte registeredDelivery;
        private byte protocolId;

        public SubmitSmBuilder()
            : base()
        {
            // Both time strings start empty, so a PDU built without any schedule or expiry call
            // gets empty strings for these fields.
            scheduledDeliveryTime = String.Empty;
            validityPeriod = String.Empty;
        }

        public ISubmitSmBuilder DeliveryReceipt(SMSCDeliveryReceipt value)
        {
            // Convert.ToByte takes the enum's numeric value and throws OverflowException above
            // 255. Repeated calls combine bits, e.g. flags 1 then 16 give 17.
            registeredDelivery |= Convert.ToByte(value);
            return this;
        }

        public ISubmitSmBuilder Acknowledgement(SMEAcknowledgement value)
        {
            registeredDelivery |= Convert.ToByte(value);
            return this;
        }

        public ISubmitSmBuilder IntermediateNotification()
        {
            registeredDelivery |= ToByteValue(Solsanex.SMPP.Common.IntermediateNotification.Requested);
            return this;
        }

        ISubmitSmBuilder ISubmitSmBuilder.DeliverAt(DateTime dateTime)
        {
            // A default DateTime clears the schedule to null, not to the empty string the
            // constructor sets.
            if (AreDateTimesEqual(dateTime, default))
            {
                scheduledDeliveryTime = null;
            }
            else
            {
                scheduledDeliveryTime = FormatDateTime(dateTime);
            }

            return this;
        }

        ISubmitSmBuilder ISubmitSmBuilder.DeliverIn(TimeSpan timeSpan)
        {
            if (AreTimeSpansEqual(timeSpan, TimeSpan.Zero))
            {
                scheduledDeliveryTime = null;
            }
            else
            {
                // The TimeSpan overload of SmppTime.Format produces the relative form, unlike the
                // absolute form used for a DateTime.
                scheduledDeliveryTime = FormatTimeSpan(timeSpan);
            }

            return this;
        }

        ISubmitSmBuilder ISubmitSmBuilder.ExpireAt(DateTime dateTime)
        {
            if (AreDateTimesEqual(dateTime, default))
            {
                // Unlike the schedule setters, clearing the expiry leaves an empty string rather
                // than null.
                validityPeriod = string.Empty;
            }
            else
            {
                validityPeriod = SmppTime.Format(dateTime);
            }

            return this;
        }

        ISubmitSmBuilder ISubmitSmBuilder.ExpireIn(TimeSpan timeSpan)
        {
            if (AreTimeSpansEqual(timeSpan, TimeSpan.Zero))
            {
                validityPeriod = string.Empty;
            }
            else
            {
                validityPeriod = FormatTimeSpan(timeSpan);
            }

            return this;
        }

        public ISubmitSmBuilder ProtocolIdentifier(byte value)
        {
            protocolId = value;
            return this;
        }

        public ISubmitSmBuilder NationalLanguageSingleShift(NationalLanguage value)
        {
            AddUserDataHeader(new Solsanex.SMPP.Headers.NationalLanguageSingleShift(value));
            return this;
        }

        public ISubmitSmBuilder NationalLanguageLockingShift(NationalLanguage value)
        {
            AddUserDataHeader(new Solsanex.SMPP.Headers.NationalLanguageLockingShift(value));
            return this;
        }

        protected override SubmitSm CreatePdu()
        {
            // A new SubmitSm is created on every call and filled from the builder's current field
            // values.
            SubmitSm localPDU = new SubmitSm();
            SetServiceType(localPDU, ServiceTypeValue);
            localPDU.SourceAddress = SourceAddress;
            localPDU.DestinationAddress = DestinationAddress;
            SetDataCoding(localPDU, DataCoding);
            localPDU.RegisteredDelivery = registeredDelivery;
            localPDU.ProtocolId = protocolId;
            SetScheduledDeliveryTime(localPDU, scheduledDeliveryTime);
            localPDU.ValidityPeriod = validityPeriod;
            return localPDU;
        }

        internal static byte ToByteValue(object value)
        {
            return Convert.ToByte(value);
        }

        internal static bool AreDateTimesEqual(DateTime left, DateTime right)
        {
            return left == right;
        }

        internal static string FormatDateTime(DateTime dateTime)
        {
            return SmppTime.Format(dateTime);
        }

        internal static bool AreTimeSpansEqual(TimeSpan left, TimeSpan right)
        {
            return left == right;
        }

        internal static string FormatTimeSpan(TimeSpan timeSpan)
        {
            return SmppTime.Format(timeSpan);
        }

        /// <summary>
        /// The casts throw InvalidCastException if pdu is not a SubmitSm or serviceType is neither
        /// null nor a string.
        /// </summary>
        internal static void SetServiceType(object pdu, object serviceType)
        {
            ((SubmitSm)pdu).ServiceType = (string)serviceType;
        }

        internal static void SetDataCoding(object pdu, DataCodings value)
        {
            ((SubmitSm)pdu).DataCoding = value;
        }

        /// <summary>
        /// A null time, as left by DeliverAt or DeliverIn on a default or zero value, reaches the
        /// PDU as null.
        /// </summary>
        internal static void SetScheduledDeliveryTime(object pdu, object time)
        {
            ((SubmitSm)pdu).ScheduledDeliveryTime = (string)time;
        }
    }
}
