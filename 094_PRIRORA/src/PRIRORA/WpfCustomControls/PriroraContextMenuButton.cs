using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.WpfCustomControls
{
	/// <summary>
	/// Base class for buttons with context menus of options,
	/// which check themselves automatically.
	/// </summary>
	public abstract class PriroraContextMenuButton : PriroraButton
	{
		/// <summary>
		/// Click toggles Checked, and Checked opens or closes the menu. Every input path therefore
		/// goes through the same state.
		/// </summary>
		protected PriroraContextMenuButton()
		{
			DataContextChanged += OnDataContextChanged;
			Click += OnClick;
		}

		/// <summary>
		/// ContextMenu must be set before Checked changes, or this throws.
		/// </summary>
		protected override void OnCheckedChanged(DependencyPropertyChangedEventArgs args)
		{
			base.OnCheckedChanged(args);

			// The menu is open while the button is checked, and closed otherwise.
			if (Checked)
			{
				ContextMenu.PlacementTarget = this;
				ContextMenu.IsOpen = true;
			}
			else
			{
				ContextMenu.IsOpen = false;
			}
		}

		protected abstract void SelectValueFromMenuItem(MenuItem menuItem);

		/// <summary>
		/// When wired to the menu's Closed event, this runs on every close, including the ones
		/// below, so Checked is false after a selection.
		/// </summary>
		protected void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
		{
			// User has cancelled the menu (and possibly picked something, if the user picked the menu by mouse, we'll have already processed it)
			Checked = false;
		}

		protected void ContextMenuItem_OnClick(object sender, RoutedEventArgs e)
		{
			// User has chosen an item from the menu: parse it.
			SelectValueFromMenuItem(sender as MenuItem);
			// Closing the menu leads, through the Closed handler, to Checked being cleared.
			ContextMenu.IsOpen = false;
		}
		/// <summary>
		/// The touch path selects on release directly, without waiting for a Click.
		/// </summary>
		protected void ContextMenuItem_OnTouchUp(object sender, TouchEventArgs e)
		{
			// User has chosen an item from the menu: parse it.
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;
			SelectValueFromMenuItem(sender as MenuItem);
			ContextMenu.IsOpen = false;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			// The menu isn't part of the visual tree: for binding to work, bind the DataContext explicitly.
			SyncContextMenuDataContext();
		}
		/// <summary>
		/// Copies DataContext only at the moment it changes. A menu assigned afterwards does not
		/// get it here.
		/// </summary>
		private void SyncContextMenuDataContext()
		{
			if (ContextMenu != null)
				ContextMenu.DataContext = DataContext;
		}

		// This really enforces that, if a user uses the keyboard to select the button, it'll still toggle its value.
		private void OnClick(object sender, RoutedEventArgs routedEventArgs)
		{
			ToggleChecked();
		}
		private void ToggleChecked()
		{
			// Keyboard, mouse and touch all end up here through the Click event; the menu is shown/hidden in OnCheckedChanged.
			Checked = !Checked;
		}
	}
}
