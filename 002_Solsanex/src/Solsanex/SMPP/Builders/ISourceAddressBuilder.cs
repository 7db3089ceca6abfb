using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.Builders
{
    public interface ISourceAddressBuilder<TBuilder>
    {
        /// <summary>
        /// The source user address.
        /// </summary>
        /// <param name="sourceAddr">The source address of the short message.  For MO short messages, this is the address of the originating SME.</param>
        TBuilder From(string sourceAddr);

        /// <summary>
        /// Takes the number, type of number and numbering plan together as one address.
        /// </summary>
        TBuilder From(SmeAddress address);

        /// <summary>
        /// The source user address.
        /// </summary>
        /// <param name="sourceAddr">The source address of the short message.  For MO short messages, this is the address of the originating SME.</param>
        /// <param name="npi">Defines the numbering plan indicator for the source address.</param>
        /// <param name="ton">Defines the type of number for the source address.</param>
        TBuilder From(string sourceAddr, AddressTON ton, AddressNPI npi);
    }
}
