using System.Diagnostics;

namespace Solsanex.MMS.MM7
{
    /// <summary>
    /// Groups the To, Cc and Bcc address lists. Each list starts empty.
    /// </summary>
    public class Recipients
    {
        /// <summary>
        /// Gets or sets desination addresses
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AddressCollection _To = new AddressCollection();
        public AddressCollection To
        {
            get => this._To;
            set
            {
                this._To = value;
            }
        }

        /// <summary>
        /// Gets or sets Cc addresses
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AddressCollection _Cc = new AddressCollection();
        public AddressCollection Cc
        {
            get => this._Cc;
            set
            {
                this._Cc = value;
            }
        }

        /// <summary>
        /// Gets or sets Bcc addresses
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AddressCollection _Bcc = new AddressCollection();
        public AddressCollection Bcc
        {
            get => this._Bcc;
            set
            {
                this._Bcc = value;
            }
        }
    }
}
