using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using PRIRORA.UtilsLib;

namespace PRIRORA.WpfCustomControls
{
	/// <summary>
	/// Adds mouse and touch event handling to a CheckBox
	/// </summary>
	public class PriroraCheckBox : CheckBox
	{
		/// <summary>
		/// Margin in device-independent units added to each side for touch bounds. For example, a
		/// 100x30 box gives a hit rect at (-20,-20) of size 140x70.
		/// </summary>
		private const double DefaultTouchExtend = 20;

		public static readonly DependencyProperty IsTouchedProperty;
		public static readonly DependencyProperty SetViewboxStretchProperty;

		static PriroraCheckBox()
		{
			IsTouchedProperty = DependencyProperty.Register(nameof(IsTouched), typeof(bool), typeof(PriroraCheckBox));
			SetViewboxStretchProperty = DependencyProperty.Register(nameof(SetViewboxStretch), typeof(Stretch), typeof(PriroraCheckBox));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(PriroraCheckBox), new FrameworkPropertyMetadata(typeof(PriroraCheckBox)));
		}

		// ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable
        private readonly Size touchLeaveExtend = new Size(DefaultTouchExtend, DefaultTouchExtend); // Inflates the size for touch mouse-bounds checking.

        public bool IsTouched
        {
            get => (bool)GetValue(IsTouchedProperty);
	        set => SetValue(IsTouchedProperty, value);
        }

		// ReSharper disable once InconsistentNaming
        public Stretch SetViewboxStretch
        {
            get => (Stretch) GetValue(SetViewboxStretchProperty);
	        set => SetValue(SetViewboxStretchProperty, value);
        }
        
        private bool mouseDown;

        /// <summary>
        /// Captures the mouse so the release reaches this box even off it. OnMouseLeftButtonUp then
        /// requires IsMouseOver before clicking.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            mouseDown = true;
            Focus();
            CaptureMouse();
        }
        
        protected override void OnTouchDown(TouchEventArgs e)
        {
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;

			// Based on WpfToolkit JTextBox.OnTouchDown(), and http://blogs.msdn.com/b/hybridstack/archive/2011/08/06/how-to-finger-enable-restrictedresize-window-to-replace-a-standard-title-bar.aspx
            IsTouched = true;
            Focus();
            // Captures only when no element holds the touch yet, so an existing capture is not
            // taken over.
            if (e.TouchDevice.Captured == null)
                CaptureTouch(e.TouchDevice);
            base.OnTouchDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            // mouseDown requires that the press started on this box. A press elsewhere followed by
            // a release here gives no click.
            if (IsMouseOver && mouseDown)
                base.OnClick();

            base.OnMouseLeftButtonUp(e);
            mouseDown = false;
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;

            if (Equals(e.TouchDevice.Captured, this))
                ReleaseTouchCapture(e.TouchDevice);

            // IsTouched has already been cleared if the touch left the extended rect or the box,
            // so those releases give no click.
            if (IsTouched)
                base.OnClick();

            base.OnTouchUp(e);
            IsTouched = false;
        }

        protected override void OnTouchLeave(TouchEventArgs e)
        {
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;

			// OnTouchUp() was not being called if an inside TextBox had been touched (and a keyboard would have come up), and thus the mouse was not releasing when touching elsewhere on the panel.
			// While this method won't be called, didn't cut out OnMouseLeftButtonDown() doing the "Focus" bit, and the mouse still gets released. The keyboard still didn't get dismissed.
			IsTouched = false;

			base.OnTouchLeave(e);
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
			// ReSharper disable once AnnotateNotNullTypeMember JetBrains.Annotations bug http://youtrack.jetbrains.net/issue/RSRP-425092
			if (!IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
				return;
            
            base.OnTouchMove(e);

            // Determine whether or not the touch is remained in the bounds of the button

            var touchPoint = e.GetTouchPoint(this);

            // The touch position is relative to this control, matching a rect built from
            // RenderSize at the origin and inflated on every side.
            if (!GetExtendedHitBoundingRect().Contains(touchPoint.Position))
                IsTouched = false;
        }
        
        private Rect GetExtendedHitBoundingRect()
        {
            var rect = new Rect(RenderSize);
            rect.Inflate(touchLeaveExtend);
            return rect;
        }
	}
}
