using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.Builders
{
    public interface IDestinationAddressBuilder<TBuilder>
    {
        /// <summary>
        /// Destination user address.
        /// </summary>
        /// <param name="destAddr">The destination address of the short message.  For MO short messages, this is the address of the destination SME.</param>
        TBuilder To(string destAddr);
        /// <summary>
        /// Takes the number, type of number and numbering plan together as one address.
        /// </summary>
        TBuilder To(SmeAddress address);

        /// <summary>
        /// Destination user address.
        /// </summary>
        /// <param name="destAddr">The destination address of the short message.  For MO short messages, this is the address of the destination SME.</param>
        /// <param name="npi">Defines the numbering plan indicator for the destination address.</param>
        /// <param name="ton">Defines the type of number for the destination address.</param>
        TBuilder To(string destAddr, AddressTON ton, AddressNPI npi);
    }
}
