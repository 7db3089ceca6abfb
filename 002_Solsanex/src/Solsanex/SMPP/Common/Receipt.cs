using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// A delivery receipt in the text form of SMPP v3.4 Appendix B:
    /// "id:IIIIIIIIII sub:SSS dlvrd:DDD submit date:YYMMDDhhmm done date:YYMMDDhhmm stat:DDDDDDD err:E text:...".
    /// </summary>
    public class Receipt
    {
        private const string DateFormat = "yyMMddHHmm";

        private static readonly Regex Field = new Regex(@"(?:^|\s)(id|sub|dlvrd|submit date|done date|stat|err|text):", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private static readonly string[] StateNames = { "", "ENROUTE", "DELIVRD", "EXPIRED", "DELETED", "UNDELIV", "ACCEPTD", "UNKNOWN", "REJECTD" };

        public Receipt()
        {
            Items = new Dictionary<string, string>();
        }

        /// <summary>
        /// Every field of the parsed text by its lower-case name (id, sub, dlvrd, submit date, done date, stat, err, text).
        /// </summary>
        public Dictionary<string, string> Items { get; private set; }

        /// <summary>The id of the message the receipt is for.</summary>
        public string MessageId { get; set; }

        /// <summary>Number of short messages originally submitted.</summary>
        public int SubmittedCount { get; set; }

        /// <summary>Number of short messages delivered.</summary>
        public int DeliveredCount { get; set; }

        public DateTime SubmitDate { get; set; }

        public DateTime DoneDate { get; set; }

        /// <summary>The final state of the message.</summary>
        public MessageState State { get; set; }

        /// <summary>Network specific error code, or null.</summary>
        public string ErrorCode { get; set; }

        /// <summary>The first characters of the message.</summary>
        public string Text { get; set; }

        /// <summary>
        /// Parses receipt text: the fields are found in the bytes read with parseEncoding, the text field is read
        /// with textEncoding.
        /// </summary>
        public static Receipt Create(byte[] data, Encoding parseEncoding, Encoding textEncoding)
        {
            var receipt = new Receipt();
            string s = parseEncoding.GetString(data);

            MatchCollection matches = Field.Matches(s);
            for (int i = 0; i < matches.Count; i++)
            {
                Match m = matches[i];
                string key = m.Groups[1].Value.ToLowerInvariant();
                int start = m.Index + m.Length;
                string value;
                if (key == "text")
                {
                    int offset = parseEncoding.GetByteCount(s.Substring(0, start));
                    value = offset <= data.Length ? textEncoding.GetString(data, offset, data.Length - offset) : string.Empty;
                    receipt.Items[key] = value;
                    break;
                }
                int end = i + 1 < matches.Count ? matches[i + 1].Index : s.Length;
                value = s.Substring(start, end - start).Trim();
                receipt.Items[key] = value;
            }

            string v;
            if (receipt.Items.TryGetValue("id", out v)) receipt.MessageId = v;
            if (receipt.Items.TryGetValue("sub", out v)) receipt.SubmittedCount = ParseInt(v);
            if (receipt.Items.TryGetValue("dlvrd", out v)) receipt.DeliveredCount = ParseInt(v);
            if (receipt.Items.TryGetValue("submit date", out v)) receipt.SubmitDate = ParseDate(v);
            if (receipt.Items.TryGetValue("done date", out v)) receipt.DoneDate = ParseDate(v);
            if (receipt.Items.TryGetValue("stat", out v)) receipt.State = ParseState(v);
            if (receipt.Items.TryGetValue("err", out v)) receipt.ErrorCode = v;
            if (receipt.Items.TryGetValue("text", out v)) receipt.Text = v;

            return receipt;
        }

        /// <summary>
        /// The receipt as Appendix B text in the encoding given.
        /// </summary>
        public byte[] GetBytes(Encoding encoding)
        {
            return encoding.GetBytes(ToString());
        }

        public override string ToString()
        {
            int state = (int)State;
            return string.Format(CultureInfo.InvariantCulture, "id:{0} sub:{1:000} dlvrd:{2:000} submit date:{3} done date:{4} stat:{5} err:{6} text:{7}",
                MessageId, SubmittedCount, DeliveredCount, SubmitDate.ToString(DateFormat, CultureInfo.InvariantCulture),
                DoneDate.ToString(DateFormat, CultureInfo.InvariantCulture), state < StateNames.Length ? StateNames[state] : StateNames[7],
                string.IsNullOrEmpty(ErrorCode) ? "000" : ErrorCode, Text);
        }

        private static int ParseInt(string value)
        {
            int result;
            int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            return result;
        }

        private static DateTime ParseDate(string value)
        {
            DateTime result;
            if (!DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                DateTime.TryParseExact(value, "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            }
            return result;
        }

        private static MessageState ParseState(string value)
        {
            int i = Array.IndexOf(StateNames, value.ToUpperInvariant());
            return i > 0 ? (MessageState)i : MessageState.Unknown;
        }
    }
}
