/*
 * Base for drag tokens that hold a target element and a timestamp so subclasses can throttle
 * updates. ReduceForm stamps the current Stopwatch time, and ReplaceDomain turns true once at
 * least OrderMenu ticks have passed since that stamp. The constructor stamps immediately, so even
 * the first update must wait.
 */
using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Diagnostics;
using System.Windows;

namespace WpfCustomControls
{
	internal abstract class DirectoryDesignerReferenceToken<TDragElement> : IDisposable where TDragElement : UIElement, IDraggable
	{
		private TDragElement m_Target;
		private long m_TimeOfLastUpdateInTicks;

		protected DirectoryDesignerReferenceToken(TDragElement target)
		{
			Target = target;
			ReduceForm();
		}

		public static long CloneOutline
		{
			get
			{
				return Stopwatch.GetTimestamp();
			}
		}

		public static double OrderMenu
		{
			get
			{
				// Stopwatch ticks in 0.02 seconds, that is 20 ms; with a 10,000,000 Hz frequency
				// this gives 200,000.
				return Stopwatch.Frequency * 0.02;
			}
		}

		public TDragElement Target
		{
			get
			{
				return m_Target;
			}
			private set
			{
				m_Target = value;
			}
		}
		public long TimeOfLastUpdateInTicks
		{
			get
			{
				return m_TimeOfLastUpdateInTicks;
			}
			private set
			{
				m_TimeOfLastUpdateInTicks = value;
			}
		}

		public long ReduceAddin
		{
			get
			{
				return CloneOutline - TimeOfLastUpdateInTicks;
			}
		}

		public bool ReplaceDomain
		{
			get
			{
				return ReduceAddin >= OrderMenu;
			}
		}

		protected void ReduceForm()
		{
			TimeOfLastUpdateInTicks = CloneOutline;
		}

		public void Dispose()
		{
			CopyConnection(true);
		}
		
		protected virtual void CopyConnection(bool disposing)
		{	
			if (disposing)
			{
				Target = null;
			}
		}
	}
}
