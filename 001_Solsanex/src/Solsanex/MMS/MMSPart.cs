/*
 * Holds one MMS message part: its content type, raw header and data bytes, named parameters and
 * nested child parts. Save writes the data bytes to a file. GetFileName picks a file name by
 * trying the content-disposition parameter, then the content type's Filename, then its Name, each
 * cut to its last path segment by StripDirectory. If all of these are empty, it builds a name from
 * the current tick count.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Solsanex.MMS
{
	public class MMSPart
	{
		public MMSContentType ContentType { get; set; }

		public byte[] Header { get; set; }

		public byte[] Data { get; set; }

		public StringDictionary Parameters { get; set; }

		public List<MMSPart> Parts { get; set; }

		public MMSPart()
		{
			Parts = new List<MMSPart>();
			Parameters = new StringDictionary();
		}

		public MMSPart(MMSContentType contentType, byte[] header, byte[] data)
			: this()
		{
			Data = data;
			Header = header;
			ContentType = contentType;
		}

		public void Save(string filename)
		{
			// Null or empty data returns before the stream opens, so no file is created or
			// truncated.
			if (Data == null || Data.Length == 0)
			{
				return;
			}
			FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
			fileStream.Write(Data, 0, Data.Length);
			fileStream.Close();
		}

		public string GetFileName()
		{
			string result = StripDirectory(Parameters["content-disposition"]);
			if (string.IsNullOrEmpty(result))
			{
				result = StripDirectory(ContentType.Filename);
			}
			if (string.IsNullOrEmpty(result))
			{
				result = StripDirectory(ContentType.Name);
			}
			if (string.IsNullOrEmpty(result))
			{
				long ticks = DateTime.Now.Ticks;
				// For "image/jpeg" the extension is "jpeg"; with no slash, IndexOf gives -1 and
				// Remove(0, 0) keeps the whole media type.
				result = ticks.ToString() + "." + ContentType.MediaType.Remove(0, ContentType.MediaType.IndexOf("/") + 1);
			}
			return result;
		}

		private static string StripDirectory(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}
			int index = name.LastIndexOfAny(new[] { '/', '\\', ':' });
			string result = index >= 0 ? name.Substring(index + 1) : name;
			// For "C:\a\..", the last '\' leaves "..", which trims to nothing, so an empty string
			// is returned and GetFileName moves on to its next source.
			return result.Trim(' ', '.').Length == 0 ? string.Empty : result;
		}
	}
}
