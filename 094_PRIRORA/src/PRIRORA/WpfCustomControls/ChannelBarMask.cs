namespace PRIRORA.WpfCustomControls
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Media;

    using PRIRORA.GUIUtils.HelperClasses;

    using Utils;

    /// <summary>
    /// Masks the top and bottom of the ChannelStripControl.
    /// </summary>
    public class ChannelBarMask : VisualContainer
    {
        /// <summary>
        /// Defines the possible states of the control.
        /// </summary>
        #region State Type

        public enum State
        {
            /// <summary>
            /// The first member is zero, so an unset CurrentBarState means Background.
            /// </summary>
            Background = 0, // Comes first i.e. is default
            Transparent,
            Unselected
        }

        #endregion State Type

        #region Private Data

        /// <summary>
        /// Default opacity for the Unselected state.
        /// </summary>
        private const double UnselectedStateMaxOpacity = 0.4;

        /// <summary>
        /// Pen width of the outline rectangle in device-independent units.
        /// </summary>
        private const double OutlineThickness = 2.0;

        /// <summary>
        /// The brush to use for the Un-selected state.
        /// </summary>
        private SolidColorBrush unselectOverlayBrush;

        /// <summary>
        /// Holds the brush that we clear the DrawingVisual with.
        /// </summary>
        private Brush backgroundBrush = Brushes.Transparent;

        /// <summary>
        /// The outline thickness brush.
        /// </summary>
        private SolidColorBrush outlineBorderBrush = Brushes.Transparent;

        /// <summary>
        /// The background reduced opacity cached version.
        /// </summary>
        private DrawingVisual backgroundOpacityVisual;

        /// <summary>
        /// The unselected state cached version.
        /// </summary>
        private DrawingVisual unselectVisual;

        /// <summary>
        /// The outline thickness cached version.
        /// </summary>
        private DrawingVisual outlineVisual;

        #endregion Private Data

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelBarMask" /> class.
        /// </summary>
        public ChannelBarMask()
        {
            // The overlay brush must exist before the first size change regenerates the cached
            // visuals.
            this.RegenerateUnselectOverlayBrush();
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// Gets and sets the maximum opacity the Un-selected mask will display. The cut-off opacity is used for the "semi-transparent" state.
        /// </summary>
        public double? UnselectBarMaskOpacity { get; set; }

        /// <summary>
        /// Gets and sets the state of the current Bar Mask.
        /// </summary>
        public State CurrentBarState { get; private set; }

        /// <summary>
        /// Gets whether this control is displaying the mask border.
        /// </summary>
        public bool OutlineState { get; private set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Sets the brush for the background, then regenerates the cached visuals based upon it.
        /// </summary>
        /// <param name="bgnd">The brush to set.</param>
        public void SetBackgroundBrush(SolidColorBrush bgnd)
        {
            // Rebuilt here so a change to UnselectBarMaskOpacity since construction takes effect.
            this.RegenerateUnselectOverlayBrush();

            if (bgnd != null)
            {
                // We can use this to multiply the 'alpha' of the RGB component we're using as the background brush.
                float opacity = 1f - (float)(this.UnselectBarMaskOpacity ?? UnselectedStateMaxOpacity);

                // Our casting notation (byte)() does the byte-wrap around that we're looking for.
                byte r = (byte)(bgnd.Color.R * opacity);
                // The factor lies between 0 and 1 for opacities in that range, so every product
                // stays within 0 to 255.
                byte g = (byte)(bgnd.Color.G * opacity);
                byte b = (byte)(bgnd.Color.B * opacity);

                // Use the Background colour, but ignoring the blend state (as in 'a', i.e its opaque) so it should effectively however have a darker colour.
                // This also requires that the underlying colours other tasks (e.g the VU meter) are in-fact 'drawn' after this colour should or else they'll be blended.
                this.backgroundBrush = new SolidColorBrush(Color.FromArgb(255, r, g, b));

                // Frozen brushes cannot change and can be shared across the cached visuals without
                // change tracking.
                if (this.backgroundBrush.CanFreeze)
                {
                    this.backgroundBrush.Freeze();
                }

                // Regenerate our cached visuals.
                this.RegenerateCachedVisuals();
                this.RevisualizeAll();
            }
        }

        /// <summary>
        /// Sets the mask outline-state on (or off), optionally specifying the colour to use
        /// for the outline (can specify null to keep the current outline colour).
        /// </summary>
        /// <param name="newState">True to turn the outline state on, false to turn it off.</param>
        /// <param name="outlineBrush">The brush to use for the outline, or null to use the existing brush.</param>
        public void SetMaskOutlineState(bool newState, SolidColorBrush outlineBrush)
        {
            bool updateAllVisuals = false;

            // don't re-render if all we've done is set it to its current values.
            if (outlineBrush != null)
            {
                 // Brushes are compared by colour only, so the same colour in a new brush instance
                 // does not trigger a redraw.
                 if (!outlineBrush.Color.Equals(this.outlineBorderBrush.Color))
                 {
                     this.outlineBorderBrush = outlineBrush;
                     if (this.outlineBorderBrush.CanFreeze)
                     {
                         this.outlineBorderBrush.Freeze();
                     }

                     // Regenerate the content of the visual
                     this.outlineVisual = DrawingVisualUtils.MakeRectangle(
                         null, new Pen(this.outlineBorderBrush, OutlineThickness), new Rect(this.RenderSize));

                     updateAllVisuals = true;
                 }
            }

            if (this.OutlineState != newState)
            {
                this.OutlineState = newState;
                updateAllVisuals = true;
            }

            if (updateAllVisuals)
            {
                // Children are rebuilt only when colour or state actually changed, avoiding a
                // needless clear and re-add.
                this.RevisualizeAll();
            }
        }

        /// <summary>
        /// Sets the state of the bar mask to one of several available states.
        /// </summary>
        /// <param name="newState">The state.</param>
        public void SetBarMaskState(State newState)
        {
            if (this.CurrentBarState != newState)
            {
                this.CurrentBarState = newState;
                this.RevisualizeAll();
            }
        }

        #endregion Public Methods

        #region Overrides of FrameworkElement

        /// <summary>
        /// Measure the size requirements of this control
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(this.Width, this.Height);
        }

        /// <summary>
        /// Arrange the control in the required area
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        /// <summary>
        /// Called when the actual size of this control object changes.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo e)
        {
            // The cached visuals must be rebuilt for the new size before they are re-added as
            // children.
            this.RegenerateCachedVisuals(); 
            this.RevisualizeAll();
        }

        #endregion Overrides of FrameworkElement

        #region Private Methods

        /// <summary>
        /// Does the work of mapping the visual-state into its associated brush-display-states and updates our bg-brush display.
        /// </summary>
        private void RevisualizeAll()
        {
            // Children are cleared first so each call leaves at most one state visual plus the
            // optional outline.
            this.ClearChildren();

            if (this.backgroundBrush != null)
            {
                switch (this.CurrentBarState)
                {
                    case State.Background:
                        this.AddChild(this.backgroundOpacityVisual);
                        break;
                    case State.Unselected:
                        this.AddChild(this.unselectVisual);
                        break;
                    // Transparent adds no state visual, leaving only the optional outline.
                    default:
                        break;
                }

                // The outline is added last so it draws above the state visual.
                if (this.OutlineState == true)
                {
                    this.AddChild(this.outlineVisual);
                }
            }
        }

        /// <summary>
        /// Creates the cached visuals to be used by the widget when it's in different states.
        /// </summary>
        private void RegenerateCachedVisuals()
        {
            if (this.backgroundBrush != null && this.outlineBorderBrush != null)
            {
                this.backgroundOpacityVisual = DrawingVisualUtils.MakeRectangle(
                    this.backgroundBrush, null, new Rect(this.RenderSize));

                // Unselected state.
                this.unselectVisual = DrawingVisualUtils.MakeRectangle(
                    this.unselectOverlayBrush, null, new Rect(this.RenderSize));

                this.outlineVisual = DrawingVisualUtils.MakeRectangle(
                    null, new Pen(this.outlineBorderBrush, OutlineThickness), new Rect(this.RenderSize));
            }
            else
            {
                // Thrown when either brush is null; a null outline brush arises only from a null
                // assigned through SetMaskOutlineState.
                throw new System.InvalidOperationException("Background brush not created.");
            }
        }

        /// <summary>
        /// Regenerates the brush which is used to produce the 'unselected masking state'.
        /// </summary>
        private void RegenerateUnselectOverlayBrush()
        {
            // Black with partial opacity darkens what lies beneath; for example the default 0.4
            // leaves 60 percent of the underlying brightness.
            this.unselectOverlayBrush = new SolidColorBrush(Brushes.Black.Color)
                                            {
                                                Opacity = this.UnselectBarMaskOpacity ?? UnselectedStateMaxOpacity
                                            };

            unselectOverlayBrush.Freeze();
        }

        #endregion Private Methods
    }
}
