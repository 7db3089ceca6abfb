using Solsanex.SMPP.Headers;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// The short_message of a PDU: the user data headers and the message bytes after them.
    /// </summary>
    public class UserData
    {
        public UserData()
        {
            Headers = new UserDataHeaderCollection();
        }

        /// <summary>
        /// User data headers (UDH); empty when there are none.
        /// </summary>
        public UserDataHeaderCollection Headers { get; set; }

        /// <summary>
        /// The message bytes without the headers, or null.
        /// </summary>
        public byte[] ShortMessage { get; set; }
    }
}
