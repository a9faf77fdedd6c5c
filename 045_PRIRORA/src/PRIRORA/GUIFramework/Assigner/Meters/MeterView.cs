/*
 * Acts as a base user control for meter views. It holds a list of bar descriptions, an in/out flag
 * and an orientation as dependency properties, and routes each change to a protected virtual hook.
 * The hooks are empty here, so a derived view reacts to new bars, a flipped flag or a changed
 * orientation by overriding them.
 */
using PRIRORA.DisplayUtils;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class MeterView : UserControl
    {
        public MeterView()
        {
        }

        /// <summary>
        /// No default is given, so SingleMeterBars starts as null. The callback fires only when a
        /// different list instance is assigned, so adding items to the current list never reaches
        /// OnSingleMeterBarsPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register(nameof(SingleMeterBars), typeof(List<MeterFormatConverter.SingleMeterBarInfo>), typeof(MeterView),
                new PropertyMetadata((d, e) => ((MeterView)d).OnSingleMeterBarsPropertyChanged()));

        /// <summary>
        /// Defaults to false. The callback runs only when the value actually changes between false
        /// and true.
        /// </summary>
        public static readonly DependencyProperty MeterInProperty =
            DependencyProperty.Register(nameof(MeterIn), typeof(bool), typeof(MeterView), new UIPropertyMetadata(false, (d, e) => ((MeterView)d).OnMeterInPropertyChanged()));

        public static readonly DependencyProperty MeterOrientationProperty =
            DependencyProperty.Register(nameof(MeterOrientation), typeof(Orientation), typeof(MeterView),
                                              new PropertyMetadata(Orientation.Horizontal, (d, e) => ((MeterView)d).OnMeterOrientationPropertyChanged()));

        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get => (List<MeterFormatConverter.SingleMeterBarInfo>)this.GetValue(SingleMeterBarsProperty);
            set => this.SetValue(SingleMeterBarsProperty, value);
        }

        public bool MeterIn
        {
            get => (bool)this.GetValue(MeterInProperty);
            set => this.SetValue(MeterInProperty, value);
        }

        public Orientation MeterOrientation
        {
            get => (Orientation)this.GetValue(MeterOrientationProperty);
            set => this.SetValue(MeterOrientationProperty, value);
        }

        /// <summary>
        /// Each hook runs after the new value is stored, so an override can read SingleMeterBars,
        /// MeterIn or MeterOrientation directly.
        /// </summary>
        protected virtual void OnSingleMeterBarsPropertyChanged() { }
        protected virtual void OnMeterInPropertyChanged() { }
        protected virtual void OnMeterOrientationPropertyChanged() { }
    }
}
