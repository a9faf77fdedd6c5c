// File ThreadTestEventArgs.cs begins.

#region using

using System;

#endregion

namespace PRIRORA.Diagnostics
{
    /// <summary>
    ///   Arguments for ThreadTest event.
    /// </summary>
    public class ThreadTestEventArgs : EventArgs
    {
        /// <summary>
        ///   The message to send.
        /// </summary>
        /// <param name="message"> message. </param>
        public ThreadTestEventArgs(string message)
        {
            // The message is stored as given; a null argument yields a null Message, and the value
            // cannot change after construction since the field is read-only.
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
// File ThreadTestEventArgs.cs ends.
