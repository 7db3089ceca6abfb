using System;

namespace App.Inspection
{
    /// <summary>
    /// Tells whether an event has a subscriber from outside this library.
    /// </summary>
    internal static class DelegateInspector
    {
        /// <summary>
        /// True when one of the delegate's targets is a method declared outside this assembly.
        /// </summary>
        internal static bool HasExternalInvocationTarget(Delegate handler)
        {
            if (handler == null) return false;

            foreach (Delegate d in handler.GetInvocationList())
            {
                if (d.Method.DeclaringType == null || d.Method.DeclaringType.Assembly != typeof(DelegateInspector).Assembly)
                    return true;
            }

            return false;
        }
    }
}
