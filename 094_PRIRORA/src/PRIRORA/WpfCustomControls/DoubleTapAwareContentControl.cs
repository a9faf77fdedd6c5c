namespace PRIRORA.WpfCustomControls
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
    using Native = PRIRORA.Utils.NativeInterop.Win32.User32;

    /// <summary>
    /// A content control that implements a touch double tap event.  This event does not
    /// replace standard touch events, but is offered as an additional interactive measurement to
    /// control visuals with touch for broader user options navigation.
    /// Control visuals, not full device navigation via touch.  Use the <see cref="TouchDoubleTap"/>
    /// event to detect when the user has performed a double tap on the display with a sufficient rapidity
    /// of taps.
    /// </summary>
    public class DoubleTapAwareContentControl : ContentControl
    {
        /// <summary>
        /// Backing store for the time since the last touch up event.
        /// </summary>
        private long _previousTouchUp;

        /// <summary>
        /// The touch double tap event is a routed event to ensure that if any control within the control's visual tree
        /// initially handles the event while bubbling, the event can be handled by an ancestor in the visual tree as well.
        /// Note that <see cref="OnTouchDoubleTap"/> can only be called when touch has been enabled in the full
        /// device.  This can be verified by using <see cref="ProcessUtil.ShouldHandleTouchEvents"/>.
        /// </summary>
        public static readonly RoutedEvent TouchDoubleTapEvent;

        /// <summary>
        /// Static Ctor to initialize the Touch Double Tap event.
        /// </summary>
        static DoubleTapAwareContentControl()
        {
            // Bubbling lets an ancestor respond to the double tap even after a child has marked it
            // handled, if it registered for handled events.
            TouchDoubleTapEvent = EventManager.RegisterRoutedEvent("TouchDoubleTap", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof (DoubleTapAwareContentControl));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleTapAwareContentControl), new FrameworkPropertyMetadata(typeof(DoubleTapAwareContentControl)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleTapAwareContentControl"/> class.
        /// </summary>
        public DoubleTapAwareContentControl()
        {
        }

        /// <summary>
        /// Occurs when the user double taps a touch alike control.
        /// </summary>
        public event RoutedEventHandler TouchDoubleTap
        {
            add { AddHandler(TouchDoubleTapEvent, value); }
            remove { RemoveHandler(TouchDoubleTapEvent, value); }
        }

        /// <summary>
        /// Called when we detect a user double tap with a touch device.
        /// </summary>
        private void OnTouchDoubleTap()
        {
            RaiseEvent(new RoutedEventArgs(TouchDoubleTapEvent) { Source = this });
        }

        /// <summary>
        /// Called when an unhandled Touch UP event occurs.
        /// </summary>
        /// <param name="e">The event info</param>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            // No tap times are recorded while touch handling is off, so a tap after it is turned
            // back on never pairs with a stale one.
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

            long now = Stopwatch.GetTimestamp();
            // The system double-click time in milliseconds is converted to Stopwatch ticks; with
            // 500 ms and a 10 MHz frequency the window is 5,000,000 ticks.
            if (now - _previousTouchUp < (Stopwatch.Frequency * Native.GetDoubleClickTime())/1000)
                OnTouchDoubleTap();

            // Updated on every tap, so three quick taps raise the event twice: on the second and
            // on the third.
            _previousTouchUp = now;
        }
    }
}
