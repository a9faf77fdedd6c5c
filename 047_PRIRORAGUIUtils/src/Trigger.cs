/*
 * Holds one DependencyObject as a trigger's associated object. Attach stores it and then runs the
 * OnAttached hook, and Detach runs OnDetaching and then clears it. Attaching again before
 * detaching throws.
 */
namespace PRIRORA.GUIUtils
{
	using WP = System.Windows.Interactivity;
	using NetworkTypes;
	using System.Windows;

	public class Trigger : DependencyObject, WP.IAttachedObject
	{
		private DependencyObject associatedObject;

		public Trigger () {
		}

		public DependencyObject AssociatedObject
		{
			get { return associatedObject; }
			private set
			{
				associatedObject = value;
			}
		}

		public void Attach(DependencyObject dependencyObject)
		{
			if (AssociatedObject != null)
			{
				throw new System.InvalidOperationException("Can not attach new object without first detaching the old");
			}

			AssociatedObject = dependencyObject;
			OnAttached();
		}

		public void Detach()
		{
			// Runs before the clear so that overrides can still reach AssociatedObject.
			OnDetaching();
			AssociatedObject = null;
		}

		protected virtual void OnAttached()
		{
		}

		protected virtual void OnDetaching()
		{
		}
	}
}
