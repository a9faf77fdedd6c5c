using System.Windows;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    ///     Control to display a (data) "graph"
    /// </summary>
    public class Graph : FrameworkElement
    {
        #region Constructors

        /// <summary>
        ///     Constructor
        /// </summary>
        public Graph()
        {
        }

        #endregion //Constructors

        #region Events

        /// <summary>
        ///     Occurs then GraphBrushProperty is changed
        /// </summary>
        protected virtual void OnGraphBrushChanged()
        {
            //No base needed
        }

        #endregion //Events

        #region DependencyProperties

        /// <summary>
        ///     Brush used to display graph line itself that represents the data being graphed
        /// </summary>
        public static readonly DependencyProperty GraphBrushProperty =
            DependencyProperty.Register("GraphBrush", typeof (Brush),
                                        typeof (Graph), new FrameworkPropertyMetadata(Brushes.Transparent,
                                                                                      FrameworkPropertyMetadataOptions
                                                                                          .AffectsRender,
                                                                                      (d, e) =>
                                                                                      ((Graph) d)
                                                                                          .OnGraphBrushChanged()));

        #endregion //DependencyProperties

        #region Properties

        /// <summary>
        ///     Brush used to display graph line itself that represents the data being graphed
        /// </summary>
        public Brush GraphBrush
        {
            // Changing GraphBrush invalidates rendering (AffectsRender), then calls
            // OnGraphBrushChanged for derived classes.
            get { return (Brush) GetValue(GraphBrushProperty); }
            set { SetValue(GraphBrushProperty, value); }
        }

        #endregion //Properties
    }
}
