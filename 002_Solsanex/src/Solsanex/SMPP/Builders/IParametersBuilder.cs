using Solsanex.SMPP.Parameters;
using System;

namespace Solsanex.SMPP.Builders
{
    public interface IParametersBuilder<TBuilder>
    {
        /// <summary>
        /// Add optional parameter to the pdu.
        /// </summary>
        /// <param name="parameter">Optional parameter object for adding in the PDU.</param>
        TBuilder AddParameter(TLV parameter);
        /// <summary>
        /// Add optional parameter to the pdu.
        /// </summary>
        /// <param name="tag">Optional parameter tag.</param>
        /// <param name="value">Optional parameter value (VALUE IN OCTETS).</param>
        TBuilder AddParameter(UInt16 tag, byte[] value);

        /// <summary>
        /// Add optional parameter to the pdu.
        /// </summary>
        /// <param name="tag">Optional parameter tag.</param>
        /// <param name="value">Optional parameter value (VALUE IN OCTETS).</param>
        TBuilder AddParameter(OptionalTags tag, byte[] value);

        /// <summary>
        /// Add optional parameter to the pdu.
        /// </summary>
        /// <param name="tag">Optional parameter tag.</param>
        /// <param name="value">Optional parameter value (VALUE IN TEXT).</param>
        TBuilder AddParameter(UInt16 tag, string value);
    }
}
