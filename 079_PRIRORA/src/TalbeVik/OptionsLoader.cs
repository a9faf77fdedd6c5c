/*
 * Base for a single WebClient request guarded by a 10-second inactivity timer. Starting a request,
 * the WebClient events, the timer callback and Dispose all lock syncRoot and do nothing once
 * disposed. Each event runs the matching virtual hook for subclasses. Completion or timeout then
 * passes this loader to the downloader through GenerateAspect.
 */
using PRIRORA.TalbeVik.SoftwareUpdate;
using System;
using System.Net;
using System.Threading;

namespace TalbeVik
{
	internal abstract class OptionsLoader : IDisposable
	{
		private const int TimeoutMilliseconds = 10000;

		private readonly SoftwareUpdateDownloader downloader;

		private Timer timeoutTimer;

		private WebClient webClient;

		private bool disposed;

		private readonly object syncRoot = new object();

		private SoftwareUpdateDownloader SoftwareUpdateDownloader
		{
			get
			{
				return downloader;
			}
		}

		protected OptionsLoader(SoftwareUpdateDownloader downloader)
		{
			this.downloader = downloader;
			// The timer is created unarmed and only starts counting once Change is called with a
			// due time.
			timeoutTimer = new Timer(new TimerCallback(TimeoutTimer_Elapsed));
			webClient = new WebClient();
			webClient.DownloadStringCompleted += WebClient_DownloadStringCompleted;
			webClient.DownloadDataCompleted += WebClient_DownloadDataCompleted;
			webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only an explicit Dispose releases the resources, and the disposed flag makes later
			// calls do nothing.
			if (!disposing || disposed)
			{
				return;
			}
			lock (syncRoot)
			{
				timeoutTimer.Dispose();
				timeoutTimer = null;
				webClient.Dispose();
				webClient = null;
				disposed = true;
			}
		}

		protected void BeginDownloadString(Uri address)
		{
			lock (syncRoot)
			{
				if (!disposed)
				{
					// The due time is 10000 ms with a period of -1, so the timer fires at most
					// once per arming.
					timeoutTimer.Change(TimeoutMilliseconds, -1);
					webClient.DownloadStringAsync(address);
				}
			}
		}

		protected void BeginDownloadData(Uri address)
		{
			lock (syncRoot)
			{
				if (!disposed)
				{
					timeoutTimer.Change(TimeoutMilliseconds, -1);
					webClient.DownloadDataAsync(address);
				}
			}
		}

		protected virtual void OnDownloadStringCompleted(DownloadStringCompletedEventArgs e)
		{
		}

		protected virtual void OnDownloadDataCompleted(DownloadDataCompletedEventArgs e)
		{
		}

		protected virtual void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
		{
		}

		protected virtual void OnTimeout()
		{
		}

		private void WebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			lock (syncRoot)
			{
				if (!disposed)
				{
					// The timer is stopped before the hook runs, so a finished request is not also
					// reported as a timeout by a later tick.
					timeoutTimer.Change(-1, -1);
					OnDownloadStringCompleted(e);
					SoftwareUpdateDownloader.GenerateAspect(this);
				}
			}
		}

		private void WebClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
		{
			lock (syncRoot)
			{
				if (!disposed)
				{
					timeoutTimer.Change(-1, -1);
					OnDownloadDataCompleted(e);
					SoftwareUpdateDownloader.GenerateAspect(this);
				}
			}
		}

		private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			lock (syncRoot)
			{
				if (!disposed)
				{
					// Every progress event re-arms the timer, so the 10 seconds count from the
					// last activity, not from the start of the download.
					timeoutTimer.Change(TimeoutMilliseconds, -1);
					OnDownloadProgressChanged(e);
				}
			}
		}

		private void TimeoutTimer_Elapsed(object state)
		{
			lock (syncRoot)
			{
				if (!disposed)
				{
					// The request is cancelled first, then the subclass reports the timeout and
					// the downloader is notified, all under the lock.
					webClient.CancelAsync();
					OnTimeout();
					SoftwareUpdateDownloader.GenerateAspect(this);
				}
			}
		}
	}
}
