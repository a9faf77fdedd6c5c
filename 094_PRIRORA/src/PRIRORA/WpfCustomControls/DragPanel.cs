namespace PRIRORA.WpfCustomControls
{
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using PRIRORA.UtilsLib.Ranges;

    /// <summary>
    /// Provides a Panel that allows drag-and-drop of elements.  It can perform a surface clip by restricting
    /// overflowing element exposure.
    /// </summary>
    public class DragPanel : Canvas
    {
        /// <summary>
        /// Defines a method used when handling the <see cref="DragPanel.VisualChildrenChanged"/> event.
        /// </summary>
        /// <param name="visualAdded">The added visual</param>
        /// <param name="visualRemoved">The removed visual</param>
        public delegate void VisualChildrenChangedHandler(DependencyObject visualAdded, DependencyObject visualRemoved);

        /// <summary>
        /// The handlers for the visual children changed event
        /// </summary>
        private VisualChildrenChangedHandler _visualChildrenChangedHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="DragPanel"/> class.
        /// </summary>
        public DragPanel()
        {
            // Manipulation events are enabled for touch dragging, and a transparent background
            // makes empty panel areas hit-testable.
            this.IsManipulationEnabled = true;
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// LeftRightLimit Dependency property
        /// </summary>
        public static readonly DependencyProperty LeftRightLimitProperty = DependencyProperty.RegisterAttached("LeftRightLimit", typeof(double), typeof(DragPanel), new PropertyMetadata(0.0));

        /// <summary>
        /// The location changed event will bubble up through the visual tree.
        /// </summary>
        public static readonly RoutedEvent LocationChangedEvent = EventManager.RegisterRoutedEvent("LocationChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DragPanel));


        /// <summary>
        /// Sets the LeftRight Limit for a DependencyObject
        /// </summary>
        /// <param name="element">The object</param>
        /// <param name="value">The value</param>
        public static void SetLeftRightLimit(DependencyObject element, double value)
        {
            element.SetValue(LeftRightLimitProperty, value);
        }

        /// <summary>
        /// Gets the LeftRight Limit for a DependencyObject
        /// </summary>
        /// <param name="element">The object</param>
        /// <returns>The limit</returns>
        public static double GetLeftRightLimit(DependencyObject element)
        {
            return (double)element.GetValue(LeftRightLimitProperty);
        }

        /// <summary>
        /// Attached property for adding a <see cref="LocationChangedEvent"/> handler to a visual.
        /// </summary>
        /// <param name="obj">The element to add a handler on.</param>
        /// <param name="handler">The handler to add.</param>
        public static void AddLocationChangedHandler(DependencyObject obj, RoutedEventHandler handler)
        {
            // Handlers can only be added to UIElements; other objects are silently skipped.
            if (obj is UIElement element)
            {
                element.AddHandler(LocationChangedEvent, handler);
            }
        }

        /// <summary>
        /// Attached property for removing a <see cref="LocationChangedEvent"/> handler from a visual.
        /// </summary>
        /// <param name="obj">The element to removeHandler an event handler from</param>
        /// <param name="handler">The handler to be removed</param>
        public static void RemoveLocationChangedHandler(DependencyObject obj, RoutedEventHandler handler)
        {
            if (obj is UIElement element)
            {
                element.RemoveHandler(LocationChangedEvent, handler);
            }
        }

       

        /// <summary>
        /// Raises the LocationChanged event on the element.
        /// </summary>
        private static void RaiseLocationChanged(FrameworkElement element)
        {
            // The moved element is the source, so the event bubbles from the child up through the
            // panel.
            element.RaiseEvent(new RoutedEventArgs(LocationChangedEvent, element));
        }

        /// <summary>
        /// Called when the visual children associated with this panel have changed.
        /// </summary>
        public event VisualChildrenChangedHandler VisualChildrenChanged
        {
            add
            {
                VisualChildrenChangedHandler oldHandler;
                VisualChildrenChangedHandler currentHandler = _visualChildrenChangedHandler;

                // Compare-and-swap retries until no other thread replaced the list between reading
                // and writing it, so no handler is lost.
                do
                {
                    oldHandler = currentHandler;
                    VisualChildrenChangedHandler newHandler = (VisualChildrenChangedHandler)System.Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _visualChildrenChangedHandler, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }

            remove
            {
                VisualChildrenChangedHandler oldHandler;
                VisualChildrenChangedHandler currentHandler = _visualChildrenChangedHandler;

                do
                {
                    oldHandler = currentHandler;
                    VisualChildrenChangedHandler newHandler = (VisualChildrenChangedHandler)System.Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _visualChildrenChangedHandler, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }
        }

        /// <summary>
        /// Fires when the visual children changed.
        /// </summary>
        /// <param name="visualAdded"> The visual Added. </param>
        /// <param name="visualRemoved"> The visual Removed. </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "[....] this isn't code that's going to be reused")]
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            // The list is read once, so a handler removed during the call is still invoked this
            // time.
            _visualChildrenChangedHandler?.Invoke(visualAdded, visualRemoved);
        }

        /// <summary>
        /// Moves the element to a specific place based on the input, with some consideration for our boundaries
        /// </summary>
        /// <param name="element"> The element. </param>
        /// <param name="position"> The position of the target element. </param>
        public void MoveElementToPosition(FrameworkElement element, Point position)
        {
            double leftRightLimit = GetLeftRightLimit(element);
            // LeftRightLimit keeps the same gap from both the left and right edges; vertical
            // placement has no such gap.
            double xMax = this.ActualWidth - element.ActualWidth - leftRightLimit;

            double x = RangeLimitHelper.RangeLimit(position.X, leftRightLimit, xMax);
            Canvas.SetLeft(element, x);

            double yMax = this.ActualHeight - element.ActualHeight;
            double y = RangeLimitHelper.RangeLimit(position.Y, 0, yMax);
            Canvas.SetTop(element, y);

            RaiseLocationChanged(element);
        }

        /// <summary>
        /// Moves an element by applying a positional delta to the element (usually used during a drag operation)
        /// </summary>
        /// <param name="element"> The element to move.  This element has to be a child of this DragPanel. </param>
        /// <param name="positionDelta"> The offset from the current position of the drag element.  Drag and drop would be expected
        /// to use this call. </param>
        /// <returns> True if the element was moved.  This method will do nothing, and return false, when the position delta
        /// offsets to 0 in both X and Y. </returns>
        public bool ApplyDeltaToElementPosition(FrameworkElement element, Vector positionDelta)
        {
            // A zero delta leaves the element alone and raises no LocationChanged event.
            if (positionDelta.X.Equals(0) && positionDelta.Y.Equals(0))
                return false;

            Canvas.SetLeft(element, GetBoundedLeft(element, positionDelta));
            Canvas.SetTop(element, GetBoundedTop(element, positionDelta));

            RaiseLocationChanged(element);
            return true;
        }

        /// <summary>
        /// Sets the location of an element based on the travelOrientation with a normalized ratio of the distance off the element based on
        /// the element's active origin and its end stop location.
        /// </summary>
        /// <param name="element"> The element whose position is normalized along the travel direction. This element must be a child of the drag panel. </param>
        /// <param name="travelOrientation"> The travel travelOrientation of the element. </param>
        /// <param name="normalizedTravelRatio"> The normalized ratio of where the element should be positioned between its active origin and its end stop location </param>
        /// <param name="margin"> A margin to place around the DragPanel secure area.
        /// Elements placed inside the margin can be partially rendered based on the margin size. </param>
        /// <param name="elementEndStopPoint"> The end stop position of the element.  The element can be placed elsewhere within the bounds of the DragPanel
        /// after this method is complete.  As long as this point stays as 1.0 for the given orientation, the element will always appear at its max position. </param>
        public void SetElementLocation(FrameworkElement element, Orientation travelOrientation, double normalizedTravelRatio, Thickness margin, Point? elementEndStopPoint = null)
        {
            double newPos = GetTravelPosition(element, travelOrientation, normalizedTravelRatio, margin, elementEndStopPoint);

            switch (travelOrientation)
            {
                case Orientation.Horizontal:
                    // An unchanged position returns early so no LocationChanged event is raised.
                    if (Canvas.GetLeft(element).Equals(newPos))
                        return;
                    Canvas.SetLeft(element, newPos);
                    break;
                case Orientation.Vertical:
                    if (Canvas.GetTop(element).Equals(newPos))
                        return;
                    Canvas.SetTop(element, newPos);
                    break;
            }
            RaiseLocationChanged(element);
        }

        /// <summary>
        /// Internal method to map a normalized ratio to a position within the allowed travel path.
        /// </summary>
        /// <param name="element">The item to get the bounding limits of for boundary calculations</param>
        /// <param name="travelOrientation">The travel direction for the element</param>
        /// <param name="normalizedTravelRatio">The normalized ratio to translate into a final position in this panel</param>
        /// <param name="margin">An offset margin to place around the secure panel region.  Useful for cases where you want
        /// the element partially positioned and rendered <em>off button</em>.</param>
        /// <param name="elementEndStopPoint">An alternative end stop location for the element to travel to.  Useful to prevent an element
        /// from exposing edges when this drag panel is clipping the region.</param>
        /// <returns>The location to position the element (either the left or top value depending on the travelOrientation value)</returns>
        private double GetTravelPosition(FrameworkElement element, Orientation travelOrientation, double normalizedTravelRatio, Thickness margin, Point? elementEndStopPoint = null)
        {
            double minimumAllowedPosition, maximumAllowedPosition;

            if (travelOrientation == Orientation.Vertical)
            {
                if (elementEndStopPoint.HasValue)
                {
                    // Vertically, a ratio of 0 maps to the bottom and 1 to the top, the reverse of
                    // the horizontal direction.
                    minimumAllowedPosition = ActualHeight - margin.Bottom - elementEndStopPoint.Value.Y;
                    maximumAllowedPosition = margin.Top - elementEndStopPoint.Value.Y;
                }
                else
                {
                    minimumAllowedPosition = ActualHeight - margin.Bottom - element.ActualHeight;
                    maximumAllowedPosition = margin.Top;
                }
            }
            else
            {
                if (elementEndStopPoint.HasValue)
                {
                    minimumAllowedPosition = margin.Left - elementEndStopPoint.Value.X;
                    maximumAllowedPosition = ActualWidth - margin.Right - elementEndStopPoint.Value.X;
                }
                else
                {
                    minimumAllowedPosition = margin.Left;
                    maximumAllowedPosition = ActualWidth - margin.Right - element.ActualWidth;
                }
            }

            // Linear mapping; with a minimum of 100 and a maximum of 20, a ratio of 0.25 gives 80.
            // Ratios outside 0 to 1 are not clamped.
            return minimumAllowedPosition + normalizedTravelRatio * (maximumAllowedPosition - minimumAllowedPosition);
        }

        /// <summary>
        /// Converts this position delta for the elements current parameters into a normalized delta
        /// where the delta value is the ratio of travel for the element within the margin and position
        /// restrictions on the location of the element.
        /// </summary>
        /// <param name="element">The frame of reference for normalizing the position delta</param>
        /// <param name="positionDelta">The non normalized position delta.</param>
        /// <param name="margin">Any margins to place around</param>
        /// <param name="elementRemainsWithinDragPanel">True is the default, and set to false if the element is
        /// allowed to render outside the screen region, but still need to normalize the position properly.</param>
        /// <returns>The normalized delta</returns>
        public Vector ConvertPositionDeltaToNormalizedTravelDelta(FrameworkElement element, Vector positionDelta, Thickness? margin = null, bool elementRemainsWithinDragPanel = true)
        {
            // Before layout the panel has no size, so a zero vector is returned instead of
            // dividing by zero.
            if (ActualHeight.Equals(0) || ActualWidth.Equals(0))
            {
                // can't normalize if the drag panel hasn't been rendered
                return new Vector();
            }

            double applicableHorizontalTravel = this.ActualWidth;
            double applicableVerticalTravel = this.ActualHeight;

            if (margin != null)
            {
                applicableHorizontalTravel -= (margin.Value.Left + margin.Value.Right);
                applicableVerticalTravel -= (margin.Value.Top + margin.Value.Bottom);
            }

            if (elementRemainsWithinDragPanel)
            {
                applicableHorizontalTravel -= element.ActualWidth;
                applicableVerticalTravel -= element.ActualHeight;
            }
            
            // A zero travel length on an axis gives 0 for that axis instead of infinity.
            return new Vector((applicableHorizontalTravel.Equals(0) ? 0 : positionDelta.X / applicableHorizontalTravel), (applicableVerticalTravel.Equals(0) ? 0 : positionDelta.Y / applicableVerticalTravel));
        }

        /// <summary>
        /// Gets a left location based on clipping and bounding from an element's position and the position delta
        /// </summary>
        /// <param name="element">The item to get the bounding limits of for boundary calculations</param>
        /// <param name="positionDelta">The location change to apply</param>
        /// <returns>The position based on the reference element</returns>
        private double GetBoundedLeft(FrameworkElement element, Vector positionDelta)
        {
            // An element with no Left set gives NaN here.
            double x = Canvas.GetLeft(element) + positionDelta.X;

            double leftRightLimit = GetLeftRightLimit(element);
            double xMax = this.ActualWidth - element.ActualWidth - leftRightLimit;

            x = RangeLimitHelper.RangeLimit(x, leftRightLimit, xMax);

            return x;
        }

        /// <summary>
        /// Gets a top location based on clipping and bounding from an element's position and the position delta
        /// </summary>
        /// <param name="element">The item to get the bounding limits of for boundary calculations</param>
        /// <param name="positionDelta">The location change to apply</param>
        /// <returns>The position based on the reference element</returns>
        private double GetBoundedTop(FrameworkElement element, Vector positionDelta)
        {
            double y = Canvas.GetTop(element) + positionDelta.Y;

            double yMax = this.ActualHeight - element.ActualHeight;

            // Top is kept between 0 and the panel height minus the element height.
            y = RangeLimitHelper.RangeLimit(y, 0, yMax);

            return y;
        }
    }
}
