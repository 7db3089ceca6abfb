/*
 * A single mutable address string, and the item type of SubmitMulti destination lists.
 */
namespace Solsanex.SMPP.Common
{
    public interface IAddress
    {
        string Address { get; set; }
    }
}
