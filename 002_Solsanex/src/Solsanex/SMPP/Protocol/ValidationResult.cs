namespace Solsanex.SMPP.Protocol
{
    /// <summary>
    /// The outcome of the connection validation callbacks of the connection options (nothing reads it yet).
    /// </summary>
    internal class ValidationResult
    {
    }
}
