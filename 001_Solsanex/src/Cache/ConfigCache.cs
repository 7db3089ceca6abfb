using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Runtime.CompilerServices;
using Mime;
using Mime.Headers;
using Resources3;

namespace Cache
{
	#pragma warning disable 1591
	[Serializable]
	internal class ConfigCache
	{
		// Fields
		internal static readonly char Separator = ':';
		private readonly Dictionary<string, MimeHeader> _headers;

		// Methods
		public ConfigCache()
		{
			this._headers = new Dictionary<string, MimeHeader>();
		}

		public void Add(MimeHeader header)
		{
			// Indexer assignment, so a duplicate key replaces the earlier header instead of
			// throwing.
			this._headers[ToKey(header.Name)] = header;
		}

		public MimeHeader GetItem(string name)
		{
			return this[name];
		}

		public void SetItem(string name, MimeHeader header)
		{
			this[name] = header;
		}

		/// <summary>
		/// Reads a header block: lines end with CR LF, and a line that starts with a space or a tab
		/// continues the line before it. Each header is made by the header factory from its name
		/// and given the text after the first separator as its value.
		/// </summary>
		public void Parse(string block)
		{
			List<string> lines = new List<string>();
			foreach (string line in block.Split(new string[] { "\r\n" }, StringSplitOptions.None))
			{
				if (lines.Count > 0 && line.Length > 0 && (line[0] == ' ' || line[0] == '\t'))
					lines[lines.Count - 1] += line;
				else
					lines.Add(line);
			}
			foreach (string line in lines)
			{
				int split = line.IndexOf(Separator);
				if (split <= 0)
					continue;
				string name = line.Substring(0, split);
				MimeHeader header = App.Caching.PageCache.GetInstance().CreateHeader(ToKey(name));
				header.SetValue(line.Substring(split + 1).Trim());
				SetItem(name, header);
			}
		}

		public void Remove(string name)
		{
			this._headers.Remove(ToKey(name));
		}

		/// <summary>
		/// Names differing only in case or surrounding spaces share one key.
		/// </summary>
		private static string ToKey(string name)
		{
			return name.ToLower(new CultureInfo(StringTable.cvp(27254))).Trim();
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			foreach (MimeHeader header in this._headers.Values)
			{
				// Each header is followed by MimePart.DefaultValue; order follows dictionary
				// enumeration.
				builder.Append(header.ToString());
				builder.Append(MimePart.DefaultValue);
			}
			return builder.ToString();
		}

		// Properties
		public int Count
		{
			get
			{
				return this._headers.Count;
			}
		}

		public ICollection<MimeHeader> Values
		{
			get
			{
				return this._headers.Values;
			}
		}

		public ICollection<string> Keys
		{
			get
			{
				return this._headers.Keys;
			}
		}

		public MimeHeader this[string name]
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				string fixedname = ToKey(name);
				// Unknown names yield null, not an exception.
				if (!this._headers.ContainsKey(fixedname))
				{
					return null;
				}
				return this._headers[fixedname];
			}
			set
			{
				this._headers[ToKey(name)] = value;
			}
		}
	}     
	#pragma warning restore 1591
}
