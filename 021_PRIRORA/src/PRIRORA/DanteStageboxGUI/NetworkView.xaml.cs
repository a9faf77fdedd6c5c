/*
 * Code-behind for a horizontally scrolling device list with left and right scroller buttons. After
 * load it finds the inner PriroraListBox and its ScrollViewer; until then most handlers return
 * early. Scroller clicks step the selection, and each layout pass refreshes the end-stop flags and
 * splits the items by scroll position so an arrow flashes when an item off that side has an
 * engaged attention or a clipped signal. The view takes no input while the on-screen keyboard
 * window is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.DanteStageboxGUI.NetworkViews;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.DanteStageboxGUI
{
    public partial class NetworkView
    {
        private ScrollViewer _scrollingArea;
        private PriroraListBox _listBox;
        /// <summary>
        /// Set on each layout pass: _viewScrollPoint is the horizontal offset, _viewScrollWidth the
        /// offset plus viewport width, and _viewScrollOffset the extent width; HasAlertLeft and
        /// HasAlertRight use them as item index bounds.
        /// </summary>
        private double _viewScrollPoint;
        private double _viewScrollWidth;
        private double _viewScrollOffset;
        /// <summary>
        /// Alert states seen on the previous layout pass, used to detect a change on either side.
        /// </summary>
        private bool _leftAlertPrev;

        private bool _rightAlertPrev;
        private double _lastNetViewWidthChange;

        public NetworkView()
        {
            InitializeComponent();
            _listBox = null;
            _scrollingArea = null;

            KeyboardWindow.Instance.IsVisibleChanged += DisableInteractivity;
        }

        private void DisableInteractivity(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsHitTestVisible = !KeyboardWindow.Instance.IsVisible;
        }

        private void StepSelection(Button sender)
        {
            // Direction comes from the clicked button's Name; any other name gives a step of 0,
            // which re-selects and scrolls to the current item.
            var perRowShortCut = 0;
            if (sender.Name.Equals("NetworkViewLeft")) perRowShortCut = -1;
            if (sender.Name.Equals("NetworkViewRight")) perRowShortCut = 1;

            if (_listBox == null) return;

            var index = _listBox.SelectedIndex + perRowShortCut;
            // Clamped to the list: with 5 items and index 4 selected, a right step gives 5 and
            // becomes 4; with no selection (-1) a left step gives -2 and becomes 0.
            if (index < 0) index = 0;
            if (index >= _listBox.Items.Count) index = _listBox.Items.Count - 1;

            if (_listBox.HasItems)
            {
                _listBox.SelectedItem = _listBox.Items.GetItemAt(index);
                _listBox.ScrollIntoView(_listBox.SelectedItem);
            }
        }

        private void UpdateEndStops()
        {
            if (NetworkViewLeft == null || NetworkViewRight == null ||
                _listBox == null || _scrollingArea == null) return;

            // Both flags are true when the content fits, since ScrollableWidth and the offset are
            // then both 0.
            NetworkViewLeft.EndStopLeft = _scrollingArea.HorizontalOffset.Equals(0);
            NetworkViewRight.EndStopRight =
                _scrollingArea.HorizontalOffset.CompareTo(_scrollingArea.ScrollableWidth) >= 0;
        }

        private void NetworkView_OnClick(object sender, RoutedEventArgs e)
        {
            var senderButton = e.OriginalSource as Button;
            if (senderButton == null) return;

            var fromScroller = ((e.Source as ScrollerRightView) != null) ||
                               ((e.Source as ScrollerLeftView) != null);

            // Only buttons clicked inside a ScrollerLeftView or ScrollerRightView step the
            // selection.
            if (!fromScroller) return;

            StepSelection(senderButton);
        }

        private void NetworkView_OnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = MainIface.Content as Grid;

            if (grid == null) return;
            // An empty name matches any element, so the first PriroraListBox and its first
            // ScrollViewer are taken.
            var listbox = GuiNavigation.FindChild<PriroraListBox>(grid, "");
            if (listbox != null)
            {
                _listBox = listbox;
                _scrollingArea = GuiNavigation.FindChild<ScrollViewer>(listbox, "");
            }
        }

        private void NetworkView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var senderListBox = e.OriginalSource as PriroraListBox;
            // Selection changes bubbling from a PriroraListBox bound to anything but the device
            // registry are ignored; events from other source types pass.
            if (senderListBox != null && !(senderListBox.DataContext is DanteDevicesRegistryViewModel)) return;

            if (_listBox == null) return;

            if (_listBox.HasItems)
            {
                _listBox.ScrollIntoView(_listBox.SelectedItem);
                if (NetworkViewLeft.Visibility.Equals(Visibility.Hidden)) NetworkViewLeft.Visibility = Visibility.Visible;
                if (NetworkViewRight.Visibility.Equals(Visibility.Hidden)) NetworkViewRight.Visibility = Visibility.Visible;
            }
        }

        private void NetworkView_OnLayoutUpdated(object sender, EventArgs e)
        {
            if (_listBox != null)
            {
                UpdateEndStops();
                var scrollViewer = _listBox.GetScrollViewer();

                _viewScrollWidth = scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth;
                _viewScrollPoint = scrollViewer.HorizontalOffset;
                _viewScrollOffset = scrollViewer.ExtentWidth;

                var flashStateChange = false;

                if (HasAlertLeft() != _leftAlertPrev)
                {
                    _leftAlertPrev = HasAlertLeft();
                    flashStateChange = true;
                }
                if (HasAlertRight() != _rightAlertPrev)
                {
                    _rightAlertPrev = HasAlertRight();
                    flashStateChange = true;
                }

                if (flashStateChange)
                {
                    // Clearing both flags before setting them makes a flag that stays true still
                    // go from false to true.
                    FlashLeftArrow = false;
                    FlashRightArrow = false;
                    FlashLeftArrow = HasAlertLeft();
                    FlashRightArrow = HasAlertRight();
                }
            }
        }

        public static readonly DependencyProperty FlashLeftArrowProperty =
                DependencyProperty.Register("FlashLeftArrow", typeof(bool),
                    typeof(NetworkView), new PropertyMetadata(false));

        public static readonly DependencyProperty FlashRightArrowProperty =
                DependencyProperty.Register("FlashRightArrow", typeof(bool),
                    typeof(NetworkView), new PropertyMetadata(false));

        public bool FlashLeftArrow
        {
            get { return (bool)GetValue(FlashLeftArrowProperty); }
            set { SetValue(FlashLeftArrowProperty, value); }
        }


        public bool FlashRightArrow
        {
            get { return (bool)GetValue(FlashRightArrowProperty); }
            set { SetValue(FlashRightArrowProperty, value); }
        }


        private bool HasAlertInRange(int start, int end)
        {
            // Stops at end or at the item count, whichever is smaller, so an end beyond the list
            // only scans to the last item.
            for (int i = start; (i < end) && (_listBox.Items.Count > i); i++)
            {
                var device = _listBox.Items.GetItemAt(i) as IHasChannels;
                var channels = device != null ? device.Channels : null;

                var _attns = channels as IHasChannelAttentions;
                var _levels = channels as IHasChannelSignalLevels;

                // An item counts as an alert when its channels report an engaged attention or a
                // clipped signal; items without IHasChannels are passed over.
                if (channels != null &&
                    (((_attns != null) && _attns.AnyAttentionEngaged.BoolLedState) ||
                     ((_levels != null) && _levels.AnySignalClipped.BoolLedState))
                   )
                    return true;
            }
            return false;
        }

        private bool HasAlertLeft()
        {
            // Convert.ToInt32 rounds to the nearest integer: an offset of 2.6 becomes 3, so items
            // 0 to 2 are checked.
            return HasAlertInRange(0, Convert.ToInt32(_viewScrollPoint));
        }

        private bool HasAlertRight()
        {
            return HasAlertInRange(Convert.ToInt32(_viewScrollWidth), Convert.ToInt32(_viewScrollOffset));
        }

        private void NetworkViewScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer != null && scrollViewer.DataContext is DanteDevicesRegistryViewModel)
            {
                // Acts only when the viewport width change differs from the last one recorded; if
                // the last item is selected it is scrolled back into view.
                if (!e.ViewportWidthChange.Equals(LastNetViewWidthChange))
                {
                    if (_listBox != null && _listBox.Items.Count-1 == _listBox.SelectedIndex)
                    {
                        _listBox.ScrollIntoView(_listBox.SelectedItem);    
                    }

                    LastNetViewWidthChange = e.ViewportWidthChange;
                }
            }
        }

        private double LastNetViewWidthChange
        {
            get { return _lastNetViewWidthChange; }
            set { _lastNetViewWidthChange = value; }
        }
    }
}
