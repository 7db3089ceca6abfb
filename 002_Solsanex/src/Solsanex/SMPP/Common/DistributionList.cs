using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// SME distribution list
    /// </summary>
    public class DistributionList : IAddress
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string address;
        /// <summary>
        /// Gets disribution list address
        /// </summary>
        public string Address
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.address; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.address = value; }
        }

        /// <summary>
        /// Initializes new instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DistributionList()
		{
		}

        /// <summary>
        /// Initializes new instance
        /// </summary>
        /// <param name="listName">Relistered delivery list name</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DistributionList(string listName)
        {
            // The name is stored as given; null or empty is not rejected.
            this.Address = listName;
        }

        /// <inheritdoc/>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
		{
            // A null address prints as "DistributionList: " with nothing after it.
            return string.Format("DistributionList: {0}", Address);
        }
    }
}
