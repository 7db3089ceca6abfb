/*
 * Collects the settings of an SMPP submit_multi request through chained calls and turns them into
 * a SubmitMulti PDU. Every To overload, ToListName and ToDestinations appends to one shared
 * destination list, so destinations pile up in call order. Delivery receipt, acknowledgement and
 * intermediate notification requests are OR-ed into one registered-delivery byte. Schedule and
 * expiry times are formatted with SmppTime when set. CreatePdu then combines this state with the
 * service type, source address and data coding held by the base builder.
 */
using System;
using System.Collections.Generic;
using Solsanex.SMPP.Builders;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;
using Solsanex.SMPP.Headers;
using Sms;

namespace App.Messaging
{
    internal class SubmitMultiBuilder :
		SmppRequestBuilderBase<ISubmitMultiBuilder, SubmitMulti>,
		ISubmitMultiBuilder
    {
	    /// <summary>
	    /// Holds both SME addresses and distribution-list names; nothing here removes entries.
	    /// </summary>
	    private readonly List<IAddress> _destList;
	    private string _scheduleTime;
		private string _expireTime;
	    /// <summary>
	    /// Each setter ORs its flag in, so bits only ever add: calling DeliveryReceipt then
	    /// Acknowledgement keeps both.
	    /// </summary>
	    private byte _registeredDelivery;

		public SubmitMultiBuilder()
	    {
			_destList = new List<IAddress>();
			// Empty strings mean no schedule or expiry until a setter changes them.
			_scheduleTime = string.Empty;
			_expireTime = string.Empty;
		}

		#region Public Builder methods

	    public ISubmitMultiBuilder ToDestinations(IList<IAddress> list)
	    {
		    // List.AddRange throws ArgumentNullException for a null list.
		    _destList.AddRange(list);
		    return this;
	    }

	    public ISubmitMultiBuilder DeliveryReceipt(SMSCDeliveryReceipt value)
	    {
			_registeredDelivery |= Convert.ToByte(value);
		    return this;
		}

	    public ISubmitMultiBuilder Acknowledgement(SMEAcknowledgement value)
	    {
			_registeredDelivery |= Convert.ToByte(value);
			return this;
		}

	    public ISubmitMultiBuilder IntermediateNotification()
	    {
		    _registeredDelivery |= Convert.ToByte(Solsanex.SMPP.Common.IntermediateNotification.Requested);
		    return this;
	    }

	    public ISubmitMultiBuilder DeliverAt(DateTime dt)
	    {
		    // DateTime.MinValue clears the schedule back to the empty string.
		    if (dt == DateTime.MinValue)
			{
				_scheduleTime = string.Empty;
			}
			else
			{
				_scheduleTime =  SmppTime.Format(dt);
			}
		    return this;
	    }

	    public ISubmitMultiBuilder DeliverIn(TimeSpan ts)
	    {
		    // A zero span also clears the schedule instead of formatting a zero offset.
		    if (ts == TimeSpan.Zero)
		    {
			    _scheduleTime = string.Empty;
		    }
		    else
			{
				_scheduleTime = SmppTime.Format(ts);
			}
		    return this;
	    }

	    public ISubmitMultiBuilder ExpireAt(DateTime dt)
	    {
		    if (dt == DateTime.MinValue)
			{
				// Clearing the expiry stores null, not the empty string used for the schedule.
				_expireTime = null;
			}
			else
			{
				_expireTime = SmppTime.Format(dt);
			}
		    return this;
	    }

	    public ISubmitMultiBuilder ExpireIn(TimeSpan ts)
	    {
		    if (ts == TimeSpan.Zero)
			{
				_expireTime = null;
			}
			else
			{
				_expireTime = SmppTime.Format(ts);
			}
		    return this;
	    }

		#endregion

	    #region Override methods
	    public override ISubmitMultiBuilder To(string value)
	    {
		    _destList.Add(new SmeAddress(value));
		    return this;
	    }

	    public override ISubmitMultiBuilder To(SmeAddress value)
	    {
		    _destList.Add(value);
		    return this;
	    }

	    public override ISubmitMultiBuilder To(string value, AddressTON ton, AddressNPI npi)
	    {
		    _destList.Add(new SmeAddress(value, ton, npi));
		    return this;
	    }

		#endregion

	    #region ISubmitMultiBuilder Members

		public ISubmitMultiBuilder ToListName(string value)
	    {
		    _destList.Add(new DistributionList(value));
		    return this;
	    }

	    public ISubmitMultiBuilder NationalLanguageSingleShift(NationalLanguage value)
	    {
		    AddUserDataHeader(new NationalLanguageSingleShift(value));
		    return this;
	    }

	    public ISubmitMultiBuilder NationalLanguageLockingShift(NationalLanguage value)
	    {
		    AddUserDataHeader(new NationalLanguageLockingShift(value));
		    return this;
	    }
		#endregion

	    #region SmppRequestBuilderBase Members
		/// <summary>
		/// Only the destinations, times and registered-delivery flags come from this class.
		/// </summary>
		protected override SubmitMulti CreatePdu()
		{
			var product = new SubmitMulti
			{
				ServiceType = ServiceTypeValue,
				SourceAddress = SourceAddress,
				DestinationAddresses = _destList,
				DataCoding = DataCoding,
				ScheduledDeliveryTime = _scheduleTime,
				ValidityPeriod = _expireTime,
				RegisteredDelivery = _registeredDelivery
			};

			return product;
		}
	    #endregion
    }
}
