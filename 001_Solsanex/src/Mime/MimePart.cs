/*
 * Holds one MIME entity as a header collection, a raw byte body and a list of child parts, and
 * converts it to and from its wire form. Content comes in as bytes through LoadContent or as text
 * through the Body setter. It goes out decoded through GetContentStream and the Body getter, or
 * encoded through BuildEncodedStream. A transfer-encoding name, whose storage the derived class
 * supplies, selects a byte transform from a shared cache. BuildEncodedStream recurses through
 * child parts and writes each one between boundary delimiters.
 */
using Cache;
using ElementCollections;
using Solsanex.MMS.Codec;
using Solsanex.MMS.MIME;
using MimeParsing;
using PageCaching;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mime {
  [Serializable]
  internal abstract class MimePart {
    internal static char HeaderSeparator;

    /// <summary>
    /// Holds the same string table entry that BuildEncodedStream writes after each opening boundary
    /// delimiter.
    /// </summary>
    internal static object DefaultValue;

    internal static char ParamSeparator;

    /// <summary>
    /// Set and read only through WriteLength and ReadLength; nothing here derives it from rawData
    /// or updates it when the content changes.
    /// </summary>
    private int length;

    /// <summary>
    /// A byte array typed as object; null means no content, which GetContentStream turns into an
    /// empty stream and the Body getter into null.
    /// </summary>
    internal object rawData;

    protected internal object headers;

    /// <summary>
    /// Expected to be an ElementList of child MimePart objects and not assigned in this class, so
    /// it must be set before GetPartList or BuildEncodedStream runs.
    /// </summary>
    protected internal object parts;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static MimePart() {
      HeaderSeparator = ':';
      DefaultValue = Resources3.StringTable.cvp(26774);
      ParamSeparator = ',';
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected MimePart() {
      // Headers start as an empty cache so GetContentHeader can look up its key on a freshly made
      // part.
      headers = new ConfigCache();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public abstract string ReadTransferEncoding();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract void WriteTransferEncoding(string value);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public Stream GetContentStream() {
      if (rawData == null) {
        return new MemoryStream();
      }
      // A non-null transfer encoding selects a byte transform whose Decode gives the content; with no
      // value the raw bytes are used as they are.
      string encoding = ReadTransferEncoding();
      if (encoding != null) {
        return new MemoryStream(TransformContent(encoding, rawData));
      }
      return new MemoryStream((byte[])rawData);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void LoadContent(Stream stream) {
      // The buffer is sized from stream.Length, so the stream must be seekable; seeking to the
      // start makes the read independent of the caller's position.
      rawData = new byte[stream.Length];
      stream.Seek(0L, SeekOrigin.Begin);
      stream.Read((byte[])rawData, 0, ((Array)rawData).Length);
      // The transfer encoding read here is discarded.
      ReadTransferEncoding();
      // Rewinding leaves the stream at its start so the caller can read it again.
      stream.Seek(0L, SeekOrigin.Begin);
    }

    public string Body {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get {
        ContentTypeHeader header = GetContentHeader();
        if (header == null) {
          // A missing content header is replaced by a default one, and the media-type check below
          // then decides whether text access is allowed.
          header = new ContentTypeHeader();
        }
        if (header.GetMediaType() != MimeMediaType.Text) {
          throw new MethodAccessException(string.Format(Resources3.StringTable.cvp(26682), header.GetMediaType().ToString()));
        }
        if (rawData == null) {
          return null;
        }
        string encoding = ReadTransferEncoding();
        if (encoding != null) {
          // The charset comes from the content header and is applied only after the transfer
          // transform has decoded the bytes.
          return header.ResolveEncoding().GetString(TransformContent(encoding, rawData));
        }
        return header.ResolveEncoding().GetString((byte[])rawData);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set {
        // Clearing with null skips the media-type check, so it works on any part.
        if (value == null) {
          rawData = null;
          return;
        }
        ContentTypeHeader header = GetContentHeader();
        if (header == null) {
          header = new ContentTypeHeader();
        }
        if (header.GetMediaType() != MimeMediaType.Text) {
          throw new MethodAccessException(string.Format(Resources3.StringTable.cvp(26682), header.GetMediaType().ToString()));
        }
        // The text is stored as bytes in the encoding the content header resolves; the transfer
        // encoding transform is not applied here, so raw data holds unencoded bytes.
        rawData = header.ResolveEncoding().GetBytes(value);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public ElementList GetPartList() {
      return (ElementList)parts;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public ContentTypeHeader GetContentHeader() {
      // Looked up under a fixed key, so whatever is stored under that key must be a
      // ContentTypeHeader or null.
      return (ContentTypeHeader)((ConfigCache)headers).GetItem(Resources3.StringTable.cvp(26732));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void SetContentHeader(ContentTypeHeader header) {
      ((ConfigCache)headers).SetItem(Resources3.StringTable.cvp(26732), header);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public int ReadLength() {
      return length;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void WriteLength(int value) {
      length = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public ConfigCache GetHeaders() {
      // Recreates an empty cache if SetHeaders stored null, so callers get a usable collection.
      if (headers == null) {
        headers = new ConfigCache();
      }
      return (ConfigCache)headers;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void SetHeaders(ConfigCache value) {
      headers = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected internal Stream GetEncodedStream() {
      // Writes the full form, starting with this part's own headers; BuildEncodedStream(false) is
      // used for nested children whose headers the parent writes.
      return BuildEncodedStream(true);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected internal Stream BuildEncodedStream(bool includeHeaders) {
      MemoryStream memoryStream = new MemoryStream();
      byte[] bytes;
      string boundary = null;
      bool multipart = false;
      // Only a multipart content header turns on boundary output; otherwise the children are
      // written back to back with no delimiters.
      if (GetContentHeader() != null && GetContentHeader().GetMediaType() == MimeMediaType.Multipart) {
        multipart = true;
        boundary = GetContentHeader().GetBoundary();
        if (boundary == null) {
          // When a multipart part has no boundary yet, one is made from the current tick count in
          // hexadecimal and stored back on the content header before the headers are written, so
          // they declare it and later writes of the same part reuse it.
          boundary = Resources3.StringTable.cvp(26760) + Convert.ToString(DateTime.Now.Ticks, 16);
          GetContentHeader().SetBoundary(boundary);
        }
      }
      if (includeHeaders) {
        bytes = Encoding.ASCII.GetBytes(headers.ToString());
        memoryStream.Write(bytes, 0, bytes.Length);
        memoryStream.WriteByte((byte)'\r');
        memoryStream.WriteByte((byte)'\n');
      }
      if (rawData != null) {
        // The stored bytes pass through the transform's Encode here, the reverse of the Decode
        // used when reading.
        bytes = EncodeBytes(ReadTransferEncoding(), rawData);
        if (bytes != null) {
          memoryStream.Write(bytes, 0, bytes.Length);
        }
        memoryStream.WriteByte((byte)'\r');
        memoryStream.WriteByte((byte)'\n');
      }
      for (int i = 0; i < ((ElementList)parts).ElementCount(); i++) {
        MimePart part = ((ElementList)parts).ElementAt(i);
        // A child with parts of its own is written through its own BuildEncodedStream without
        // headers, since its headers are written here. It runs first, so a multipart child has its
        // boundary before its headers are written, and its stream holds the child's own content,
        // which is then not written again here. The nested stream comes back positioned at 0, so
        // the single Read takes its whole length.
        Stream nested = part.GetPartList().ElementCount() > 0 ? part.BuildEncodedStream(false) : null;
        if (multipart) {
          memoryStream.WriteByte((byte)'-');
          memoryStream.WriteByte((byte)'-');
          bytes = Encoding.ASCII.GetBytes(boundary);
          memoryStream.Write(bytes, 0, bytes.Length);
          bytes = Encoding.ASCII.GetBytes(Resources3.StringTable.cvp(26774));
          memoryStream.Write(bytes, 0, bytes.Length);
        }
        bytes = Encoding.ASCII.GetBytes(part.GetHeaders().ToString());
        memoryStream.Write(bytes, 0, bytes.Length);
        memoryStream.WriteByte((byte)'\r');
        memoryStream.WriteByte((byte)'\n');
        // A child without parts writes its own encoded content and CRLF here.
        if (part.rawData != null && nested == null) {
          bytes = EncodeBytes(part.ReadTransferEncoding(), part.rawData);
          if (bytes != null) {
            memoryStream.Write(bytes, 0, bytes.Length);
          }
          memoryStream.WriteByte((byte)'\r');
          memoryStream.WriteByte((byte)'\n');
        }
        if (nested != null) {
          bytes = new byte[nested.Length];
          nested.Read(bytes, 0, bytes.Length);
          memoryStream.Write(bytes, 0, bytes.Length);
        }
      }
      // The closing delimiter repeats the boundary with a trailing double hyphen, which marks the
      // end of the last part.
      if (multipart) {
        memoryStream.WriteByte((byte)'-');
        memoryStream.WriteByte((byte)'-');
        bytes = Encoding.ASCII.GetBytes(boundary);
        memoryStream.Write(bytes, 0, bytes.Length);
        memoryStream.WriteByte((byte)'-');
        memoryStream.WriteByte((byte)'-');
        bytes = Encoding.ASCII.GetBytes(Resources3.StringTable.cvp(26782));
        memoryStream.Write(bytes, 0, bytes.Length);
      }
      // The stream is rewound so the caller, including a parent's single Read, starts at the first
      // byte.
      memoryStream.Seek(0L, SeekOrigin.Begin);
      return memoryStream;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static byte[] EncodeBytes(object encoding, object data) {
      if (encoding == null) {
        return (byte[])data;
      }
      // The name is lowercased with a fixed culture before lookup, so names that differ only in
      // case find the same entry.
      IByteTransform transform = PageCache.GetInstance().Lookup(((string)encoding).ToLower(new CultureInfo(Resources3.StringTable.cvp(26660))));
      // An unknown name is not an error; the same array that was passed in is returned unencoded.
      if (transform == null) {
        return (byte[])data;
      }
      return transform.Encode((byte[])data);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static byte[] TransformContent(object encoding, object data) {
      // Mirrors EncodeBytes but calls Decode; GetContentStream and the Body getter depend on it.
      if (encoding == null) {
        return (byte[])data;
      }
      IByteTransform transform = PageCache.GetInstance().Lookup(((string)encoding).ToLower(new CultureInfo(Resources3.StringTable.cvp(26660))));
      if (transform == null) {
        return (byte[])data;
      }
      return transform.Decode((byte[])data);
    }
  }
}
