using PRIRORA.GUIUtils.Text;
using PRIRORA.Severity;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// 
    /// Text is auto-centered in the control.
    /// 
    /// Space assigned to this control in a layout is irrelevant; it will always be sized the same.
    /// This is NOT supposed to be a general-purpose UIElement, but it will do in a pinch.
    /// 
    /// This control is not meant to export actual ButtonClick events, only the CheckedChanged event.
    /// This is by design: a Checkbox should not fire a click event. A button will handle
    /// the MouseUp event.
    /// 
    /// I have tried to make use of as many DependencyProperties as I can so that this control can be used
    /// in XAML templates. There are a lot of fixed-value decisions to help performance that are hard coded.
    /// If there's interest, we could make those more generic.
    /// 
    /// THIS CONTROL IS MEANT TO BE USED ONLY AS A BACKGROUND/FOREGROUND PAIR IN A GRIDVIEW.
    /// </summary>
    public class SlimButton : UIElement
    {
        private static readonly SeverityTraceSource s_logger = new SeverityTraceSource(nameof(SlimButton));
        private static readonly Brush s_defaultBorderBrushColor = Brushes.Aqua;
        private static readonly Brush s_defaultBackFillColor = Brushes.Gray;

        public const double DefaultOpacityDimFactor = 0.8;
        public const double DefaultBorderThickness = 1.0;
        public static readonly DependencyProperty CheckedBackgroundBrushProperty =
            DependencyProperty.Register(
                "CheckedBackgroundBrush",
                typeof(Brush),
                typeof(SlimButton),
                new FrameworkPropertyMetadata(
                    Brushes.Transparent,
                    OnCheckedBackgroundBrushChanged));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(
                "ButtonText",
                typeof(string),
                typeof(SlimButton),
                new FrameworkPropertyMetadata(
                    "",
                    OnButtonTextChanged));

        private event EventHandler? CheckedChangedEvent;

        public Brush? CheckedBackgroundBrush
        {
            get => (Brush)GetValue(CheckedBackgroundBrushProperty);
            set => SetValue(CheckedBackgroundBrushProperty, value);
        }

        /// <summary>
        /// Any change to the checked brush schedules a redraw, as does a ButtonText change below.
        /// </summary>
        private static void OnCheckedBackgroundBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (SlimButton)d;
            obj.InvalidateVisual();
        }

        public string? ButtonText
        {
            get => (string?)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        private static void OnButtonTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (SlimButton)d;
            obj.InvalidateVisual();
        }

        // Only keep data around while the specific text element we manage looks the same.
        private FormattedText? m_formattedText = null;

        public event EventHandler? CheckedChanged
        {
            add => CheckedChangedEvent += value;
            remove => CheckedChangedEvent -= value;
        }

        public bool Checked { get; private set; } = false;
        public bool IsPressed { get; private set; } = false;
        public bool MouseIsOver { get; private set; } = false;
        public Brush? BackgroundBrush { get; set; } = null;
        public Brush? BorderBrush { get; set; } = null;
        public Brush? ForegroundBrush { get; set; } = null;
        public double Width { get; set; }
        public double Height { get; set; }
        public double BorderThickness { get; set; }
        public double XOffset { get; set; } = 0.0;
        public double YOffset { get; set; } = 0.0;
        public double CornerRadius { get; set; }
        public double MouseOverOpacityDimFactor { get; set; } = DefaultOpacityDimFactor;
        public double FontSize { get; set; }

        public SlimButton()
        {
            MouseOverOpacityDimFactor = DefaultOpacityDimFactor;
            BorderThickness = DefaultBorderThickness;
        }

        /// <summary>
        /// Force the check state, invoking the callback if needed if the state changed.
        /// </summary>
        /// <param name="newState"></param>
        public void SetCheckState(bool newState)
        {
            // Setting the current state again raises no event and causes no redraw.
            if (newState != Checked)
            {
                Checked = newState;
                InvalidateVisual();
                // Raised after the state and redraw request are set, so handlers read the new
                // Checked value.
                CheckedChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            MouseIsOver = true;
            InvalidateVisual();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            MouseIsOver = false;
            InvalidateVisual();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // The state toggles on any mouse-up over the control, even without a matching
            // mouse-down here; IsPressed is not checked.
            SendPress();
            IsPressed = false;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            IsPressed = true;
        }

        protected override void ArrangeCore(Rect finalRect)
        {
            // Shift by half the border thickness so the pen, which straddles the rectangle edge,
            // is not clipped: a 1.0 border moves the box by 0.5 on each axis.
            finalRect.X += XOffset + BorderThickness / 2.0;
            finalRect.Y += YOffset + BorderThickness / 2.0;
            base.ArrangeCore(finalRect);
        }

        protected override Size MeasureCore(Size availableSize)
        {
            // Ignores availableSize, so the parent layout never changes the size; Width 20 with
            // border 1.0 measures as 19, which together with the half-border shift keeps the outer
            // edge of the stroke inside Width.
            return new Size(Width - BorderThickness, Height - BorderThickness);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // General UI drawing helpers
            Pen borderPen = new Pen(BorderBrush ?? s_defaultBorderBrushColor, BorderThickness);

            // Basic Background
            Brush localBackgroundColor = BackgroundBrush ?? s_defaultBackFillColor;

            Rect renderRect = Rect.Empty;
            // A negative render size would throw in the Rect constructor; Rect.Empty then draws
            // nothing.
            if (RenderSize.Width >= 0.0 && RenderSize.Height >= 0.0)
            {
                renderRect = new Rect(new Size(RenderSize.Width, RenderSize.Height));
            }

            if (Checked && CheckedBackgroundBrush != null)
            {
                // Clone before touching Opacity so the shared brush held by the dependency
                // property, possibly frozen, is never changed; a dim factor of 0.8 on opacity 1.0
                // draws at 0.8 only while hovered.
                localBackgroundColor = CheckedBackgroundBrush.CloneCurrentValue();
                if (MouseIsOver)
                {
                    localBackgroundColor.Opacity = localBackgroundColor.Opacity * MouseOverOpacityDimFactor;
                }
            }

            // Brushes from the Brushes class come frozen already; freezing our own freezable copy
            // lets the render pass hold it without change tracking.
            if (!localBackgroundColor.IsFrozen && localBackgroundColor.CanFreeze && !ReferenceEquals(localBackgroundColor, BackgroundBrush))
            {
                localBackgroundColor.Freeze();
            }

            drawingContext.DrawRoundedRectangle(localBackgroundColor, borderPen, renderRect, CornerRadius, CornerRadius);

            if (!string.IsNullOrWhiteSpace(ButtonText))
            {
                DrawText(drawingContext);
            }
        }

        // Note that FontSize is relative the end users "monitor"/"display" DPI setting, dynamically provided by Windows.
        private void DrawText(DrawingContext drawingContext)
        {
            // Rebuild only when the text changes; brush changes alone reuse the cached
            // FormattedText, so a new ForegroundBrush shows after the next text change.
            if (m_formattedText == null || !object.Equals(ButtonText, m_formattedText.Text))
            {
                m_formattedText = FormattedTextUtils.MakeFormattedTextWithDefaults(this, ButtonText ?? "", ForegroundBrush ?? s_defaultBorderBrushColor, FontSize);
            }
            else
            {
                m_formattedText.SetFontSize(FontSize);
            }

            // Now that we have all the bounds, compute the position for the string.
            double x = RenderSize.Width / 2.0;
            // Vertical centre from the measured text height; x is the horizontal midpoint, so the
            // helper is expected to centre-align the text.
            double y = (RenderSize.Height - m_formattedText.Height) / 2.0;

            // Now draw the string.
            drawingContext.DrawText(m_formattedText, new Point(x, y));
        }

        /// <summary>
        /// Default press toggles the check state; derived types can override to change what a
        /// release does.
        /// </summary>
        protected virtual void SendPress() => SetCheckState(!Checked);
    }
}
