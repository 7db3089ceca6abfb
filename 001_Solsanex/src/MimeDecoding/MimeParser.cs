/*
 * Builds a tree of MIME parts from raw message bytes. WriteContentByType looks up a part's
 * content-type header and either loads the remaining bytes as that part's content or splits them
 * on a boundary. SplitAddMultipart uses LineParser to find each boundary, then adds a sub-part for
 * it. It reads the sub-part's header block with ReadPart, recurses into nested multiparts, and
 * loads the bytes up to the next boundary as the sub-part's body. A single byte offset, passed by
 * ref through every call, is the shared cursor, so each step starts where the previous one
 * stopped.
 */
using System;
using System.IO;
using System.Text;
using Solsanex.MMS.MIME;
using Cache;
using ElementCollections;
using Mime;
using MimeParsing;
using Parsing;

namespace MimeDecoding
{
    /// <summary>
    /// Разбор MIME-содержимого сообщения.
    /// </summary>
    internal static class MimeParser
    {
        /// <summary>
        /// Удаление двойных кавычек из значения заголовка.
        /// </summary>
        public static string UnquoteHeaderValue(object str)
        {
            // A null argument gives an empty result because the StringBuilder starts empty, while
            // a non-string object fails the cast. After every double quote is stripped, one more
            // table-string replacement is applied.
            StringBuilder sb = new StringBuilder((string)str);
            sb.Replace("\"", "");
            sb.Replace(Resources3.StringTable.cvp(2088), Resources3.StringTable.cvp(2094));
            return sb.ToString();
        }

        /// <summary>
        /// Нормализация значения заголовка.
        /// </summary>
        public static string NormalizeHeaderValue(object value)
        {
            // Performs the same two replacements as UnquoteHeaderValue, so equal input gives equal
            // output.
            StringBuilder builder = new StringBuilder((string)value);
            builder.Replace("\"", "");
            builder.Replace(Resources3.StringTable.cvp(2088), Resources3.StringTable.cvp(2094));
            return builder.ToString();
        }

        /// <summary>
        /// Извлечение комментария в скобках из строки.
        /// </summary>
        public static string ExtractComment(ref string FullString)
        {
            string result = null;

            // Only the first '(' and the first ')' are used. For "text/plain (note)", '(' is at 11
            // and ')' at 16, so "note" is returned and FullString becomes "text/plain ".
            int ofstart = FullString.IndexOf('(', 0);
            int ofend = FullString.IndexOf(')', 0);
            // If either bracket is missing, or ')' comes before '(', the method returns null and
            // leaves FullString unchanged. With nested brackets the cut ends at the inner ')'.
            if (ofstart != -1
                && ofend != -1
                && ofend > ofstart)
            {
                result = FullString.Substring(ofstart + 1, ofend - ofstart - 1);
                FullString = FullString.Remove(ofstart, ofend - ofstart + 1);
            }

            return result;
        }

        /// <summary>
        /// Чтение блока заголовков части до пустой строки.
        /// </summary>
        public static ConfigCache ReadPart(object data, ref int from)
        {
            byte[] bytes = (byte[])data;
            StringBuilder line = new StringBuilder();

            while (from < bytes.Length)
            {
                // Each byte becomes one char with no decoding. The test needs all four bytes in
                // range, so a block with no blank line runs to the end of the data.
                bool headerEnd = from + 3 < bytes.Length
                    && bytes[from] == 13
                    && bytes[from + 1] == 10
                    && bytes[from + 2] == 13
                    && bytes[from + 3] == 10;

                if (headerEnd)
                {
                    // Moving only two bytes leaves from on the second CRLF, which callers skip
                    // with their own +2.
                    from = from + 2;
                    break;
                }

                line.Append((char)bytes[from]);
                from = from + 1;
            }

            ConfigCache value = new ConfigCache();
            // A block of zero or one character yields an empty ConfigCache, whose Count of 0 stops
            // the nested-multipart check.
            if (line.Length > 1)
            {
                value.Parse(line.ToString());
            }
            return value;
        }

