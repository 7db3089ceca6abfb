using System;
using Solsanex.MMS.MM7;

namespace Solsanex.MMS
{
	public class MM7Exception : Exception
	{
		/// <summary>
		/// Get-only, so only a constructor can assign it; the parameterless one leaves it default.
		/// </summary>
		public ResponseStatus Status { get; }

		public MM7Exception()
		{
			
		}

		public MM7Exception(int code, string details)
			: this(new ResponseStatus(code, details))
		{
		}

		public MM7Exception(ResponseStatus status)
			: base(status.Details ?? status.StatusText)
		{
			Status = status;
		}
	}
}
