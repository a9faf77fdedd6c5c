using System;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
	/// <summary>
	/// Lets visuals built on another thread compose into a HostVisual owned by the UI thread;
	/// create it on the rendering thread.
	/// </summary>
	public class VisualTargetPresentationSource : PresentationSource, IDisposable
	{
		private bool disposed = false;

		private readonly VisualTarget mVisualTarget;
		public VisualTargetPresentationSource(HostVisual hostVisual)
		{
			mVisualTarget = new VisualTarget(hostVisual);
		}


		public override Visual RootVisual
		{
			get { return mVisualTarget.RootVisual; }
			set { AssignVisual(value); }
		}


		public Size DesiredSize { get; private set; }


		private void AssignVisual(Visual value)
		{
			var oldRoot = mVisualTarget.RootVisual;
			// Set the root visual of the VisualTarget.  This visual will
			// now be used to visually compose the scene
			mVisualTarget.RootVisual = value;

			// Notifies the base class so input and layout see the new root.
			RootChanged(oldRoot, value);

			var element = value as UIElement;
			if (element != null)
			{
				// Measured with unlimited space so the root takes its natural size, which the
				// hosting wrapper then reports.
				element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				element.Arrange(new Rect(element.DesiredSize));
				DesiredSize = element.DesiredSize;
			}
			else
			{
				// Non-UIElement roots have no layout, so they report zero size.
				DesiredSize = new Size(0, 0);
			}
		}


		public override bool IsDisposed
		{
			get { return disposed; }
		}


		protected override CompositionTarget GetCompositionTargetCore()
		{
			return mVisualTarget;
		}


		#region IDisposable Members

		/// <summary>
		/// Calls the virtual <see cref="Dispose(bool)"/> for this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}


		/// <summary>
		/// In derived classes, overrides <see cref="Dispose(bool)"/> in 
		/// order to execute custom disposal and cleanup behaviors.
		/// </summary>
		/// <param name="canDisposeOfManagedResources">
		/// If <c>true</c> (default), will free custom managed resources in
		/// addition to unmanaged (the default base implementation only
		/// cleans up un managed resources).
		/// </param>
		protected virtual void Dispose(bool canDisposeOfManagedResources)
		{
			if (!disposed)
			{
				if (canDisposeOfManagedResources)
				{
					// Disposing the target detaches it from the HostVisual.
					if (mVisualTarget != null) mVisualTarget.Dispose();
				}

				disposed = true;
			}
		}


		#endregion
	}
}
