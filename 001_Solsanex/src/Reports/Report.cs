using System;
using System.Security.Cryptography;
using System.Text;
using Authentication;
using Tickets;

namespace Reports
{
    /// <summary>
    /// Digest credentials (RFC 7616, MD5) answering a challenge. Normalize runs before each request
    /// and counts the use, so every request carries the next nonce count.
    /// </summary>
    internal class Report : LicenseBase
    {
        readonly Ticket challenge;
        readonly string uri;
        readonly string user;
        readonly string secret;
        readonly string cnonce;
        int nc;

        public Report(Ticket challenge, Uri requestUri, string user, string secret)
            : this(challenge, requestUri, user, secret, Guid.NewGuid().ToString("N"))
        {
        }

        internal Report(Ticket challenge, Uri requestUri, string user, string secret, string cnonce)
        {
            this.challenge = challenge;
            uri = requestUri.PathAndQuery;
            this.user = user;
            this.secret = secret;
            this.cnonce = cnonce;
        }

        public override string GetProductName()
        {
            return challenge.GetProductName();
        }

        public override string GetEncodedValue()
        {
            string count = nc.ToString("x8");
            string qop = string.IsNullOrEmpty(challenge.Qop) ? null : "auth";
            string response = Response(user, challenge.Realm, secret, challenge.Method, uri, challenge.Nonce, count, cnonce, qop);
            var sb = new StringBuilder();
            sb.AppendFormat("username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\"", user, challenge.Realm, challenge.Nonce, uri);

            // Without qop the challenge is of RFC 2069, which has no nonce count and no cnonce.
            if (qop == null)
                sb.AppendFormat(", response=\"{0}\"", response);
            else
                sb.AppendFormat(", response=\"{0}\", qop={1}, nc={2}, cnonce=\"{3}\"", response, qop, count, cnonce);

            sb.Append(", algorithm=MD5");
            if (!string.IsNullOrEmpty(challenge.Opaque))
                sb.AppendFormat(", opaque=\"{0}\"", challenge.Opaque);
            return sb.ToString();
        }

        public override LicenseBase Normalize()
        {
            nc++;
            return this;
        }

        /// <summary>
        /// The response of RFC 7616 with MD5, made from the secret, the realm, the nonce and the
        /// request's method and URI; with a qop also from the nonce count and the cnonce.
        /// </summary>
        internal static string Response(string user, string realm, string secret, string method, string uri,
            string nonce, string nc, string cnonce, string qop)
        {
            string ha1 = Md5(user + ":" + realm + ":" + secret);
            string ha2 = Md5(method + ":" + uri);
            if (string.IsNullOrEmpty(qop))
                return Md5(ha1 + ":" + nonce + ":" + ha2);
            return Md5(ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":" + qop + ":" + ha2);
        }

        static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
