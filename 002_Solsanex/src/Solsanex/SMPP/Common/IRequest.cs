using System.Collections.Concurrent;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Hides the base Response with a typed one.
    /// </summary>
    public interface IRequest<T> : IRequest
    {
        new T Response { get; set; }
    }
}
