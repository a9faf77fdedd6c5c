/*
 * Downloads a named file's bytes through the base loader and turns success, error, cancellation or
 * timeout into a DownloadDataCompletedData for the caller's completion callback. Progress is
 * forwarded as a percentage that never decreases. Any exception thrown by a callback, including
 * from a null one, is written to the trace source and not rethrown.
 */
using PRIRORA.Severity;
using PRIRORA.TalbeVik.SoftwareUpdate;
using System;
using System.Diagnostics;
using System.Net;

namespace TalbeVik
{
	internal sealed class FormLayout : OptionsLoader
	{
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("UpdateFileDownloadWorker", SourceLevels.Information);

		private int progressPercentage;

		private readonly DownloadProgressChangedCallback downloadProgressChanged;

		private readonly DownloadDataCompletedCallback downloadDataCompleted;

		private DownloadProgressChangedCallback DownloadProgressChanged
		{
			get
			{
				return downloadProgressChanged;
			}
		}

		private DownloadDataCompletedCallback DownloadDataCompleted
		{
			get
			{
				return downloadDataCompleted;
			}
		}

		public FormLayout(SoftwareUpdateDownloader downloader, string fileName, DownloadProgressChangedCallback downloadProgressChanged, DownloadDataCompletedCallback downloadDataCompleted)
			: base(downloader)
		{
			progressPercentage = 0;
			this.downloadProgressChanged = downloadProgressChanged;
			this.downloadDataCompleted = downloadDataCompleted;
			// Both callbacks are stored before the download starts, since base-class events can
			// arrive as soon as it begins.
			BeginDownloadData(new Uri("https://downloads.updates.example/" + fileName));
		}

		protected override void OnDownloadDataCompleted(DownloadDataCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				// Failures carry an empty byte array rather than null, so consumers can read Data
				// without checking for null.
				RaiseDownloadDataCompleted(false, "Cancelled", Array.Empty<byte>());
			}
			else if (e.Error != null)
			{
				RaiseDownloadDataCompleted(false, e.Error.Message, Array.Empty<byte>());
			}
			else
			{
				RaiseDownloadDataCompleted(true, string.Empty, e.Result);
			}
		}

		private void RaiseDownloadDataCompleted(bool success, string message, byte[] data)
		{
			try
			{
				DownloadDataCompleted(new DownloadDataCompletedData(success, message, data));
			}
			catch (Exception value)
			{
				traceSource.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", value);
			}
		}

		protected override void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
		{
			try
			{
				// The reported value only rises; for example, events of 40 then 35 report 40 both
				// times.
				progressPercentage = Math.Max(progressPercentage, e.ProgressPercentage);
				DownloadProgressChanged(new DownloadProgressChangedData(progressPercentage));
			}
			catch (Exception value)
			{
				traceSource.TraceEvent(TraceEventType.Error, "DownloadProgressChanged invocation failed with {0}", value);
			}
		}

		protected override void OnTimeout()
		{
			try
			{
				// Reports the timeout as a failed completion with a fixed message and no data.
				DownloadDataCompleted(new DownloadDataCompletedData(false, "Timed out waiting for data.", Array.Empty<byte>()));
			}
			catch (Exception value)
			{
				traceSource.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", value);
			}
		}
	}
}
