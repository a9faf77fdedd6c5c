/*
 * Turns a ListBox into a touch-scrollable list with momentum, and exposes bindable properties for
 * selection, scroll-into-view and the template's ScrollViewer. A touch flows through
 * PreviewTouchDown (capture the device, record origin and selection), TouchDown (claim the gesture
 * in the static owner field), TouchMove (scroll this list past a threshold, or hand the move to
 * the logical parent at an edge) and TouchUp (release capture, clear the owner). EndTouchScroll
 * and mouse-wheel scrolling start a timer that keeps scrolling while the stored impulses decay.
 * The static fields are shared by every instance, so nested lists coordinate through them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using PRIRORA.UtilsLib;

namespace PRIRORA.WpfCustomControls
{
    /// <summary> Subclassed ListBox with touch support. </summary>
    public class PriroraListBox : ListBox
    {
        /// <summary>
        /// Tick interval of the momentum timer: one decay step every 15 ms.
        /// </summary>
        private static readonly TimeSpan s_scrollThreshold = TimeSpan.FromMilliseconds(15);
        /// <summary>
        /// Shared by every PriroraListBox: the list that first claimed the current touch, so nested
        /// lists don't both scroll the same drag. Cleared on touch up.
        /// </summary>
        private static UIElement s_scrollOriginSource;
        /// <summary>
        /// Remembers which edge was last hit while dragging: true after dragging past the bottom
        /// (or right), false after the top (or left); OnTouchMove uses it to nudge a newly claimed
        /// origin.
        /// </summary>
        private static bool s_isLastScrollDown;
        private static bool s_isLastScrollRight;

        /// <summary>
        /// Each timer tick multiplies the impulse by 0.8 and truncates it, so 40 goes 32, 25, 20,
        /// 16, 12, 9, 7, 5, 4, 3, 2, 1, 0, and the timer stops.
        /// </summary>
        private const double ScrollDeceleration = 0.8;
        /// <summary>
        /// A touch must move more than 10 units from its origin before it counts as a drag; smaller
        /// moves leave taps and selection alone.
        /// </summary>
        private const double ScrollThreshold = 10;
        /// <summary>
        /// Each wheel notch scrolls a fixed 8 units whatever the size of e.Delta; only its sign is
        /// used.
        /// </summary>
        private const double MouseScrollDelta = 8;
        /// <summary>
        /// Reference point for the drag deltas; after each scroll step it is moved to the current
        /// touch point, so deltas are per move.
        /// </summary>
        private Point m_touchOrigin;
        private double m_verticalDelta;
        private double m_horizontalDelta;
        /// <summary>
        /// Impulses hold the momentum of the last scroll step (4 × the whole delta) and are decayed
        /// by the timer.
        /// </summary>
        private int m_verticalImpulse;
        private int m_horizontalImpulse;
        private bool m_scrollTouch;
        private bool m_scrollTouchMove;
        /// <summary>
        /// Starts empty, so reverting before any touch clears the selection.
        /// </summary>
        private object[] m_selectionAtTouchDown = new object[0];

        /// <summary>
        /// DispatcherTimer, so ticks run on the UI thread that owns the ScrollViewer.
        /// </summary>
        private readonly DispatcherTimer m_scrollTimer = new DispatcherTimer();

        /// <summary>
        /// Horizontal touch scrolling is off by default; vertical (below) is on.
        /// </summary>
        public static readonly DependencyProperty HorizontalTouchScrollingAvailableProperty =
            DependencyProperty.Register("HorizontalTouchScrollingAvailable", typeof(bool), typeof(PriroraListBox), new PropertyMetadata(false));

        public static readonly DependencyProperty VerticalTouchScrollingAvailableProperty =
            DependencyProperty.Register("VerticalTouchScrollingAvailable", typeof(bool), typeof(PriroraListBox), new PropertyMetadata(true));

        public PriroraListBox()
        {
            m_scrollTimer.Interval = s_scrollThreshold;
            m_scrollTimer.Tick += m_scrollTimer_Tick;
            // Keeps SelectedItemsList in step with every selection change.
            SelectionChanged += OnSelectionChanged;
        }

        static PriroraListBox()
        {
            // Lets a theme style keyed on this type apply instead of the plain ListBox style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PriroraListBox),
                new FrameworkPropertyMetadata(typeof(PriroraListBox)));
        }

        internal bool CanVerticalScroll
        {
            // False until the template's ScrollViewer is bound, and while the content fits the
            // viewport (ScrollableHeight 0).
            get { return ScrollViewer != null && ScrollViewer.ScrollableHeight > 0 && ScrollViewer.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled; }
        }

        internal bool CanHorizontalScroll
        {
            get { return ScrollViewer != null && ScrollViewer.ScrollableWidth > 0 && ScrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled; }
        }

        internal bool TouchPositionMoved
        {
            // Set once a drag passes the threshold, after which every move scrolls; cleared only
            // by EndTouchScroll.
            get { return m_scrollTouch; }
            private set { m_scrollTouch = value; }
        }

        internal bool AlertChildOfMove
        {
            // True while this list scrolls the drag itself; set false when the drag is handed to
            // the parent at an edge.
            get { return m_scrollTouchMove; }
            private set { m_scrollTouchMove = value; }
        }
        
        public bool HorizontalTouchScrollingAvailable
        {
            get { return (bool)GetValue(HorizontalTouchScrollingAvailableProperty); }
            set { SetValue(HorizontalTouchScrollingAvailableProperty, value); }
        }

        public bool VerticalTouchScrollingAvailable
        {
            get { return (bool)GetValue(VerticalTouchScrollingAvailableProperty); }
            set { SetValue(VerticalTouchScrollingAvailableProperty, value); }
        }

        public static readonly DependencyProperty ScrollIntoViewItemProperty =
            DependencyProperty.Register("ScrollIntoViewItem", typeof(object), typeof(PriroraListBox),
                                new FrameworkPropertyMetadata(OnScrollIntoViewItemPropertyChanged));

        public object ScrollIntoViewItem
        {
            get { return GetValue(ScrollIntoViewItemProperty); }
            set { SetValue(ScrollIntoViewItemProperty, value); }
        }

        /// <summary>
        /// An item not in Items (IndexOf gives -1) is ignored; a listed one is scrolled into view
        /// and selected. The callback only runs when the value changes, so setting the same item
        /// twice does nothing the second time.
        /// </summary>
        private static void OnScrollIntoViewItemPropertyChanged(DependencyObject a_source, DependencyPropertyChangedEventArgs a_e)
        {
            var listBox = (PriroraListBox)a_source;
            object newScrollViewItem = a_e.NewValue; 
            if (listBox.Items.IndexOf(newScrollViewItem) >= 0)
            {
                listBox.ScrollIntoView(newScrollViewItem);
                listBox.SelectedItem = newScrollViewItem;
            }
        }

        private static readonly DependencyPropertyKey s_scrollViewerPropertyKey =
            DependencyProperty.RegisterReadOnly("ScrollViewer", typeof(ScrollViewer), typeof(PriroraListBox), new PropertyMetadata());

        /// <summary>
        /// Public read-only view; only BindToViewer sets the value, through the private key.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty = s_scrollViewerPropertyKey.DependencyProperty;

        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer) GetValue(ScrollViewerProperty); }
            private set { SetValue(s_scrollViewerPropertyKey, value); }
        }

        public static readonly DependencyProperty SelectedItemsListProperty =
            DependencyProperty.Register(
                "SelectedItemsList",
                typeof(IList<object>),
                typeof(PriroraListBox),
                new PropertyMetadata(null));

        public IList<object> SelectedItemsList
        {
            get { return (IList<object>)GetValue(SelectedItemsListProperty); }
            set { SetValue(SelectedItemsListProperty, value); }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            // In Single mode a new one-element list is built each time, holding null when nothing
            // is selected; otherwise the as-cast yields null rather than throwing if SelectedItems
            // is not an IList<object>.
            SelectedItemsList = SelectionMode == SelectionMode.Single
                                    ? new List<object> { SelectedItem }
                                    : SelectedItems as IList<object>;
        }

        public static readonly DependencyProperty DisplayListBoxColumnHeadersProperty =
            DependencyProperty.Register(
                "DisplayListBoxColumnHeaders",
                typeof(bool),
                typeof(PriroraListBox),
                new PropertyMetadata(false));

        public bool DisplayListBoxColumnHeaders
        {
            get { return (bool)GetValue(DisplayListBoxColumnHeadersProperty); }
            set { SetValue(DisplayListBoxColumnHeadersProperty, value); }
        }

        /// <summary>
        /// Stored for bindings only; nothing in this class executes this command or the one below.
        /// </summary>
        public static readonly DependencyProperty SortCommandProperty =
            DependencyProperty.Register(
                "SortCommand",
                typeof(ICommand),
                typeof(PriroraListBox)
                );

        public ICommand SortCommand
        {
            get { return (ICommand)GetValue(SortCommandProperty); }
            set { SetValue(SortCommandProperty, value); }
        }

        public static readonly DependencyProperty ToggleCheckAllNodesCommandProperty =
            DependencyProperty.Register(
                "ToggleCheckAllNodesCommand",
                typeof(ICommand),
                typeof(PriroraListBox)
                );

        public ICommand ToggleCheckAllNodesCommand
        {
            get { return (ICommand)GetValue(ToggleCheckAllNodesCommandProperty); }
            set { SetValue(ToggleCheckAllNodesCommandProperty, value); }
        }

        /// <summary>
        /// ScrollViewer stays null until a template containing the named part is applied, which
        /// keeps CanVerticalScroll and CanHorizontalScroll false.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var controlTemplate = Template;
            if (controlTemplate == null)
            {
                return;
            }
            BindToViewer(controlTemplate);
        }

        /// <summary>
        /// Only handles pixel scrolling (CanContentScroll false); a null ScrollViewer makes the
        /// test false and the base ListBox scrolls. A notch down gives -8: the offset grows by 8,
        /// the impulse becomes -32, and the timer then scrolls 25, 20, 16... further down. Marking
        /// it handled stops the base class scrolling again.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (ScrollViewer?.CanContentScroll == false)
            {
                ScrollVertically(e.Delta < 0 ? -MouseScrollDelta : MouseScrollDelta);
                m_scrollTimer.Start();
                e.Handled = true;
            }
        }

        private void BindToViewer(ControlTemplate controlTemplate)
        {
            // Looks up the named template part; if absent, ScrollViewer keeps its previous value.
            // A part of another type sets it to null and trips the assert.
            var viewer = controlTemplate.FindName("PART_ListScrollViewer", this);
            if (viewer == null)
            {
                return;
            }

            ScrollViewer = viewer as ScrollViewer;
            PriroraAssert.Assert(ScrollViewer != null);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a CapturingListBoxItem; items of that type are used as
            // their own containers.
            return new CapturingListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CapturingListBoxItem;
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);

            // A second finger is ignored while a touch is already captured here, so origin and
            // selection snapshot belong to the first touch.
            if (AreAnyTouchesCaptured)
                return;

            //Create the capture to make sure that we receive the touchup
            if (e.TouchDevice.Captured == null)
                e.TouchDevice.Capture(this, CaptureMode.SubTree);

            // Cache the current touch position
            m_touchOrigin = e.GetTouchPoint(this).Position;
            // Copied into an array so later selection changes do not alter the snapshot.
            m_selectionAtTouchDown = SelectedItems.Cast<object>().ToArray();
        }

        /// <summary>
        /// Puts back the selection held when the touch went down, after a touch that scrolled.
        /// </summary>
        internal void RevertSelectionToMouseDown()
        {
            // Single mode restores the first snapshot item, or null if the snapshot is empty;
            // other modes clear and re-add, each change raising SelectionChanged.
            if (SelectionMode == SelectionMode.Single)
            {
                SelectedItem = m_selectionAtTouchDown.FirstOrDefault();
                return;
            }
            SelectedItems.Clear();
            foreach (object item in m_selectionAtTouchDown)
                SelectedItems.Add(item);
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            
            // TouchDown bubbles, so in nested lists the innermost one receiving it claims the
            // gesture first, and outer lists leave it alone.
            if (s_scrollOriginSource == null)
            {
                s_scrollOriginSource = this;
            }
        }

        /// <summary>
        /// True when some other element holds the gesture; the owner field is shared by all
        /// instances.
        /// </summary>
        private bool AnotherListOwnsGesture()
        {
            return s_scrollOriginSource != null && s_scrollOriginSource != this;
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            if (AnotherListOwnsGesture())
            {
                base.OnTouchMove(e);
                return;
            }

            if (CanVerticalScroll || CanHorizontalScroll)
            {
                // At this point the owner is either null or this list; null means an inner list
                // handed the drag up through RaiseEventForParent, so this list claims it. The
                // origin is offset 0.1 from the touch point, toward the last edge hit, so the
                // first delta is not zero.
                if (!(s_scrollOriginSource is PriroraListBox))
                {
                    s_scrollOriginSource = this;
                    m_touchOrigin = s_isLastScrollDown || s_isLastScrollRight ?
                                        new Point(e.GetTouchPoint(this).Position.X + 0.1, e.GetTouchPoint(this).Position.Y + 0.1) :
                                        new Point(e.GetTouchPoint(this).Position.X - 0.1, e.GetTouchPoint(this).Position.Y - 0.1);
                }

                if (!Equals(s_scrollOriginSource, this))
                {
                    return;
                }

                // Both axes can run on the same move; each measures its own delta from the shared
                // origin.
                if (VerticalTouchScrollingAvailable)
                {
                    ProcessVerticalScroll(e);
                }
                if (HorizontalTouchScrollingAvailable)
                {
                    ProcessHorizontalScroll(e);
                }
            }
        }
        
        private void ProcessVerticalScroll(TouchEventArgs a_args)
        {
            // Positive delta means the finger moved down. Origin Y 100, touch at 106: delta 6,
            // handled, nothing scrolls; at 112: delta 12, dragging starts and the content scrolls
            // 12 up with the finger.
            m_verticalDelta = a_args.GetTouchPoint(this).Position.Y - m_touchOrigin.Y;

            // Only start tracking for movement if the delta is larger than a threshold,
            // to allow the up events to be handled without movement being registered
            if (Math.Abs(m_verticalDelta) <= ScrollThreshold && !TouchPositionMoved)
            {
                a_args.Handled = true;
                return;
            }

            AlertChildOfMove = TouchPositionMoved = true;
                        
            // Dragging up at the bottom, or down at the top (offset under 0.05), cannot scroll
            // further, so the edge is recorded and the move is passed to the parent. The origin is
            // not reset here.
            if ((m_verticalDelta < 0 && ScrollViewer.VerticalOffset >= ScrollViewer.ScrollableHeight) ||
                (m_verticalDelta > 0 && ScrollViewer.VerticalOffset < 0.05))
            {
                if (m_verticalDelta < 0 && ScrollViewer.VerticalOffset >= ScrollViewer.ScrollableHeight)
                {
                    s_isLastScrollDown = true;
                }

                if (m_verticalDelta > 0 && ScrollViewer.VerticalOffset < 0.05)
                {
                    s_isLastScrollDown = false;
                }
                a_args.Handled = true;
                AlertChildOfMove = false;
                RaiseEventForParent(a_args);
            }
            else
            {
                ScrollVertically(m_verticalDelta);
                a_args.Handled = true;
                // Resets the origin's Y after each scroll, so the delta is incremental and not
                // measured from the first touch.
                m_touchOrigin.Y = a_args.GetTouchPoint(this).Position.Y;
            }
        }

        /// <summary>
        /// Mirrors ProcessVerticalScroll for the X axis.
        /// </summary>
        private void ProcessHorizontalScroll(TouchEventArgs a_args)
        {
            m_horizontalDelta = a_args.GetTouchPoint(this).Position.X - m_touchOrigin.X;

            // Only start tracking for movement if the delta is larger than a threshold
            if (Math.Abs(m_horizontalDelta) <= ScrollThreshold && !TouchPositionMoved)
            {
                a_args.Handled = true;
                return;
            }

            AlertChildOfMove = TouchPositionMoved = true;

            if ((m_horizontalDelta < 0 && ScrollViewer.HorizontalOffset >= ScrollViewer.ScrollableWidth) ||
                (m_horizontalDelta > 0 && ScrollViewer.HorizontalOffset < 0.05))
            {
                if (m_horizontalDelta < 0 && ScrollViewer.HorizontalOffset >= ScrollViewer.ScrollableWidth)
                {
                    s_isLastScrollRight = true;
                }

                if (m_horizontalDelta > 0 && ScrollViewer.HorizontalOffset < 0.05)
                {
                    s_isLastScrollRight = false;
                }
                a_args.Handled = true;
                AlertChildOfMove = false;
                RaiseEventForParent(a_args);
            }
            else
            {
                ScrollHorizontally(m_horizontalDelta);
                a_args.Handled = true;
                // Resets both X and Y of the origin, so with both axes enabled the vertical delta
                // on the next move is also measured from here.
                m_touchOrigin = a_args.GetTouchPoint(this).Position;
            }
        }
        
        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);

            // Releases capture only if this list holds it; the owner is cleared for all lists so
            // the next touch starts unclaimed.
            if (Equals(e.TouchDevice.Captured, this))
            {
                ReleaseTouchCapture(e.TouchDevice);
            }

            s_scrollOriginSource = null;
        }

        // This function is needed since ScrollViewer.Parent is null in some cases
        private void RaiseEventForParent(TouchEventArgs e)
        {
            // Get parent container
            if (!(Parent is UIElement parent))
            {
                return;
            }

            // A fresh TouchMove with the same device and timestamp, raised on the logical parent
            // with this list as Source.
            var args = new TouchEventArgs(e.TouchDevice, e.Timestamp)
            {
                RoutedEvent = UIElement.TouchMoveEvent,
                Source = this
            };

            // Cleared before raising so a parent PriroraListBox sees no owner in its OnTouchMove
            // and can claim the drag.
            s_scrollOriginSource = null;
            parent.RaiseEvent(args);
        }

        /// <summary>
        /// Virtual so subclasses can change how offsets are applied; callers check ScrollViewer for
        /// null first.
        /// </summary>
        protected virtual void ScrollToVerticalOffset(double offset)
        {
            ScrollViewer.ScrollToVerticalOffset(offset);
        }

        private void ScrollVertically(double delta)
        {
            // Overwrites the impulse on each step, so momentum reflects only the last move. Deltas
            // under 1 in size give impulse 0 and no scroll.
            m_verticalImpulse = CalculateScrollIncrement(delta);

            if (m_verticalImpulse == 0 || ScrollViewer == null)
            {
                return;
            }

            ScrollToVerticalOffset(ScrollViewer.VerticalOffset - delta);
        }

        protected void ScrollToHorizontalOffset(double offset)
        {
            ScrollViewer.ScrollToHorizontalOffset(offset);
        }

        private void ScrollHorizontally(double delta)
        {
            m_horizontalImpulse = CalculateScrollIncrement(delta);

            if (m_horizontalImpulse == 0 || ScrollViewer == null)
            {
                return;
            }

            ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset - delta);
        }

        internal void EndTouchScroll()
        {
            // Clears the drag flags so the next touch must pass the threshold again; the impulses
            // left by the last scroll step decide whether momentum follows.
            TouchPositionMoved = AlertChildOfMove = false;

            // Only need to start scroll timer if impulse is enough to travel more than one unit
            if (Math.Abs(m_verticalImpulse) > 1 || Math.Abs(m_horizontalImpulse) > 1)
            {
                m_scrollTimer.Start();
            }
        }

        /// <summary>
        /// Calculates the number of vertical lines to scroll per movement.
        /// </summary>
        private int CalculateScrollIncrement(double delta)
        {
            // Truncates the delta toward zero and scales by 4: -7.6 gives -1 × 7 × 4 = -28, and
            // 0.9 gives 0.
            return Math.Sign(delta) * (int)Math.Floor(Math.Abs(delta)) * 4;
        }

        /// <summary>
        /// Timer handler to reduce the remaining scroll and increment the scroll of the list.
        /// </summary>
        private void m_scrollTimer_Tick(object sender, EventArgs e)
        {
            // The debug name is set for the tick's work and cleared in finally, even if scrolling
            // throws.
            try
            {
                ThreadManager.AddAndSetDebugName("PriroraListBox.ScrollTimerTick");
                // Decay happens before scrolling, so the first tick moves 80% of the impulse; the
                // int cast truncates toward zero, so -3 becomes -2 and negative impulses also
                // reach 0.
                m_verticalImpulse = (int)(m_verticalImpulse * ScrollDeceleration);
                m_horizontalImpulse = (int)(m_horizontalImpulse * ScrollDeceleration);

                if (m_verticalImpulse == 0 && m_horizontalImpulse == 0)
                {
                    m_scrollTimer.Stop();
                    return;
                }

                // With no ScrollViewer the impulses still decay, and the timer stops once both
                // reach zero.
                if (ScrollViewer != null)
                {
                    if (m_verticalImpulse != 0)
                    {
                        ScrollToVerticalOffset(ScrollViewer.VerticalOffset - m_verticalImpulse);
                    }

                    if (m_horizontalImpulse != 0)
                    {
                        ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset - m_horizontalImpulse);
                    }
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Returns the same value as the ScrollViewer property.
        /// </summary>
        public ScrollViewer GetScrollViewer()
        {
            return ScrollViewer;
        }
    }
}
