using System;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    /// <summary>
    /// Exception for zip archive operations (zip, unzip, comments) - things expected to go wrong.
    /// </summary>
    [Serializable()]
    public class ZipFileOpException : FileOpException
    {
        public ZipFileOpException(string message) : base(message) { }
        public ZipFileOpException(string message, Exception inner) : base(message, inner) { }
    }
}
