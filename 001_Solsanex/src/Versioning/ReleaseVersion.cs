/*
 * Holds a two-part version number as a MIME header and converts it to and from header text.
 * OnValueSet unquotes the value, moves any comment into EncodedValue, and splits the rest into
 * major and minor. ToString writes the name, the numbers joined by the same separator, and the
 * comment if one was found.
 */
using System;
using System.Text;
using System.Linq;
using Mime;
using Mime.Headers;
using MimeDecoding;
using Resources3;

namespace Versioning
{
	#pragma warning disable 1591
	[Serializable]
	internal class ReleaseVersion : MimeHeader
	{
		// Fields
		private int _major;
		private int _minor;

		public ReleaseVersion()
			: base(StringTable.cvp(27760))
		{
		}

		// Properties
		public int Major
		{
			get
			{
				return this._major;
			}
			set
			{
				// Major accepts only 1 through 9, so 0 or 10 throws, while Minor also allows 0.
				if ((value < 1) || (value > 9))
				{
					throw new ArgumentOutOfRangeException();
				}
				this._major = value;
			}
		}

		public int Minor
		{
			get
			{
				return this._minor;
			}
			set
			{
				if ((value < 0) || (value > 9))
				{
					throw new ArgumentOutOfRangeException();
				}
				this._minor = value;
			}
		}

		// Methods
		public override void OnValueSet(string value)
		{
			try
			{
				string text = MimeParser.UnquoteHeaderValue(value);
				this.EncodedValue = MimeParser.ExtractComment(ref text);
				string[] parts = text.Trim().Split(StringTable.cvp(24400).ToCharArray());
				// Only exactly two parts update the numbers. Any other count, or a parse error
				// swallowed below, keeps the earlier values, though EncodedValue has already been
				// replaced.
				if (parts.Length == 2)
				{
					this._major = int.Parse(parts[0]);
					this._minor = int.Parse(parts[1]);
				}
			}
			catch
			{
			}
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(this.Name);
			builder.Append(MimePart.HeaderSeparator);
			builder.Append(this._major);
			builder.Append(StringTable.cvp(24400));
			builder.Append(this._minor);
			if (this.EncodedValue != null)
			{
				builder.Append(StringTable.cvp(27748));
				builder.Append(this.EncodedValue);
				builder.Append(StringTable.cvp(27754));
			}
			return builder.ToString();
		}
	}     
	#pragma warning restore 1591
}
