/*
 * Exception subtype that only passes its message to the base class.
 */
using Solsanex.MMS.MM7;
using System;

namespace Solsanex.MMS.License
{
    public class LicenseException : Exception
    {
         public LicenseException(string message) : base(message)
        {
        }
    }
}
