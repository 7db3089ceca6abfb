/*
 * Collects settings for a submit_multi message through chained calls, each of which stores a value
 * in a field and returns the same builder. Destinations accumulate in a list from any mix of To
 * overloads and ToDestinations. The scheduling, expiry and receipt fields hold the last value set.
 * CreateMessage later combines these fields with the source, service type and data coding held by
 * the base builder into one SubmitMulti.
 */
using System;
using System.Collections.Generic;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP.Builders
{
	/// <summary>
	/// Fluent API for SubmitMulti.
	/// </summary>
	class SubmitMultiBuilder : Builder<ISubmitMultiBuilder, SubmitMulti>, ISubmitMultiBuilder
	{
		/// <summary>
		/// Every To call and every ToDestinations call appends here, and nothing removes entries or
		/// drops duplicates, so calling To twice with one number lists it twice.
		/// </summary>
		private List<DestinationAddress> _destList = new List<DestinationAddress>();
		private String _sheduleDeliverTime;
		private String _validityPeriod;
		/// <summary>
		/// Stays 0 unless DeliveryReceipt sets it to 0x01, and no call here resets it.
		/// </summary>
		private Byte _requestDeliveryReceipt;

		#region ISubmitMultiBuilder Members

		public ISubmitMultiBuilder ToDestinations(List<DestinationAddress> destList)
		{
			_destList.AddRange(destList);
			return this;
		}

		public ISubmitMultiBuilder DeliveryReceipt()
		{
			_requestDeliveryReceipt = 0x01;
			return this;
		}

		/// <summary>
		/// DeliverAt and DeliverIn write the same field, so whichever is called last decides the
		/// schedule; DateTime.MinValue clears it to null.
		/// </summary>
		public ISubmitMultiBuilder DeliverAt(DateTime dateTime)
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

		public ISubmitMultiBuilder DeliverIn(TimeSpan timeSpan)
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

		public ISubmitMultiBuilder ExpireAt(DateTime dateTime)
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

		/// <summary>
		/// As with scheduling, ExpireAt and ExpireIn share _validityPeriod, and TimeSpan.Zero
		/// clears it.
		/// </summary>
		public ISubmitMultiBuilder ExpireIn(TimeSpan timeSpan)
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

		#region SubmitSmManager base members

		/// <summary>
		/// The numbering plan and type of number are derived from the address text by the base
		/// class helpers rather than given by the caller.
		/// </summary>
		public override ISubmitMultiBuilder To(String destAddr)
		{
			DestinationAddress da = new DestinationAddress();
			da.Address = destAddr;
			da.Npi = (Byte)GetAddrNpi(destAddr);
			da.Ton = (Byte)GetAddrTon(destAddr);

			_destList.Add(da);
			return this;
		}

		public override ISubmitMultiBuilder To(String destAddr, AddressTON ton, AddressNPI npi)
		{
			DestinationAddress da = new DestinationAddress();
			da.Address = destAddr;
			da.Npi = (Byte)npi;
			da.Ton = (Byte)ton;

			_destList.Add(da);
			return this;
		}

		public override ISubmitMultiBuilder To(String destAddr, Byte ton, Byte npi)
		{
			DestinationAddress da = new DestinationAddress();
			da.Address = destAddr;
			da.Npi = npi;
			da.Ton = ton;

			_destList.Add(da);
			return this;
		}

		protected override SubmitMulti CreateMessage()
		{
			SubmitMulti sms = new SubmitMulti(_serviceType, (Byte)_sourceAddrTON, (Byte)_sourceAddrNPI, _sourceAddr, _destList);

			sms.DataCoding = _dataCoding;
			sms.SheduleDeliveryTime = _sheduleDeliverTime;
			sms.ValidityPeriod = _validityPeriod;
			sms.RegisteredDelivery = _requestDeliveryReceipt;

			return sms;
		}

		#endregion
	}
}
