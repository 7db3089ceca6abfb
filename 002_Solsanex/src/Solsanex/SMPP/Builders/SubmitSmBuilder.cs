/*
 * Builds a single-destination SubmitSm, adding delivery scheduling, expiry and a delivery-receipt
 * flag to what the base builder already holds. The options are explicit interface members, so they
 * can only be reached through an ISubmitSmBuilder reference, and each stores into a field that
 * CreateMessage copies onto the message.
 */
using System;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP.Builders
{
	/// <summary>
	/// Fluent API for SubmitSm. 
	/// </summary>
	class SubmitSmBuilder : Builder<ISubmitSmBuilder, SubmitSm>, ISubmitSmBuilder
	{
		private String _sheduleDeliverTime;
		private String _validityPeriod;
		private Byte _requestDeliveryReceipt;

		#region ISubmitSmBuilder Members

		ISubmitSmBuilder ISubmitSmBuilder.DeliveryReceipt()
		{
			_requestDeliveryReceipt = 0x01;
			return this;
		}

		/// <summary>
		/// DateTime.MinValue here, or a zero TimeSpan in DeliverIn, sets the schedule back to null;
		/// of DeliverAt and DeliverIn, the one called last wins.
		/// </summary>
		ISubmitSmBuilder ISubmitSmBuilder.DeliverAt(DateTime dateTime)
		{
			if (dateTime == DateTime.MinValue)
			{
				_sheduleDeliverTime = null;
			}
			else
			{
				_sheduleDeliverTime = FormatDateTime(dateTime);
			}
			return this;
		}

		ISubmitSmBuilder ISubmitSmBuilder.DeliverIn(TimeSpan timeSpan)
		{
			if (timeSpan == TimeSpan.Zero)
			{
				_sheduleDeliverTime = null;
			}
			else
			{
				_sheduleDeliverTime = FormatTimeSpan(timeSpan);
			}
			return this;
		}

		ISubmitSmBuilder ISubmitSmBuilder.ExpireAt(DateTime dateTime)
		{
			if (dateTime == DateTime.MinValue)
			{
				_validityPeriod = null;
			}
			else
			{
				_validityPeriod = FormatDateTime(dateTime);
			}
			return this;
		}

		ISubmitSmBuilder ISubmitSmBuilder.ExpireIn(TimeSpan timeSpan)
		{
			if (timeSpan == TimeSpan.Zero)
			{
				_validityPeriod = null;
			}
			else
			{
				_validityPeriod = FormatTimeSpan(timeSpan);
			}
			return this;
		}

		#endregion

		#region SubmitSmManager members

		protected override SubmitSm CreateMessage()
		{
			// The destination address, TON and NPI come from fields of the base builder, set
			// through its To methods.
			SubmitSm sms = new SubmitSm(_serviceType, (Byte)_sourceAddrTON, (Byte)_sourceAddrNPI, _sourceAddr, (Byte)_destAddrTON, (Byte)_destAddrNPI, _destAddr);

			sms.DataCoding = _dataCoding;
			sms.ScheduleDeliveryTime = _sheduleDeliverTime;
			sms.ValidityPeriod = _validityPeriod;
			sms.RegisteredDelivery = _requestDeliveryReceipt;

			return sms;
		}

		#endregion
	}
}
