/*
 * Models one header as a name, a raw value, a separately stored encoded value and a string
 * parameter dictionary. Subclasses react to new values through OnValueSet. Static helpers convert
 * text to and from the "=?charset?method?payload?=" encoded-word form, using a codec fetched from
 * PageCache by a table string. FormatParameters joins the parameters into one "; "-separated
 * string.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Specialized;
using Solsanex.MMS.MIME;
using Solsanex.MMS.Codec;
using PageCaching;
using Resources3;

namespace Mime.Headers
{
	[Serializable]
	internal abstract class MimeHeader
	{
		/// <summary>
		/// All four fields are typed object, so each property and helper casts them back to its
		/// real type on access.
		/// </summary>
		private object header_name = null;
		private object header_value = null;
		private object encoded_value = null;
		private object base_params = null;

		/// <summary>
		/// For internal use only
		/// </summary>
		public MimeHeader(string name)
		{
			base_params = new StringDictionary();

			// Only the empty string is rejected; a null name passes, and Name then returns null.
			if (name == String.Empty)
				throw new ArgumentNullException();

			header_name = name;
		}

		public abstract void OnValueSet(string data);

		public string Name
		{
			get{ return (string)header_name; }
		}
		
		public string Value
		{
			get { return GetValue(); }
		}

		public string EncodedValue
		{
			get { return (string)encoded_value; }
			set { encoded_value = value; }
		}

		public StringDictionary Parameters
		{
			get { return (StringDictionary)base_params; }
			set { base_params = value; }
		}

		protected internal void SetValue(string data)
		{
			header_value = data;
			// The value is stored before the hook runs, so an override can already read it through
			// Value.
			OnValueSet(data);
		}

		public virtual string GetValue()
		{
			return (string)header_value;
		}

		public override string ToString()
		{
			// Reads the stored field directly, so an overridden GetValue does not affect this
			// output.
			return String.Format("{0}: {1}", header_name, header_value);
		}

		public static string DecodeEncodedWord(object aval)
		{
			string text = (string)aval;
			string[] parts;
			Encoding enc;
			string charset;
			string method;
			IByteTransform codec;
			byte[] decbytes;

			if (!text.StartsWith("=?"))
				return text;

			// For "=?x?y?z?=", splitting on '?' gives "=", "x", "y", "z" and "=", which is five
			// parts; a payload that contains '?' gives more parts, and the input comes back
			// unchanged.
			parts = text.Split('?');
			if (parts.Length != 5)
				return text;

			charset = parts[1].ToLower(new CultureInfo(LookupString(27254)));

			if (charset == null)
				enc = Encoding.Default;
			else if (charset == LookupString(21126))
				enc = Encoding.ASCII;
			else if (charset == LookupString(20888))
				enc = Encoding.Default;
			else if (charset == LookupString(27470))
				enc = Encoding.BigEndianUnicode;
			else if (charset == LookupString(27496))
				enc = Encoding.Unicode;
			else if (charset == LookupString(27512))
				enc = Encoding.UTF7;
			else if (charset == LookupString(20792))
				enc = Encoding.UTF8;
			else
				enc = Encoding.Default;

			method = parts[2].ToLower(new CultureInfo(LookupString(27254)));

			if (method == null)
				return text;

			if (method == LookupString(27594))
				codec = PageCache.GetInstance().Lookup(LookupString(27600));
			else if (method == LookupString(178))
				codec = PageCache.GetInstance().Lookup(LookupString(27636));
			else
				return text;

			// The payload is ASCII text, so it is turned into bytes as ASCII before decoding, and
			// the decoded bytes are read back with the chosen charset.
			decbytes = codec.Decode(Encoding.ASCII.GetBytes(parts[3]));
			return enc.GetString(decbytes);
		}

		public static string EncodeWord(object aval, HeaderEncodingType enct, object enc)
		{
			StringBuilder sb;
			IByteTransform codec;
			Encoding encoding;

			// With no encoding given, the text is encoded as ASCII, and that encoding's BodyName
			// becomes the charset label.
			if (enc == null)
				enc = Encoding.ASCII;

			encoding = (Encoding)enc;

			sb = new StringBuilder();
			sb.Append("=?");
			sb.Append(encoding.BodyName);

			bool full_enc = enct == HeaderEncodingType.Base64;

			// Base64 picks one codec and marker; every other encoding type takes the other pair.
			if (full_enc)
			{
				codec = PageCache.GetInstance().Lookup(LookupString(27636));
				sb.Append(LookupString(27652));
			}
			else
			{
				codec = PageCache.GetInstance().Lookup(LookupString(27600));
				sb.Append(LookupString(27662));
			}

			byte[] data = codec.Encode(encoding.GetBytes((string)aval));
			sb.Append(Encoding.ASCII.GetString(data));

			sb.Append("?=");

			return sb.ToString();
		}

		public void AddParameter(string key, string val)
		{
			StringDictionary parameters = (StringDictionary)base_params;

			if (parameters.ContainsKey(key))
				parameters[key] = val;
			else
				parameters.Add(key, val);
		}

		public string FormatParameters()
		{
			StringBuilder sb;
			bool has_params;
			int count;

			// The setter accepts null, so a missing dictionary is treated like an empty one.
			if (Parameters == null)
				has_params = false;
			else
				has_params = Parameters.Count > 0;

			if (!has_params)
				return String.Empty;

			sb = new StringBuilder();
			count = 0;

			foreach (string key in Parameters.Keys)
			{
				// The separator goes only between entries: two parameters give "a=…; b=…".
				if (count > 0)
					sb.Append("; ");
				sb.Append(key);
				sb.Append("=");
				sb.Append(LookupString(2094));
				sb.Append(Parameters[key]);
				sb.Append(LookupString(2094));
				count++;
			}

			return sb.ToString();
		}

		private static string LookupString(int id)
		{
			return StringTable.cvp(id);
		}
	}
}
