using System;
using System.Diagnostics;
using Win32API = PRIRORA.Utils.NativeInterop.Win32.User32;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using PRIRORA.Severity;
using Utils;

namespace PRIRORA.WpfCustomControls
{
	/// <summary>
	/// TouchScrollingListBox is a subset of ListBox.
	/// It focus on scrolling using touch screen and implement an extra SelectAndViewItem property.
	/// Use this control as normal ListBox, but just be aware that scrolling is set to Pixel unit.
	/// </summary>
	public class TouchScrollingListBox : ListBox
	{
		#region Construct / Destruct + AttachAssistant
		/// <summary>
		/// The default style key makes the control use its own theme template, which must supply
		/// PART_ListScrollViewer.
		/// </summary>
		static TouchScrollingListBox() 
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(TouchScrollingListBox),
				new FrameworkPropertyMetadata(typeof(TouchScrollingListBox))
				);

			AttachAssistant();
		}

		public TouchScrollingListBox()
		{
			// Set the timer interval for stepping (step less each time).
			m_scrollTimer.Interval = s_scrollThreshold;

			// Register a tick handler.
			m_scrollTimer.Tick += new EventHandler(m_scrollTimer_Tick);

			// Register a Loaded handler
			this.Loaded += new RoutedEventHandler(TouchScrollingListBox_Loaded);
		}

		static object PixelScrollUnitValue { get; set; }
		static DependencyProperty VirtualizingPanelScrollUnitProperty { get; set; }
		
		#endregion
		
		#region SelecetAndViewItem
		/// <summary>
		/// Dependency Property for <see cref="SelectAndViewItem" />
		/// </summary>
		public static readonly DependencyProperty SelectAndViewItemIndexProperty = 
			DependencyProperty.Register("SelectAndViewItem", typeof(object), typeof(TouchScrollingListBox), 
			new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSelectAndViewItemPropertyChanged)));
		
		/// <summary>
		/// Property <see cref="SelectAndViewItem" />
		/// </summary>
		public object SelectAndViewItem
		{
			get { return GetValue(SelectAndViewItemIndexProperty); }
			set { SetValue(SelectAndViewItemIndexProperty, value); }
		}

		/// <summary>
		/// Selects the new value and scrolls it into view if it is one of the items.
		/// </summary>
		static void OnSelectAndViewItemPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) 
		{
            TouchScrollingListBox listBox = (TouchScrollingListBox)source;
			object newValue = e.NewValue;
            int index = listBox.Items.IndexOf(newValue);
			if (index >= 0) 
			{
                listBox.ScrollIntoView(newValue);
				listBox.SelectedItem = newValue;
			}
		}
		
		#endregion
		
		#region Behaviors and Overrides

        private readonly DispatcherTimer m_scrollTimer = new DispatcherTimer();

        /// <summary>
        /// Each timer tick keeps two thirds of the delta, truncated: 120, 80, 53, 35, 23, 15, 10,
        /// 6, 4, 2, 1, 0, then the timer stops.
        /// </summary>
        private const double ScrollDeceleration = 0.6666666666666666;
		/// <summary>
		/// Movement in pixels, measured from the touch-down point, that must be exceeded before a
		/// drag counts as a scroll, so a small wobble during a tap still selects.
		/// </summary>
		private const double ScrollThreshold = 30;
		private static readonly TimeSpan s_scrollThreshold = TimeSpan.FromMilliseconds(50);
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TouchScrollingListBox", true);

		private bool m_isScrolling;
		private int m_scrollDelta;
		private TouchPoint m_lastPoint;
		private bool m_isTouchScrolled;
		private ScrollViewer m_listScroller;

		/// <summary>
		/// Looks up the pixel scroll unit used for list items.
		/// </summary>
		private static void AttachAssistant()
		{
			VirtualizingPanelScrollUnitProperty = null;
			// The scroll unit property is looked up at run time, so the control still loads where
			// the framework does not define it; the pixel unit is then never set.
			FieldInfo piScroll = typeof(VirtualizingPanel).GetField("ScrollUnitProperty", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			if (piScroll == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot find ScrollUnitProperty");
				return; //Can't find additional property
			}
			else 
			{
				VirtualizingPanelScrollUnitProperty = (DependencyProperty)piScroll.GetValue(null);
	            Assembly assembly = typeof(Window).Assembly;
				Type styleType = assembly.GetType("System.Windows.Controls.ScrollUnit");
				PixelScrollUnitValue = Enum.Parse(styleType, "Pixel");
			}

		}

		private void DisconnectServer()
		{
			if (VirtualizingPanelScrollUnitProperty != null)
			{
                // Pixel scroll units let the offsets set during a drag move by pixels instead of
                // by whole items.
                this.SetValue(VirtualizingPanelScrollUnitProperty, PixelScrollUnitValue);
			}
		}

        private void TouchScrollingListBox_Loaded(object sender, RoutedEventArgs e)
		{
			DisconnectServer();

			// The unit only needs setting once, so the handler removes itself after it first runs.
			this.Loaded -= new RoutedEventHandler(TouchScrollingListBox_Loaded);
		}

		/// <summary>
		/// Called when the UI element's template is applied.
		/// </summary>
		public override void OnApplyTemplate() 
		{
			// Call the base implementation.
			base.OnApplyTemplate();

			
			// Access the template.
			ControlTemplate template = Template;

			// Guard against bad template.
			if (template == null) 
				return;

            AttachContext(template);
		}

		// Gets a reference to the scrolling container.
		private void AttachContext(ControlTemplate template) 
		{
			// Get parts from template.
			m_listScroller = template.FindName("PART_ListScrollViewer", this) as ScrollViewer;
				
			if (m_listScroller == null)
			{
				System.Console.WriteLine("Error: TouchScrollingListBox expecting PART_ListScrollViewer!");
			}
		}

		/// <summary>
		/// Called when <see cref="E:System.Windows.UIElement.PreviewTouchMove" /> is invoked.
		/// </summary>
		/// <param name="touchEventArgs"><see cref="T:System.Windows.Input.TouchEventArgs" /> that contains the data for the event.</param>
		protected override void OnPreviewTouchMove(TouchEventArgs touchEventArgs) 
		{
			// Scroll if item is not a scrollable text control
			if (touchEventArgs.OriginalSource.GetType() != typeof(TouchScrollableTextDisplay))
				OnTouchScroll(touchEventArgs.GetTouchPoint(this));
		}

		/// <summary>
		/// Handle elastic boundary animation because VirtualizedStackPanel will handle 
		/// CanContentScroll badly.
		/// </summary>
        /// <param name="e"></param>
		protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e) 
		{
			// Marking the feedback handled stops the window from bouncing when a manipulation hits
			// the end of the list.
			e.Handled = true;
		}

		/// <summary>
		/// Call Capture TouchList/ListBoxItem to let it capture the events and be notified to move
		/// up/down by TouchListBox. Because we want Touchy scrolling to NOT select item underlying, 
		/// but click action to select the item.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride() 
		{
			return new CapturingListBoxItem();
		}

		/// <summary>
		/// Override in order to enable 
		/// generate CapturingList/ListBoxItem.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item) 
		{
			return item is CapturingListBoxItem;
		}

        /// <summary>
        /// TimerTick Handler for deceleration.
        /// </summary>
        private void m_scrollTimer_Tick(
            object sender,
            EventArgs e)
        {
            try
            {
                // Each tick runs between CloseConfig and DisableNode, and the finally makes sure
                // DisableNode runs even when the scroll step throws.
                ControlProviderPaneSite.CloseConfig("TouchScrollingListBox.ScrollTimerTick");
                m_scrollDelta = (int)(m_scrollDelta * ScrollDeceleration);

                // Check for end of animation.
                if (m_scrollDelta == 0)
                {
                    m_scrollTimer.Stop();
                    return;
                }

                // Step based on delta.
                if (m_listScroller != null)
                {
                    m_listScroller.ScrollToVerticalOffset(m_listScroller.VerticalOffset - m_scrollDelta);
                }
            }
            finally
            {
                ControlProviderPaneSite.DisableNode();
            }
        }

		/// <summary>
		/// This method received Y moving by touch screen and scroll it.
		/// </summary>
        /// <param name="currentPoint"></param>
		private void OnTouchScroll(TouchPoint currentPoint) 
		{
			// Determine touch offset.
            Vector offsetVector;

            // m_lastPoint is normally set on touch down. Before the threshold is passed it is not
            // moved, so the offset keeps growing from the first point until it goes over 30.
            if (m_lastPoint != null)
            {
                offsetVector = currentPoint.Position - m_lastPoint.Position;
            }
            else
            {
                // Capture last point
                m_lastPoint = currentPoint;
                offsetVector = new Vector(0, 0);
            }

            double offset = offsetVector.Y;

			// Wait until a scrolling threshold is reached before beginning 
			// a pan operation.
			if (!m_isScrolling) 
			{
				// Wait until a threshold is reached to begin scrolling.
				if (Math.Abs(offset) > ScrollThreshold)
				{
					// Start scroll
					m_isScrolling = true;
				}
				// If not scrolling, just return without executing further
				else 
					return;
			}

            // The flick speed is four times the last move, rounded toward zero: a 12.7 pixel move
            // gives 48. Only the coasting after release uses this value.
            m_scrollDelta = Math.Sign(offset) * 
				((int)Math.Floor(Math.Abs(offset))) * 4;

			// Handle a scroll translation
			if (m_scrollDelta != 0)
			{
				// Provide continuity by storing last point
				m_lastPoint = currentPoint;

				// Perform scroll
				if (m_listScroller != null)
				{
                    // The content follows the finger one to one, so a downward drag lowers the
                    // offset.
                    m_listScroller.ScrollToVerticalOffset(m_listScroller.VerticalOffset - offsetVector.Y);
				}

				// Provide visual that we are scrolling
				m_isTouchScrolled = true;
			}
		}

        /// <summary>
        /// Gets the scroll viewer of the list.
        /// </summary>
        /// <returns></returns>
        public System.Windows.Controls.ScrollViewer GetScrollViewer()
        {
            return m_listScroller;
        }

		#endregion
		
		#region CapturingListBoxItem
		/// <summary>
		/// Define our own listboxitems and take up capture calls to increase coordination between the two.
		/// </summary>
		public class CapturingListBoxItem : ListBoxItem
		{
			#region New Routed Events

			public static readonly RoutedEvent ReselectedEvent = EventManager.RegisterRoutedEvent(
				"Reselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CapturingListBoxItem));

			public event RoutedEventHandler Reselected
			{
				add { AddHandler(ReselectedEvent, value); }
				remove { RemoveHandler(ReselectedEvent, value); }
			}

			#endregion

			private TouchScrollingListBox RebuildNode
			{
				get
				{ 
					return ItemsControl.ItemsControlFromItemContainer(this) as TouchScrollingListBox;
				}
			}

			private void DetachMenu()
			{
				RaiseEvent(new RoutedEventArgs(ReselectedEvent) { Source = this });
			}

			private long m_ticksPrevUp;

			/// <summary>
			/// Provide default capture behavior
			/// </summary>
			protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
			{
				CaptureMouse();
			}

    		/// <summary>
			///  If capture is in effect, then e.handled = true. This is important to suppress mouse-enabled selection.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
			{
				ReleaseMouseCapture();
				// If m_isTouchScrolled, don't  allow item selection.				
				if(RebuildNode!=null)
				{ 
					// A release that ends a drag must not select. The flag is reset here so the
					// next tap works again.
					if (RebuildNode.m_isTouchScrolled)
					{
						e.Handled  = true;
						RebuildNode.m_isTouchScrolled = false;
					}
					else if (!IsSelected)
						IsSelected = true;
					else
						DetachMenu();
				}
				base.OnPreviewMouseUp(e);
			}

			/// <summary>
			/// When capturing is in effect,  not handled, because we need base routine to select it.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnPreviewTouchDown(TouchEventArgs e)
			{
				// Capturing the touch lets this item keep getting moves and the up event even when
				// the finger leaves it while scrolling.
				CaptureTouch(e.TouchDevice);

				//re-initialize public properties
				RebuildNode.m_isScrolling = false;
				RebuildNode.m_lastPoint = e.GetTouchPoint(RebuildNode);
				RebuildNode.m_isTouchScrolled = false;

                // Turn off any running step scroll effect.
                RebuildNode.m_scrollTimer.Stop();
				base.OnPreviewTouchDown(e);
			}

			/// <summary>
			/// Handle double click		
			/// </summary>
			/// <param name="e"></param>
			protected override void OnPreviewTouchUp(TouchEventArgs e)
			{
				// check for double click
				if (Stopwatch.GetTimestamp() - m_ticksPrevUp <
					Stopwatch.Frequency * Win32API.GetDoubleClickTime() / 1000)
				{
					// Synthesize RoutedEvent MouseDoubleClickEvent
					MouseButtonEventArgs mouseArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
					{
						RoutedEvent = Control.MouseDoubleClickEvent
					};

					// Raise event
					RaiseEvent(mouseArgs);
				}

				// Record previous up event
				m_ticksPrevUp = Stopwatch.GetTimestamp();
			}

        
			/// <summary>
			/// Mark trigger if capture is released, otherwise select it directly.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnTouchUp(TouchEventArgs e)
			{
				//Should call before anything wasting time
				ReleaseTouchCapture(e.TouchDevice);

				if (RebuildNode == null)
					return;
				RebuildNode.m_isScrolling = false;
				if (RebuildNode.m_isTouchScrolled)
				{
					e.Handled = true;
					RebuildNode.m_isTouchScrolled = false;
					
					// Initiate step effect as necessary.
					if (Math.Abs(RebuildNode.m_scrollDelta) > 1) //m_scrollDelta determined by speed
						RebuildNode.m_scrollTimer.Start();
				}
				else if (!IsSelected)
				{
					IsSelected = true;
			
				}else //Click on the item event.
				{
					DetachMenu();
				}
			}
		}
		#endregion
	}
}
