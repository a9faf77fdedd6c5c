/*
 * Shows a dragged element as a semi-transparent overlay that follows the pointer over a target
 * element. The constructor moves the element out of its current parent into a private Grid.
 * UpdatePosition records an offset, and GetDesiredTransform then applies that offset as a
 * translation on top of the layer's own transform.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace WpfCustomControls
{
    internal class DragAdorner : Adorner
    {
        private readonly Grid _child;
        private readonly GeneralTransformGroup _transformGroup = new GeneralTransformGroup();
        private double _offsetLeft;
        private double _offsetTop;
        private readonly AdornerLayer _layer;
        private readonly UIElement _target;
        private readonly TranslateTransform _translate = new TranslateTransform();

        public DragAdorner(UIElement target, FrameworkElement dragElement, double opacity, AdornerLayer layer) : base(target)
        {
            _target = target;
            _layer = layer;

            _child = new Grid();
            _child.Opacity = opacity;
            _child.Width = 0;
            _child.Height = 0;

            // An element can have only one parent, so it is detached from a ContentControl or
            // Panel before being added to the Grid.
            if (dragElement.Parent is ContentControl host) host.Content = null;
            else if (dragElement.Parent is Panel panel) panel.Children.Remove(dragElement);

            _child.Children.Add(dragElement);
            AddVisualChild(_child);

            // Sized from the element's last laid-out size, which is read after the element has
            // been moved.
            _child.Width = dragElement.ActualWidth;
            _child.Height = dragElement.ActualHeight;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because the Grid is the only child.
            return _child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return (finalSize);
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            _transformGroup.Children.Clear();
            _transformGroup.Children.Add(base.GetDesiredTransform(transform));
            _translate.X = _offsetLeft;
            _translate.Y = _offsetTop;
            _transformGroup.Children.Add(_translate);
            return _transformGroup;
        }
        public void UpdatePosition(Point currentPosition)
        {
            // Converts a screen point into the target's coordinates.
            currentPosition = _target.PointFromScreen(currentPosition);

            // Centers the overlay on the pointer, for example a 100 by 40 overlay with the pointer
            // at (300, 200) gets offsets of 250 and 180.
            _offsetLeft = (currentPosition.X - (_child.Width / 2));
            _offsetTop = (currentPosition.Y - (_child.Height / 2));

            // Asks the adorner layer to refresh, which reapplies GetDesiredTransform with the new
            // offsets.
            if (_layer != null) _layer.Update(AdornedElement);
        }
    }
}
