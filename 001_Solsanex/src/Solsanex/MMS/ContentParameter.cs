namespace Solsanex.MMS
{
	/// <summary>
	/// The WSP well-known content-type parameter numbers (the octet with its high bit cleared).
	/// </summary>
	internal enum ContentParameter
	{
		Charset = 0x01,
		Name = 0x05,
		Filename = 0x06,
		Type = 0x09,
		Start = 0x0A,
		StartInfo = 0x0B,
		Comment = 0x0C,
		Domain = 0x0D,
		Path = 0x0F
	}
}
