/*
 * Event data carrying only a user name, which can be changed after construction.
 */
using System;

namespace Solsanex.MMS.MM7
{
    public class AuthenticationEventArgs : EventArgs
    {
        public string UserName { get; set; }

        public AuthenticationEventArgs(string userName) 
        {
            this.UserName = userName;
        }
    }
}
