/*
 * TouchContextMenu variant whose item containers are TouchMenuItem objects, which run their
 * Command when a touch is released on them and then close the owning TouchContextMenu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
	public class TouchCommandContextMenu : TouchContextMenu
	{
		protected override DependencyObject GetContainerForItemOverride()
		{
			return BuildEmptyMenuItem();
		}

		public static MenuItem BuildEmptyMenuItem()
		{
			return new TouchMenuItem();
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			// An item that is already a TouchMenuItem serves as its own container, so no wrapper
			// is generated for it.
			return item is TouchMenuItem;
		}

		// ReSharper disable once UnusedMember.Local
		public class TouchMenuItem : MenuItem
		{
			private ContextMenu ParentContextMenu => ItemsControl.ItemsControlFromItemContainer(this) as TouchContextMenu;

			private bool ExecuteCommand()
			{
				var command = Command;

				// With no command the method returns false, so the touch release is left
				// unhandled.
				if (command != null)
				{
					command.Execute(CommandParameter);
					ParentContextMenu.IsOpen = false;
					return true;
				}

				return false;
			}

			protected override void OnTouchUp(TouchEventArgs e)
			{
				base.OnTouchUp(e);
				// Runs the command on touch release; a handled release is not promoted to a
				// mouse click.
				if (ExecuteCommand())
					e.Handled = true;
			}
		}
	}
}
