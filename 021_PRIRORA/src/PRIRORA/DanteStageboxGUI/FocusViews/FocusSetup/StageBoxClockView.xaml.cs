/*
 * Shows the console sample rate by subscribing to a system assigner function named SampleRate. On
 * Loaded it captures the current synchronization context. If Options.Options.HasSystemSampleRate
 * is set and the view is not in the designer, it then creates an AutoEventAssignerControl,
 * subscribes to DisplayChanged and assigns the control by name. Each DisplayChanged carrying a
 * SampleRate is posted back to the captured context to set ConsoleSampleRate. Unloaded
 * unsubscribes, calls PrepareForDestroy and clears the field, so the next Loaded builds a new
 * control.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using Options;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    /// <summary>
    /// Interaction logic for StageBoxClockView.xaml
    /// </summary>
    public partial class StageBoxClockView : Border
    {
        public static readonly DependencyProperty ConsoleSampleRateProperty =
            DependencyProperty.Register(nameof(ConsoleSampleRate), typeof(SampleRate), typeof(StageBoxClockView),
                new PropertyMetadata(default(SampleRate)));

        public SampleRate ConsoleSampleRate { get => (SampleRate) GetValue(ConsoleSampleRateProperty); set => SetValue(ConsoleSampleRateProperty, value); }
        private AutoEventAssignerControl _consoleSampleRateControl;
        /// <summary>
        /// Set in Loaded before the DisplayChanged subscription is made.
        /// </summary>
        private SynchronizationContext _synchronizationContext;

        public StageBoxClockView()
        {
            InitializeComponent();
        }

        private void ConsoleSampleRateControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Events whose arguments are not EnumValueEventArgs<SampleRate> are ignored.
            if (!(e is EnumValueEventArgs<SampleRate> valueEventArgs)) return;
            // Post runs the dependency-property write on the captured context's thread, as WPF
            // requires for DependencyObject access, without blocking the thread that raised the
            // event.
            _synchronizationContext.Post(_ =>
            {
                ConsoleSampleRate = valueEventArgs.EnumValue;
            }, null);
        }

        private void StageBoxClockView_OnLoaded(object sender, RoutedEventArgs e)
        {
            _synchronizationContext = SynchronizationContext.Current;
            if (Options.Options.HasSystemSampleRate)
            {
                if (!DesignerProperties.GetIsInDesignMode(this) && _consoleSampleRateControl == null)
                {
                    _consoleSampleRateControl = new AutoEventAssignerControl("StageBoxClockView_ConsoleSampleRateControl", AssignerRegularity.AutoEventPolled, 0, 0);
                }

                if (_consoleSampleRateControl != null)
                {
                    _consoleSampleRateControl.DisplayChanged += ConsoleSampleRateControl_DisplayChanged;
                    Assigner.TheAssigner.AssignByName(_consoleSampleRateControl, "SampleRate",
                        AssignerRegularity.Immediate, 0, 0, AssignerFunctionLocation.System);
                }
            }
        }
        private void StageBoxClockView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_consoleSampleRateControl != null)
            {
                _consoleSampleRateControl.DisplayChanged -= ConsoleSampleRateControl_DisplayChanged;
                _consoleSampleRateControl.PrepareForDestroy();
                _consoleSampleRateControl = null;
            }
        }
    }
}
