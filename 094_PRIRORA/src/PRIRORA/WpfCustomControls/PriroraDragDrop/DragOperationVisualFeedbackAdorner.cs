/*
 * Draws the drag preview: a half-scaled, 75% opaque copy of the dragged elements, placed side by
 * side in a single-row grid inside a 4-unit border. The border is red until the static
 * DragOperation.CurrentDropTargetChanged reports a non-null target, and then turns green. A
 * position set through UpdatePosition takes effect only when GetDesiredTransform runs, which the
 * owner triggers through AdornerLayer.Update.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Border = System.Windows.Controls.Border;
using Point = System.Windows.Point;
using Primitives = System.Windows.Controls.Primitives;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using UserControl = System.Windows.Controls.UserControl;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    public class DragOperationVisualFeedbackAdorner : Adorner
    {
        /// <summary>
        /// Scale applied to the preview; DragOperation reads it through GetScaleFactor to center
        /// the preview on the pointer.
        /// </summary>
        private const double FeedbackLineScaleFactor = 0.5;
        private readonly Brush _activeColor = Brushes.Green;
        private readonly Border _feedbackView;
        private readonly Brush _inactiveColor = Brushes.Red;
        private readonly TranslateTransform _positionTransform;
        private readonly ScaleTransform _scaleTransform;
        private readonly GeneralTransformGroup _transformGroup;
        private readonly VisualCollection _visualChildren;
        private Point _position;

        public DragOperationVisualFeedbackAdorner(FrameworkElement adornedElement, IEnumerable<FrameworkElement> elementsToDrag) : base(adornedElement)
        {
            // Subscribes to a static event, so the handler stays attached until the Unloaded
            // handler removes it.
            DragOperation.CurrentDropTargetChanged += DragOperation_CurrentDropTargetChanged;
            _visualChildren = new VisualCollection(this);
            Opacity = 0.75;

            _positionTransform = new TranslateTransform();
            _scaleTransform = new ScaleTransform(FeedbackLineScaleFactor, FeedbackLineScaleFactor);
            _transformGroup = new GeneralTransformGroup();

            var uniformGrid = new Primitives.UniformGrid
            {
                Rows = 1
            };

            _feedbackView = new Border
            {
                BorderBrush = _inactiveColor,
                BorderThickness = new Thickness(4),
                Padding = new Thickness(3),
                Width = 0,
                Height = 0,
                Child = uniformGrid
            };

            _visualChildren.Add(_feedbackView);

            // Each VisualBrush paints the live element, and the widths add up. For example, two
            // elements 120 and 80 wide give a 200-unit border; after 4 border and 3 padding on
            // each side, the uniform grid splits the remaining 186 into two 93-unit cells.
            foreach (var element in elementsToDrag)
            {
                var visual = new VisualBrush(element);

                uniformGrid.Children.Add(new Rectangle
                {
                    Fill = visual
                });
                

                _feedbackView.Width += element.ActualWidth;
                _feedbackView.Height = Math.Max(_feedbackView.ActualHeight, element.ActualHeight);
            }
            
            Unloaded += DragOperationVisualFeedbackAdorner_Unloaded;
        }

        private void DragOperationVisualFeedbackAdorner_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= DragOperationVisualFeedbackAdorner_Unloaded;
            DragOperation.CurrentDropTargetChanged -= DragOperation_CurrentDropTargetChanged;
        }

        private void DragOperation_CurrentDropTargetChanged(object sender, EventArgs e)
        {
            // The sender is the new drop target passed by DragOperation, or null when there is
            // none.
            _feedbackView.BorderBrush = sender != null ? _activeColor : _inactiveColor;
        }

        /// <summary>
        /// The border is the only visual child; WPF reaches it through this count and
        /// GetVisualChild.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }

        /// <summary>
        /// The adorner reports the border's desired size, then stretches the border over whatever
        /// size it is arranged to.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _feedbackView.Measure(constraint);
            return _feedbackView.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _feedbackView.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// Rebuilds the group on each call: first the base placement over the adorned element, then
        /// the 0.5 scale, then the translation. Because the translation comes last, the position is
        /// in unscaled window content units.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            _transformGroup.Children.Clear();
            _transformGroup.Children.Add(base.GetDesiredTransform(transform));
            _positionTransform.X = _position.X;
            _positionTransform.Y = _position.Y;
            _transformGroup.Children.Add(_scaleTransform);
            _transformGroup.Children.Add(_positionTransform);
            return _transformGroup;
        }

        public void UpdatePosition(Point point)
        {
            _position = point;
        }

        public double GetScaleFactor()
        {
            return FeedbackLineScaleFactor;
        }
    }
}
