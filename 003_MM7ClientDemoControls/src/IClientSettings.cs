/*
 * Declares the read-write connection and sender settings a client exposes: endpoint URL,
 * credentials, service identifiers, sender address and proxy.
 */
namespace MM7ClientDemo.Controls
{
    public interface IClientSettings
    {
        string Url { get; set; }
        string AuthID { get; set; }
        string AuthPassword { get; set; }
        string VASPID { get; set; }
        string VASID { get; set; }
        string SenderAddress { get; set; }
        string ServiceCode { get; set; }
        string ProxyUrl { get; set; }
    }
}
