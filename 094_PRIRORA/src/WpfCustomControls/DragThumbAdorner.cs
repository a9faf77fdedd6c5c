using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace WpfCustomControls {
    internal class DragThumbAdorner : Adorner {
        private Grid container;

        // Current drag information.
        private double offsetX;
        private double offsetY;
        // Layer that contains this adorner.
        private AdornerLayer adornerLayer;
        // Adorned element.
        private UIElement adornedElement;

        // Transform for the current drag.
        private GeneralTransformGroup transformGroup;
        private TranslateTransform translateTransform;

        public DragThumbAdorner(UIElement adornedElement, FrameworkElement dragThumb,
                                double opacity, AdornerLayer adornerLayer)
            : base(adornedElement) {
            transformGroup = new GeneralTransformGroup();
            translateTransform = new TranslateTransform();
            this.adornedElement = adornedElement;
            this.adornerLayer = adornerLayer;
            this.container = new Grid();
            this.AddVisualChild(this.container);
            
            this.container.Opacity = opacity;
            // Zero size until the thumb is in place so the empty grid never measures at a stale
            // size.
            this.container.Width = 0.0;
            this.container.Height = 0.0;
            // Get a rid of the old content control that may have wrapped the 
            // drag thumb
            ContentControl oldHost = dragThumb.Parent as ContentControl;
            if (oldHost != null) {
                oldHost.Content = null;
            }
            // Now drop the drag thumb into this grid
            this.container.Children.Add(dragThumb);
            // ActualWidth and ActualHeight come from the thumb's last layout pass; a thumb never
            // laid out gives a zero-sized container.
            this.container.Width = dragThumb.ActualWidth;
            this.container.Height = dragThumb.ActualHeight;
        }

        #region Override Methods

        // The adorner is rendered using a single Grid child, so the layout
        // system does the work of maintaining the visual child collection.
        // For a more detailed discussion of how to implement an adorner, see
        // Adorners Overview: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/WPF/html/aebdf0b2-5bfa-48d1-98f0-68cc4921f358.asp.

        protected override int VisualChildrenCount {
            get {
                // Matches the single container child that GetVisualChild always returns, whatever
                // index is passed.
                return 1;
            }
        }
        
        // Gets the visual representation of the adorner. This is based on the
        // Content.
        protected override Visual GetVisualChild(int index) {
            return container;
        }
        
        protected override Size MeasureOverride(Size constraint) {
            container.Measure(constraint);
            return container.DesiredSize;
        }
        
        protected override Size ArrangeOverride(Size finalSize) {
            container.Arrange(new Rect(finalSize));
            return finalSize;
        }
        
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform) {
            // The group is reused each call, so clearing it first stops the translations from
            // stacking up.
            transformGroup.Children.Clear();
            transformGroup.Children.Add(base.GetDesiredTransform(transform));
            translateTransform.X = offsetX;
            translateTransform.Y = offsetY;
            // The translation goes after the base transform so the offset is applied in the
            // adorned element's space.
            transformGroup.Children.Add(translateTransform);

            return transformGroup;
        }

        // Update the adorner location during drag operations.
        public void UpdatePosition(Point screenPosition) {
            // Converted to the adorned element's coordinates so the offsets match the space
            // GetDesiredTransform works in.
            screenPosition = adornedElement.PointFromScreen(screenPosition);

            // Centres the thumb on the pointer: a 40-wide thumb at X 100 gives offsetX 80.
            offsetX = screenPosition.X - this.container.Width/2;
            offsetY = screenPosition.Y - this.container.Height/2;
            // Force the adorner to update.
            if (adornerLayer != null) {
                // Without this, the layer keeps the old transform until some other layout change
                // happens.
                adornerLayer.Update(AdornedElement);
            }
        }
        
        #endregion
    }
}
