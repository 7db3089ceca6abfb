using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Содержит преобразования из означных типов в массив байт и обратно.
    /// </summary>
    public static class ByteArray
    {
        /// <summary>
        /// Преобразует массив байт в строку, содержащую hex-эквивалент.
        /// </summary>
        /// <param name="buf">Массив байт</param>
		public static string ToHexString(byte[] buf)
		{
			StringBuilder sb = new StringBuilder(2 * buf.Length + 2);
			// Each byte becomes two lowercase digits, so 0x0A gives "0a".
			for (int i = 0; i < buf.Length; i++)
				sb.Append(buf[i].ToString("x2"));
			return sb.ToString();
		}

        /// <summary>
        /// Преобразует строку, содержащую hex-эквивалент, в массив байт.
        /// </summary>
        /// <param name="str">Строка с hex-ом</param>
        public static byte [] FromHexString(string str)
        {
            // Separators such as spaces, dashes and colons are stripped first, so "0a-ff" parses
            // like "0aff". Any other leftover non-hex character makes Byte.Parse throw.
            str = Regex.Replace(str, @"(?si)\W+", "");
            // An empty or odd-length string yields null rather than an exception.
            if (str.Length % 2 != 0 ||
                str.Length == 0) return null;

            int numberChars = str.Length / 2;

            byte[] buf = new byte[numberChars];
            for (int ii = 0; ii < numberChars; ii++)
                buf[ii] = Byte.Parse(str.Substring(ii * 2, 2), NumberStyles.HexNumber);
            return buf;
        }

        /// <summary>
        /// Преобразует массив байт в 16-битное целое без знака
        /// </summary>
        /// <param name="buf">Массив байт</param>
        public static ushort ToUShort(byte[] buf)
        {
            // Reads the first two bytes as big-endian, so buf must hold at least two bytes and any
            // later bytes are ignored. Swapping them before BitConverter turns {0x01, 0x02} into
            // 258 on a little-endian host.
            byte[] res = new byte[2];
            res[0] = buf[1];
            res[1] = buf[0];

            return BitConverter.ToUInt16(res, 0);
        }
    }
}
