using System;
using System.Collections;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace PRIRORA.WpfCustomControls
{
	public class VisualWrapper : VisualWrapper<Visual>
	{
		public VisualWrapper()
		{
		}
	}

	/// <summary>
	/// Hosts one visual and sizes itself from a registered presentation source rendered elsewhere.
	/// </summary>
	[ContentProperty("Child")]
	public class VisualWrapper<T> : FrameworkElement where T: Visual
	{
		private T mChild;
		private bool mDontDisposePresentationSource;
		private VisualTargetPresentationSource mPresentationSource;

		protected VisualWrapper()
		{
			Unloaded += OnUnloaded;
		}

		public bool DontDisposePresentationSource
		{
			get => mDontDisposePresentationSource;
			set => mDontDisposePresentationSource = value;
		}

		private VisualTargetPresentationSource RegisteredPresentationSource
		{
			get => mPresentationSource;
			set => mPresentationSource = value;
		}

		public T Child
		{
			get { return mChild; }
			set
			{
				// The old child must be removed before the field changes, or it stays parented and
				// cannot be added elsewhere.
				if (mChild != null)
				{
					RemoveVisualChild(mChild);
				}

				mChild = value;

				if (mChild != null)
				{
					AddVisualChild(mChild);
				}
			}
		}

		protected override int VisualChildrenCount
		{
			get
			{
				if (mChild == null)
				{
					return 0;
				}

				return 1;
			}
		}

		/// <summary>
		/// Allow the saving and storing of the presentation source
		/// </summary>
		/// <remarks>
		/// Only supports a single PresentationSource; registering another while one
		/// is still held throws an <see cref="InvalidOperationException"/>
		/// </remarks>
		public void SetPresentationSource(VisualTargetPresentationSource source)
		{
			// Only one source is held at a time; DisposePresentationSource clears it so another may be
			// registered.
			if (RegisteredPresentationSource == null)
			{
				RegisteredPresentationSource = source;
			}
			else
			{
				throw new InvalidOperationException("Previous PresentationSource not properly disposed!");
			}
		}

		protected override Visual GetVisualChild(int index)
		{
			if (mChild != null && index == 0)
			{
				return mChild;
			}

			throw new ArgumentOutOfRangeException("index");
		}

		protected override IEnumerator LogicalChildren
		{
			get
			{
				if (mChild != null)
				{
					yield return mChild;
				}
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			// The source's size is fixed when its root is set, so remeasuring only picks up a new
			// root after InvokeDelayedRun.
			if (RegisteredPresentationSource != null)
				return RegisteredPresentationSource.DesiredSize;

			return base.MeasureOverride(availableSize);
		}

		internal void InvokeDelayedRun()
		{
			// Deferred to Loaded priority so the call can come from any thread and coalesces with
			// layout.
			Dispatcher.BeginInvoke(new Action(InvalidateMeasure), DispatcherPriority.Loaded);
		}

		#region PresentationSource

		void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			if (mDontDisposePresentationSource)
				return;

			// Disposal must run on the source's own dispatcher, which owns the VisualTarget.
			if (RegisteredPresentationSource != null)
				RegisteredPresentationSource.Dispatcher.BeginInvoke(
					new Action(DisposePresentationSource));
		}

		/// <summary>
		/// Runs later on the source's thread, so the source is not disposed yet when Unloaded
		/// returns.
		/// </summary>
		void DisposePresentationSource()
		{
			RegisteredPresentationSource?.Dispose();
			RegisteredPresentationSource = null;
		}

		#endregion
	}
}
