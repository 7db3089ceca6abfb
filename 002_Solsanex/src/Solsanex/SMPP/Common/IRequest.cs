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

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// A request and the response paired with it.
    /// </summary>
    public interface IRequest
    {
        object Response { get; set; }
    }
}
