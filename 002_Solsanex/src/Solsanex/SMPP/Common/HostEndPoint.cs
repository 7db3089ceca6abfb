using System;
using System.Diagnostics;
using System.Net;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Точка подключения.
    /// </summary>
    public class HostEndPoint : EndPoint
    {
        /// <summary>
        /// DNS имя или IP адрес.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _host;

        /// <summary>
        /// Номер порта.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _port;

        /// <summary>
        /// DNS имя или IP адрес.
        /// </summary>
        public string Host { get { return _host; } private set { _host = value; } }

        /// <summary>
        /// Номер порта.
        /// </summary>
        public int Port { get { return _port; } private set { _port = value; } }

        /// <summary>
        /// Создает точку подключения. 
        /// </summary>
        /// <param name="host">DNS имя или IP адрес.</param>
        /// <param name="port">Номер порта.</param>
        public HostEndPoint(string host, int port)
        {
            // Host and port are stored as given and never resolved or validated. The private
            // setters mean they cannot change after construction.
            Host = host;
            Port = port;
        }

        /// <summary>
        /// Формат - хост:порт.
        /// </summary>
        public override string ToString()
        {
            // For example, host "localhost" and port 2775 print as "localhost:2775".
            return String.Format("{0}:{1}", Host, Port);
        }
    }
}
