namespace Solsanex.SMPP.Common
{
	/// <summary>
	/// Hides the base Request with a typed one.
	/// </summary>
	public interface IResponse<T> : IResponse
	{
		new T Request { get; set; }
	}
}
