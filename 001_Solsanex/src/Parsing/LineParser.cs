/*
 * Scans a byte buffer for a line that begins with "--", either at offset zero or right after a
 * CRLF. If that line passes IsBoundaryValid and contains the given value, it returns the line's
 * position, its text with dashes trimmed, and an end-of-line flag. Parse finds the first dash
 * marker from startIndex, then extends the candidate line one byte at a time and tests it at each
 * possible line end. Only the first marker is tried: if it fails, the result is null and later
 * markers are not searched.
 */
using System;
using System.Text;

namespace Parsing
{
    internal class LineParser
    {
        public int Index { get; set; }

        public int Count { get; set; }

        public string Text { get; set; }

        public bool IsMatch { get; set; }

        /// <summary>
        /// Both arguments are cast directly, so boundary must be a string and data a byte array; a
        /// non-null value of another type throws InvalidCastException.
        /// </summary>
        public static LineParser Parse(object boundary, object data, int startIndex)
        {
            byte[] bytes = (byte[])data;
            if (bytes == null || startIndex >= bytes.Length)
                return null;

            int position = startIndex;
            int lineStart = 0;
            int contentStart = 0;
            while (position < bytes.Length)
            {
                // The bare "--" form is accepted only at offset zero, which is reached only when
                // startIndex is 0.
                if (position == 0 && position + 1 < bytes.Length && bytes[position] == '-' && bytes[position + 1] == '-')
                {
                    lineStart = position;
                    contentStart = position + 2;
                    break;
                }
                if (position + 3 < bytes.Length && bytes[position] == '\r' && bytes[position + 1] == '\n'
                    && bytes[position + 2] == '-' && bytes[position + 3] == '-')
                {
                    lineStart = position;
                    contentStart = position + 4;
                    break;
                }
                position++;
            }

            // Zero can mean "not found" because any marker sets contentStart to at least 2.
            if (contentStart == 0)
                return null;

            position = contentStart;
            // Limits the scan to 74 bytes after the dashes, a little over the 70 that
            // IsBoundaryValid allows.
            while (position - contentStart <= 73 && position < bytes.Length)
            {
                // For content "abc\r\n" this becomes true at 'c', so the tested line is "abc"
                // without the terminator.
                bool lineEnd = position == bytes.Length - 1
                    || (position + 2 < bytes.Length && bytes[position + 1] == '\r' && bytes[position + 2] == '\n')
                    || (position + 1 < bytes.Length && bytes[position + 1] == '\n');

                if (lineEnd)
                {
                    string line = Encoding.ASCII.GetString(bytes, contentStart, position - contentStart + 1);
                    // If the line fails here, the scan continues and the next candidate includes
                    // the CR byte, which IsBoundaryValid rejects.
                    if (IsBoundaryValid(line) && line.Contains((string)boundary))
                    {
                        LineParser result = new LineParser();
                        result.Index = lineStart;
                        // Count is measured from the marker start, which includes any CRLF and the
                        // dashes, up to position; it is not measured from contentStart.
                        result.Count = position - lineStart;
                        result.Text = TrimDashes(line);
                        result.IsMatch = line.EndsWith(Resources3.StringTable.cvp(26674));
                        return result;
                    }
                }
                position++;
            }

            return null;
        }

        private static bool IsDigit(char c)
        {
            return c >= '0' && c <= '9';
        }

        private static bool IsLetter(char c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
        }

        private static string TrimDashes(string value)
        {
            if (value == null)
                return null;
            // Strips dashes from both ends, so trailing dashes are removed from Text, while
            // IsMatch is tested on the untrimmed line.
            return value.Trim(new char[] { '-' });
        }

        private static bool IsBoundaryValid(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length > 70)
                return false;

            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                bool allowed = IsDigit(c) || IsLetter(c)
                    || c == '\'' || c == '(' || c == ')' || c == '+' || c == '_'
                    || c == ',' || c == '-' || c == '.' || c == '/' || c == ':'
                    || c == '=' || c == '?' || c == ' ';
                if (!allowed)
                    return false;
            }

            // A trailing space is rejected even though spaces are allowed elsewhere in the value.
            if (value[value.Length - 1] == ' ')
                return false;

            return true;
        }
    }
}
