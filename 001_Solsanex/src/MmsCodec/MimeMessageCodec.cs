/*
 * Converts between a MIME tree of ElementNode parts and MMSMessage objects for MM7 requests.
 * ParseMm7Request finds the body with OpenBodyStream and reads a request from it with
 * MM7XmlReader. It then copies SubmitRequest or DeliverRequest fields into the message header, and
 * turns the part that ContentHref points to into MMSPart objects through FindPartByContentId,
 * ToPart and ToContentType. ComposeMm7Message goes the other way: a multipart root whose first
 * part holds the written request and whose optional second part holds the message parts, built
 * recursively by BuildElementNode. The transfer-encoding overrides keep that value in the header
 * cache, and ToBytes and ToString serialize the whole tree.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using Cache;
using Documents;
using ElementCollections;
using Solsanex.MMS;
using Solsanex.MMS.MIME;
using Solsanex.MMS.MM7;
using Mime;
using Mime.Headers;
using MimeParsing;
using StringTable = Resources3.StringTable;

namespace MmsCodec
{
    internal class MimeMessageCodec : MimePart
    {
        public MimeMessageCodec()
        {
            // The child list is owned by this part and must exist before GetPartList,
            // FindPartByContentId or ComposeMm7Message append or enumerate children.
            parts = new ElementList(this);
        }

        /// <summary>
        /// Picks the stream holding the request body. On a multipart root it returns the first
        /// direct child whose type is Text with the subtype from StringTable.cvp(386). On a
        /// non-multipart root it returns the root's own content when the root has that type. In
        /// every other case, including a missing content header or no matching child, it falls back
        /// to the root's own content stream.
        /// </summary>
        internal Stream OpenBodyStream()
        {
            Stream stream = null;
            ContentTypeHeader contentHeader = GetContentHeader();
            if (contentHeader != null)
            {
                if (contentHeader.GetMediaType() == MimeMediaType.Multipart)
                {
                    // Only direct children are searched, and the break keeps the first match, so
                    // later matching parts are ignored.
                    foreach (ElementNode node in GetPartList())
                    {
                        ContentTypeHeader partHeader = node.GetContentHeader();
                        if (partHeader != null
                            && partHeader.GetMediaType() == MimeMediaType.Text
                            && partHeader.GetSubtype() == StringTable.cvp(386))
                        {
                            stream = node.GetContentStream();
                            break;
                        }
                    }
                }
                else if (contentHeader.GetMediaType() == MimeMediaType.Text
                    && contentHeader.GetSubtype() == StringTable.cvp(386))
                {
                    stream = GetContentStream();
                }
            }

            // Reached when there is no content header, when nothing matched, or when the matching
            // child had no content stream.
            if (stream == null)
            {
                stream = GetContentStream();
            }

            if (stream != null)
            {
                // Rewinding lets the XML reader start at the first byte, whatever position earlier
                // writes or reads left behind; a null stream is returned unchanged.
                stream.Seek(0L, SeekOrigin.Begin);
            }

            return stream;
        }

        /// <summary>
        /// Compares the normalized id with the normalized value of each direct child and returns
        /// the first equal one, or null. Nested parts are not searched. A null id normalizes to
        /// null and so matches the first child whose value is also null.
        /// </summary>
        internal ElementNode FindPartByContentId(string id)
        {
            string contentId = NormalizeContentId(id);
            foreach (ElementNode node in GetPartList())
            {
                if (NormalizeContentId(node.GetValue()) == contentId)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// The value must be null or a string, because the cast fails for any other type. It
        /// removes every occurrence of StringTable.cvp(396), then trims angle brackets from both
        /// ends. For example, "&lt;&lt;part1&gt;&gt;" becomes "part1", because Trim drops all
        /// leading and trailing characters in the set.
        /// </summary>
        private static string NormalizeContentId(object value)
        {
            if (value == null)
            {
                return null;
            }

            string text = ((string)value).Replace(StringTable.cvp(396), "");
            text = text.Trim(new char[] { '<', '>' });
            return text;
        }

        /// <summary>
        /// The header is looked up in the header cache under StringTable.cvp(408). When it is
        /// absent, the default StringTable.cvp(462) is returned, and SelectTransferEncoding uses
        /// that same value for non-media parts.
        /// </summary>
        public override string ReadTransferEncoding()
        {
            MimeHeader header = ((ConfigCache)headers).GetItem(StringTable.cvp(408));
            string value;
            if (header == null)
            {
                value = StringTable.cvp(462);
            }
            else
            {
                value = header.Value;
            }
            return value;
        }

        public override void WriteTransferEncoding(string value)
        {
            // The entry is created under one name but stored under another key. ReadTransferEncoding looks
            // it up by that key.
            HeaderEntry entry = new HeaderEntry(StringTable.cvp(474), value);
            ((ConfigCache)headers).SetItem(StringTable.cvp(408), entry);
        }

        public override string ToString()
        {
            // Encoding.Default is the platform's default code page, so the resulting text for
            // non-ASCII bytes can differ between machines.
            return Encoding.Default.GetString(ToBytes());
        }

        public byte[] ToBytes()
        {
            return ReadAllContent(false);
        }

        /// <summary>
        /// The buffer is sized from the encoded stream's full Length and filled by one Read call,
        /// so the stream BuildEncodedStream returns has to report its length.
        /// </summary>
        public byte[] ReadAllContent(bool option)
        {
            Stream stream = BuildEncodedStream(option);
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// The source must be a MimeMessageCodec, or the cast throws. The reader is closed in the
        /// finally block even when ReadMessage throws. Requests that are neither SubmitRequest nor
        /// DeliverRequest produce a null result.
        /// </summary>
        internal static MMSMessage ParseMm7Request(object source)
        {
            MimeMessageCodec codec = (MimeMessageCodec)source;
            MMSMessage message = null;

            Stream stream = codec.OpenBodyStream();
            MM7XmlReader reader = new MM7XmlReader(stream);
            GenericMessage request;
            try
            {
                request = reader.ReadMessage();
            }
            finally
            {
                reader.Close();
            }

            if (request is SubmitRequest)
            {
                message = new MMSMessage();
                SubmitRequest submitRequest = request as SubmitRequest;

                // The sender address is read only when both the identification block and its
                // address are present; SelectAddress may still yield null, and then From stays
                // unset.
                if (submitRequest.SenderIdentification != null && submitRequest.SenderIdentification.SenderAddress != null)
                {
                    string from = SelectAddress(submitRequest.SenderIdentification.SenderAddress);
                    if (from != null)
                    {
                        message.Header.From = from;
                    }
                }

                // Only the first address of each recipient list is copied, so a request with three
                // To recipients yields a message with one To value.
                if (submitRequest.Recipients.To.Count > 0)
                {
                    string to = SelectAddress(submitRequest.Recipients.To[0]);
                    if (to != null)
                    {
                        message.Header.To = to;
                    }
                }

                if (submitRequest.Recipients.Cc.Count > 0)
                {
                    string cc = SelectAddress(submitRequest.Recipients.Cc[0]);
                    if (cc != null)
                    {
                        message.Header.Cc = cc;
                    }
                }

                if (submitRequest.Recipients.Bcc.Count > 0)
                {
                    string bcc = SelectAddress(submitRequest.Recipients.Bcc[0]);
                    if (bcc != null)
                    {
                        message.Header.Bcc = bcc;
                    }
                }

                message.Header.MessageClass = submitRequest.MessageClass;
                // The request's delivery report value is first cast to Indicator and then
                // converted to bool.
                message.Header.DeliveryReport = (bool)(Indicator)submitRequest.DeliveryReport;
                message.Header.Subject = submitRequest.Subject;
                message.Header.Priority = submitRequest.Priority;
                message.Header.TransactionId = submitRequest.TransactionID;

                // When ContentHref matches no root child, a submit message keeps no content type
                // and no parts, unlike the deliver branch below.
                ElementNode content = codec.FindPartByContentId(submitRequest.ContentHref);
                if (content != null)
                {
                    message.Header.ContentType = ToContentType(content.GetContentHeader());
                    // Only direct children of the referenced part become message parts. ToPart
                    // does not descend, so deeper levels are not copied.
                    for (int index = 0; index < content.GetPartList().ElementCount(); index++)
                    {
                        ElementNode node = content.GetPartList().ElementAt(index);
                        message.Parts.Add(ToPart(node));
                    }
                }
            }
            else if (request is DeliverRequest)
            {
                message = new MMSMessage();
                DeliverRequest deliverRequest = request as DeliverRequest;

                if (deliverRequest.Sender != null)
                {
                    string from = SelectAddress(deliverRequest.Sender);
                    if (from != null)
                    {
                        message.Header.From = from;
                    }
                }

                if (deliverRequest.Recipients.To.Count > 0)
                {
                    string to = SelectAddress(deliverRequest.Recipients.To[0]);
                    if (to != null)
                    {
                        message.Header.To = to;
                    }
                }

                if (deliverRequest.Recipients.Cc.Count > 0)
                {
                    string cc = SelectAddress(deliverRequest.Recipients.Cc[0]);
                    if (cc != null)
                    {
                        message.Header.Cc = cc;
                    }
                }

                if (deliverRequest.Recipients.Bcc.Count > 0)
                {
                    string bcc = SelectAddress(deliverRequest.Recipients.Bcc[0]);
                    if (bcc != null)
                    {
                        message.Header.Bcc = bcc;
                    }
                }

                message.Header.Subject = deliverRequest.Subject;
                message.Header.Priority = deliverRequest.Priority;
                message.Header.TransactionId = deliverRequest.TransactionID;
                message.Header.DeliveryTime = deliverRequest.TimeStamp;
                // Date is the local time at parsing, not a value from the request; the request's
                // TimeStamp goes to DeliveryTime instead.
                message.Header.Date = DateTime.Now;

                ElementNode content = codec.FindPartByContentId(deliverRequest.ContentHref);
                if (content != null)
                {
                    message.Header.ContentType = ToContentType(content.GetContentHeader());
                    for (int index = 0; index < content.GetPartList().ElementCount(); index++)
                    {
                        ElementNode node = content.GetPartList().ElementAt(index);
                        message.Parts.Add(ToPart(node));
                    }
                }
                else if (codec.GetPartList().ElementCount() > 1)
                {
                    message.Header.ContentType = ToContentType(codec.GetContentHeader());
                    for (int index = 1; index < codec.GetPartList().ElementCount(); index++)
                    {
                        ElementNode node = codec.GetPartList().ElementAt(index);
                        message.Parts.Add(ToPart(node));
                    }
                }
            }

            return message;
        }

        /// <summary>
        /// The order of preference is Number, then RFC2822Address, then ShortCode. Null comes back
        /// only when ShortCode is also null.
        /// </summary>
        private static string SelectAddress(Address address)
        {
            if (address.Number != null)
            {
                return address.Number;
            }
            if (address.RFC2822Address != null)
            {
                return address.RFC2822Address;
            }
            return address.ShortCode;
        }

        /// <summary>
        /// The node's value is stored under parameter StringTable.cvp(528), and header
        /// StringTable.cvp(552) is copied only when present. The data buffer is sized from the
        /// content stream's Length, and child parts of the node are not converted.
        /// </summary>
        private static MMSPart ToPart(ElementNode node)
        {
            MMSPart part = new MMSPart();
            part.ContentType = ToContentType(node.GetContentHeader());
            part.Parameters[StringTable.cvp(528)] = node.GetValue();

            if (node.GetHeaders().GetItem(StringTable.cvp(552)) != null)
            {
                part.Parameters[StringTable.cvp(552)] = node.GetHeaders().GetItem(StringTable.cvp(552)).Value;
            }

            Stream content = node.GetContentStream();
            part.Data = new byte[content.Length];
            content.Read(part.Data, 0, part.Data.Length);
            return part;
        }

        private static MMSContentType ToContentType(ContentTypeHeader header)
        {
            // A missing header yields a null content type, so callers pass null through to
            // MMSContentType fields.
            if (header == null)
            {
                return null;
            }

            MMSContentType contentType = new MMSContentType();
            // Single media types become a table prefix plus the header's subtype. Multipart maps
            // only the two subtypes StringTable.cvp(588) and StringTable.cvp(684), compared
            // lowercase. Other multipart subtypes and other media types leave MediaType unset.
            switch (header.GetMediaType())
            {
                case MimeMediaType.Text:
                    contentType.MediaType = StringTable.cvp(848) + header.GetSubtype();
                    break;
                case MimeMediaType.Image:
                    contentType.MediaType = StringTable.cvp(800) + header.GetSubtype();
                    break;
                case MimeMediaType.Audio:
                    contentType.MediaType = StringTable.cvp(816) + header.GetSubtype();
                    break;
                case MimeMediaType.Video:
                    contentType.MediaType = StringTable.cvp(832) + header.GetSubtype();
                    break;
                case MimeMediaType.Application:
                    contentType.MediaType = StringTable.cvp(772) + header.GetSubtype();
                    break;
                case MimeMediaType.Multipart:
                    if (header.GetSubtype().ToLower() == StringTable.cvp(588))
                    {
                        contentType.MediaType = StringTable.cvp(606);
                    }
                    else if (header.GetSubtype().ToLower() == StringTable.cvp(684))
                    {
                        contentType.MediaType = StringTable.cvp(698);
                    }
                    break;
            }

            // StringDictionary keys are case-insensitive and missing keys read as null, so absent
            // parameters leave these four fields null.
            StringDictionary parameters = header.Parameters;
            contentType.Type2 = parameters[StringTable.cvp(862)];
            contentType.Start = parameters[StringTable.cvp(874)];
            contentType.Name = parameters[StringTable.cvp(888)];
            contentType.Charset = parameters[StringTable.cvp(900)];
            return contentType;
        }

        internal static MimeMessageCodec ComposeMm7Message(object message, object request)
        {
            // Builds the root as multipart with subtype StringTable.cvp(588). Its start parameter
            // is also set as the envelope's value, which ties the root to its first part.
            MimeMessageCodec codec = new MimeMessageCodec();

            ContentTypeHeader contentHeader = new ContentTypeHeader(MimeMediaType.Multipart, StringTable.cvp(588));
            contentHeader.AddParameter(StringTable.cvp(862), StringTable.cvp(918));
            contentHeader.AddParameter(StringTable.cvp(874), StringTable.cvp(938));
            codec.SetContentHeader(contentHeader);

            ElementNode envelope = new ElementNode(codec);
            envelope.SetContentHeader(new ContentTypeHeader(StringTable.cvp(966)));
            envelope.SetValue(contentHeader.Parameters[StringTable.cvp(874)]);

            MemoryStream stream = new MemoryStream();
            // The request is written as UTF-8 without a byte order mark into a MemoryStream, and
            // that stream becomes the envelope's content.
            MM7XmlWriter writer = new MM7XmlWriter(new StreamWriting.GuardedStreamWriter(stream, new UTF8Encoding(false)), ((GenericMessage)request).MM7Version);
            writer.WriteRequest((GenericRequest)request);
            envelope.LoadContent(stream);
            // The envelope is appended before any content part. ParseMm7Request's fallback relies
            // on this order when it skips index 0.
            codec.GetPartList().AppendElement(envelope);

            // A null message produces a root holding only the request envelope.
            if (message != null)
            {
                MMSMessage mmsMessage = (MMSMessage)message;
                ElementNode content = new ElementNode(codec);

                if (request is SubmitRequest)
                {
                    SubmitRequest submitRequest = request as SubmitRequest;
                    // Submit requests build the content id from ContentHref between two table
                    // strings; every other request uses one fixed id.
                    content.SetValue(string.Concat(StringTable.cvp(1020), submitRequest.ContentHref, StringTable.cvp(1026)));
                }
                else
                {
                    content.SetValue(StringTable.cvp(1032));
                }

                // The content part's header depends on the suffix of the message's media type, so
                // Header.ContentType and its MediaType must be set. Type2 and Start are copied
                // only in the first case. When neither suffix matches, the content part gets no
                // content header.
                if (mmsMessage.Header.ContentType.MediaType.ToLower().EndsWith(StringTable.cvp(1076)))
                {
                    content.SetContentHeader(new ContentTypeHeader(MimeMediaType.Multipart, StringTable.cvp(588)));
                    if (!string.IsNullOrEmpty(mmsMessage.Header.ContentType.Type2))
                    {
                        content.GetContentHeader().AddParameter(StringTable.cvp(862), mmsMessage.Header.ContentType.Type2);
                    }
                    if (!string.IsNullOrEmpty(mmsMessage.Header.ContentType.Start))
                    {
                        content.GetContentHeader().AddParameter(StringTable.cvp(874), mmsMessage.Header.ContentType.Start);
                    }
                }
                else if (mmsMessage.Header.ContentType.MediaType.ToLower().EndsWith(StringTable.cvp(1114)))
                {
                    content.SetContentHeader(new ContentTypeHeader(MimeMediaType.Multipart, StringTable.cvp(684)));
                }

                // Parts are appended in message order, each built with the content node as its
                // parent.
                foreach (MMSPart part in mmsMessage.Parts)
                {
                    content.GetPartList().AppendElement(BuildElementNode(content, part));
                }

                codec.GetPartList().AppendElement(content);
            }

            return codec;
        }

        /// <summary>
        /// Builds one node, then recurses into the child parts with this node as parent, so nesting
        /// depth is kept. Name and Charset are added only when non-empty.
        /// </summary>
        private static ElementNode BuildElementNode(MimePart parent, MMSPart part)
        {
            ElementNode node = new ElementNode(parent);
            node.SetContentHeader(new ContentTypeHeader(part.ContentType.MediaType));

            if (!string.IsNullOrEmpty(part.ContentType.Name))
            {
                node.GetContentHeader().Parameters.Add(StringTable.cvp(1148), part.ContentType.Name);
            }

            if (!string.IsNullOrEmpty(part.ContentType.Charset))
            {
                node.GetContentHeader().Parameters.Add(StringTable.cvp(1160), part.ContentType.Charset);
            }

            // An explicit StringTable.cvp(474) parameter on the part wins. Without it, the
            // encoding is derived from the media type.
            node.WriteTransferEncoding(part.Parameters[StringTable.cvp(474)] ?? SelectTransferEncoding(part.ContentType.MediaType));
            node.SetValue(part.Parameters[StringTable.cvp(528)]);

            if (part.Parameters[StringTable.cvp(552)] != null)
            {
                node.GetHeaders().Add(new HeaderEntry(StringTable.cvp(552), part.Parameters[StringTable.cvp(552)]));
            }

            // A part with null Data gets no loaded content; only its headers and children are set.
            if (part.Data != null)
            {
                MemoryStream stream = new MemoryStream();
                stream.Write(part.Data, 0, part.Data.Length);
                stream.Flush();
                node.LoadContent(stream);
            }

            foreach (MMSPart child in part.Parts)
            {
                node.GetPartList().AppendElement(BuildElementNode(node, child));
            }

            return node;
        }

        /// <summary>
        /// Media types starting with the same prefixes ToContentType uses for image, audio and
        /// video get the alternate value. All other types keep the default that ReadTransferEncoding also
        /// returns.
        /// </summary>
        private static string SelectTransferEncoding(string mediaType)
        {
            string encoding = StringTable.cvp(462);
            // Lowering the input lets mixed-case media types match the prefixes, so an upper-case
            // image type still takes the alternate encoding.
            string lowered = mediaType.ToLower();
            if (lowered.StartsWith(StringTable.cvp(800))
                || lowered.StartsWith(StringTable.cvp(816))
                || lowered.StartsWith(StringTable.cvp(832)))
            {
                encoding = StringTable.cvp(1178);
            }
            return encoding;
        }
    }
}
