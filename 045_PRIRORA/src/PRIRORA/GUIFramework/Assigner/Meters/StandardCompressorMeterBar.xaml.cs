/*
 * A compressor meter bar that registers itself through AddBarMaskHandler and reacts only to level
 * updates. UpdateMeterBarLevel queues the new value onto the control's dispatcher as
 * PlotMaskLength, so callers need not be on the UI thread. The dimension, direction and brush
 * updates are accepted and ignored.
 */
using System.Windows.Threading;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class StandardCompressorMeterBar : CompressorMeterBar, IHandlesMeterBarUpdates
    {
        public StandardCompressorMeterBar()
        {
            InitializeComponent();

            AddBarMaskHandler(this);
        }

        public void UpdateMeterBarLevel(double newlevel)
        {
            Dispatcher.BeginInvoke(() => { PlotMaskLength = newlevel; });
        }


        public void UpdateMeterBarDimensions(double width, double height)
        {
        }

        public void UpdateDrawDirection(MaskDrawDirection direction)
        {
        }

        public void UpdateBarMaskBrush(System.Windows.Media.Brush newBrush)
        {
        }

        public void UpdateBarBgndBrush(System.Windows.Media.Brush newBrush)
        {
        }
    }
}
