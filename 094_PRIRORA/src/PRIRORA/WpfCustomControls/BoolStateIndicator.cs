/*
 * Draws one of two geometries according to a boolean: DefiningGeometry returns OnStateData when
 * State is true and OffStateData otherwise, falling back to an empty geometry if the chosen one is
 * null. Only State carries metadata flags that request a new measure and render, so toggling it
 * redraws the shape.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PRIRORA.WpfCustomControls
{
    public class BoolStateIndicator : Shape
    {
        /// <summary>
        /// AffectsMeasure and AffectsRender make a State change re-evaluate DefiningGeometry and
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(bool), typeof(BoolStateIndicator),
                                        new FrameworkPropertyMetadata(false,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                      FrameworkPropertyMetadataOptions.AffectsRender
                                                                      ));

        /// <summary>
        /// Both geometries default to Geometry.Empty, and a change here alone sets no measure or
        /// render flag.
        /// </summary>
        public static readonly DependencyProperty OnStateDataProperty =
            DependencyProperty.Register("OnStateData", typeof (Geometry), typeof (BoolStateIndicator),
                                        new PropertyMetadata(Geometry.Empty));

        public static readonly DependencyProperty OffStateDataProperty =
            DependencyProperty.Register("OffStateData", typeof (Geometry), typeof (BoolStateIndicator),
                                        new PropertyMetadata(Geometry.Empty));

        public bool State
        {
            get { return (bool)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public Geometry OnStateData
        {
            get { return (Geometry) GetValue(OnStateDataProperty); }
            set { SetValue(OnStateDataProperty, value); }
        }

        public Geometry OffStateData
        {
            get { return (Geometry) GetValue(OffStateDataProperty); }
            set { SetValue(OffStateDataProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Geometry geometry = State ? OnStateData : OffStateData;
                // A null assigned to the selected geometry property draws nothing instead of
                // returning null.
                if (geometry == null)
                    geometry = Geometry.Empty;

                return geometry;
            }
        }
    }
}
