using Settings;

namespace Tickets
{
    /// <summary>
    /// A Digest challenge: the parameters of a WWW-Authenticate header, parsed by
    /// SettingsRecord.ParseSettings, and the method of the request that was challenged.
    /// </summary>
    internal class Ticket : SettingsRecord
    {
        string parameters;

        protected Ticket(string httpMethod)
        {
            Method = httpMethod;
        }

        public string Method { get; }

        // The names ParseSettings matches are hidden strings, so which stored field holds which
        // challenge parameter is not visible in the files; the fields are taken in their declared
        // order against the order of the challenge parameters in RFC 7616: realm, domain, nonce,
        // opaque, stale, algorithm, qop.
        public string Realm => Key;

        public string Nonce => Section;

        public string Opaque => Path;

        public string Qop => Comment;

        public static Ticket Create(string parameters, string httpMethod)
        {
            var challenge = new Ticket(httpMethod);
            challenge.parameters = parameters;
            challenge.ParseSettings(parameters);
            return challenge;
        }

        public override string GetEncodedValue()
        {
            return parameters;
        }

        public override Authentication.LicenseBase Normalize()
        {
            return this;
        }
    }
}
