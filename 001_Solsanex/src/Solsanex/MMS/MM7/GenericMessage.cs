/*
 * Base for MM7 messages; it holds the transaction ID and protocol version and maps versions to XML
 * namespaces through a table shared with the XML writer.
 */
using System;
using System.Collections.Generic;

namespace Solsanex.MMS.MM7
{
    public class GenericMessage
    {
        public string TransactionID { get; set; }
        public string MM7Version { get; set; }

        /// <summary>
        /// The writer's table, shared by every message; lookups for unregistered versions fail.
        /// </summary>
        static readonly Dictionary<string, string> _namespaces = MM7XmlWriter._namespaces;

        /// <summary>
        /// Adds or overwrites a mapping; because the table is shared, the change is seen by every
        /// message and by the writer.
        /// </summary>
        public static void AddNamespace(string version, string ns)
        {
            if (_namespaces.ContainsKey(version))
                _namespaces[version] = ns;
            else
                _namespaces.Add(version, ns);
        }

        public GenericMessage()
        {
            // GetNamespace succeeds for a new message without setting a version only if 5.3.0 is
            // registered.
            MM7Version = "5.3.0";
        }

        protected string GetNamespace()
        {
            if (!_namespaces.ContainsKey(MM7Version))
                throw new Exception("MM7 version not supported");

            return _namespaces[MM7Version];
        }
    }
}
