namespace PRIRORA.GUIFramework.Assigner.Meters
{
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for LiveDawControlSignalMeterBar.xaml
    /// </summary>
    public partial class LiveDawControlSignalMeterBar : DawControlSignalMeterBar, IHandlesMeterOverloadUpdates
    {
        // We need a bool DependencyProperty, (which unlike a normal bool property can fire PropertyChanged events).
        // We can't use a single static bool: who knows what HW might be showing on another monitor.
        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof (bool), typeof (LiveDawControlSignalMeterBar), new PropertyMetadata(false));

        public LiveDawControlSignalMeterBar()
        {
            TryCreateStaticBrushes();

            InitializeComponent();

            Loaded += OnControlLoaded;
            Unloaded += OnControlUnloaded;
            IsVisibleChanged += OnControlVisibleChanged;

            // BarVisualWrapper only exists once InitializeComponent has run, so the host interface
            // has to be built after it.
            BarVisualHostInterface = new DawSignalMeterBarVisualHostInterface(NumMeterSegments, BarVisualWrapper, this);
        }

        public bool ZoomMode
        {
            get { return (bool) GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        protected override Size GetBarRenderSize()
        {
            return new Size(BarGrid.ActualWidth, BarGrid.ActualHeight);
        }

        void IHandlesMeterOverloadUpdates.UpdateOverloadState(bool overload)
        {
            // Overload updates may arrive on any thread. BeginInvoke queues the change on this
            // control's dispatcher without blocking the caller, so Overload changes a little
            // later, in the order the calls were queued.
            Dispatcher.BeginInvoke((System.Action) (() =>
            {
                Overload = overload;
            }));
        }
    }
}
