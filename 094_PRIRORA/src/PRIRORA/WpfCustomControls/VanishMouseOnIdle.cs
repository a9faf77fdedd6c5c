/*
 * Hides the mouse cursor over a window once the mouse has been still for over ten seconds, and
 * shows it again on the next move. A one-second dispatcher timer runs while the pointer is inside
 * a visible window and compares the current tick count with the stamp of the last move. Nothing is
 * wired unless ProcessUtil.IsOnAConsole holds, and Dispose then has nothing to undo.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.WpfCustomControls
{
	public class VanishMouseOnIdle : IDisposable
	{
		private const int IDLE_TIME_MS = 1000;
		private const int VANISH_TIME_MS = 1000 * 10;

		private static readonly SeverityTraceSource TRACE = new SeverityTraceSource("VanishMouseOnIdle", SourceLevels.Warning);

		/// <summary>
		/// Holds Environment.TickCount from the last MouseEvent and stays 0 until the first move.
		/// </summary>
		private int mLastMoveStamp;
		private readonly Window mWindow;
		private readonly DispatcherTimer mTimer;
		/// <summary>
		/// OverrideCursor on the primary device applies to the whole application, so each path that
		/// stops watching clears a None override.
		/// </summary>
		private readonly MouseDevice mMice = Mouse.PrimaryDevice;

		private bool disposed;


		public VanishMouseOnIdle(Window window)
		{
			if (ProcessUtil.IsOnAConsole)
			{
				mTimer = new DispatcherTimer();
				mTimer.Tick += Idle;
				mTimer.Interval = TimeSpan.FromMilliseconds(IDLE_TIME_MS);
				mWindow = window;
				mWindow.MouseMove += MoveDetector;
				mWindow.MouseEnter += StartIdle;
				mWindow.MouseLeave += StopIdle;
				mWindow.IsVisibleChanged += OnVisibilityChanged;
			}
		}


		private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (mWindow.IsVisible)
			{
				if (mWindow.IsMouseOver) mTimer.Start();
			}
			else
			{
				mTimer.Stop();
				if (mMice.OverrideCursor == Cursors.None) mMice.OverrideCursor = null;
			}
		}


		private void Idle(object sender, EventArgs e)
		{
			// Example: a move at tick 5000 and a timer tick at 15500 give a gap of 10500, which is
			// over 10000, so the cursor hides. At 15000 the gap is exactly 10000, so the cursor
			// stays.
			if (mMice.OverrideCursor != Cursors.None &&
				Environment.TickCount - mLastMoveStamp > VANISH_TIME_MS)
			{
				mMice.OverrideCursor = Cursors.None;
				TRACE.TraceEvent(TraceEventType.Information, 0,
					$"Mouse cursor vanished for \"{mWindow.GetType()}:{mWindow.Title}\" as idle time has passed");
			}
		}


		private void StartIdle(object sender, MouseEventArgs e)
		{
			mTimer.Start();
		}


		private void StopIdle(object sender, MouseEventArgs e)
		{
			mTimer.Stop();
		}


		private void MoveDetector(object sender, MouseEventArgs e)
		{
			// Only the None override that this class sets is cleared, so other override cursors
			// are left alone.
			if (mMice.OverrideCursor == Cursors.None)
			{
				mMice.OverrideCursor = null;
				TRACE.TraceEvent(TraceEventType.Information, 0,
					$"Mouse cursor restored for \"{mWindow.GetType()}:{mWindow.Title}\" as mouse move detected");
			}

			mLastMoveStamp = Environment.TickCount;
		}


		protected virtual void Dispose(bool canDisposeManagedObjects)
		{
			// Cleanup runs once and only for managed disposal, but disposed is set even when the
			// method is called with false.
			if (!disposed && canDisposeManagedObjects)
			{
				if (mTimer != null)
				{
					mTimer.Stop();
					mTimer.Tick -= Idle;
					if (mMice.OverrideCursor == Cursors.None) mMice.OverrideCursor = null;
				}

				if (mWindow != null)
				{
					mWindow.MouseMove -= MoveDetector;
					mWindow.MouseEnter -= StartIdle;
					mWindow.MouseLeave -= StopIdle;
				}
			}

			disposed = true;
		}


		public void Dispose()
		{
			Dispose(true);
		}
	}
}
