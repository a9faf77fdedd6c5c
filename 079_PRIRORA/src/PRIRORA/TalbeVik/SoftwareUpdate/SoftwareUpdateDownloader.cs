/*
 * Defines immutable result types for update checks and downloads, and a process-wide
 * SoftwareUpdateDownloader that tracks outstanding download objects. Each request method builds a
 * download, hands it the downloader and the caller's callbacks, and stores it in a list guarded by
 * a lock on that list. An entry leaves the list only when DownloadCompleted is called with it,
 * which also disposes it, or when Dispose disposes and drops all of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using TalbeVik;

namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    /// <summary>
    /// Values are stored exactly as passed, nulls included; nothing here checks them.
    /// </summary>
    public class SoftwareData
	{
        private readonly string _os;
        private readonly string _product;
        private readonly string _version;

        public SoftwareData(string os, string product, string version)
		{
		    _os = os;
		    _product = product;
		    _version = version;
		}

        public string OS => _os;

        public string Product => _product;

        public string Version => _version;
    }

    public class UpdateCheckCompletedData
	{
        private readonly HttpStatusCode _httpStatusCode;
        private readonly string _errorString;
        private readonly string _updateFileName;

        public UpdateCheckCompletedData(HttpStatusCode httpStatusCode, string errorString, string updateFileName)
		{
		    _httpStatusCode = httpStatusCode;
		    _errorString = errorString;
		    _updateFileName = updateFileName;
		}

        public HttpStatusCode HttpStatusCode => _httpStatusCode;

        public string ErrorString => _errorString;

        public string UpdateFileName => _updateFileName;
    }

    public class DownloadProgressChangedData
	{
        private readonly int _progressPercentage;

        public DownloadProgressChangedData(int progressPercentage)
		{
		    _progressPercentage = progressPercentage;
		}

        public int ProgressPercentage => _progressPercentage;
    }

    public class DownloadDataCompletedData
	{
        private readonly bool _succeeded;
        private readonly string _errorString;
        private readonly byte[] _data;

        public DownloadDataCompletedData(bool succeeded, string errorString, byte[] data)
		{
		    _succeeded = succeeded;
		    _errorString = errorString;
		    _data = data;
		}

        public bool Succeeded => _succeeded;

        public string ErrorString => _errorString;

        /// <summary>
        /// Each read returns a fresh read-only wrapper over the stored array, so callers cannot
        /// write bytes back through this property.
        /// </summary>
        public ReadOnlyCollection<byte> Data => Array.AsReadOnly(_data);
    }

    public sealed class SoftwareUpdateDownloader : IDisposable
	{
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance on first access to
        /// Instance, and builds it only once even if several threads race.
        /// </summary>
        private static readonly Lazy<SoftwareUpdateDownloader> SoftwareUpdateDownloaderLazy = new Lazy<SoftwareUpdateDownloader>(() => new SoftwareUpdateDownloader());
        public static SoftwareUpdateDownloader Instance => SoftwareUpdateDownloaderLazy.Value;

        /// <summary>
        /// The list keeps each download referenced until DownloadCompleted or Dispose removes it.
        /// </summary>
        private readonly List<DownloadBase> _downloads = new List<DownloadBase>();

        /// <summary>
        /// Returns as soon as the download is stored; nothing here invokes the callback, which is
        /// passed on to the TextFileDownload.
        /// </summary>
        public void CheckForUpdateFileAsync(SoftwareData softwareData, UpdateCheckCompletedCallback updateCheckCompleted)
		{
            lock (_downloads)
            {
                _downloads.Add(new TextFileDownload(this, softwareData, updateCheckCompleted));
            }
        }

        public void DownloadUpdateFileAsync(string fileName,
            DownloadProgressChangedCallback downloadProgressChanged,
            DownloadDataCompletedCallback downloadDataCompleted)
        {
            lock (_downloads)
            {
                _downloads.Add(new FileDownload(this, fileName, downloadProgressChanged, downloadDataCompleted));
            }
        }

        public void Dispose()
        {
            lock (_downloads)
            {
                foreach (var d in _downloads)
                {
                    d.Dispose();
                }
                _downloads.Clear();
            }
        }

        /// <summary>
        /// Removal and disposal happen under the same lock that Dispose takes, so the two cannot
        /// act on the list at the same time.
        /// </summary>
        internal void DownloadCompleted(DownloadBase downloadBase)
        {
            lock (_downloads)
            {
                _downloads.Remove(downloadBase);
                downloadBase.Dispose();
            }
        }
    }
}
