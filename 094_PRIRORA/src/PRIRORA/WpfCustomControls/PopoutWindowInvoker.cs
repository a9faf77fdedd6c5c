/*
 * A ContentControl that embeds a separate PopoutWindow in its template's WindowHost part by
 * passing the window's native handle, and shows or hides it through IsPresentingPopout. Setting
 * PopoutWindow moves the size, visibility and cancel-click handlers from the old window to the new
 * one, recomputes PopoutHeight, PopoutWidth and PopoutMargin, and hosts the window.
 * OnApplyTemplate also calls HostPopoutWindow, so hosting happens whichever of the template and
 * the window arrives last. Visibility flows both ways: IsPresentingPopout sets the window's
 * Visibility, and the window's IsVisibleChanged writes IsPresentingPopout back. The window is
 * closed once the control is both unloaded and left with a null DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.ComponentModel;
using System;
using System.Diagnostics;
using System.Windows.Data;
using PRIRORA.DisplayUtils;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;

namespace PRIRORA.WpfCustomControls
{
	[TemplatePart(Name = "PART_WindowHost", Type = typeof (WindowHost))]
	[TemplatePart(Name = "PART_WindowHostContainer", Type = typeof (FrameworkElement))]
	public class PopoutWindowInvoker : ContentControl, IInterCancellingPopup
	{
		private static readonly GuiSeverityTraceSource s_trace;
		/// <summary>
		/// Kept in a field so AddHandler and RemoveHandler get the same delegate instance;
		/// RemoveHandler only detaches a matching delegate.
		/// </summary>
		private readonly RoutedEventHandler _windowRoutedEventHandler;
		/// <summary>
		/// True between Loaded and Unloaded; CloseOnDeactivation only closes the window while this
		/// is false.
		/// </summary>
		private bool _isVisibleState;
		private WindowHost _windowHost;
		private FrameworkElement _windowHostPanel;
		public static readonly DependencyProperty PopoutHorizontalOffsetProperty;
		public static readonly DependencyProperty PopoutVerticalOffsetProperty;
		public static readonly DependencyProperty PopoutWindowProperty;
		/// <summary>
		/// The window the handlers are currently attached to, kept apart from the dependency
		/// property because by the time the change callback runs the property already holds the new
		/// window.
		/// </summary>
		private PopoutWindow _popoutWindow;
		private EventHandler<BoolValueEventArgs> _isPresentingPopoutChanged;
		public static readonly DependencyProperty IsPresentingPopoutProperty;
		/// <summary>
		/// Read-only keys mean only this class can write these values, through the private setters
		/// that Reposition and HandleReposition use; they read 2.0, 2.0 and zero margin until the
		/// first reposition.
		/// </summary>
		internal static readonly DependencyPropertyKey PopoutHeightPropertyKey;
		public static readonly DependencyProperty PopoutHeightProperty;
		internal static readonly DependencyPropertyKey PopoutWidthPropertyKey;
		public static readonly DependencyProperty PopoutWidthProperty;
		internal static readonly DependencyPropertyKey PopoutMarginPropertyKey;
		public static readonly DependencyProperty PopoutMarginProperty;

		static PopoutWindowInvoker()
		{
			s_trace = new GuiSeverityTraceSource(nameof(PopoutWindowInvoker), SourceLevels.Warning);
			PopoutHorizontalOffsetProperty = DependencyProperty.Register(nameof(PopoutHorizontalOffset), typeof (double), typeof (PopoutWindowInvoker), new PropertyMetadata(0.0, (_, __) => ((PopoutWindowInvoker) _).OnPopoutOffsetChanged()));
			PopoutVerticalOffsetProperty = DependencyProperty.Register(nameof(PopoutVerticalOffset), typeof (double), typeof (PopoutWindowInvoker), new PropertyMetadata(0.0, (_, __) => ((PopoutWindowInvoker) _).OnPopoutOffsetChanged()));
			PopoutWindowProperty = DependencyProperty.Register(nameof(PopoutWindow), typeof (PopoutWindow), typeof (PopoutWindowInvoker), new PropertyMetadata(null, (_,__) => ((PopoutWindowInvoker) _).OnPopoutWindowChanged()));
			// WPF runs this callback only when the value actually changes, so setting
			// IsPresentingPopout to its current value does not re-notify the selector or
			// listeners.
			IsPresentingPopoutProperty = DependencyProperty.Register(nameof(IsPresentingPopout), typeof (bool), typeof (PopoutWindowInvoker), new PropertyMetadata(false, (_, __) => ((PopoutWindowInvoker) _).OnIsPresentingPopoutChanged()));
			PopoutHeightPropertyKey = DependencyProperty.RegisterReadOnly(nameof(PopoutHeight), typeof (double), typeof (PopoutWindowInvoker), new PropertyMetadata(2.0));
			PopoutHeightProperty = PopoutHeightPropertyKey.DependencyProperty;
			PopoutWidthPropertyKey = DependencyProperty.RegisterReadOnly(nameof(PopoutWidth), typeof (double), typeof (PopoutWindowInvoker), new PropertyMetadata(2.0));
			PopoutWidthProperty = PopoutWidthPropertyKey.DependencyProperty;
			PopoutMarginPropertyKey = DependencyProperty.RegisterReadOnly(nameof(PopoutMargin), typeof (Thickness), typeof (PopoutWindowInvoker), new PropertyMetadata(new Thickness(0.0)));
			PopoutMarginProperty = PopoutMarginPropertyKey.DependencyProperty;
			DefaultStyleKeyProperty.OverrideMetadata(typeof (PopoutWindowInvoker), new FrameworkPropertyMetadata(typeof (PopoutWindowInvoker)));				// Explicit DefaultStyleKeyProperty override required when a ControlTemplate/PART... has been specified; presumably so the control may have another control template.
		}

		public PopoutWindowInvoker() : base()
		{
			_windowRoutedEventHandler = WindowButtonClickHandler;

			Unloaded += OnUnloaded;
			Loaded += OnLoaded;
			DataContextChanged += OnDataContextChanged;
		}

		/// <summary>
		/// Unloading alone is not enough to close; CloseOnDeactivation also needs DataContext to be
		/// null.
		/// </summary>
		private void OnUnloaded(object sender, EventArgs e) {
			_isVisibleState = false;
			CloseOnDeactivation();
		}
		private void OnLoaded(object sender, EventArgs e) {
			_isVisibleState = true;
		}
		/// <summary>
		/// A null DataContext while still loaded closes nothing, because _isVisibleState is still
		/// true; the close then happens on the later Unloaded.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			if (DataContext == null)
				CloseOnDeactivation();
		}
		private void CloseOnDeactivation() {
			if (!_isVisibleState && DataContext == null) {
				var popoutWindow = PopoutWindow;

				// A window that has already been closed is skipped, so repeated unloads or
				// DataContext resets do not close it twice.
				if (popoutWindow != null && !popoutWindow.HasBeenClosed) {
					s_trace.TraceEvent(TraceEventType.Information, 0, "PopoutWindowInvoker closing PopoutWindow \"{0}\".", popoutWindow.Name);

					popoutWindow.Close();
				}
			}
		}

		private WindowHost WindowHost {
			get { return _windowHost; }
			set { _windowHost = value; }
		}
		private FrameworkElement WindowHostPanel {
			get { return _windowHostPanel; }
			set { _windowHostPanel = value; }
		}

		public double PopoutHorizontalOffset
		{
			get { return (double) GetValue(PopoutHorizontalOffsetProperty); }
			set { SetValue(PopoutHorizontalOffsetProperty, value); }
		}
		public double PopoutVerticalOffset
		{
			get { return (double) GetValue(PopoutVerticalOffsetProperty); }
			set { SetValue(PopoutVerticalOffsetProperty, value); }
		}
		private void OnPopoutOffsetChanged() {
			Reposition();
		}

		public PopoutWindow PopoutWindow
		{
			get { return (PopoutWindow) GetValue(PopoutWindowProperty); }
			set { SetValue(PopoutWindowProperty, value); }
		}
		/// <summary>
		/// Detaches from the previous window first, so its size, visibility and click events no
		/// longer drive this control; with a null new value, Reposition zeroes the sizes and
		/// HostPopoutWindow returns early.
		/// </summary>
		private void OnPopoutWindowChanged() {
			var popoutWindow = _popoutWindow;
			if (popoutWindow != null) {
				popoutWindow.SizeChanged -= PopoutWindow_SizeChanged;
				popoutWindow.IsVisibleChanged -= PopoutWindow_IsVisibleChanged;

				popoutWindow.RemoveHandler(ButtonBase.ClickEvent, _windowRoutedEventHandler);
				_popoutWindow = null;
			}

			popoutWindow = PopoutWindow;
			if (popoutWindow != null) {
				_popoutWindow = popoutWindow;
				popoutWindow.SizeChanged += PopoutWindow_SizeChanged;
				popoutWindow.IsVisibleChanged += PopoutWindow_IsVisibleChanged;

				popoutWindow.AddHandler(ButtonBase.ClickEvent, _windowRoutedEventHandler);
			}
			Reposition();
			HostPopoutWindow();
		}

		public event EventHandler<BoolValueEventArgs> IsPresentingPopoutChanged {
			add { _isPresentingPopoutChanged += value; }
			remove { _isPresentingPopoutChanged -= value; }
		}

		public bool IsPresentingPopout
		{
			get { return (bool)GetValue(IsPresentingPopoutProperty); }
			set { SetValue(IsPresentingPopoutProperty, value); }
		}
		private void OnIsPresentingPopoutChanged() {
			// A closed window cannot be shown again, so the change is only traced, but the
			// selector and listeners below are still notified.
			if (!PopoutWindow.HasBeenClosed)
				PopoutWindow.Visibility = IsPresentingPopout ? Visibility.Visible : Visibility.Hidden;
			else
				s_trace.TraceEvent(TraceEventType.Error, 0, "Attempt to set PopoutWindow \"{0}\" visibility {1} but it's previously been Closed.", PopoutWindow.Name, IsPresentingPopout);

			// Opening registers this control as the current popup and closing clears it, which
			// lets the selector cancel one popup when another opens through the
			// IInterCancellingPopup members.
			InterCancellingPopupSelector.Instance.SetCurrentOpenPopupInstance(IsPresentingPopout ? this : null);
			_isPresentingPopoutChanged?.Invoke(this, IsPresentingPopout ? BoolValueEventArgs.True : BoolValueEventArgs.False);
		}

		public double PopoutHeight {
			get { return (double)GetValue(PopoutHeightProperty); }
			private set { SetValue(PopoutHeightPropertyKey, value); }
		}
		public double PopoutWidth {
			get { return (double)GetValue(PopoutWidthProperty); }
			private set { SetValue(PopoutWidthPropertyKey, value); }
		}
		public Thickness PopoutMargin {
			get { return (Thickness)GetValue(PopoutMarginProperty); }
			private set { SetValue(PopoutMarginPropertyKey, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			var template = Template;
			if (template == null)
				return;
			
			// FindName gives null when the template lacks a part, and the as cast gives null for a
			// part of the wrong type; HostPopoutWindow then returns early or skips the visibility
			// binding.
			WindowHost = template.FindName("PART_WindowHost", this) as WindowHost;
			WindowHostPanel = template.FindName("PART_WindowHostContainer", this) as FrameworkElement;

			HostPopoutWindow();
		}
		/// <summary>
		/// <c>Height</c> is handled by delivering to <c>PopoutWindow</c> so that it's enforced rather than justable suggested - in order to protect against the <c>PopoutWindow</c> presenting <c>Content</c>.
		/// </summary>
		public void SetPopoutWindowHeightAndOffset(double height, double horizontalOffset = 0.0, double verticalOffset = 0.0)
		{
			// Each offset assignment that changes a value triggers Reposition; setting the
			// window's Height can raise SizeChanged, which repositions again with the new size.
			// PopoutWindow must be set before this is called.
			PopoutHorizontalOffset = horizontalOffset;
			PopoutVerticalOffset = verticalOffset;
			PopoutWindow.Height = height;
		}

		private void HostPopoutWindow()
		{
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			var windowHost = WindowHost;
			if (windowHost == null)
			    return;
			var popoutWindow = PopoutWindow;
			if(popoutWindow == null)
				return;

			// The WindowHost receives only the native handle, taken from
			// WindowInteropHelper.Handle.
			windowHost.SetGuestWindow(new WindowInteropHelper(popoutWindow).Handle);

			// Bind the PopoutWindow visibility to that of the WindowHostPanel.
			var panel = WindowHostPanel;
			if (panel != null) {
				// With TwoWay mode, a change to the panel's Visibility reaches the window, and a
				// Visibility written on the window, such as by OnIsPresentingPopoutChanged, is
				// written back to the panel.
				popoutWindow.SetBinding(VisibilityProperty, new Binding {Source = panel, Path = new PropertyPath(VisibilityProperty), Mode = BindingMode.TwoWay});
			}
		}

		private void WindowButtonClickHandler(object sender, RoutedEventArgs routedEventArgs)
		{
			// Clicks raised anywhere inside the window bubble here; only a Button with IsCancel
			// set closes the popout, and any other click is ignored.
			var button = routedEventArgs.OriginalSource as System.Windows.Controls.Button;
			if(button != null && button.IsCancel)
				IsPresentingPopout = false;
		}
		private void PopoutWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			var source = sender as UIElement;
			// When this matches the value that caused the visibility change, no property change
			// occurs, so the loop with OnIsPresentingPopoutChanged stops after one round.
			IsPresentingPopout = source.IsVisible;
		}
		private void PopoutWindow_SizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs) {
			Reposition();
		}
		/// <summary>
		/// Places the popout relative to the content's width according to
		/// HorizontalContentAlignment. Right (and any other value) starts it at the content's right
		/// edge, Left ends it at the content's left edge, and Center or Stretch centres it.
		/// Example: sourceWidth 100, PopoutWidth 200, Center gives right = -(200-100)/2 = -50; with
		/// PopoutHorizontalOffset 10 the left margin is -40.
		/// </summary>
		private void Reposition()
		{
			var popoutWindow = PopoutWindow;
			if (popoutWindow == null) {
				HandleReposition();
				return;
			}

			// Content that is not a FrameworkElement, such as a plain string, counts as zero
			// width.
			var element = Content as FrameworkElement;
			double sourceWidth = 0;
			if (element != null)
				sourceWidth = element.ActualWidth;

			var horizontalAlignment = HorizontalContentAlignment;
			PopoutHeight = popoutWindow.ActualHeight;
			PopoutWidth = popoutWindow.ActualWidth;

			double right = sourceWidth;
			if (horizontalAlignment == HorizontalAlignment.Left)
				right = -PopoutWidth;
			else if (horizontalAlignment == HorizontalAlignment.Center || horizontalAlignment == HorizontalAlignment.Stretch)
				right = -((PopoutWidth - sourceWidth) / 2);

			PopoutMargin = new Thickness(PopoutHorizontalOffset + right, PopoutVerticalOffset, 0, 0);
			// The window is given the same offsets with their signs reversed.
			popoutWindow.SetRectangleOffset(-PopoutHorizontalOffset, -PopoutVerticalOffset);
		}
		private void HandleReposition() {
			PopoutHeight = 0;
			PopoutWidth = 0;
			PopoutMargin = new Thickness(0);
		}

		/// <summary>
		/// Both interface members go through IsPresentingPopout, so the change callback handles
		/// window visibility, the selector and the event in one place.
		/// </summary>
		void IInterCancellingPopup.Close() {
			IsPresentingPopout = false;
		}

		void IInterCancellingPopup.Open() {
			IsPresentingPopout = true;
		}
	}
}
