/*
 * Shared base for the drag helpers: it keeps the dragged target and a Stopwatch timestamp, and
 * reports the update interval as elapsed only once 20 ms have passed since the last
 * UpdateTimestamp call, throttling drag updates to about 50 per second.
 */
namespace WpfCustomControls
{
	using System;
	using System.Diagnostics;
	using System.Windows;

	using PRIRORA.WpfCustomControls.Modification;

	internal abstract class DragHelperBase<T> : IDisposable where T : UIElement, IDraggable
	{
		protected DragHelperBase(T target)
		{
			this.Target = target;
			// Stamping here means the first drag update is also held back until 20 ms after
			// creation.
			this.UpdateTimestamp();
		}

		public static long CurrentTimestamp
		{
			get { return Stopwatch.GetTimestamp(); }
		}

		/// <summary>
		/// With a Stopwatch.Frequency of 10,000,000 ticks per second, this is 200,000 ticks.
		/// </summary>
		public static double MinimumUpdateIntervalInTicks
		{
			get { return Stopwatch.Frequency * 0.02; } // 20ms -> 50Hz
		}

		public T Target { get; private set; }

		public long TimeOfLastUpdateInTicks
		{
			get; private set;
		}

		public long TicksSinceLastUpdate
		{
			get { return CurrentTimestamp - this.TimeOfLastUpdateInTicks; }
		}

		public bool IsUpdateIntervalElapsed
		{
			get { return TicksSinceLastUpdate >= MinimumUpdateIntervalInTicks; }
		}

		protected void UpdateTimestamp()
		{
			this.TimeOfLastUpdateInTicks = CurrentTimestamp;
		}

		~DragHelperBase()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Target = default(T);
			}
		}
	}
}
