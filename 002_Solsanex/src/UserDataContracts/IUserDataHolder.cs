/*
 * Internal contract for getting and replacing a message's UserData.
 */
using Solsanex.SMPP.Common;

namespace UserDataContracts
{
    internal interface IUserDataHolder
    {
        UserData UserData { get; set; }
    }
}
