using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.Utils.NativeInterop.Win32;
using System.Windows.Media;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using PRIRORA.NetworkTypes;
using PRIRORA.GUIUtils;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A list box item which captures focus if it has been selected (in a single-selection mode it will take focus even if it is already selected).
    /// </summary>
    public class CapturingListBoxItem : ListBoxItem
    {
        #region Fields

        /// <summary>
        /// Despite its name this holds the time of the last preview touch handled by
        /// WorkaroundForDoubleClick, in Stopwatch ticks, and is compared with the next one to
        /// detect a double tap.
        /// </summary>
        private long touchUpTimestamp;
        /// <summary>
        /// Set when two touches come within the system double-click time; consumed and cleared by
        /// the next OnTouchUp.
        /// </summary>
        private bool m_doubleClick;

        #endregion Fields

        #region Dependency Properties

        /// <summary>
        /// Identifies the SelectOnDownOverUp dependency property. 
        /// </summary>
        public static readonly DependencyProperty SelectOnDownOverUpProperty =
           DependencyProperty.Register("SelectOnDownOverUp", typeof(bool), typeof(CapturingListBoxItem), new FrameworkPropertyMetadata(false));
        
        /// <summary>
        /// Identifies the SelectionInhibited dependency property. 
        /// </summary>
        public static readonly DependencyProperty SelectionInhibitedProperty =
           DependencyProperty.Register("SelectionInhibited", typeof(bool), typeof(CapturingListBoxItem), new FrameworkPropertyMetadata(false, OnSelectionInhibitedPropertyChanged));

        #endregion Dependency Properties

        #region Routed Events

        /// <summary>
        /// Identifies the Reselected routed event.
        /// </summary>
        public static readonly RoutedEvent ReselectedEvent =
            EventManager.RegisterRoutedEvent("Reselected", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (CapturingListBoxItem));

        #endregion Routed Events

        #region Properties

        private PriroraListBox ParentListBox
        {
            get
            {
                // Null when the item is not inside that list box type; selection handling then
                // does nothing.
                return ItemsControl.ItemsControlFromItemContainer(this) as PriroraListBox;
            }
        }

        /// <summary>
        /// Gets or sets whether to select the item on mouse down or mouse up event, defaults to false to select on mouse up.
        /// </summary>
        public bool SelectOnDownOverUp
        {
            get { return (bool)GetValue(SelectOnDownOverUpProperty); }
            set { SetValue(SelectOnDownOverUpProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether selection is enabled or disabled
        /// For use cases of CapturingListBoxItem where necessary to override the behaviour of the parent ListBox
        /// </summary>
        public bool SelectionInhibited
        {
            get { return (bool)GetValue(SelectionInhibitedProperty); }
            set { SetValue(SelectionInhibitedProperty, value); }
        }

        /// <summary>
        /// Event handler for SelectionInhibitedProperty
        /// </summary>
        /// <param name="source">Dependency property causing the change the event</param>
        /// <param name="e">provides the old and new value</param>
        private static void OnSelectionInhibitedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            CapturingListBoxItem item = (CapturingListBoxItem)source;

            // Always deselect when selection becomes inhibited.
            var selectionInhibited = (bool)e.NewValue;            
            if (selectionInhibited)
            {
                // Clearing IsSelected here keeps an inhibited item from staying selected, since
                // SetSelection will no longer change it.
                item.IsSelected = false;
            }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Occurs when the list box item is reselected.
        /// </summary>
        public event RoutedEventHandler Reselected
        {
            add
            {
                AddHandler(ReselectedEvent, value);
            }
            remove
            {
                RemoveHandler(ReselectedEvent, value);
            }
        }

        #endregion Events

        #region Event Handlers

        /// <summary>
        /// Raises the Reselected event
        /// </summary>
        private void OnReselected()
        {
            RaiseEvent(new RoutedEventArgs(ReselectedEvent) { Source = this });
        }

        /// <summary>
        /// Handles the MouseDown event.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Marks the event handled in every case so the base ListBoxItem does not also change
            // the selection.
            e.Handled = true;
            if (this.SelectOnDownOverUp)
            {
                this.SetSelection();
            }
        }

        /// <summary>
        /// Handles the PreviewTouchDown event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            if (this.SelectOnDownOverUp)
            {
                this.WorkaroundForDoubleClick();
            }
        }

        /// <summary>
        /// Detect and workaround for double-click selection generating a PreviewTouch event instead of a MouseDoubleClick event
        /// </summary>
        /// <remarks>
        /// SelectOnDownOverUp = false,
        /// Select by mouse down - deselect by touch up
        /// </remarks>
        private void WorkaroundForDoubleClick()
        {
            long interval = Stopwatch.GetTimestamp() - this.touchUpTimestamp;
            // Converts the system double-click time from milliseconds to Stopwatch ticks; for
            // example a 10,000,000 Hz frequency and 500 ms gives 5,000,000 ticks.
            long doubleClickInterval = Stopwatch.Frequency * User32.GetDoubleClickTime() / 1000;
            // The first touch compares against a zero timestamp, so it gives a huge interval and
            // is not taken as a double tap.
            if (interval < doubleClickInterval) //double click detected
            {
                this.m_doubleClick = true; //record presence of double click for processing in OnTouchUp method
            }

            this.touchUpTimestamp = Stopwatch.GetTimestamp();

            PriroraListBox parentListBoxControl = this.ParentListBox;
            if (parentListBoxControl != null && parentListBoxControl.AlertChildOfMove)
            {
                // Marks every scrollable descendant as scrolled, which stops BitmapButtons inside
                // this item from firing on the touch release.
                MarkScrollableChildren(this); // flag all scrollable child controls as scrolled
            }
        }

        /// <summary>
        /// Handles Touch Down Event
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>
        /// SelectOnDownOverUp = true,
        /// Select by touch up - deselect by touch down
        /// </remarks>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            if (ProcessUtil.ShouldHandleTouchEvents && this.SelectOnDownOverUp)
            {
                this.SetSelection();
            }
        }

        /// <summary>
        /// Handles the OnPreviewTouchUp event.
        /// </summary>
        /// <param name="e">The event details.</param>
        /// <remarks>
        /// SelectOnDownOverUp = false,
        /// Select by mouse down - deselect by touch up
        /// </remarks>
        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            if (!this.SelectOnDownOverUp)
            {
                this.WorkaroundForDoubleClick();
            }
        }

        /// <summary>
        /// Handles the OnMouseUp event.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (!this.SelectOnDownOverUp)
            {
                this.SetSelection();
            }
        }

        /// <summary>
        /// Handles the OnTouchUp event.
        /// Refer to <see cref="Control.HandlesScrolling"/> to understand how we handle touch events while in a scrollable surface, hence only handle touch events
        /// when SelectOnDownOverUp is false.
        /// </summary>
        /// <param name="e">The event details.</param>
        /// <remarks>
        /// SelectOnDownOverUp = false,
        /// Select by mouse down - deselect by touch up
        /// </remarks>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            // A pending double tap is turned into a MouseDoubleClick event and ends here, so that
            // touch never changes the selection; this check comes before the touch-handling check.
            if (this.m_doubleClick)
            {
                MouseButtonEventArgs evnt = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                evnt.RoutedEvent = Control.MouseDoubleClickEvent;
                RaiseEvent(evnt);
                this.m_doubleClick = false;
                return;
            }

            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            if (!this.SelectOnDownOverUp)
            {
                this.SetSelection();
            }
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Selects or reselects the list box item. If the list box doesn't allow multiple selections, reselection raises the Reselected event.
        /// </summary>
        private void SetSelection()
        {
           PriroraListBox parentListBoxControl = this.ParentListBox;
            if (parentListBoxControl != null)
            {
                // In release-to-select mode a touch that moved is a scroll, not a tap, so the list
                // box restores its earlier selection instead.
                if (!this.SelectOnDownOverUp && parentListBoxControl.TouchPositionMoved)
                {
                    parentListBoxControl.RevertSelectionToMouseDown();
                    return;
                }

                // Inhibition is checked after the move revert, so a scroll still restores the list
                // selection even for an inhibited item.
                if (this.SelectionInhibited)
                {
                    return;
                }

                if (parentListBoxControl.SelectionMode == SelectionMode.Single)
                {
                    if (!this.IsSelected)
                    {
                        this.IsSelected = true;
                    }
                    else
                    {
                        // In single selection a tap on the selected item raises Reselected instead
                        // of leaving it unchanged silently.
                        this.OnReselected();
                    }
                }
                else
                {
                    // In multiple or extended mode each tap toggles the item.
                    this.IsSelected = !this.IsSelected;
                }
            }
        }

        /// <summary>
        /// Recursively marks all scrollable child controls as having a scrolled parent.
        /// </summary>
        /// <param name="parent">parent control</param>
        private void MarkScrollableChildren(DependencyObject parent)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            if (childrenCount == 0)
            {
                return;
            }

            for (int i = 0; i < childrenCount; i++)
            {
                MarkScrollableChild(parent, i);
            }
        }

        /// <summary>
        /// Visits one child: flags it if it is scrollable, then recurses into its descendants.
        /// </summary>
        private void MarkScrollableChild(DependencyObject parent, int i)
        {
            DependencyObject child = VisualTreeHelper.GetChild(parent, i);
            if (child != null)
            {
                IScrollable scrollable = child as IScrollable;
                if (scrollable != null)
                {
                    scrollable.ParentHasScrolled = true;
                }

                if (VisualTreeHelper.GetChildrenCount(child) > 0)
                {
                    MarkScrollableChildren(child);
                }
            }
        }

        #endregion Private Methods
    }
}
