/*
 * Abstracts one HTTP exchange: request, response and a settable user principal.
 */
using System.Security.Principal;

namespace Solsanex.MMS
{
    public interface IHttpContext
    {
        IHttpResponse Response { get; }
        IPrincipal User { get; set; }
        IHttpRequest Request { get; }
    }
}
