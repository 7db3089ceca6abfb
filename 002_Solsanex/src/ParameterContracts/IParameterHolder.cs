/*
 * Internal contract for getting and replacing a TLVCollection of optional parameters.
 */
using Solsanex.SMPP.Parameters;

namespace ParameterContracts
{
    internal interface IParameterHolder
    {
        TLVCollection Parameters { get; set; }
    }
}
