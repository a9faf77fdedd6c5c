using System.Diagnostics;
using System.Windows;
using System.Windows.Controls.Primitives;

using PRIRORA.Utils.NativeInterop.Win32;

namespace PRIRORA.WpfCustomControls
{
    /// <summary> Popup (actually Checkbox) Base stuff </summary>
    public abstract class PriroraPopupMenuButton : PriroraButton
    {
        private long m_lastOpenedTicks;
        /// <summary>
        /// Double-click time converted to Stopwatch ticks. Example: 500 ms at a 10 MHz frequency
        /// gives 5,000,000 ticks.
        /// </summary>
        private static long DoubleClickTime
        {
            get { return Stopwatch.Frequency * User32.GetDoubleClickTime() / 1000; }
        }

        protected PriroraPopupMenuButton()
        {
            // Abstract base class: a checked state that mirrors whether PopupMenu is open.
            Click += OnClick;
        }

        #region PopupMenu (DependencyProperty)
        /// <summary> Popup </summary>
        public static readonly DependencyProperty PopupMenuProperty =
            DependencyProperty.Register("PopupMenu", typeof(Popup), typeof(PriroraPopupMenuButton),
                                        new PropertyMetadata(null,
                                                             (d, e) => ((PriroraPopupMenuButton)d).OnPopupMenuChanged(e)));

        /// <summary> Window actually displayed when button is clicked </summary>
        public Popup PopupMenu
        {
            get { return (Popup)GetValue(PopupMenuProperty); }
            set { SetValue(PopupMenuProperty, value); }
        }
        #endregion PopupMenu

        #region PopupPlacement (DependencyProperty)
        /// <summary> Placement when the Popup is displayed </summary>
        public static readonly DependencyProperty PopupPlacementProperty =
            DependencyProperty.Register(
                "PopupPlacement", typeof(PlacementMode), typeof(PriroraPopupMenuButton),
                new PropertyMetadata(
                    PlacementMode.Left, (d, e) => ((PriroraPopupMenuButton)d).OnPopupPlacementChanged()));

        /// <summary> Placement when the Popup is displayed </summary>
        public PlacementMode PopupPlacement
        {
            get { return (PlacementMode)GetValue(PopupPlacementProperty); }
            set
            {
                //Ignoring any other PlacementMode (only Left & Right make sense)
                if (value == PlacementMode.Left || value == PlacementMode.Right)
                {
                    SetValue(PopupPlacementProperty, value);
                }
            }
        }
        #endregion PopupPlacement

        #region PopupPlacementTarget (DependencyProperty)
        /// <summary> Placement Target when the Popup is displayed </summary>
        public static readonly DependencyProperty PopupPlacementTargetProperty =
            DependencyProperty.Register(
                "PopupPlacementTarget", typeof(object), typeof(PriroraPopupMenuButton),
                new PropertyMetadata(
                    null, (d, e) => ((PriroraPopupMenuButton)d).OnPopupPlacementTargetChanged()));

        /// <summary> Placement Target when the Popup is displayed, null to use this control </summary>
        public UIElement PopupPlacementTarget
        {
            get { return (UIElement)GetValue(PopupPlacementTargetProperty); }
            set { SetValue(PopupPlacementTargetProperty, value); }
        }
        #endregion PopupPlacementTarget

        #region PopupVerticalOffset (DependencyProperty)
        /// <summary> Offsets the vertical position of the pop-up </summary>
        public static readonly DependencyProperty PopupVerticalOffsetProperty =
            DependencyProperty.Register(
                "PopupVerticalOffset", typeof(double), typeof(PriroraPopupMenuButton),
                new PropertyMetadata(
                    0.0, (d, e) => ((PriroraPopupMenuButton)d).OnPopupVerticalOffsetChanged()));

        /// <summary> Offsets the vertical position of the pop-up </summary>
        public double PopupVerticalOffset
        {
            get { return (double)GetValue(PopupVerticalOffsetProperty); }
            set { SetValue(PopupVerticalOffsetProperty, value); }
        }
        #endregion PopupVerticalOffset

