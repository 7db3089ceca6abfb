using System.Net.Sockets;
using System.IO;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Represents async connection state
    /// </summary>
    internal class StateObject
    {
        /// <summary>
        /// Size of receive buffer.
        /// </summary>
        public const int BUFFER_SIZE = 4098;
        /// <summary>
        /// Network Stream objec
        /// </summary>
        public Stream networkStream;
        /// <summary>
        /// Receive buffer.
        /// </summary>
        public byte[] buffer = new byte[BUFFER_SIZE];
        /// <summary>
        /// Received data.
        /// </summary>
        public MemoryStream stream = new MemoryStream();
    }
}
