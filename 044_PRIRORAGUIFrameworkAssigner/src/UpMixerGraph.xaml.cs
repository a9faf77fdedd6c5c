/*
 * Keeps one UpMixerGraphParamsCalculator up to date with this control's actual size and with two
 * real-valued view models, bias and divergence. The control creates the calculator once and
 * exposes it read-only; the thumb view in this document accepts such a calculator through its own
 * ParamsCalculator property. Each model is attached at most once, and the private fields track
 * which instances are attached. Loaded attaches both models, Unloaded detaches them, and changing
 * BiasVm or DivergenceVm detaches the old instance before attaching the new one. Loaded and every
 * SizeChanged pass ActualWidth and ActualHeight to the calculator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;
using PRIRORA.WpfCustomControls.PlotManipulation;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for UpMixerGraph.xaml
    /// </summary>
    public partial class UpMixerGraph : UserControl
    {
        /// <summary>
        /// Created with the control and never replaced, so anything bound to it sees the same
        /// calculator for the control's whole lifetime.
        /// </summary>
        public UpMixerGraphParamsCalculator ParamsCalculator { get; } = new UpMixerGraphParamsCalculator();

        /// <summary>
        /// The bias model the calculator is actually subscribed to, or null. It can lag behind
        /// BiasVm, for example while the control is unloaded or inside the change callback. It is
        /// the instance that gets unsubscribed.
        /// </summary>
        private RealAssignerControlViewModel m_subscribedBiasVm;
        /// <summary>
        /// The divergence model the calculator is actually subscribed to, or null. It is kept
        /// separately from DivergenceVm for the same reason as the bias field.
        /// </summary>
        private RealAssignerControlViewModel m_subscribedDivergenceVm;

        public UpMixerGraph()
        {
            this.SizeChanged += this.OnSizeChanged;
            this.InitializeComponent();
            // Loaded and Unloaded are paired so the calculator is detached from both view models
            // while the control is out of the visual tree, and reattached when it returns.
            this.Unloaded += this.OnUnloaded;
            this.Loaded += this.OnLoaded;
        }

        /// <summary>
        /// Runs from the BiasVm change callback. Unsubscribing first clears m_subscribedBiasVm,
        /// which the subscribe step requires before it attaches the new value. A null new value
        /// only detaches. This also runs while unloaded, so a non-null BiasVm set then is
        /// subscribed immediately.
        /// </summary>
        private void ResubscribeToBiasViewModel()
        {
            this.UnsubscribeFromBiasViewModel();
            this.SubscribeToBiasViewModelIfNotSubscribed();
        }

        private void ResubscribeToDivergenceViewModel()
        {
            this.UnsubscribeFromDivergenceViewModel();
            this.SubscribeToDivergenceViewModelIfNotSubscribed();
        }

        /// <summary>
        /// If a property change already subscribed a model, the IfNotSubscribed guards make these
        /// calls no-ops. Passing the size here gives the calculator the laid-out size even if no
        /// SizeChanged follows.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.SubscribeToBiasViewModelIfNotSubscribed();
            this.SubscribeToDivergenceViewModelIfNotSubscribed();
            this.ParamsCalculator.SetMaxWidthAndHeight(this.ActualWidth, this.ActualHeight);
        }

        /// <summary>
        /// Clearing the fields lets the next Loaded subscribe again, for example when the control
        /// is moved to another parent.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.UnsubscribeFromBiasViewModel();
            this.UnsubscribeFromDivergenceViewModel();
        }

        /// <summary>
        /// Each resize forwards the new actual size, so the calculator's maximum width and height
        /// follow the control.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            this.ParamsCalculator.SetMaxWidthAndHeight(this.ActualWidth, this.ActualHeight);
        }

        /// <summary>
        /// Plain dependency property with no change callback. It is only stored for bindings and
        /// does not affect the calculator.
        /// </summary>
        public AssignerControlViewModel PrimaryViewModel
        {
            get { return (AssignerControlViewModel)GetValue(PrimaryViewModelProperty); }
            set { SetValue(PrimaryViewModelProperty, value); }
        }

        public static readonly DependencyProperty PrimaryViewModelProperty =
            DependencyProperty.Register(
                nameof(PrimaryViewModel),
                typeof(AssignerControlViewModel),
                typeof(UpMixerGraph),
                new PropertyMetadata());

        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return (LedSwitchAssignerControlViewModel)GetValue(SelectViewModelProperty); }
            set { SetValue(SelectViewModelProperty, value); }
        }

        public static readonly DependencyProperty SelectViewModelProperty =
            DependencyProperty.Register(
                nameof(SelectViewModel),
                typeof(LedSwitchAssignerControlViewModel),
                typeof(UpMixerGraph),
                new PropertyMetadata());

        public RealAssignerControlViewModel BiasVm
        {
            get { return (RealAssignerControlViewModel)GetValue(BiasVmProperty); }
            set { SetValue(BiasVmProperty, value); }
        }

        /// <summary>
        /// The callback runs only when the effective value changes, including a change to null.
        /// Setting the same instance again does not resubscribe.
        /// </summary>
        public static readonly DependencyProperty BiasVmProperty =
            DependencyProperty.Register(nameof(BiasVm), typeof(RealAssignerControlViewModel), typeof(UpMixerGraph),
                    new PropertyMetadata(
                        (d, e) => ((UpMixerGraph)d).ResubscribeToBiasViewModel()));

        public RealAssignerControlViewModel DivergenceVm
        {
            get { return (RealAssignerControlViewModel)GetValue(DivergenceVmProperty); }
            set { SetValue(DivergenceVmProperty, value); }
        }

        public static readonly DependencyProperty DivergenceVmProperty =
            DependencyProperty.Register(nameof(DivergenceVm), typeof(RealAssignerControlViewModel), typeof(UpMixerGraph),
                    new PropertyMetadata(
                        (d, e) => ((UpMixerGraph)d).ResubscribeToDivergenceViewModel()));

        public bool ShowArrows
        {
            get { return (bool)GetValue(ShowArrowsProperty); }
            set { SetValue(ShowArrowsProperty, value); }
        }

        /// <summary>
        /// Defaults to true here, whereas the thumb view's ShowArrows defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowArrowsProperty =
            DependencyProperty.Register(nameof(ShowArrows), typeof(bool), typeof(UpMixerGraph),
                    new PropertyMetadata(true));

        public double PlotStrokeWidth
        {
            get { return (double)GetValue(PlotStrokeWidthProperty); }
            set { SetValue(PlotStrokeWidthProperty, value); }
        }

        public static readonly DependencyProperty PlotStrokeWidthProperty =
            DependencyProperty.Register(nameof(PlotStrokeWidth), typeof(double), typeof(UpMixerGraph),
                    new PropertyMetadata(0.0));

        public Brush PlotStroke
        {
            get { return (Brush)GetValue(PlotStrokeProperty); }
            set { SetValue(PlotStrokeProperty, value); }
        }

        public static readonly DependencyProperty PlotStrokeProperty =
            DependencyProperty.Register(nameof(PlotStroke), typeof(Brush), typeof(UpMixerGraph),
                    new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Subscribes to the bias view model if not already subscribed
        /// </summary>
        public void SubscribeToBiasViewModelIfNotSubscribed()
        {
            // A null BiasVm leaves nothing to attach. A non-null field means a model is already
            // attached, so repeated calls do not subscribe twice. A different BiasVm is not picked
            // up here; ResubscribeToBiasViewModel handles that by detaching first.
            if (this.BiasVm != null && this.m_subscribedBiasVm == null)
            {
                this.ParamsCalculator.SubscribeToBiasVm(this.BiasVm);
                this.m_subscribedBiasVm = this.BiasVm;
            }
        }

        /// <summary>
        /// Unsubscribes from the current Bias view model
        /// </summary>
        public void UnsubscribeFromBiasViewModel()
        {
            if (this.m_subscribedBiasVm != null)
            {
                // Uses the stored instance rather than BiasVm, because inside the change callback
                // BiasVm already holds the new value.
                this.ParamsCalculator.UnsubscribeFromBiasVm(this.m_subscribedBiasVm);
                this.m_subscribedBiasVm = null;
            }
        }

        /// <summary>
        /// Subscribes to the divergence view model if not already subscribed
        /// </summary>
        public void SubscribeToDivergenceViewModelIfNotSubscribed()
        {
            // Same guard as for bias: it needs a non-null DivergenceVm and no model currently
            // attached.
            if (this.DivergenceVm != null && this.m_subscribedDivergenceVm == null)
            {
                this.ParamsCalculator.SubscribeToDivergenceVm(this.DivergenceVm);
                this.m_subscribedDivergenceVm = this.DivergenceVm;
            }
        }

        /// <summary>
        /// Unsubscribes from the current divergence view model
        /// </summary>
        public void UnsubscribeFromDivergenceViewModel()
        {
            if (this.m_subscribedDivergenceVm != null)
            {
                // Detaches the stored instance, which may differ from the current DivergenceVm.
                this.ParamsCalculator.UnsubscribeFromDivergenceVm(this.m_subscribedDivergenceVm);
                this.m_subscribedDivergenceVm = null;
            }
        }
    }
}