        #region PopupHorizontalOffset (DependencyProperty)
        /// <summary> Offsets the horizontal position of the pop-up </summary>
        public static readonly DependencyProperty PopupHorizontalOffsetProperty =
            DependencyProperty.Register(
                "PopupHorizontalOffset", typeof(double), typeof(PriroraPopupMenuButton),
                new PropertyMetadata(
                    0.0, (d, e) => ((PriroraPopupMenuButton)d).OnPopupHorizontalOffsetChanged()));

        /// <summary> Offsets the horizontal position of the pop-up </summary>
        public double PopupHorizontalOffset
        {
            get { return (double)GetValue(PopupHorizontalOffsetProperty); }
            set { SetValue(PopupHorizontalOffsetProperty, value); }
        }
        #endregion PopupHorizontalOffset

        /// <summary>
        /// Detaches the old popup and closes it. The new popup receives this button's DataContext
        /// and placement settings and starts closed.
        /// </summary>
        private void OnPopupMenuChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldMenu = e.OldValue as Popup;
            if (oldMenu != null)
            {
                oldMenu.DataContext = null;
                oldMenu.Closed -= Popup_OnClosed;
                oldMenu.IsOpen = false;
            }

            var menu = PopupMenu;
            if (menu != null)
            {
                menu.DataContext = DataContext;
                menu.Placement = PopupPlacement;
                menu.PlacementTarget = PopupPlacementTarget;
                menu.VerticalOffset = PopupVerticalOffset;
                menu.HorizontalOffset = PopupHorizontalOffset;
                menu.IsOpen = false;
                // Closed unchecks the button, so a popup dismissed by clicking outside keeps the
                // button in step.
                menu.Closed += Popup_OnClosed;
            }
        }

        private void OnPopupPlacementChanged()
        {
            var menu = PopupMenu;
            if (menu != null)
            {
                menu.Placement = PopupPlacement;
            }
        }

        private void OnPopupPlacementTargetChanged()
        {
            var menu = PopupMenu;
            if (menu != null)
            {
                menu.PlacementTarget = PopupPlacementTarget;
            }
        }

        /// <summary> Update the Vertical offset of the popup </summary>
        private void OnPopupVerticalOffsetChanged()
        {
            var menu = PopupMenu;
            if (menu != null)
            {
                menu.VerticalOffset = PopupVerticalOffset;
            }
        }

        /// <summary> Update the Horizontal offset of the popup </summary>
        private void OnPopupHorizontalOffsetChanged()
        {
            var menu = PopupMenu;
            if (menu != null)
            {
                menu.HorizontalOffset = PopupHorizontalOffset;
            }
        }

        /// <summary> When clicked, set the checkbox state = not popup opened state = not checked state </summary>
        private void OnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // A click within a double-click time of the popup closing is ignored. Otherwise the
            // outside click that closed the popup would reopen it at once.
            if ((Stopwatch.GetTimestamp() - m_lastOpenedTicks) < DoubleClickTime)
            {
                return;
            }
            TogglePopupButton();
        }

        /// <summary> Toggle the checkbox state </summary>
        private void TogglePopupButton()
        {
            Checked = !Checked;
        }

        /// <summary>
        /// Checked drives IsOpen. Without a PopupMenu only the checked state changes.
        /// </summary>
        protected override void OnCheckedChanged(DependencyPropertyChangedEventArgs args)
        {
            base.OnCheckedChanged(args);
            var menu = PopupMenu;
            if (menu != null)
            {
                menu.IsOpen = Checked;
            }
        }

        /// <summary> Uncheck the button when the popup is closed </summary>
        protected void Popup_OnClosed(object sender, System.EventArgs e)
        {
            // Records the close time for the reopen guard in OnClick.
            m_lastOpenedTicks = Stopwatch.GetTimestamp();
            Checked = false;
        }
    }
}
