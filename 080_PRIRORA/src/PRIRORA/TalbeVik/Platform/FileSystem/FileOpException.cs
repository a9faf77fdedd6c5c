using System;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    /// <summary>
    /// Exception for file operations - things expected to go wrong.
    /// </summary>
    [Serializable()]
    public class FileOpException : Exception 
    {
        /// <summary>
        /// Messages of this type are shown to the user as they are. Other exceptions get a generic
        /// message.
        /// </summary>
        public FileOpException() : base () { }
        public FileOpException(string message) : base(message) { }
        public FileOpException(string message, Exception inner) : base(message, inner) { }
    }
}
