/*
 * Moves a supplied element out of its current parent into a Grid with the given opacity and draws
 * that Grid as an adorner over another element. Callers pass screen positions to DisconnectAspect,
 * which stores an offset that centers the Grid on that point and asks the adorner layer to
 * refresh. The layer then calls GetDesiredTransform, which adds that offset as a translation after
 * the base transform.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace WpfCustomControls
{
    internal class DeploymentConverterServerLayout
        : Adorner
    {
        private Grid _control;
        private double _relativeToAncestorX;
        private double _relativeToAncestorY;
        private AdornerLayer _adornerLayer;
        private UIElement _uiElement;

        private readonly GeneralTransformGroup _transformGroup;

        private readonly TranslateTransform _translateTransform;


        public DeploymentConverterServerLayout(UIElement adornedElement, FrameworkElement adorningElement, double opacity, AdornerLayer adornerLayer) : base(adornedElement)
        {
            _transformGroup    = new GeneralTransformGroup();
            _translateTransform = new TranslateTransform();

            _uiElement    = adornedElement;
            _adornerLayer = adornerLayer;

            _control         = new Grid();
            _control.Opacity = opacity;
            _control.Width   = 0;
            _control.Height  = 0;

            // A WPF element can have only one parent, so it is detached before being added to the
            // Grid; parents of other kinds are left alone.
            if (adorningElement.Parent is ContentControl host) host.Content = null;
            else if (adorningElement.Parent is Panel panel) panel.Children.Remove(adorningElement);

            _control.Children.Add(adorningElement);
            AddVisualChild(_control);

            // The size comes from the element's last layout before the move and is what
            // DisconnectAspect halves to center the Grid.
            _control.Width  = adorningElement.ActualWidth;
            _control.Height = adorningElement.ActualHeight;
        }


        protected override int VisualChildrenCount => 1;


        protected override Visual GetVisualChild(int index) => _control;


        protected override Size MeasureOverride(Size constraint)
        {
            _control.Measure(constraint);
            return _control.DesiredSize;
        }


        protected override Size ArrangeOverride(Size finalSize)
        {
            _control.Arrange(new Rect(finalSize));
            return finalSize;
        }


        /// <summary>
        /// Overridden. Returns the base transform followed by a translation to the current offset.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // The same group and translation are reused on every call instead of allocating new
            // ones.
            _transformGroup.Children.Clear();
            _transformGroup.Children.Add(base.GetDesiredTransform(transform));
            _translateTransform.X = _relativeToAncestorX;
            _translateTransform.Y = _relativeToAncestorY;
            _transformGroup.Children.Add(_translateTransform);

            return _transformGroup;
        }


        /// <summary>
        /// Centers the adorner on the specified screen position.
        /// </summary>
        public void DisconnectAspect(Point position)
        {
            position = _uiElement.PointFromScreen(position);

            // For a 100 by 40 Grid and a point at (300, 200) in element coordinates, the offset is
            // (250, 180).
            _relativeToAncestorX = position.X - _control.Width  / 2.0;
            _relativeToAncestorY = position.Y - _control.Height / 2.0;

            // Without a layer the offset is stored but nothing redraws until the next update.
            _adornerLayer?.Update(AdornedElement);
        }
    }
}
