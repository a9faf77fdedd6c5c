/*
 * Serves the compressor overview bar through IHandlesMeterBarUpdates, registering itself via
 * AddBarMaskHandler at construction. Level updates are queued on the Dispatcher to set
 * PlotMaskLength on the UI thread; dimension, direction and brush updates take no action here.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PRIRORA.GUIFramework.Assigner.Meters;

namespace GUIFramework.Assigner.Meters
{
    internal partial class OverviewCompressorMeterBar : IHandlesMeterBarUpdates
    {
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(nameof(ZoomMode), typeof(bool), typeof(OverviewCompressorMeterBar), new PropertyMetadata(false));

        public bool ZoomMode
        {
            get => (bool)GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }

        public OverviewCompressorMeterBar()
        {
            InitializeComponent();
            AddBarMaskHandler(this);
        }

        public void UpdateMeterBarLevel(double newlevel)
        {
            // BeginInvoke returns at once, so callers on other threads are not blocked.
            _ = Dispatcher.BeginInvoke(new Action(() => PlotMaskLength = newlevel));
        }

        public void UpdateMeterBarDimensions(double width, double height)
        {
        }

        public void UpdateDrawDirection(MaskDrawDirection direction)
        {
        }

        public void UpdateBarMaskBrush(Brush newBrush)
        {
        }

        public void UpdateBarBgndBrush(Brush newBrush)
        {
        }
    }
}
