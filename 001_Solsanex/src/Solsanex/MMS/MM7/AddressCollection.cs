using System.Collections;

namespace Solsanex.MMS.MM7
{
	/// <summary>
	/// A collection of <see cref="Address"/> for MMTypes
	/// </summary>
	public class AddressCollection : CollectionBase
	{
		/// <summary>
		/// Creates an empty address and adds it to the collection
		/// </summary>
		public Address Add()
		{
			// The new empty address is already in the list when returned, so the caller fills it
			// in place.
			Address retVal;

            retVal = new Address();
            this.List.Add(retVal);

			return retVal;
		}

		/// <summary>
		/// Creates an address of the given type and adds it to the collection
		/// </summary>
		public Address Add(AddressTypes addrtype, string number)
		{
			Address retVal;

            retVal = new Address(addrtype, number);
            this.List.Add(retVal);

			return retVal;
		}

		/// <summary>
		/// Creates an address from the given text and adds it to the collection
		/// </summary>
		public Address Add(string  number)
		{
			Address retVal;

            // Classification follows the Address(string) rules; a null string throws before
            // anything is added.
            retVal = new Address(number);
            this.List.Add(retVal);

			return retVal;
		}

		/// <summary>
		/// Adds the specified address to the collection
		/// </summary>
		public void Add(Address address)
		{
            // No duplicate check is made, so the same instance can be added more than once.
            this.List.Add(address);
		}
		/// <summary>
		/// Removes the given address from the collection
		/// </summary>
		public void Remove(Address address)
		{
            // Only the first matching entry is removed.
            this.List.Remove(address);
		}

		public Address this[int index]
		{
			get 
			{
                return (Address)this.List[index];
			}
			set 
			{
                this.List[index] = value;
			}
		}

		/// <summary>
		/// Returns true if the AddressCollection contains the given address
		/// </summary>
		public bool Contains(Address address)
		{
            // Matching uses Address equality, which is not overridden, so only the same instance
            // counts as contained.
            return this.List.Contains(address);
		}
	}
}
