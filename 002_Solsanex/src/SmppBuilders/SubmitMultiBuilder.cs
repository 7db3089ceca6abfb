/*
 * Assembles a SubmitMulti PDU from settings gathered through chained calls, each of which changes
 * this builder and returns it. Destinations build up in one list: each To overload adds a single
 * address, and ToDestinations appends a whole list. Scheduling, expiry and delivery-receipt
 * settings are kept in private fields until CreatePdu copies them, together with values held by
 * the base class, onto a new SubmitMulti. The base class is expected to call CreatePdu once all
 * the chained calls are done. The static constructor runs a license check the first time the type
 * is used.
 */
using System;
using System.Collections.Generic;
using Solsanex.SMPP.Builders;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.Common.Headers;
using Solsanex.SMPP.PDU;

namespace SmppBuilders
{
    [global::System.ComponentModel.LicenseProvider(typeof(global::qgxYdkeVJknOJS6nmKT.SmppLicenseProvider))]
    class SubmitMultiBuilder : global::bVG1MxsqioYd4hgH2Y.EP1xD1FHc18bd51LRp<ISubmitMultiBuilder, SubmitMulti>, ISubmitMultiBuilder, IBuilder<SubmitMulti>
    {
        /// <summary>
        /// Created empty in the constructor and only ever appended to, so calling To twice with the
        /// same address adds it twice; nothing here removes entries.
        /// </summary>
        private readonly System.Collections.Generic.List<Solsanex.SMPP.Common.DestinationAddress> destinations;
        private string scheduledDeliveryTime;
        private string validityPeriod;
        /// <summary>
        /// Stays 0 (no receipt) unless DeliveryReceipt sets it to 1; no method here sets it back to
        /// 0.
        /// </summary>
        private byte registeredDelivery;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ISubmitMultiBuilder ToDestinations(IList<DestinationAddress> addresses) {
            // AddRange keeps the caller's order and adds after any addresses already added by To.
            destinations.AddRange((IEnumerable<DestinationAddress>)addresses);
            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ISubmitMultiBuilder DeliveryReceipt() {
            registeredDelivery = 1;
            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ISubmitMultiBuilder DeliverAt(DateTime time) {
            // DateTime.MinValue means no schedule: the field goes back to null, and CreatePdu
            // copies that null onto the PDU.
            if (time == DateTime.MinValue)
            {
                scheduledDeliveryTime = null;
            }
            else
            {
                // The same inherited helper turns ExpireAt's absolute time into a string. Since
                // DeliverIn writes this field too, whichever of the two is called last sets the
                // schedule.
                scheduledDeliveryTime = cAdCKmXZc(time);
            }

            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ISubmitMultiBuilder DeliverIn(TimeSpan delay) {
            // A zero delay clears the schedule, the same way MinValue does in DeliverAt.
            if (delay == TimeSpan.Zero)
            {
                scheduledDeliveryTime = null;
            }
            else
            {
                // A relative delay goes through a second inherited helper, the one ExpireIn also
                // uses.
                scheduledDeliveryTime = ORVpik7ZA(delay);
            }

            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ISubmitMultiBuilder ExpireAt(DateTime time) {
            if (time == DateTime.MinValue)
            {
                // As in DeliverAt, MinValue means no expiry, and ExpireAt and ExpireIn overwrite
                // each other.
                validityPeriod = null;
            }
            else
            {
                validityPeriod = cAdCKmXZc(time);
            }

            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ISubmitMultiBuilder ExpireIn(TimeSpan period) {
            if (period == TimeSpan.Zero)
            {
                validityPeriod = null;
            }
            else
            {
                validityPeriod = ORVpik7ZA(period);
            }

            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ISubmitMultiBuilder To(string address) {
            DestinationAddress destination = new DestinationAddress();
            destination.Address = address;
            // Npi and Ton are worked out from the address text by inherited helpers whose int
            // results are cast to byte.
            destination.Npi = (byte)vGwNIKwBN(address);
            destination.Ton = (byte)jNOYxWHoC(address);
            destinations.Add(destination);
            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ISubmitMultiBuilder To(string address, AddressTON ton, AddressNPI npi) {
            DestinationAddress destination = new DestinationAddress();
            destination.Address = address;
            // The enum values are stored as their underlying byte values, with no further checks.
            destination.Npi = (byte)npi;
            destination.Ton = (byte)ton;
            destinations.Add(destination);
            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ISubmitMultiBuilder To(string address, byte ton, byte npi) {
            DestinationAddress destination = new DestinationAddress();
            destination.Address = address;
            // The raw bytes are stored exactly as given.
            destination.Npi = npi;
            destination.Ton = ton;
            destinations.Add(destination);
            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ISubmitMultiBuilder NationalLanguageSingleShift(Solsanex.SMPP.Common.NationalLanguage language)
        {
            // A new header is added on each call, so calling this twice adds two headers.
            AddUserDataHeader(new Solsanex.SMPP.Common.Headers.NationalLanguageSingleShift(language));
            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ISubmitMultiBuilder NationalLanguageLockingShift(Solsanex.SMPP.Common.NationalLanguage language)
        {
            AddUserDataHeader(new Solsanex.SMPP.Common.Headers.NationalLanguageLockingShift(language));
            return this;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override SubmitMulti CreatePdu() {
            // The list passed here is the builder's own destinations list, so any addresses added
            // before this call end up in the PDU.
            SubmitMulti pdu = new SubmitMulti(VICrH3f2v, (byte)VZ5RJynHL, (byte)Pafa6BMSb, TEw98wOFq, destinations);
            pdu.DataCoding = YJ5oaHuFh;
            pdu.ScheduledDeliveryTime = scheduledDeliveryTime;
            pdu.ValidityPeriod = validityPeriod;
            pdu.RegisteredDelivery = registeredDelivery;
            return pdu;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SubmitMultiBuilder()
        {
            destinations = new System.Collections.Generic.List<Solsanex.SMPP.Common.DestinationAddress>();
        }

        static SubmitMultiBuilder()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(SubmitMultiBuilder));
        }
    }
}
