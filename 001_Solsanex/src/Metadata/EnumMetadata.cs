using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

namespace Metadata
{
    internal class EnumMetadata
    {
        internal static string GetDescription(object newValObj)
        {
            // Null value gives an empty string.
            if (newValObj == null)
                return "";

            // ToString gives the member name, which GetField uses to reach the field that carries
            // the attribute.
            FieldInfo fi = newValObj.GetType().GetField(newValObj.ToString());

            // A combined flags value or an undefined number has no field; its name is returned.
            if (fi == null)
                return newValObj.ToString();

            // Get the description attributes
            DescriptionAttribute[] attribs = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Return the first if there was a match, otherwise the value's name.
            return attribs.Length > 0 ? attribs[0].Description : newValObj.ToString();
        }

        internal static string GetXmlEnumValue(object val)
        {
            // Null value gives an empty string.
            if (val == null)
                return "";

            FieldInfo fi = val.GetType().GetField(val.ToString());

            // A combined flags value or an undefined number has no field; its name is returned.
            if (fi == null)
                return val.ToString();

            // Get the xml enum attributes
            XmlEnumAttribute[] attribs = (XmlEnumAttribute[])fi.GetCustomAttributes(typeof(XmlEnumAttribute), false);

            // Return the first if there was a match, otherwise the value's name.
            return attribs.Length > 0 ? attribs[0].Name : val.ToString();
        }

        internal static object ParseEnumValue(Type enumType, object val)
        {
            // The field name is checked before its XmlEnum name, and both comparisons are
            // case-sensitive.
            FieldInfo[] fi = enumType.GetFields();
            foreach (var info in fi)
            {
                if (string.Compare(info.Name, (string)val, false) == 0)
                    return Enum.Parse(enumType, info.Name, false);

                var varEnum = (XmlEnumAttribute[])info.GetCustomAttributes(typeof(XmlEnumAttribute), false);
                if (varEnum.Length == 0) continue;
                if (string.Compare(varEnum[0].Name, (string)val, false) != 0) continue;
                return Enum.Parse(enumType, info.Name, false);
            }
            // When nothing matches, the exception object is returned rather than thrown, so
            // callers must check the result's type.
            return new ArgumentException(string.Format(
                    "Value '{0}' is not defined in {1}",
                    val, enumType.FullName));
        }
    }
}
