using System;
using System.Diagnostics;
using System.IO;

namespace PRIRORA.UtilsLib.FileRotate
{
    /// <summary>
    /// How to read an object of type <typeparamref name="T"/> from one rotated file: the reader
    /// gives null when the file holds no usable object.
    /// </summary>
    public sealed class RotatedFileReadOperation<T> where T : class
    {
        public RotatedFileReadOperation(Func<string, T> read, Func<string, bool> fileExists = null, Action<string> deleteFile = null)
        {
            Read = read;
            FileExists = fileExists ?? File.Exists;
            DeleteFile = deleteFile ?? File.Delete;
        }

        public Func<string, T> Read { get; }

        public Func<string, bool> FileExists { get; }

        public Action<string> DeleteFile { get; }

        public TraceSource TraceSource { get; set; }
    }

    /// <summary>
    /// How to write one object under a sequence number: the writer gives false when the file
    /// was not written.
    /// </summary>
    public sealed class RotatedFileWriteOperation<T> where T : class
    {
        public RotatedFileWriteOperation(T toWrite, ulong sequenceNumber, Func<T, string, bool> write,
            Func<string, bool> fileExists = null, Action<string> deleteFile = null)
        {
            ToWrite = toWrite;
            SequenceNumber = sequenceNumber;
            Write = write;
            FileExists = fileExists ?? File.Exists;
            DeleteFile = deleteFile ?? File.Delete;
        }

        public T ToWrite { get; }

        public ulong SequenceNumber { get; }

        public Func<T, string, bool> Write { get; }

        public Func<string, bool> FileExists { get; }

        public Action<string> DeleteFile { get; }

        public TraceSource TraceSource { get; set; }
    }
}
