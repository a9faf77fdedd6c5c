using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;

// ReSharper disable once CheckNamespace

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    ///     Draws a glowing rectangle around the adorned element
    ///     Class is Public so it can be reused as an Adorner is there are other uses
    /// </summary>
    public class GlowRectangleAdorner : Adorner
    {
        /// <summary>
        /// The element the glow surrounds. It may differ from the adorner layer owner passed to the
        /// base constructor.
        /// </summary>
        private readonly UIElement _adornedElement;
        private readonly Pen _glowPen;
        private readonly AdornerLayer _layer;
        /// <summary>
        /// Top-left of the glow rectangle in adorner coordinates, set each time the adorner is
        /// added to the layer.
        /// </summary>
        private Point _point;

        /// <summary>
        ///     Constructor. Only one is supplied since this will only ever be used "internally"
        /// </summary>
        public GlowRectangleAdorner(FrameworkElement adornerLayerOwner, AdornerLayer layer,
                                    UIElement adornedParentElement, Effect effect, Pen glowPen)
            : base(adornerLayerOwner)
        {
            _layer = layer;
            _adornedElement = adornedParentElement;
            //Size to the glow...
            Width = _adornedElement.RenderSize.Width;
            // Sized from RenderSize, since ActualWidth and ActualHeight may still be zero before
            // layout.
            Height = _adornedElement.RenderSize.Height;
            //Let mouse events pass through
            IsHitTestVisible = false;
            //store the effect
            Effect = effect;
            // The pen is drawn by OnRender, and the Effect above blurs the result.
            _glowPen = glowPen;
        }

        #region Points

        /// <summary>
        ///     User (or helper) function to attach the Adorner to the layer.
        /// </summary>
        /// <param name="xyOffset">Screen point where the glow will be centered</param>
        public void AddToLayerAtOffset(Point xyOffset)
        {
            // Already attached: adding the adorner twice would throw, and it would subscribe
            // IsVisibleChanged twice.
            if (Parent != null)
            {
                return;
            }

            // Converts the screen centre into local coordinates, then shifts by half the size so
            // the rectangle is centred on it. For example, a 100x40 glow centred at (60,30) starts
            // at (10,10).
            _point = AdornedElement.PointFromScreen(xyOffset);
            // ReSharper disable once PossibleLossOfFraction
            _point.X -= Width/2;
            // ReSharper disable once PossibleLossOfFraction
            _point.Y -= Height/2;
            _layer.Add(this);
            // Any visibility change of the adorned element, hiding or showing, detaches the glow.
            // The subscription is removed again in RemoveFromLayer.
            _adornedElement.IsVisibleChanged += ParentElementOnIsVisibleChanged;
        }

        #endregion //Points

        #region Events

        /// <summary>
        ///     Remove the adorner when the element's visibility changes (and it has not been removed)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private void ParentElementOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs
                                                                        dependencyPropertyChangedEventArgs)
        {
            RemoveFromLayer();
        }

        #endregion Events

        #region Points

        /// <summary>
        ///     User (or helper) function to remove the Adorner from the layer.
        /// </summary>
        public void RemoveFromLayer()
        {
            // Makes removal safe to call repeatedly from the scroll, unload and visibility paths.
            if (Parent == null)
            {
                return;
            }
            // Unsubscribe before removing so this adorner holds no handler on the element while it
            // is detached.
            _adornedElement.IsVisibleChanged -= ParentElementOnIsVisibleChanged;
            _layer.Remove(this);
        }

        #endregion //Points

        #region Overrides

        /// <summary>
        ///     Only need to size to the adorned element
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The base result is ignored. Size comes from the Width and Height set by the
            // constructor or by the decorator.
            base.MeasureOverride(constraint);
            return DesiredSize;
        }

        /// <summary>
        ///     Draw the glow
        ///     The rectangle has no fill; only its border is stroked with the glow pen,
        ///     the effect supplied in the constructor blurs it
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The rectangle is offset by _point, so it sits around the element's centre rather
            // than at the layer origin.
            Rect rect = new Rect(_point, RenderSize);
            drawingContext.DrawRectangle(null, _glowPen, rect);
        }

        #endregion //Overrides
    }
}
