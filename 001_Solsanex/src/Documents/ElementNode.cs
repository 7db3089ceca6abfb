using System;
using System.Text;

using Mime;
using Mime.Headers;
using Captions;
using MimeParsing;
using Cache;
using ElementCollections;
using Resources3;

namespace Documents {
    [Serializable]
    class ElementNode : MimePart {
      /// <summary>
      /// The parent item of the item tree
      /// </summary>
      private object parent;

      /// <summary>
      /// The public constructor
      /// </summary>
      /// <param name="parentPart">The parent item of the item tree</param>
      public ElementNode(MimePart parentPart) {
        // The parent is kept as given; the transfer encoding getter relies on it being non-null
        // when this part has no transfer encoding header of its own.
        parent = parentPart;
        
        {
          // Children are created with this node as their owner, so nodes added through
          // AddNewElement get this node as their parent.
          this.parts = new ElementList(this);
              
        }
      }
     
      public MimePart Parent() {
        return (MimePart)parent;
      }

      /// <summary>
      /// The header value getter, falling back to the parent item
      /// </summary>
      public override string ReadTransferEncoding() {
        MimeHeader header;
      
        // A header present on this part wins over anything set on the parent.
        header = ((ConfigCache)headers).GetItem(StringTable.cvp(408));
        if (header != null) {
          return header.Value;
        }

        // Without a local header the value comes from the parent, so the lookup walks up the tree
        // until some ancestor has one.
        return ((MimePart)parent).ReadTransferEncoding();
      }
      /// <summary>
      /// Writing stores the header on this part only; the parent is left unchanged and siblings
      /// keep inheriting from it.
      /// </summary>
      public override void WriteTransferEncoding(string value) {
        HeaderEntry header;

        header = new HeaderEntry(StringTable.cvp(474), value);
        ((ConfigCache)headers).SetItem(StringTable.cvp(408), header);
      }

      /// <summary>
      /// The captioned value setter and getter
      /// </summary>
      public string GetValue() {
        CaptionedItem header;
      
        // The stored header is cast to CaptionedItem, so a header of another type under this name
        // throws on read.
        header = (CaptionedItem)((ConfigCache)headers).GetItem(StringTable.cvp(26846));
        if (header != null) {
          return header.Caption;
        }

        // A missing header gives null, not an empty string.
        return null;
      }
      public void SetValue(string value) {
        MimeHeader header;

        header = new CaptionedItem(value);
        ((ConfigCache)headers).SetItem(StringTable.cvp(26846), header);
      }

      /// <summary>
      /// The data attribute getter and the attribute setter
      /// </summary>
      public string GetData() {
        MimeHeader header;
      
        header = ((ConfigCache)headers).GetItem(StringTable.cvp(26870));
        if (header != null) {
          return header.Value;
        }

        return null;
      }
      /// <summary>
      /// The attribute is written under a different header name than GetData reads, so a value set
      /// here is not what GetData returns.
      /// </summary>
      public void SetAttribute(string value) {
        ((ConfigCache)headers).SetItem(StringTable.cvp(26912), new HeaderEntry(StringTable.cvp(26954), value));
      }

      /// <summary>
      /// The child items
      /// </summary>
      public ElementList GetChildren() {
        return (ElementList)parts;
      }

      /// <summary>
      /// Returns the content decoded as text
      /// </summary>
      public override string ToString() {
        // The decoding comes from the content header when there is one; otherwise the raw bytes
        // are read as ASCII, so bytes above 127 become replacement characters.
        if (GetContentHeader() != null) {
          return GetContentHeader().ResolveEncoding().GetString((byte[])rawData);
        }

        return Encoding.ASCII.GetString((byte[])rawData);
      }
    }
}
