/*
 * Wraps the DotNetZip library (Ionic.Zip) for zip archives on disk: packing a directory,
 * extracting a whole archive, reading and writing the archive comment, and reading, testing and
 * replacing single entries. Each method opens the archive afresh by path and disposes it before
 * returning, so no state is held between calls except the trace source. Failures are logged and
 * then rethrown wrapped in a FileList exception, except that GetComment returns an empty string
 * and DiagPrintZipEntries swallows the error. Methods that change an archive save it back to the
 * same path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TalbeVik;
using Ionic.Zip;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.FileSystem
{
    /// <summary>
    /// Pairs an entry name with that entry's content extracted into memory;
    /// TryGetZipEntryStreamDatas builds these and leaves each stream rewound to position 0, and the
    /// caller owns and disposes the stream.
    /// </summary>
    public class ZipEntryStreamData
    {
        /// <summary>
        /// The name of the file inside the zip archive.
        /// </summary>
        public string ZipEntryPathName { get; set; }

        /// <summary>
        /// This is the raw, un-deflated named file in the archive.
        /// Read it immediately after getting this class instance.
        /// </summary>
        public MemoryStream ZipEntryStream { get; set; }
    }

    public class Archiver
    {
        /// <summary>
        /// Buffer size in bytes for the FileStreams in Zip and GetComment: 64 * 1024 = 65536.
        /// </summary>
        private const int BufferSize = 64 * 1024;

        private readonly SeverityTraceSource _log = new SeverityTraceSource("Archiver");

        /// <summary>
        /// Packs every file and subdirectory under dirPath into an archive at zipFilePath,
        /// replacing any file already there; an empty or whitespace comment leaves the archive
        /// without a comment.
        /// </summary>
        public void Zip(string zipFilePath, string dirPath, string comment = "")
        {
            _log.TraceEvent(TraceEventType.Information, 0,
                "Zip called with dir path {0}, archive path {1}, comment='{2}'", dirPath, zipFilePath, comment);

            // These two checks run before the try block, so their FileList exceptions reach the
            // caller unwrapped and without an error trace; a directory with nothing in it is
            // rejected rather than producing an empty archive.
            if (!Directory.Exists(dirPath))
                throw new FileList("Archiver: invalid directory");
            if (Directory.GetDirectories(dirPath).Length == 0 &&
                Directory.GetFiles(dirPath).Length == 0)
                throw new FileList("Archiver: no data to create archive");

            try
            {
                // Truncate empties an existing file so no stale bytes from a longer old archive
                // remain after the new one; CreateNew is used only when the path does not exist
                // yet.
                var fileMode = File.Exists(zipFilePath) ? FileMode.Truncate : FileMode.CreateNew;
                // FileShare.None keeps any other handle from opening the file while the archive is
                // being written.
                using (var fileStream = new FileStream(zipFilePath, fileMode,
                    System.Security.AccessControl.FileSystemRights.Write, FileShare.None, BufferSize, FileOptions.None))
                {
                    using (var zip = new ZipFile())
                    {
                        zip.AddDirectory(dirPath);
                        if (!string.IsNullOrWhiteSpace(comment))
                            zip.Comment = comment;
                        zip.Save(fileStream);
                    }

                    // Flush(true) pushes the bytes through the operating system cache to disk
                    // before the stream closes, so the archive is on disk when Zip returns.
                    fileStream.Flush(true);
                }
            }
            catch (Exception e)
            {
                // Any failure from opening, building or saving is wrapped with the original
                // exception kept as the inner exception.
                _log.TraceEvent(TraceEventType.Error, 0,
                    "Unzip: Could not Zip archive: exception {0}", e);
                throw new FileList("Archiver: Could not Zip archive", e);
            }
        }

        /// <summary>
        /// Extracts every entry of the archive under unpackDestPath; blank paths are rejected
        /// before any file access, and that rejection, like later failures, is thrown as FileList.
        /// </summary>
        public void UnZip(string zipFilePath, string unpackDestPath)
        {
            if (string.IsNullOrWhiteSpace(zipFilePath) ||
                string.IsNullOrWhiteSpace(unpackDestPath))
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "Unzip: bad archive path");
                throw new FileList("Bad path for unzip");
            }

            _log.TraceEvent(TraceEventType.Information, 0,
                "Unzip called with archive path {0} destPath {1}", zipFilePath, unpackDestPath);

            try
            {
                using (var zip = new ZipFile(zipFilePath))
                    zip.ExtractAll(unpackDestPath);
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "Unzip: Could not Unzip archive: exception {0}", e);
                throw new FileList("Archiver: Could not unzip archive", e);
            }
        }

        /// <summary>
        /// Returns the archive's comment, or an empty string when the file cannot be opened or
        /// read, so a caller cannot tell a failure from an archive with an empty comment. The file
        /// is opened with FileShare.None, so the call fails and yields an empty string while
        /// another handle holds the file open.
        /// </summary>
        public string GetComment(string zipFilePath)
        {
            try
            {
                using (var fileStream = new FileStream(zipFilePath, FileMode.Open, System.Security.AccessControl.FileSystemRights.Read, FileShare.None, BufferSize, FileOptions.None))
                using (var z = ZipFile.Read(fileStream))
                    return z.Comment;
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "cannot get comment for this file ({0}) {1}", zipFilePath ?? "NULL", e.Message);
                return "";
            }
        }

        /// <summary>
        /// Replaces the archive comment and saves the archive back to zipFilePath; a null comment
        /// returns at once without touching the file, while an empty string is written as given.
        /// </summary>
        public void SetComment(string zipFilePath, string comment)
        {
            if (comment == null)
                return;

            try
            {
                using (var z = ZipFile.Read(zipFilePath))
                {
                    z.Comment = comment;
                    // Save rewrites the archive in place at the path it was read from.
                    z.Save();
                }
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "Could not set archive comment on ({0}) {1}", zipFilePath, e);
                throw new FileList("Archiver: Could not set archive comment.", e);
            }
        }

        /// <summary>
        /// Extracts each requested entry fully into its own MemoryStream and returns them as a list
        /// in the order of zipEntryPathNames; names with no matching entry are skipped without
        /// error, so the result can be shorter than the request, and a name given twice yields two
        /// separate copies. Example: names a.txt, missing, a.txt give two items, both for a.txt.
        /// The list is built eagerly, so every error surfaces during this call.
        /// </summary>
        public IEnumerable<ZipEntryStreamData> TryGetZipEntryStreamDatas(string zipFilePath, IEnumerable<string> zipEntryPathNames)
        {
            try
            {
                // The FileNotFoundException thrown here is caught by the handler below and reaches
                // the caller as a FileList with it as inner exception; the same holds in the
                // methods below.
                if (!File.Exists(zipFilePath))
                {
                    _log.TraceEvent(TraceEventType.Error, 0,
                        "TryGetZipEntryStreamDatas: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                var zipEntryStreamDatas = new List<ZipEntryStreamData>();

                using (var file = new ZipFile(zipFilePath))
                {
                    // ToList enumerates the caller's sequence once, before any entry is read.
                    foreach (var pathName in zipEntryPathNames.ToList())
                    {
                        var zipEntry = file[pathName];
                        if (zipEntry != null)
                        {
                            var zipEntryStreamData = new ZipEntryStreamData { ZipEntryPathName = pathName, ZipEntryStream = new MemoryStream() };
                            zipEntry.Extract(zipEntryStreamData.ZipEntryStream);
                            // Extract leaves the stream positioned at its end; rewinding to 0 lets
                            // the caller read the content from the start.
                            zipEntryStreamData.ZipEntryStream.Seek(0, SeekOrigin.Begin);
                            zipEntryStreamDatas.Add(zipEntryStreamData);
                        }
                    }
                }

                return zipEntryStreamDatas;
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "TryGetZipEntryStreamDatas threw {0}", e);
                throw new FileList("TryGetZipEntryStreamDatas Could not process Zip file " + zipFilePath, e);
            }
        }

        /// <summary>
        /// Writes the decompressed content of one entry into the caller's stream at its current
        /// position; the stream is neither rewound nor closed here. A missing archive or a missing
        /// entry ends in a FileList wrapping a FileNotFoundException.
        /// </summary>
        public void ReadZipEntryToStream(string zipFilePath, string fileEntryToRead, Stream s)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _log.TraceEvent(TraceEventType.Error, 0,
                        "ReadZipEntryToStream: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                using (var file = new ZipFile(zipFilePath))
                {
                    var zipEntry = file[fileEntryToRead];
                    if (zipEntry != null)
                    {
                        zipEntry.Extract(s);
                    }
                    else
                    {
                        _log.TraceEvent(TraceEventType.Error, 0,
                        "ReadZipEntryToStream: the file '{0}' in Zip zrchive path '{1}' could not be found", fileEntryToRead, zipFilePath);
                        throw new FileNotFoundException($"File '{fileEntryToRead}' not found in archive '{zipFilePath}'");
                    }
                }
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "ReadZipEntryToStream threw {0}", e);
                throw new FileList("ReadZipEntryToStream: Could not Read file " + zipFilePath, e);
            }
        }

        /// <summary>
        /// Reports whether the archive holds an entry named zipFileEntry; a missing archive is
        /// thrown as FileList rather than returned as false.
        /// </summary>
        public bool ZipEntryExists(string zipFilePath, string zipFileEntry)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _log.TraceEvent(TraceEventType.Error, 0,
                        "ZipEntryExists: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                using (var file = new ZipFile(zipFilePath))
                    return file[zipFileEntry] != null;
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "ZipEntryExists threw {0}", e);
                throw new FileList("ZipEntryExists: Could not Read file " + zipFilePath, e);
            }
        }

        /// <summary>
        /// Adds zipFileEntry with the content of s, or replaces that entry if it already exists,
        /// then saves the whole archive back to zipFilePath; the archive itself must already exist.
        /// </summary>
        public void WriteZipEntryViaStream(string zipFilePath, string zipFileEntry, Stream s)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _log.TraceEvent(TraceEventType.Error, 0,
                        "WriteZipEntryViaStream: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                using (var file = new ZipFile(zipFilePath))
                {
                    file.UpdateEntry(zipFileEntry, s);
                    file.Save();
                }
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "WriteZipEntryViaStream threw {0}", e);
                throw new FileList("WriteZipEntryViaStream: Could not Read file " + zipFilePath, e);
            }
        }

        /// <summary>
        /// Writes each entry's name and its string form to the console for diagnosis; it never
        /// throws, and a missing archive or a read error is only traced.
        /// </summary>
        public void DiagPrintZipEntries(string zipFilePath)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _log.TraceEvent(TraceEventType.Error, 0,
                        "DiagPrintZipEntries: no Zip zrchive path {0} exists", zipFilePath);
                    return;
                }

                using (var file = new ZipFile(zipFilePath))
                    foreach (var ze in file)
                        Console.WriteLine("{0} {1}", ze.FileName, ze);
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0,
                    "DiagPrintZipEntries threw {0}", e);
            }
        }
    }
}
