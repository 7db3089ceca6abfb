using System;
using Solsanex.MMS.MM7;

namespace Solsanex.MMS
{
	public class MM7Exception : Exception
	{
		/// <summary>
		/// Get-only, so only a constructor can assign it; this one leaves it default.
		/// </summary>
		public ResponseStatus Status { get; }

		public MM7Exception()
		{
			
		}
	}
}
