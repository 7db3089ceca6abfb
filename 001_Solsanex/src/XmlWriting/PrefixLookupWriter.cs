/*
 * An XmlTextWriter whose prefix lookup returns an empty prefix for two specific namespaces, so
 * they are written without a prefix; every other namespace falls back to the base lookup.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Resources3;

namespace XmlWriting
{
	/// <summary>
	/// XML writer that writes the SOAP envelope namespace without a prefix.
	/// </summary>
	internal class PrefixLookupWriter : XmlTextWriter
	{
		public PrefixLookupWriter(TextWriter w) : base(w)
		{
		}
		public PrefixLookupWriter(Stream w, Encoding encoding) : base(w, encoding)
		{
		}
		public PrefixLookupWriter(String filename, Encoding encoding) : base(filename, encoding)
		{
		}
		public override String LookupPrefix(String ns)
		{
			// Only the SOAP 1.1 envelope namespace and one string-table namespace match, by exact,
			// case-sensitive comparison.
			bool noPrefix = ns == "http://schemas.xmlsoap.org/soap/envelope/" || ns == StringTable.cvp(24920);
			string prefix;
			if (noPrefix)
				prefix = "";
			else
				prefix = base.LookupPrefix(ns);
			return prefix;
		}
	}
}
