/*
 * Holds a MIME content type header as a main type, a subtype and a dictionary of named parameters,
 * and converts between that form and header text. OnValueSet parses text into the two type fields
 * and a fresh parameter dictionary, and GetValue joins them back with the same separator strings.
 * The media type is set through an enum that maps to fixed type names and clears the parameters,
 * so the charset and boundary must be set after it. The charset can be written only while the
 * media type is text, and ResolveEncoding maps it to a .NET Encoding.
 */
using System;
using System.Text;
using System.Collections.Specialized;


namespace MimeParsing
{
	[Serializable()]
	internal class ContentTypeHeader : Mime.Headers.MimeHeader
	{
		/// <summary>
		/// Kept with the casing it was parsed or set with: GetMediaType compares a lowercased copy,
		/// but GetValue writes this text unchanged.
		/// </summary>
		string _mainType;
		string _subType;

		/// <summary>
		/// With no value given the header stands for text, as a part without a content type is.
		/// </summary>
		public ContentTypeHeader()
			: base(Resources3.StringTable.cvp(26732))
		{
			// The subtype stays null here, and StringBuilder.Append writes nothing for null, so
			// GetValue gives only the main type and separator until SetSubtype is called.
			SetMediaType(Solsanex.MMS.MIME.MimeMediaType.Text);
		}

		public ContentTypeHeader(string value)
			: base(Resources3.StringTable.cvp(26732))
		{
			SetValue(value);
		}

		public ContentTypeHeader(Solsanex.MMS.MIME.MimeMediaType mediaType, string subtype)
			: base(Resources3.StringTable.cvp(26732))
		{
			// SetMediaType clears the parameters, so any parameter must be added after this call.
			SetMediaType(mediaType);
			SetSubtype(subtype);
		}

		public Solsanex.MMS.MIME.MimeMediaType GetMediaType()
		{
			// An unrecognised main type falls through every comparison and yields Null rather than
			// throwing.
			string mainType = _mainType.ToLower(new System.Globalization.CultureInfo(Resources3.StringTable.cvp(27254)));

			if (mainType == Resources3.StringTable.cvp(27268))
			{
				return Solsanex.MMS.MIME.MimeMediaType.Text;
			}
			if (mainType == Resources3.StringTable.cvp(27280))
			{
				return Solsanex.MMS.MIME.MimeMediaType.Image;
			}
			if (mainType == Resources3.StringTable.cvp(27294))
			{
				return Solsanex.MMS.MIME.MimeMediaType.Audio;
			}
			if (mainType == Resources3.StringTable.cvp(27308))
			{
				return Solsanex.MMS.MIME.MimeMediaType.Video;
			}
			if (mainType == Resources3.StringTable.cvp(27362))
			{
				return Solsanex.MMS.MIME.MimeMediaType.Application;
			}
			if (mainType == Resources3.StringTable.cvp(27322))
			{
				return Solsanex.MMS.MIME.MimeMediaType.Multipart;
			}
			if (mainType == Resources3.StringTable.cvp(27344))
			{
				return Solsanex.MMS.MIME.MimeMediaType.Message;
			}
			return Solsanex.MMS.MIME.MimeMediaType.Null;
		}

		/// <summary>
		/// Each case assigns the same table string that GetMediaType compares against, so setting a
		/// type and reading it back returns the same enum value.
		/// </summary>
		public void SetMediaType(Solsanex.MMS.MIME.MimeMediaType value)
		{
			switch (value)
			{
				case Solsanex.MMS.MIME.MimeMediaType.Text:
					_mainType = Resources3.StringTable.cvp(27268);
					// Changing the media type discards all parameters, including the one used by
					// GetBoundary. An enum value not listed here changes nothing.
					Parameters.Clear();
					// This must follow the _mainType assignment: the Charset setter checks
					// GetMediaType and throws unless the main type is already text.
					Charset = Resources3.StringTable.cvp(20792);
					break;
				case Solsanex.MMS.MIME.MimeMediaType.Image:
					_mainType = Resources3.StringTable.cvp(27280);
					Parameters.Clear();
					break;
				case Solsanex.MMS.MIME.MimeMediaType.Audio:
					_mainType = Resources3.StringTable.cvp(27294);
					Parameters.Clear();
					break;
				case Solsanex.MMS.MIME.MimeMediaType.Video:
					_mainType = Resources3.StringTable.cvp(27308);
					Parameters.Clear();
					break;
				case Solsanex.MMS.MIME.MimeMediaType.Application:
					_mainType = Resources3.StringTable.cvp(27362);
					Parameters.Clear();
					break;
				case Solsanex.MMS.MIME.MimeMediaType.Multipart:
					_mainType = Resources3.StringTable.cvp(27322);
					Parameters.Clear();
					break;
				case Solsanex.MMS.MIME.MimeMediaType.Message:
					_mainType = Resources3.StringTable.cvp(27344);
					Parameters.Clear();
					break;
			}
		}

		public string GetSubtype()
		{
			return _subType;
		}

		public void SetSubtype(string value)
		{
			_subType = value;
		}

