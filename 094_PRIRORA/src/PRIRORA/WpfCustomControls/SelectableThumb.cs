/*
 * A Thumb that tracks a pressed state and a selected state, both two-way bindable. Pressing the
 * left mouse button or touching down sets IsPressed. The matching up event, or the thumb becoming
 * invisible, clears it. Each false-to-true change of IsPressed focuses the thumb and raises the
 * bubbling Press routed event. IsSelected changes only call a virtual hook for derived classes.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    public class SelectableThumb : Thumb
    {
        private TouchEventArgs touchDown;

        public SelectableThumb()
        {
            // Hides the keyboard focus rectangle, since pressing moves focus to the thumb.
            FocusVisualStyle = null;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Two-way by default, so a bound source sees presses made by the pointer and not only
        /// values pushed in.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register("IsPressed", typeof(bool), typeof(SelectableThumb),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PressedPropertyChanged));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(SelectableThumb), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedPropertyChanged));

        public static readonly RoutedEvent PressEvent = EventManager.RegisterRoutedEvent(
            "Press", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SelectableThumb));

        private static void PressedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((SelectableThumb)obj).OnIsPressedChanged();
        }

        /// <summary>
        /// Runs only when the value really changes, so repeated true assignments raise Press once;
        /// a release raises nothing.
        /// </summary>
        protected virtual void OnIsPressedChanged()
        {
            if (IsPressed)
            {
                Focus();
                RaisePressEvent();
            }
        }

        public bool IsPressed
        {
            get => (bool)GetValue(IsPressedProperty);
            set => SetValue(IsPressedProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public event RoutedEventHandler Press
        {
            add => AddHandler(PressEvent, value);
            remove => RemoveHandler(PressEvent, value);
        }

        protected void RaisePressEvent()
        {
            RaiseEvent(new RoutedEventArgs(PressEvent));
        }

        /// <summary>
        /// Clears a press that would otherwise stay set if the thumb is hidden before the up event
        /// arrives.
        /// </summary>
        protected virtual void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
            {
                IsPressed = false;
            }
        }

        private static void SelectedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((SelectableThumb)obj).OnIsSelectedChanged();
        }

        protected virtual void OnIsSelectedChanged()
        {
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            IsPressed = true;
        }

        /// <summary>
        /// OnIsPressedChanged already focuses when IsPressed changes; this extra call also focuses
        /// when IsPressed was already true.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            IsPressed = true;
            Focus();
            touchDown = e;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            IsPressed = false;
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            IsPressed = false;
        }
    }
}
