/*
 * A three-valued flag built on fixed shared instances for true, false and unset, compared by
 * reference; it parses text without regard to case, prints lower-case text or null, and converts
 * to and from bool.
 */
using System;

namespace Solsanex.MMS.MM7
{
    public sealed class Indicator
    {
        private static Indicator _null;
        private static Indicator _true;
        private static Indicator _false;
        private Indicator()
        {
            
        }
        static Indicator()
        {
            _null = new Indicator();
            _true = new Indicator();
            _false = new Indicator();
        }

        public static Indicator Null { get { return _null; } }

        public static Indicator True { get { return _true; } }

        public static Indicator False { get { return _false; } }

        /// <summary>
        /// Null, empty or any other text gives Null; for example "TRUE" gives True and "yes" gives
        /// Null.
        /// </summary>
        public static Indicator Parse(string val) 
        {
            if (string.IsNullOrEmpty(val))
                return Null;

            var s = val.ToLower();
            if (s == "true")
                return True;
            else if (s == "false")
                return False;

            return Null;
        }

        public override string ToString()
        {
            if(this == True )
                return "true";

            if(this == False )
                return "false";

            // Null prints as a null reference, not as text.
            return null;
        }

        /// <summary>
        /// Null converts to false, so an unset flag and false look the same as a bool.
        /// </summary>
        public static implicit operator bool(Indicator i) 
        {
            return i == True;
        }

        public static implicit operator Indicator(bool b) 
        {
            return b == true ? True : False;
        }
    }
}
