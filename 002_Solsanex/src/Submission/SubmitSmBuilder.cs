using System;
using Solsanex.SMPP.Builders;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;
using Sms;

namespace Submission
{
    /// <summary>
    /// Accumulates submit options through chained calls; CreatePdu copies them into a new SubmitSm.
    /// Each call overwrites earlier times and the protocol id, while receipt flags only add up.
    /// </summary>
    class SubmitSmBuilder : SmppRequestBuilderBase<ISubmitSmBuilder, SubmitSm>, ISubmitSmBuilder, IBuilder<SubmitSm>, ISourceAddressBuilder<ISubmitSmBuilder>, IDestinationAddressBuilder<ISubmitSmBuilder>, IParametersBuilder<ISubmitSmBuilder>, IRegisteredDeliveryBuilder<ISubmitSmBuilder>
    {
        private object scheduledDeliveryTime;
        private object validityPeriod;
        private byte registeredDelivery;
        private byte protocolId;

        public SubmitSmBuilder()
            : base()
        {
            scheduledDeliveryTime = String.Empty;

            {
                validityPeriod = String.Empty;
            }
        }

        public ISubmitSmBuilder DeliveryReceipt(SMSCDeliveryReceipt value)
        {
            // Flags are ORed in, so receipt, acknowledgement and intermediate requests combine
            // into one byte. Repeating a call changes nothing, and no method here clears a bit
            // once set.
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
            if (AreDateTimesEqual(dateTime, default))
            {
                // Passing default(DateTime) stores null, not the empty string the constructor
                // sets, so the PDU gets a null scheduled time.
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
                // TimeSpan.Zero means no scheduled delay and stores null, the same as
                // DeliverAt(default).
                scheduledDeliveryTime = null;
            }
            else
            {
                scheduledDeliveryTime = FormatTimeSpan(timeSpan);
            }

            return this;
        }

        ISubmitSmBuilder ISubmitSmBuilder.ExpireAt(DateTime dateTime)
        {
            if (AreDateTimesEqual(dateTime, default))
            {
                // ExpireAt(default) stores an empty string instead of null, unlike the DeliverAt
                // branch.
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
                // ExpireIn(TimeSpan.Zero) also stores an empty string.
                validityPeriod = string.Empty;
            }
            else
            {
                // The result is stored as object, and CreatePdu casts it back to string, so the
                // formatted value must be a string or null.
                validityPeriod = FormatTimeSpan(timeSpan);
            }

            return this;
        }

        public ISubmitSmBuilder ProtocolIdentifier(byte value)
        {
            // Any byte is accepted. It stays 0 unless this is called.
            protocolId = value;
            return this;
        }

        public ISubmitSmBuilder NationalLanguageSingleShift(NationalLanguage value)
        {
            // Each call adds another header, so calling it twice adds two headers.
            AddUserDataHeader(new Solsanex.SMPP.Headers.NationalLanguageSingleShift(value));
            return this;
        }

        public ISubmitSmBuilder NationalLanguageLockingShift(NationalLanguage value)
        {
            AddUserDataHeader(new Solsanex.SMPP.Headers.NationalLanguageLockingShift(value));
            return this;
        }

        /// <summary>
        /// Builds a new PDU on each call from the current builder state, so later builder calls
        /// don't change PDUs already created.
        /// </summary>
        protected override SubmitSm CreatePdu()
        {
            SubmitSm localPDU;
            {
                localPDU = new SubmitSm();
                SetServiceType((object)localPDU, ServiceTypeValue);
                localPDU.SourceAddress = SourceAddress;
                localPDU.DestinationAddress = DestinationAddress;
                SetDataCoding((object)localPDU, DataCoding);
                localPDU.RegisteredDelivery = (registeredDelivery);
                localPDU.ProtocolId = (protocolId);
                SetScheduledDeliveryTime((object)localPDU, scheduledDeliveryTime);
                // A direct cast, so a value that isn't a string or null throws
                // InvalidCastException here.
                localPDU.ValidityPeriod = ((string)validityPeriod);
                return localPDU;
            }
        }

        internal static byte ToByteValue(object o)
        {
            {
                return Convert.ToByte(o);
            }
        }

        internal static bool AreDateTimesEqual(DateTime o, DateTime s)
        {
            {
                return o == s;
            }
        }

        internal static object FormatDateTime(DateTime dateTime)
        {
            {
                return SmppTime.Format(dateTime);
            }
        }

        internal static bool AreTimeSpansEqual(TimeSpan o, TimeSpan s)
        {
            {
                return o == s;
            }
        }

        internal static object FormatTimeSpan(TimeSpan timeSpan)
        {
            {
                return SmppTime.Format(timeSpan);
            }
        }

        internal static void SetServiceType(object o, object s)
        {
            {
                ((SubmitSm)o).ServiceType = (string)s;
            }
        }

        internal static void SetDataCoding(object o, DataCodings value)
        {
            {
                ((SubmitSm)o).DataCoding = value;
            }
        }

        internal static void SetScheduledDeliveryTime(object o, object s)
        {
            {
                ((SubmitSm)o).ScheduledDeliveryTime = (string)s;
            }
        }
    }
}
