// File GarbageTestEventArgs.cs begins.

#region using

using System;

#endregion

namespace PRIRORA.Diagnostics
{
    /// <summary>
    ///   Arguments for GarbageTest event.
    /// </summary>
    public class GarbageTestEventArgs : EventArgs
    {
        /// <summary>
        ///   The message to send.
        /// </summary>
        /// <param name="message"> message. </param>
        public GarbageTestEventArgs(string message)
        {
            // The message is stored as given, so a null argument yields a null Message; handlers
            // dispatched from GarbageTest always receive a formatted, non-null string.
            this.message = message;
        }

        /// <summary>
        ///   The message to send.
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }
        }

        private readonly string message;
    }
}
// File GarbageTestEventArgs.cs ends.
