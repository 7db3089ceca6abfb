/*
 * Abstracts an HTTP response: settable status, content type and length, an output stream, headers,
 * asynchronous text writing and closing.
 */
using System.IO;
using System.Threading.Tasks;

namespace Solsanex.MMS
{
    public interface IHttpResponse
    {
        int StatusCode { get; set; }
        string ContentType { get; set; }
        long ContentLength { get; set; }
        Stream OutputStream { get; }

        void Close();
        void AddHeader(string name, string value);
        Task Write(string text);
    }
}
