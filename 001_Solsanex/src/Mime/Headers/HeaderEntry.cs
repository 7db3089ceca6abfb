namespace Mime.Headers
{
	/// <summary>
	/// A header of any name whose value is kept as it is, with no parsing.
	/// </summary>
	[System.Serializable]
	internal class HeaderEntry : MimeHeader
	{
		public HeaderEntry(string name)
			: base(name)
		{
		}

		public HeaderEntry(string name, string value)
			: base(name)
		{
			SetValue(value);
		}

		public override void OnValueSet(string data)
		{
		}
	}
}
