using System;

namespace Solsanex.SMPP.PDU
{
    /// <summary>
    /// Обертка над входящим запросом и исходящим ответом
    /// </summary>
    public class SmppRequestEventArgs<TRequest, TResponse> : EventArgs
    {
        /// <summary>
        /// Handlers read the incoming request and fill in Response for sending back.
        /// </summary>
        public TRequest Request { get; set; }
        public TResponse Response { get; set; }

        /// <summary>
        /// Соединение, в пределах которого обслуживается запрос
        /// </summary>
        public SmppClientBase Client
        {
            get { return _client; }
            set { _client = value; }
        }

        private SmppClientBase _client;
    }
}
