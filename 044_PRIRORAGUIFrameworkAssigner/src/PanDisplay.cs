/*
 * Provides a base control for pan displays that owns a PannerGraphParamsCalculator and keeps it
 * connected to a PanGraphViewModel data context and to the control's current size.
 * PanDisplayParams carries a computed rectangle's size, offsets and spread-inversion flags, and
 * PanDisplayParamsEventArgs wraps one for event handlers. Handlers are attached to at most one
 * view model at a time. They are removed on a data context change or on unload, then added again
 * for the new context or on load. The actual size is passed to the calculator on load and on every
 * resize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.GUIFramework.Assigner.Converters;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    public class PanDisplayParams
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        public bool XSpreadInverted { get; set; }
        public bool YSpreadInverted { get; set; }

        public PanDisplayParams()
        {
        }

        /// <summary>
        /// Copies all six values, so the copy can then change without touching the source.
        /// </summary>
        public PanDisplayParams(PanDisplayParams other)
        {
            Width = other.Width;
            Height = other.Height;
            XOffset = other.XOffset;
            YOffset = other.YOffset;
            XSpreadInverted = other.XSpreadInverted;
            YSpreadInverted = other.YSpreadInverted;
        }

        public override string ToString()
        {
            return String.Format("Height: {0} Weight: {1} xOffset: {2} yOffset: {3} XSpreadInverted: {4} YSpreadInverted: {5}",
                Height, Width, XOffset, YOffset, XSpreadInverted, YSpreadInverted);
        }
    }

    public class PanDisplayParamsEventArgs : EventArgs
    {
        public PanDisplayParamsEventArgs()
        {
        }

        public PanDisplayParams Params { get; set; }
    }

    /// <summary>
    /// Because the constructor is protected, only derived controls can be created from this class.
    /// </summary>
    public class PanDisplay : UserControl
    {
        private readonly PannerGraphParamsCalculator paramsCalculator = new PannerGraphParamsCalculator();
        /// <summary>
        /// The view model that currently holds the calculator's handlers, or null when none does.
        /// It is kept so the handlers can be removed from that same instance after DataContext
        /// already points elsewhere.
        /// </summary>
        private PanGraphViewModel viewModel = null;

        public PannerGraphParamsCalculator ParamsCalculator
        {
            get { return paramsCalculator; }
        }

        protected PanDisplay()
        {
            DataContextChanged += PanDisplayViewDataContextChanged;

            SizeChanged += OnSizeChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public static readonly DependencyProperty PlotStrokeWidthProperty = DependencyProperty.Register("PlotStrokeWidth", typeof(double),
            typeof(PanDisplay), new PropertyMetadata(0.0));

        public static readonly DependencyProperty PlotStrokeProperty = DependencyProperty.Register("PlotStroke", typeof(Brush),
            typeof(PanDisplay), new PropertyMetadata(Brushes.Transparent));

        public double PlotStrokeWidth
        {
            get { return (double)GetValue(PlotStrokeWidthProperty); }
            set { SetValue(PlotStrokeWidthProperty, value); }
        }

        public Brush PlotStroke
        {
            get { return (Brush)GetValue(PlotStrokeProperty); }
            set { SetValue(PlotStrokeProperty, value); }
        }

        
        private void AttachViewModel()
        {
            var panGraph = (DataContext as PanGraphViewModel);
            
            // The viewModel null check prevents a second registration, for example when Loaded
            // runs after DataContextChanged has already attached. A data context of any other type
            // attaches nothing.
            if (panGraph != null && viewModel == null)
            {
                paramsCalculator.AddViewModelHandlers(panGraph);
                viewModel = panGraph;
            }
        }

        private void DetachViewModel()
        {
            if (viewModel != null)
            {
                paramsCalculator.RemoveViewModelHandlers(viewModel);
                viewModel = null;
            }
        }


        /// <summary>
        /// Detaching first ensures the old view model loses its handlers before the new one, if it
        /// is a PanGraphViewModel, receives them.
        /// </summary>
        private void PanDisplayViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            DetachViewModel();
            AttachViewModel();
        }

        /// <summary>
        /// Reattaches after an earlier unload and gives the calculator the first real size, which
        /// is known only after layout.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            AttachViewModel();
            paramsCalculator.SetMaxWidthAndHeight(ActualWidth, ActualHeight);
        }

        void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            DetachViewModel();
        }

        void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            paramsCalculator.SetMaxWidthAndHeight(ActualWidth, ActualHeight);
        }
    }
}
