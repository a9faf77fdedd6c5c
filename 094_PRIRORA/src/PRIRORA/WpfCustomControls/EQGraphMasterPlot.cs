/*
 * A variant of EQGraphPlot in which the OnlyInCircuit flag sets three things. It is passed to the
 * multi-graph calculator when plot values are requested. It limits the base class's special
 * points. It decides whether the line is filled with PlotColour or left unfilled. ForceVisibility
 * has no callback of its own; UpdateVisibility reads it only after an OnlyInCircuit or horizontal
 * margin change.
 */
using System.Windows;                   // For DependencyProperty, DependencyPropertyChangedEventArgs, FrameworkPropertyMetadata, Visibility, DependencyObject
using System.Windows.Media;             // For Brushes, Brush
using PRIRORA.DisplayUtils;               // For IMultiEQGraphCalc

namespace PRIRORA.WpfCustomControls {

    public class EQGraphMasterPlot : EQGraphPlot {

        /// <summary>
        /// Default for OnlyInCircuit, so the plot starts in filled, in-circuit mode.
        /// </summary>
        public const bool DefaultOnlyInCircuit = true;

        public EQGraphMasterPlot() { }

        #region Static Data Members

        /// <summary>
        /// Stroke used when UseDefaultPlotStroke is set; otherwise the stroke is PlotColour.
        /// </summary>
        public static readonly Brush DefaultPlotStroke = Brushes.White;

        #endregion

        #region OnlyInCircuit - bool

        public static readonly DependencyProperty OnlyInCircuitProperty =
            DependencyProperty.Register("OnlyInCircuit", typeof (bool), typeof (EQGraphMasterPlot),
                                        new FrameworkPropertyMetadata(DefaultOnlyInCircuit, delegate(DependencyObject source, DependencyPropertyChangedEventArgs e) { ((EQGraphMasterPlot) source).OnOnlyInCircuitChanged(); }));

        public bool OnlyInCircuit {
            get { return (bool) GetValue(OnlyInCircuitProperty); }
            set { SetValue(OnlyInCircuitProperty, value); }
        }

        void OnOnlyInCircuitChanged() {
            UpdateVisibility();
        }

        #endregion

        #region ForceVisibility - bool

        public static readonly DependencyProperty ForceVisibilityProperty =
            DependencyProperty.Register("ForceVisibility", typeof (bool), typeof (EQGraphMasterPlot),
                                        new PropertyMetadata(false));

        public bool ForceVisibility {
            get { return (bool) GetValue(ForceVisibilityProperty); }
            set { SetValue(ForceVisibilityProperty, value); }
        }

        #endregion

        /// <summary>
        /// With OnlyInCircuit false, special points are never added, whatever the base class
        /// returns.
        /// </summary>
        protected override bool ShouldAddSpecialPoints {
            get { return base.ShouldAddSpecialPoints && OnlyInCircuit; }
        }

        #region OnPropertyChanged and OnPropertyXXXChanged Methods

        /// <summary>
        /// After the base handling of a margin change, the forced visibility is applied again.
        /// </summary>
        protected override void OnHorizontalMarginChanged() {
            base.OnHorizontalMarginChanged();
            UpdateVisibility();
        }

        /// <summary>
        /// Can only make the plot Visible, and only when OnlyInCircuit is false and ForceVisibility
        /// is true; it never hides the plot.
        /// </summary>
        void UpdateVisibility() {
            if(!OnlyInCircuit && ForceVisibility)
                Visibility = Visibility.Visible;
        }

        #endregion

        /// <summary>
        /// Passes the flag and PlotType through, so the calculator decides which part of the curve
        /// to return.
        /// </summary>
        protected override double[] GetPlotValuesArray(IMultiEQGraphCalc multiGraphCalc) {
            return multiGraphCalc.GetPlotValueArray(OnlyInCircuit, PlotType);
        }

        protected override void ApplyPlotLineColours() {
            // The fill is set in the same call so the stroke and fill always follow the current
            // OnlyInCircuit value together.
            Line.SetStroke(UseDefaultPlotStroke ? DefaultPlotStroke : PlotColour);
            if(OnlyInCircuit) {
                Line.SetFill(PlotColour);           // If only displaying circuit then fill graph
            } else {
                Line.SetFill(null);                 // If displaying entire curve then leave unfilled
            }

        }
    }
}
