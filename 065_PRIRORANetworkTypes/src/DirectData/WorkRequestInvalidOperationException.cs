/*
 * Declares an Exception subclass with no members of its own; its constructors pass a message, and
 * optionally a cause, to Exception.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    using System;

    public class WorkRequestInvalidOperationException : Exception
    {
        /// <summary>
        /// The cause is kept as InnerException, so its own stack trace stays reachable from this
        /// exception.
        /// </summary>
        public WorkRequestInvalidOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public WorkRequestInvalidOperationException(string message) : base(message)
        {
        }
    }
}
