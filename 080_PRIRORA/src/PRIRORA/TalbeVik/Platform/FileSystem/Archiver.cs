/*
 * Wraps the DotNetZip library to build, extract and inspect zip archives on disk. Each method
 * creates or opens its archive by path, does one job and disposes the zip handle before returning,
 * so no archive stays open between calls and no state is shared apart from the trace source.
 * Failures inside the work are logged and rethrown as ZipFileOpException with the original as
 * inner exception. GetComment is an exception: it returns an empty string instead.
 * DiagPrintZipEntries is another: it only logs. ZipEntryStreamData carries one extracted entry as
 * a name plus an in-memory stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using Ionic.Zip;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    /// <summary>
    /// Pairs an entry's path inside the archive with a MemoryStream holding its extracted bytes, as
    /// returned by TryGetZipEntryStreamDatas.
    /// </summary>
    public class ZipEntryStreamData
    {
        public ZipEntryStreamData()
        {
        }
        public string ZipEntryPathName { get; set; }
        public MemoryStream ZipEntryStream { get; set; }
    }

    public class Archiver
    {
        /// <summary>
        /// Buffer size for the FileStreams opened in Zip and GetComment.
        /// </summary>
        private const int WriteBufferSize = 65536; // 64 KB buffer
        private readonly SeverityTraceSource _trace = new SeverityTraceSource(nameof(Archiver));

        public Archiver()
        {

        }

        /// <summary>
        /// Packs the whole contents of dirPath into a new archive at zipFilePath, replacing any
        /// file already there. The two checks before the try throw ZipFileOpException directly,
        /// with no inner exception; anything that fails later is wrapped.
        /// </summary>
        public void Zip(string zipFilePath, string dirPath, string comment = "")
        {
            _trace.TraceEvent(TraceEventType.Information, 0, "Zip called with dir path {0}, archive path {1}, comment='{2}'",
                dirPath, zipFilePath, comment);
            if (!Directory.Exists(dirPath))
            {
                throw new ZipFileOpException("Archiver: invalid directory");
            }
            // A directory with neither files nor subdirectories is rejected, so an archive is
            // never written for empty input.
            if (Directory.GetDirectories(dirPath).Length == 0 &&
                    Directory.GetFiles(dirPath).Length == 0)
            {
                throw new ZipFileOpException("Archiver: no data to create archive");
            }
            try
            {
                // Truncate empties an existing file before writing, so a shorter new archive
                // leaves no stale bytes from the old one; Create makes a new file.
                var archiveMode = File.Exists(zipFilePath) ? FileMode.Truncate : FileMode.Create;

                using var fs = new FileStream(zipFilePath, archiveMode, FileSystemRights.Write, 
                                              FileShare.None, WriteBufferSize, FileOptions.None);
                using var archive = new ZipFile();
                archive.AddDirectory(dirPath);
                // A null, empty or whitespace comment leaves the archive without one.
                if (!string.IsNullOrWhiteSpace(comment))
                {
                    archive.Comment = comment;
                }
                archive.Save(fs);
                // Flush(true) pushes the buffered bytes through to the disk before the stream is
                // disposed.
                fs.Flush(true);
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "Unzip: Could not Zip archive: exception {0}", e);
                throw new ZipFileOpException($"Archiver: Could not Zip archive", e);
            }
        }

        /// <summary>
        /// Extracts every entry of the archive into unpackDestPath. Blank or null paths are
        /// rejected before any file is touched.
        /// </summary>
        public void UnZip(string zipFilePath, string unpackDestPath)
        {
            if (string.IsNullOrWhiteSpace(zipFilePath) ||
                string.IsNullOrWhiteSpace(unpackDestPath))
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "Unzip: bad archive path");
                throw new ZipFileOpException("Bad path for unzip");
            }
            _trace.TraceEvent(TraceEventType.Information, 0, "Unzip called with archive path {0} destPath {1}", zipFilePath, unpackDestPath);
            try
            {
                using ZipFile zip = new ZipFile(zipFilePath);
                zip.ExtractAll(unpackDestPath);
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "Unzip: Could not Unzip archive: exception {0}", e);
                throw new ZipFileOpException($"Archiver: Could not unzip archive", e);
            }
        }

        /// <summary>
        /// Returns the archive comment, or an empty string if the file cannot be opened or read.
        /// Because the error is only traced, an empty result may also mean the read failed.
        /// FileShare.None makes the open fail while another handle has the file open.
        /// </summary>
        public string GetComment(string zipFilePath)
        {
            try
            {
                using var fs = new FileStream(zipFilePath, FileMode.Open, FileSystemRights.Read,
                                              FileShare.None, WriteBufferSize, FileOptions.None);
                using var zip = ZipFile.Read(fs);
                return zip.Comment;
            }
            catch(Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "cannot get comment for this file ({0}) {1}", zipFilePath ?? "NULL", e.Message);
                return "";
            }
        }

        public void SetComment(string zipFilePath, string comment)
        {
            // A null comment is ignored without touching the file, while an empty string is
            // written and replaces the existing comment.
            if (comment == null)
                return;

            try
            {
                using var zip = ZipFile.Read(zipFilePath);
                zip.Comment = comment;
                // Writes the archive back to zipFilePath, now carrying the new comment.
                zip.Save(zipFilePath);
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "Could not set archive comment on ({0}) {1}", zipFilePath, e);
                throw new ZipFileOpException($"Archiver: Could not set archive comment.", e);
            }
        }

        // If the given list of zip entry files does not exist in the archive,
        // then the returned archive data stream list will thus not contain an entry for that item.
        public IEnumerable<ZipEntryStreamData> TryGetZipEntryStreamDatas(string zipFilePath, IEnumerable<string> zipEntryPathNames)
        {
            // Names are looked up in the order given, so results follow that order, and a name
            // listed twice yields two separate streams. A missing archive raises
            // FileNotFoundException inside the try, so callers receive it wrapped in
            // ZipFileOpException.
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "TryGetZipEntryStreamDatas: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }
                var results = new List<ZipEntryStreamData>();
                using ZipFile zip = new ZipFile(zipFilePath);
                foreach (string zipEntryPathName in zipEntryPathNames)
                {
                    ZipEntry? entry = zip[zipEntryPathName];
                    if (entry is not null)
                    {
                        var entryStreamData = new ZipEntryStreamData
                        {
                            ZipEntryPathName = zipEntryPathName,
                            ZipEntryStream = new MemoryStream()
                        };
                        // The whole entry is decompressed into memory. The stream is then rewound
                        // so the caller reads from its first byte. Disposing the returned streams
                        // is left to the caller.
                        entry.Extract(entryStreamData.ZipEntryStream);
                        entryStreamData.ZipEntryStream.Seek(0, SeekOrigin.Begin);
                        results.Add(entryStreamData);
                    }
                }
                return results;
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "TryGetZipEntryStreamDatas threw {0}", e);
                throw new ZipFileOpException($"TryGetZipEntryStreamDatas Could not process Zip file {zipFilePath}", e);
            }
        }

        /// <summary>
        /// Writes the decompressed bytes of one entry into s at its current position and leaves s
        /// where writing ended. Both a missing archive and a missing entry end up as
        /// ZipFileOpException wrapping a FileNotFoundException.
        /// </summary>
        public void ReadZipEntryToStream(string zipFilePath, string fileEntryToRead, Stream s)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "ReadZipEntryToStream: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }
                using ZipFile zip = new ZipFile(zipFilePath);
                ZipEntry? entry = zip[fileEntryToRead];
                if (entry is not null)
                {
                    entry.Extract(s);
                }
                else
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "ReadZipEntryToStream: the file '{0}' in Zip zrchive path '{1}' could not be found", fileEntryToRead, zipFilePath);
                    throw new FileNotFoundException(
                        string.Format("File '{0}' not found in archive '{1}'", fileEntryToRead, zipFilePath));
                }
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "ReadZipEntryToStream threw {0}", e);
                throw new ZipFileOpException($"ReadZipEntryToStream: Could not Read file {zipFilePath}", e);
            }
        }
        /// <summary>
        /// A missing archive is an error here, not a false result: it surfaces as
        /// ZipFileOpException.
        /// </summary>
        public bool ZipEntryExists(string zipFilePath, string zipFileEntry)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "ZipEntryExists: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }
                using ZipFile zip = new ZipFile(zipFilePath);
                var entry = zip[zipFileEntry];
                return entry is not null;
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "ZipEntryExists threw {0}", e);
                throw new ZipFileOpException($"ZipEntryExists: Could not Read file {zipFilePath}", e);
            }
        }
        /// <summary>
        /// Adds the entry, or replaces it if the name already exists, with the data in s, then
        /// saves the archive back to its own path. s is read during Save, so it must stay open and
        /// readable until this method returns.
        /// </summary>
        public void WriteZipEntryViaStream(string zipFilePath, string zipFileEntry, Stream s)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "WriteZipEntryViaStream: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                using ZipFile zip = new ZipFile(zipFilePath);
                zip.UpdateEntry(zipFileEntry, s);
                zip.Save();
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "WriteZipEntryViaStream threw {0}", e);
                throw new ZipFileOpException($"WriteZipEntryViaStream: Could not Read file {zipFilePath}", e);
            }

        }
        /// <summary>
        /// Debug helper that prints each entry's file name and description to the console. A
        /// missing archive or any error is only traced, never thrown.
        /// </summary>
        public void DiagPrintZipEntries(string zipFilePath)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "DiagPrintZipEntries: no Zip zrchive path {0} exists", zipFilePath);
                    return;
                }
                using ZipFile zip = new ZipFile(zipFilePath);
                foreach (var e in zip)
                {
                    Console.WriteLine("{0} {1}", e.FileName, e);
                }
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "DiagPrintZipEntries threw {0}", e);
            }
        }
    }
}
