/*
 * Keeps a freezable list of Trigger objects bound to one shared DependencyObject. Attach rejects
 * null or a second attach, stores the object and attaches every trigger. While the collection is
 * attached, OnChanged attaches triggers added later. Detach clears the object and detaches each
 * trigger.
 */
namespace PRIRORA.GUIUtils
{
	using WP = System.Windows.Interactivity;
	using NetworkTypes;
	using System.Linq ;
	using System.Windows;
	using System;

	public class TriggerCollection : FreezableCollection<Trigger>, WP.IAttachedObject
	{
		private DependencyObject associatedObject;

		public TriggerCollection()
		{
		}

		protected override void OnChanged()
		{
			base.OnChanged();

			if (AssociatedObject != null)
			{
				// Only unattached triggers are picked, since Trigger.Attach throws on one that
				// already has an object.
				foreach (var trigger in this.Where(t => t.AssociatedObject == null))
				{
					trigger.Attach(AssociatedObject);
				}
			}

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
			if (dependencyObject == null)
			{
              throw new ArgumentNullException(nameof(dependencyObject));
			}

			if (AssociatedObject != null)
			{
				throw new System.InvalidOperationException("Can not attach new object without first detaching the old");
			}

			AssociatedObject = dependencyObject;

			foreach (var trigger in this)
			{
				trigger.Attach(AssociatedObject);
			}
		}

		public void Detach()
		{
			AssociatedObject = null;
			foreach (var trigger in this)
			{
				trigger.Detach();
			}
		}
	}
}