		public string Charset {
			get 
			{
				// Reading is allowed for any media type; StringDictionary returns null for a
				// missing key, which ResolveEncoding handles.
				return Parameters[Resources3.StringTable.cvp(900)];
			}
			set 
			{
				if (GetMediaType() != Solsanex.MMS.MIME.MimeMediaType.Text)
				{
					throw new System.MethodAccessException(string.Format(Resources3.StringTable.cvp(27388), GetMediaType()));
				}

				if (Parameters.ContainsKey(Resources3.StringTable.cvp(900)))
				{
					Parameters[Resources3.StringTable.cvp(900)] = value;
				}
				else
				{
					Parameters.Add(Resources3.StringTable.cvp(900), value);
				}
			}
		}

		public string GetBoundary()
		{
			// The boundary is stored as an ordinary parameter, so GetValue also writes it out
			// with the other parameters.
			return Parameters[Resources3.StringTable.cvp(27234)];
		}

		/// <summary>
		/// Adds or replaces the parameter; a later SetMediaType call removes it again.
		/// </summary>
		public void SetBoundary(string value)
		{
			if (Parameters.ContainsKey(Resources3.StringTable.cvp(27234)))
			{
				Parameters[Resources3.StringTable.cvp(27234)] = value;
			}
			else
			{
				Parameters.Add(Resources3.StringTable.cvp(27234), value);
			}
		}

		public virtual Encoding ResolveEncoding()
		{
			string charset = Charset;
			// A missing charset takes the same value SetMediaType writes for text, which the last
			// comparison maps to UTF8, so a text part without a charset resolves to Encoding.UTF8.
			if (charset == null)
			{
				charset = Resources3.StringTable.cvp(20792);
			}

			string name = charset.ToLower(new System.Globalization.CultureInfo(Resources3.StringTable.cvp(27254)));

			if (name == Resources3.StringTable.cvp(21126))
			{
				return Encoding.ASCII;
			}
			if (name == Resources3.StringTable.cvp(20888))
			{
				return Encoding.Default;
			}
			if (name == Resources3.StringTable.cvp(27470))
			{
				return Encoding.BigEndianUnicode;
			}
			if (name == Resources3.StringTable.cvp(27496))
			{
				return Encoding.Unicode;
			}
			if (name == Resources3.StringTable.cvp(27512))
			{
				return Encoding.UTF7;
			}
			if (name == Resources3.StringTable.cvp(20792))
			{
				return Encoding.UTF8;
			}
			// Any unmatched name, not only an empty one, falls back to Encoding.Default.
			return Encoding.Default;
		}

		public virtual void ApplyEncoding(Encoding value)
		{
			// Goes through the Charset setter, so this throws MethodAccessException when the media
			// type is not text.
			Charset = value.WebName;
		}

		public override void OnValueSet(string text)
		{
			string[] segments, typeParts;
			int split;
			string key, value;

			try {
				EncodedValue = MimeDecoding.MimeParser.ExtractComment(ref text);

				text = MimeDecoding.MimeParser.UnquoteHeaderValue(text);

				// After the comment is split off and the text unquoted, the first segment holds
				// the type pair and each later segment one parameter.
				segments = text.Trim().Split(Resources3.StringTable.cvp(27038).ToCharArray());

				typeParts = segments[0].Split(Resources3.StringTable.cvp(1668).ToCharArray());
				_mainType = typeParts[0];
				// With no type separator this index throws; the catch swallows it, leaving
				// _mainType updated while _subType and Parameters keep their earlier values.
				_subType = typeParts[1];

				// Replacing the dictionary drops every parameter set before this parse.
				Parameters = new System.Collections.Specialized.StringDictionary();

				for (int i = 1; i < segments.Length; i++)
				{
					split = segments[i].IndexOf(Resources3.StringTable.cvp(27044));

					// Segments without the key/value separator are skipped; only the first
					// occurrence splits, so a value may itself contain it.
					if (split >= 0)
					{
						key = segments[i].Substring(0, split).Trim();

						value = segments[i].Substring(split + 1).Trim();

						// StringDictionary lowercases keys. A repeated parameter keeps its last
						// value, and the parameters after it are still read.
						Parameters[key] = value;
					}
				}
			} catch {
			}
		}

		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append(Name);
			builder.Append(Mime.MimePart.HeaderSeparator);
			builder.Append(Resources3.StringTable.cvp(1284));
			builder.Append(GetValue());
			return builder.ToString();
		}

		public override string GetValue()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			builder.Append(_mainType);
			builder.Append(Resources3.StringTable.cvp(1668));
			builder.Append(_subType);

			if (Parameters != null && Parameters.Count > 0)
			{
				// StringDictionary enumerates its keys in hash order, so parameters are not
				// written in the order they were parsed, and keys come out lowercased.
				foreach (string key in Parameters.Keys)
				{
					builder.Append(Resources3.StringTable.cvp(27142));
					builder.Append(key);
					builder.Append(Resources3.StringTable.cvp(27526));
					builder.Append(Parameters[key]);
					builder.Append(Resources3.StringTable.cvp(2094));
				}
			}

			return builder.ToString();
		}
	}
}
