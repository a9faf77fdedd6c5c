/*
 * A WPF window that binds close, resize and drag behaviour to named parts of its template and
 * centers itself over the application's main window once the template is applied. Mouse and touch
 * resizing share _isResizing, _sizeOnMouseDown and _pointOnMouseDown. A press records the starting
 * size and point and captures the grip, each move passes the offset from that point to
 * ResizeWindow, and a release clears the state and the capture. Dragging by the header or footer
 * uses DragMove for the mouse and hands touch to a TouchDragWindowPositioner, but only while
 * ProcessUtil.ShouldHandleTouchEvents is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// This class extends the base windows for providing a rezisable Win8 like window.
    /// </summary>
    public class HeaderWindow : AppMenuWindow
    {
        #region Fields

        /// <summary>
        /// Registered in the static constructor as a string property with a null default.
        /// </summary>
        public static readonly DependencyProperty HeaderTitleProperty;
        private Size _sizeOnMouseDown;
        private Point _pointOnMouseDown;
        private bool _isResizing;
        /// <summary>
        /// Milliseconds from Environment.TickCount at the last touch-driven resize, used to apply
        /// at most one resize per 100 ms of touch movement.
        /// </summary>
        private int _lastTick = Environment.TickCount;
        /// <summary>
        /// Id of the touch device that started the current resize, or -1 when no touch owns it, so
        /// that move and up events from other fingers are ignored.
        /// </summary>
        private int _currentTouchId = -1;
        private readonly TouchDragWindowPositioner _dragPositioner;

        // Control parts.
        private Button _closeButton;
        private Control _resizeHandle;
        private Control _headerDragHandle;
        private Control _footerDragHandle;

        #endregion

        #region Constructor

        static HeaderWindow()
        {
            HeaderTitleProperty =
                DependencyProperty.Register( "HeaderTitle", typeof( string ), typeof( HeaderWindow ),
                new UIPropertyMetadata( null ) );

            // Makes WPF look up the default style keyed by this type, and that style's template
            // must name the PART_ elements found in BindTemplateParts.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( HeaderWindow ), new FrameworkPropertyMetadata( typeof( HeaderWindow ) ) );
        }

        public HeaderWindow()
        {
            // Create helper class.
            _dragPositioner = new TouchDragWindowPositioner( this );

            // Turns off press-and-hold right-click emulation, so a finger resting on a handle is
            // not taken as a right click.
            Stylus.SetIsPressAndHoldEnabled( this, false );
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets Title string dependencyProperty.
        /// </summary>
        public string HeaderTitle
        {
            get
            {
                return (string)GetValue( HeaderTitleProperty );
            }
            set
            {
                SetValue( HeaderTitleProperty, value );
            }
        }

        #endregion

        /// <summary>
        /// This method is called when a template is applied in the windows.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var template = Template;

            // Without a template, no parts are bound and the window is not centered.
            if( template == null )
            {
                return;
            }
            BindTemplateParts( template );

            // Centers on the main window using this window's Height and Width. For example, with a
            // main window at Top 100 and Height 600 and this window's Height 400, Top becomes 100
            // + (600 - 400) / 2 = 200. This needs Application.Current.MainWindow to be set.
            Top = System.Windows.Application.Current.MainWindow.Top + ( ( System.Windows.Application.Current.MainWindow.Height - Height ) / 2 );
            Left = System.Windows.Application.Current.MainWindow.Left + ( ( System.Windows.Application.Current.MainWindow.Width - Width ) / 2 );
        }

        /// <summary>
        /// Gets references to the template parts and adds event handlers.
        /// </summary>
        /// <param name="controlTemplate">The control template.</param>
        void BindTemplateParts( ControlTemplate controlTemplate )
        {
            // Close button.
            _closeButton = controlTemplate.FindName( "PART_CloseButton", this ) as Button;
            // Each part is optional, and a missing part just leaves that behaviour unhooked.
            if( _closeButton != null )
            {
                _closeButton.Click += CloseButton_Click;
                _closeButton.TouchUp += CloseButton_TouchUp;
            }

            // Resize grip.
            _resizeHandle = controlTemplate.FindName( "PART_ResizeHandle", this ) as Control;
            if( _resizeHandle != null )
            {
                _resizeHandle.MouseLeftButtonDown += ResizeGrip_MouseLeftButtonDown;
                _resizeHandle.MouseMove += ResizeGrip_MouseMove;
                _resizeHandle.MouseLeftButtonUp += ResizeGrip_MouseLeftButtonUp;
                _resizeHandle.TouchDown += ResizeGrip_TouchDown;
                _resizeHandle.TouchMove += ResizeGrip_TouchMove;
                _resizeHandle.TouchUp += ResizeGrip_TouchUp;
            }

            // Drag handle at the header.
            _headerDragHandle = controlTemplate.FindName( "PART_HeaderDragHandle", this ) as Control;
            if( _headerDragHandle != null )
            {
                _headerDragHandle.MouseLeftButtonDown += DragHandle_MouseLeftButtonDown;
                _headerDragHandle.TouchDown += DragHandle_TouchDown;
                _headerDragHandle.TouchUp += DragHandle_TouchUp;
                _headerDragHandle.TouchMove += DragHandle_TouchMove;
            }

            // Drag handle at the footer.
            _footerDragHandle = controlTemplate.FindName( "PART_FooterDragHandle", this ) as Control;
            if( _footerDragHandle != null )
            {
                // The footer shares the header's handlers, so both handles drag the window the
                // same way.
                _footerDragHandle.MouseLeftButtonDown += DragHandle_MouseLeftButtonDown;
                _footerDragHandle.TouchDown += DragHandle_TouchDown;
                _footerDragHandle.TouchUp += DragHandle_TouchUp;
                _footerDragHandle.TouchMove += DragHandle_TouchMove;
            }
        }

        private void CloseButton_Click( object sender, RoutedEventArgs e )
        {
            // Close window.
            Hide();
        }

        private void CloseButton_TouchUp( object sender, TouchEventArgs e )
        {
            // Close window.
            Hide();
        }

        /// <summary>
        /// The delta is the start point minus the current point, so dragging right or down gives a
        /// negative delta that grows the window. For example, a start width of 500 with the pointer
        /// moved 40 right gives delta.X = -40 and a width of 540. Sizes are always computed from
        /// the size at press time, so moves do not add up, and only the minimum is clamped.
        /// </summary>
        private void ResizeWindow( Vector delta )
        {
            double width;
            double height;

            if( _sizeOnMouseDown.Width - delta.X < MinWidth )
            {
                width = MinWidth;
            }
            else
            {
                width = _sizeOnMouseDown.Width - delta.X;
            }

            if( _sizeOnMouseDown.Height - delta.Y < MinHeight )
            {
                height = MinHeight;
            }
            else
            {
                height = _sizeOnMouseDown.Height - delta.Y;
            }

            Width = width;
            Height = height;
        }

        private void ResizeGrip_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            _isResizing = true;
            // The pointer is taken relative to the window, whose top-left corner stays fixed while
            // resizing, so later positions share the same frame.
            _sizeOnMouseDown = new Size( ActualWidth, ActualHeight );
            _pointOnMouseDown = e.GetPosition( this );

            // Capturing keeps MouseMove arriving at the grip when a fast drag leaves its bounds.
            Mouse.Capture( _resizeHandle );
        }

        private void ResizeGrip_MouseMove( object sender, MouseEventArgs e )
        {
            if( _isResizing )
            {
                var vector = _pointOnMouseDown - e.GetPosition( this );
                ResizeWindow( vector );
            }
        }

        private void ResizeGrip_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            _isResizing = false;
            Mouse.Capture( null );
        }

        private void ResizeGrip_TouchDown( object sender, TouchEventArgs e )
        {
            _isResizing = true;
            _sizeOnMouseDown = new Size( ActualWidth, ActualHeight );
            _pointOnMouseDown = e.GetTouchPoint( this ).Position;

            _currentTouchId = e.TouchDevice.Id;

            e.TouchDevice.Capture( _resizeHandle );
        }

        private void ResizeGrip_TouchMove( object sender, TouchEventArgs e )
        {
            if( _isResizing && _currentTouchId == e.TouchDevice.Id )
            {
                var vector = _pointOnMouseDown - e.GetTouchPoint( this ).Position;

                int currentTick = Environment.TickCount;
                // Moves that come within 100 ms of the last applied resize are dropped. The int
                // subtraction keeps the difference correct when TickCount wraps.
                if( currentTick - _lastTick > 100 )
                {
                    _lastTick = currentTick;
                    ResizeWindow( vector );
                }
            }
        }

        private void ResizeGrip_TouchUp( object sender, TouchEventArgs e )
        {
            // Only the touch that started the resize can end it and release the capture.
            if( _isResizing && _currentTouchId == e.TouchDevice.Id )
            {
                _isResizing = false;
                _currentTouchId = -1;
                e.TouchDevice.Capture( null );
            }
        }

        private void DragHandle_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            // DragMove needs the left button held, which is why it runs from this button-down
            // handler.
            DragMove();
        }

        private void DragHandle_TouchDown( object sender, TouchEventArgs e )
        {
            // The global touch switch gates every touch drag step, so begin, update and end are
            // skipped together.
            if( !ProcessUtil.ShouldHandleTouchEvents ) return;

            // The pressed handle is passed to the positioner as the input element.
            _dragPositioner.BeginDrag( e, sender as IInputElement );
        }

        private void DragHandle_TouchUp( object sender, TouchEventArgs e )
        {
            if( !ProcessUtil.ShouldHandleTouchEvents ) return;

            _dragPositioner.EndDrag( e );
        }

        private void DragHandle_TouchMove( object sender, TouchEventArgs e )
        {
            if( !ProcessUtil.ShouldHandleTouchEvents ) return;

            _dragPositioner.UpdateDrag( e, sender as IInputElement );
        }
    }
}
