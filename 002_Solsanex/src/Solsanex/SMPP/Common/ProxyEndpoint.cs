/*
 * Holds a source and a destination network endpoint, set once in the constructor and exposed
 * read-only. Neither is checked, so either may be null.
 */
using System.Net;

// ReSharper disable once CheckNamespace
namespace Solsanex.SMPP.Common
{
    public class ProxyEndpoint
    {
        private readonly EndPoint _source;
        private readonly EndPoint _destination;

        public ProxyEndpoint(EndPoint source, EndPoint destination)
        {
            _source = source;
            _destination = destination;
        }

        public EndPoint Source
        {
            get
            {
                return _source;
            }
        }

        public EndPoint Destination
        {
            get
            {
                return _destination;
            }
        }
    }
}