        /// <summary>
        /// Запись содержимого части в зависимости от её типа.
        /// </summary>
        public static void WriteContentByType(object part, object data, ref int n)
        {
            // With no content-type header, a default ContentTypeHeader decides the branch. Media
            // types not listed in the switch load nothing and leave n unchanged.
            ContentTypeHeader contentType = (ContentTypeHeader)((MimePart)part).GetHeaders()
                .GetItem(Resources3.StringTable.cvp(26732));
            if (contentType == null)
            {
                contentType = new ContentTypeHeader();
            }

            switch (contentType.GetMediaType())
            {
                case MimeMediaType.Text:
                case MimeMediaType.Image:
                case MimeMediaType.Audio:
                case MimeMediaType.Video:
                    PushData(part, data, ref n);
                    break;

                case MimeMediaType.Application:
                    // An application part that carries a boundary is split as a multipart;
                    // without one it is loaded whole.
                    if (contentType.GetBoundary() != null)
                    {
                        SplitAddMultipart(part, data, ref n, contentType.GetBoundary());
                    }
                    else
                    {
                        PushData(part, data, ref n);
                    }
                    break;

                case MimeMediaType.Multipart:
                case MimeMediaType.Message:
                    SplitAddMultipart(part, data, ref n, contentType.GetBoundary());
                    break;
            }
        }

        private static void PushData(object part, object data, ref int n)
        {
            byte[] bytes = (byte[])data;
            // Loads everything from n to the end, so n must not exceed the array length.
            if (bytes.Length != 0)
            {
                ((MimePart)part).LoadContent(new MemoryStream(bytes, n, bytes.Length - n));
            }
        }

        private static void SplitAddMultipart(object part, object data, ref int n, object boundary)
        {
            byte[] bytes = (byte[])data;

            LineParser multipart = LineParser.Parse(boundary, data, n);
            while (multipart != null)
            {
                // Puts n one byte past the matched line, where the sub-part's header block begins.
                n = multipart.Index + multipart.Count + 1;
                // When IsMatch is set, the method returns with n already past that line, and no
                // sub-part is added for it.
                if (multipart.IsMatch)
                {
                    return;
                }

                // The sub-part is added to the parent's list before its headers are read, so an
                // empty header block still leaves an element in the list.
                MimePart sub = ((MimePart)part).GetPartList().AddNewElement();
                sub.SetHeaders(ReadPart(data, ref n));

                if (sub.GetHeaders().Count > 0)
                {
                    ContentTypeHeader contentType = (ContentTypeHeader)sub.GetHeaders()
                        .GetItem(Resources3.StringTable.cvp(26732));
                    if (contentType != null && contentType.GetMediaType() == MimeMediaType.Multipart)
                    {
                        // The recursion moves n through the nested content, so bodyStart below is
                        // counted from wherever the nested split stopped.
                        SplitAddMultipart(sub, data, ref n, contentType.GetBoundary());
                    }
                }

                // Adding 2 skips the CRLF that ReadPart left at n. If no further boundary is
                // found, the body runs to the last byte.
                int bodyStart = n + 2;
                int bodyEnd = bytes.Length - 1;
                multipart = LineParser.Parse(boundary, data, bodyStart);
                if (multipart != null)
                {
                    // For example, with bodyStart 100 and the next boundary at index 150, bodyEnd
                    // is 149 and the length is 50.
                    bodyEnd = multipart.Index - 1;
                }

                // With a length of zero or less the part gets no content, for instance when the next
                // boundary follows right away.
                int length = bodyEnd - bodyStart + 1;
                if (length > 0)
                {
                    sub.LoadContent(new MemoryStream(bytes, bodyStart, length));
                }

                // Searching again from bodyEnd finds the same next boundary, which starts the next
                // loop pass.
                n = bodyEnd;
                multipart = LineParser.Parse(boundary, data, n);
            }
        }
    }
}
