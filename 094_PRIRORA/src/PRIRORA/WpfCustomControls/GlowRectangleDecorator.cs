using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;

// ReSharper disable once CheckNamespace
namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    ///     Shows a glowing rectangle around an element
    /// </summary>
    public class GlowRectangleDecorator
    {
        /// <summary>
        ///     Opacity of the glow brush
        /// </summary>
        private const double TransparencyPortion = 0.8;

        /// <summary>
        ///     Blur radius of the glow
        /// </summary>
        private const double FullRadius = 15.0;

        /// <summary>
        ///     Thickness of the glow pen
        /// </summary>
        private const double StartRadius = 15.0;

        /// <summary>
        /// Looked up lazily. It stays null when the parent has no adorner layer, and then no glow
        /// is built.
        /// </summary>
        private AdornerLayer _adornerLayer;
        private FrameworkElement _adornerLayerOwner;
        /// <summary>
        /// Nearest ScrollViewer above the parent. Scrolling moves the element, so the glow is
        /// removed rather than left at a stale position.
        /// </summary>
        private ScrollViewer _containingScrollViewer;
        private GlowRectangleAdorner _glowAdorner;
        private readonly FrameworkElement _parent;

        /// <summary>
        ///     Is this the first time we go through?
        /// </summary>
        private bool _firstTimeThrough = true;

        /// <summary>
        /// Replaced in the constructor and by UpdateGlowBrush. Null here would make BuildGlow throw
        /// when it clones the brush.
        /// </summary>
        private Brush _glowBrush = Brushes.Gray;

        /// <summary>
        ///     Constructor
        /// </summary>
        public GlowRectangleDecorator(FrameworkElement parent, Brush glowBrush)
        {
            _parent = parent;
            _glowBrush = glowBrush;
            // Events are attached before the adorner is built, so Unloaded cleanup is wired even
            // when no adorner layer is found.
            AttachEvents();
            BuildAdorner();
        }

        /// <summary>
        ///     Add the adorner: helper to ensure there are no exceptions
        /// </summary>
        public void AddAdorner()
        {
            // The parent's centre in screen coordinates. The adorner converts it back to its own
            // coordinates and centres the glow there.
            _glowAdorner?.AddToLayerAtOffset(_parent.PointToScreen(new Point(_parent.ActualWidth/2, _parent.ActualHeight/2)));
        }

        /// <summary>
        ///     Remove the adorner: helper to ensure there are no exceptions
        /// </summary>
        public void RemoveAdorner()
        {
            _glowAdorner?.RemoveFromLayer();
        }

        /// <summary>
        ///     For when the brush color changes
        /// </summary>
        /// <param name="newBrush"></param>
        public void UpdateGlowBrush(Brush newBrush)
        {
            // The old adorner is detached before being replaced, otherwise it would stay in the
            // layer with the old brush.
            RemoveAdorner();
            _glowBrush = newBrush;
            // Building the glow needs an adorner layer. If none was found when the decorator was
            // created, no glow is built.
            if (_adornerLayer != null)
            {
                BuildGlow();
            }
        }

        /// <summary>
        ///     Helper function to call when the size of the parent changes.
        ///     RenderSize is used not ActualSize since the parent may not have
        ///     done its Measure/Render cycle yet
        /// </summary>
        /// <param name="newRenderSize">Typically we only need to change its size not its location!</param>
        public void UpdateRenderSize(Size newRenderSize)
        {
            if (_glowAdorner == null)
            {
                return;
            }

            // The adorner is detached on resize and is not re-added. The caller has to call
            // AddAdorner again to show it at the new size.
            RemoveAdorner();
            _glowAdorner.Width = newRenderSize.Width;
            _glowAdorner.Height = newRenderSize.Height;
        }

        /// <summary>
        ///     Find the adorner layer and build the glow adorner
        /// </summary>
        private void BuildAdorner()
        {
            if (_adornerLayerOwner == null)
            {
                _adornerLayerOwner = AdornerUtils.GetAdornerLayerOwner(_parent);
            }
            if (_adornerLayer == null)
            {
                _adornerLayer = AdornerUtils.GetAdornerLayer(_adornerLayerOwner);
            }
            // An adorner is built only once a layer exists; later calls leave an existing adorner
            // unchanged.
            if (_adornerLayer != null && _glowAdorner == null)
            {
                BuildGlow();
            }
        }

        /// <summary>
        ///     The glow is a rectangle stroked with a semi-transparent pen
        ///     and blurred with a BlurEffect
        /// </summary>
        private void BuildGlow()
        {
            BlurEffect blurEffect = new BlurEffect
                                    {
                                        Radius = FullRadius
                                    };

            // Opacity is changed on a clone, so the caller's brush, which may be shared or frozen,
            // is left as it is.
            Brush glowBrushForOpacity = _glowBrush.Clone();  // clone so the original brush is not changed
            glowBrushForOpacity.Opacity = TransparencyPortion; // so first reduce its opacity
            // Frozen brushes and effects cannot change and can be shared across render passes.
            if (glowBrushForOpacity.CanFreeze)
            {
                glowBrushForOpacity.Freeze();
            }
            if (blurEffect.CanFreeze)
            {
                blurEffect.Freeze();
            }

            // The pen is as thick as the blur radius, so the blurred border spreads about the same
            // distance in and out.
            Pen glowPen = new Pen(glowBrushForOpacity, StartRadius); // now use the reduced glow brush
            _glowAdorner = new GlowRectangleAdorner(_adornerLayerOwner, _adornerLayer, _parent, blurEffect,
                                                    glowPen);
        }

        /// <summary>
        ///     Should be called when scrolling has occured. Only hiding per se
        ///     is required. There is no automatic way to detect scrolling of the
        ///     containing ScrollViewer but the scroll position does change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContainingScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged bubbles up from nested scroll viewers. Only scrolling of the found
            // viewer hides the glow.
            if (e.OriginalSource == _containingScrollViewer)
            {
                RemoveAdorner();
            }
        }

        /// <summary>
        ///     The parent is unloaded so we need to remove the adorner
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParentOnUnloaded(object sender, RoutedEventArgs e)
        {
            RemoveAdorner();
        }

        /// <summary>
        ///     Attach to the containing ScrollViewer (once) and to the parent's Unloaded event
        /// </summary>
        private void AttachEvents()
        {
            // Only the ScrollViewer subscription is guarded, and it is only called from the
            // constructor. Each call still adds another Unloaded handler.
            if (_firstTimeThrough)
            {
                _firstTimeThrough = false;
                //Get the scroll viewer
                _containingScrollViewer = _parent.FindVisualParent<ScrollViewer>(1);
                if (_containingScrollViewer != null)
                {
                    _containingScrollViewer.ScrollChanged += ContainingScrollViewerScrollChanged;
                }
            }
            // Removing the adorner on unload keeps it from staying in the layer after the parent
            // leaves the tree.
            _parent.Unloaded += ParentOnUnloaded;
        }
    }
}
