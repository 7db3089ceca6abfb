/*
 * Pairs an SmeAddress with a CommandStatus in a mutable object whose properties read and write
 * their backing fields directly.
 */
using System.Runtime.CompilerServices;

namespace Solsanex.SMPP.Common
{
    public class UnsuccessfulDelivery
    {
        private SmeAddress _destinationAddress;
        private CommandStatus _errorStatus;

        public SmeAddress DestinationAddress
        {
            get => _destinationAddress;
            set
            {
                // Stored exactly as given; nothing here validates the address or keeps it
                // consistent with ErrorStatus.
                _destinationAddress = value;
            }
        }

        public CommandStatus ErrorStatus
        { 
            get => _errorStatus;
            set
            {
                _errorStatus = value;
            }
        }
    }
}
