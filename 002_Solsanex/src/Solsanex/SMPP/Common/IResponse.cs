namespace Solsanex.SMPP.Common
{
	/// <summary>
	/// Hides the base Request with a typed one.
	/// </summary>
	public interface IResponse<T> : IResponse
	{
		new T Request { get; set; }
	}

	/// <summary>
	/// A response and the request it answers.
	/// </summary>
	public interface IResponse
	{
		object Request { get; set; }
	}
}
