/*
 * Opens the control's ContextMenu when the left mouse button or a touch is released, and marks the
 * event handled only when a menu exists; touch releases are ignored unless
 * ProcessUtil.ShouldHandleTouchEvents is true.
 */
namespace PRIRORA.WpfCustomControls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using UtilsLib;

	public class TouchContextContentControl : ContentControl
	{
		static TouchContextContentControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchContextContentControl), new FrameworkPropertyMetadata(typeof(TouchContextContentControl)));
		}

		public TouchContextContentControl()
		{
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			if (TryOpenContextMenu())
			{
				e.Handled = true;
			}
		}

		protected override void OnTouchUp(TouchEventArgs e)
		{
			base.OnTouchUp(e);
			if (!ProcessUtil.ShouldHandleTouchEvents)
			{
				return;
			}

			if (TryOpenContextMenu())
			{
				e.Handled = true;
			}
		}

		public bool TryOpenContextMenu()
		{
			var menu = this.ContextMenu;
			if (menu == null)
			{
				return false;
			}

			// The placement target is set before opening so the menu is positioned relative to
			// this control.
			menu.PlacementTarget = this;
			menu.IsOpen = true;

			return true;
		}
	}
}
