/*
 * Carries UAProf and timestamp strings, each serialized as an XML attribute.
 */
using System.Xml.Serialization;

namespace Solsanex.MMS.MM7
{
	public class CapabilitiesType
	{
		[XmlAttribute]
		public string UAProf { get; set; }

		[XmlAttribute]
		public string TimeStamp { get; set; }

		public CapabilitiesType()
		{
		}
	}
}
