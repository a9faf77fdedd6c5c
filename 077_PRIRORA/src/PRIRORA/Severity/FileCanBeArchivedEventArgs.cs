using System;

namespace PRIRORA.Severity
{
    /// <summary>
    /// Names a log file that <see cref="SeveritySetter"/> has closed for good, so it can be archived.
    /// </summary>
    public class FileCanBeArchivedEventArgs : EventArgs
    {
        public FileCanBeArchivedEventArgs(string path)
        {
            Path = path;
        }

        /// <summary>Full path of the closed log file.</summary>
        public string Path { get; }
    }
}
