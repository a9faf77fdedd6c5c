/*
 * A content control with a selected state whose changes can be vetoed. TrySelect and TryDeselect
 * first raise a tunnelling PreviewIsSelectedChanged event, and if any handler marks it handled the
 * change is dropped. Every committed change of IsSelected, by any route, raises the bubbling
 * IsSelectedChanged event. Unloading attempts a deselect.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
	public class SelectionContentControl : ContentControl
	{
	    public SelectionContentControl()
		{
			Unloaded += OnUnloaded;
		}

	    public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(SelectionContentControl), new PropertyMetadata(false, OnIsSelectedChanged));

		public static readonly RoutedEvent PreviewIsSelectedChangedEvent = EventManager.RegisterRoutedEvent(
			"PreviewIsSelectedChanged", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(SelectionContentControl));

		public static readonly RoutedEvent IsSelectedChangedEvent = EventManager.RegisterRoutedEvent(
			"IsSelectedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SelectionContentControl));

		private static void OnIsSelectedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			((SelectionContentControl)obj).IsSelectedPropertyChanged();
		}

		/// <summary>
		/// Runs for every effective change, including direct assignments to IsSelected that skip
		/// the preview veto.
		/// </summary>
		protected virtual void IsSelectedPropertyChanged()
		{
			raiseIsSelectedChanged();
		}

		public bool IsSelected
		{
			get => (bool)GetValue(IsSelectedProperty);
			set => SetValue(IsSelectedProperty, value);
		}

		public event RoutedEventHandler PreviewIsSelectedChanged
		{
			add => AddHandler(PreviewIsSelectedChangedEvent, value);
			remove => RemoveHandler(PreviewIsSelectedChangedEvent, value);
		}

		protected RoutedEventArgs RaisePreviewIsSelectedChangedEvent()
		{
			var args = new RoutedEventArgs(PreviewIsSelectedChangedEvent);
			RaiseEvent(args);
			return args;
		}

		public event RoutedEventHandler IsSelectedChanged
		{
			add => AddHandler(IsSelectedChangedEvent, value);
			remove => RemoveHandler(IsSelectedChangedEvent, value);
		}

		private void raiseIsSelectedChanged()
		{
			RaiseEvent(new RoutedEventArgs(IsSelectedChangedEvent));
		}

		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			TryDeselect();
		}

		protected bool TrySelect()
		{
			return trySelectionChange(true);
		}

		protected bool TryDeselect()
		{
			return trySelectionChange(false);
		}

		/// <summary>
		/// Returns false when the control is already in the requested state or a preview handler
		/// vetoed the change. Returns true once IsSelected is written. For example, TrySelect on an
		/// unselected control, with no handler marking the preview handled, sets IsSelected to true
		/// and returns true.
		/// </summary>
		private bool trySelectionChange(bool newSelected)
		{
			if (IsSelected == newSelected)
			{
				return false;
			}

			if (RaisePreviewIsSelectedChangedEvent().Handled)
			{
				return false;
			}

			IsSelected = newSelected;
			return true;
		}
	}
}
