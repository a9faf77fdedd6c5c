namespace PRIRORA.TalbeVik.FileSystem
{
    using System;

    /// <summary>
    /// Any exception thrown by the file system.
    /// </summary>
    /// <remarks>
    /// Common class will catch these and report them to the users UI.
    /// </remarks>
    [Serializable]
    public class FileOpException : Exception
    {
        public FileOpException()
        {
        }

        /// <summary>
        /// When thrown from a file command, this message is shown to the user unchanged.
        /// </summary>
        public FileOpException(string message) 
            : base(message)
        {
        }

        public FileOpException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }    
}
