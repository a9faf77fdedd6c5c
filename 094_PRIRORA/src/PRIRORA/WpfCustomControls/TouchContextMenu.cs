/*
 * Context menu that closes itself, along with any submenus registered through AddSubMenu, when
 * input lands outside its placement target, when an application window moves or is deactivated,
 * when the placement target's visibility changes, or when the main window, if it is an
 * AppMenuWindow, raises ParentAppSelectedForViewStateChanged. OnOpened subscribes these handlers
 * and OnClosed removes them, each over the windows open at that moment. Item containers are
 * TouchScrollableMenuItem objects, and key presses that KeyPressedChecker rejects are swallowed
 * before ContextMenu's key handling sees them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Linq;
using PRIRORA.NetworkTypes;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using PRIRORA.GUIUtils.HelperClasses;

// ReSharper disable once CheckNamespace
namespace PRIRORA.WpfCustomControls
{
	public class TouchContextMenu : ContextMenu
	{
		/// <summary>
		/// Submenus registered by AddSubMenu; they are popped and closed newest first.
		/// </summary>
		private readonly Stack<ContextMenu> openSubMenus = new Stack<ContextMenu>();

		public static readonly DependencyProperty MenuItemCustomColourProperty =
			DependencyProperty.Register("MenuItemCustomColour",
				typeof(LedColourType),
				typeof(TouchContextMenu),
				new UIPropertyMetadata(LedColourType.White));

		public LedColourType MenuItemCustomColour
		{
			get => (LedColourType) GetValue(MenuItemCustomColourProperty);
			set => SetValue(MenuItemCustomColourProperty, value);
		}

		#region Handling sub-menus

		public void AddSubMenu(ContextMenu submenu)
		{
			openSubMenus.Push(submenu);
		}

		public void CloseAnySubMenus()
		{
			// On an empty stack this does nothing; each popped submenu is closed once and dropped
			// from the stack.
			while (openSubMenus.Any())
			{
				openSubMenus.Pop().IsOpen = false;
			}
		}

		public void Close()
		{
			CloseAnySubMenus();
			// Submenus close before the menu itself; the IsOpen check keeps a repeated Close from
			// setting an already closed menu.
			if (IsOpen)
			{
				IsOpen = false;
			}
		}

		#endregion

		protected override void OnOpened(RoutedEventArgs e)
		{
			base.OnOpened(e);

			var windows = Application.Current.Windows;
			foreach (Window window in windows)
			{
				window.PreviewTouchDown += MainWindow_PreviewTouchDown;
				window.PreviewMouseDown += MainWindow_PreviewMouseDown;
				window.Deactivated += MainWindow_Deactivated;
				window.LocationChanged += WindowOnLocationChanged;

				//if exists in app view, any change of selected app should close menu.
				var appMenuWindow = window as AppMenuWindow;
				if (appMenuWindow != null && window == Application.Current.MainWindow)
				{
					appMenuWindow.ParentAppSelectedForViewStateChanged += OnParentAppWindowSelectedForViewStateChanged;
				}
			}

		    // Hooked so that hiding or showing the target closes the menu; OnClosed unhooks it.
		    if (PlacementTarget != null)
		        PlacementTarget.IsVisibleChanged += PlacementTarget_IsVisibleChanged;
		}

		private void OnParentAppWindowSelectedForViewStateChanged(object sender, System.EventArgs e)
		{
			Close();
		}

		private void WindowOnLocationChanged(object sender, System.EventArgs eventArgs)
		{
			Close();
		}

		protected override void OnClosed(RoutedEventArgs e)
		{
			base.OnClosed(e);
			var windows = Application.Current.Windows;
			foreach (Window window in windows)
			{
				window.PreviewTouchDown -= MainWindow_PreviewTouchDown;
				window.PreviewMouseDown -= MainWindow_PreviewMouseDown;
				window.Deactivated -= MainWindow_Deactivated;
				window.LocationChanged -= WindowOnLocationChanged;

				var appMenuWindow = window as AppMenuWindow;
				if (appMenuWindow != null && window == Application.Current.MainWindow)
				{
					appMenuWindow.ParentAppSelectedForViewStateChanged -= OnParentAppWindowSelectedForViewStateChanged;
				}
			}

			if (PlacementTarget != null)
                PlacementTarget.IsVisibleChanged -= PlacementTarget_IsVisibleChanged;
        }

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new TouchScrollableMenuItem();
		}

		private void MainWindow_PreviewTouchDown(object sender, TouchEventArgs e)
		{
			// When ProcessUtil.ShouldHandleTouchEvents is false, touches neither close the menu
			// nor get marked handled here.
			if (!ProcessUtil.ShouldHandleTouchEvents)
			{
				return;
			}

			if (!IsInputOnPlacementTarget(e))
			{
				Close();
				return;
			}

			// A touch on the placement target is marked handled at the preview stage, so it goes
			// no further through the window's normal touch handling.
			e.Handled = true;
		}

		private void MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!IsInputOnPlacementTarget(e))
			{
				Close();
				return;
			}

			e.Handled = true;
		}

		private bool IsInputOnPlacementTarget(InputEventArgs inputEventArgs)
		{
			// Returns true only when OriginalSource is a DependencyObject, the PlacementTarget of
			// the Popup hosting this menu is not null, and VisualTreeContainsAncestor finds it
			// with int.MaxValue as the depth.
			var dependencyObject = inputEventArgs.OriginalSource as DependencyObject;

			if (dependencyObject != null)
			{
				var uiElement = ((Popup) this.Parent).PlacementTarget;
				bool match = dependencyObject.VisualTreeContainsAncestor(uiElement, int.MaxValue);
				return uiElement != null && match;
			}
			return false;
		}

		private void MainWindow_Deactivated(object sender, System.EventArgs e)
		{
			Close();
		}

		void PlacementTarget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Close();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			HandleKeyDown(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			HandleKeyDown(e);
		}

		/// <summary>
		/// Both key-down stages route here; a key rejected by KeyPressedChecker.KeyIsInvalid is
		/// marked handled and skips ContextMenu's own key handling.
		/// </summary>
		private void HandleKeyDown(KeyEventArgs keyEventArgs)
		{
			if (KeyPressedChecker.KeyIsInvalid(keyEventArgs))
			{
				keyEventArgs.Handled = true;
				return;
			}
			base.OnKeyDown(keyEventArgs);
		}
	}
}
