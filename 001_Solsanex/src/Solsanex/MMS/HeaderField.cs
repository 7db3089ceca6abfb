namespace Solsanex.MMS
{
	/// <summary>
	/// The MMS encapsulation header field numbers (the field octet with its high bit cleared).
	/// </summary>
	internal enum HeaderField
	{
		Bcc = 0x01,
		Cc = 0x02,
		ContentLocation = 0x03,
		ContentType = 0x04,
		Date = 0x05,
		DeliveryReport = 0x06,
		DeliveryTime = 0x07,
		Expiry = 0x08,
		From = 0x09,
		MessageClass = 0x0A,
		MessageID = 0x0B,
		MessageType = 0x0C,
		MMSVersion = 0x0D,
		MessageSize = 0x0E,
		Priority = 0x0F,
		ReadReply = 0x10,
		ReportAllowed = 0x11,
		ResponseStatus = 0x12,
		ResponseText = 0x13,
		SenderVisibility = 0x14,
		Status = 0x15,
		Subject = 0x16,
		To = 0x17,
		TransactionId = 0x18
	}
}
