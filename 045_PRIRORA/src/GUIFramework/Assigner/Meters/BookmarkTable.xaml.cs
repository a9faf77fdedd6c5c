/*
 * A meter bar that passes itself to AddBarMaskHandler and acts only on level updates. Dimension,
 * direction and brush updates return without effect.
 */
namespace GUIFramework.Assigner.Meters
{
    using PRIRORA.GUIFramework.Assigner.Meters;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;

    internal partial class BookmarkTable : CompressorMeterBar, IHandlesMeterBarUpdates
    {


        public BookmarkTable()
        {
            InitializeComponent();
            this.AddBarMaskHandler(this);
        }

        public void UpdateMeterBarLevel(double newlevel)
        {
            // The assignment is queued on the control's dispatcher, so a level sent from any
            // thread is applied later on the UI thread.
            this.Dispatcher.BeginInvoke(() => this.PlotMaskLength = newlevel);
        }

        public void UpdateMeterBarDimensions(double width, double height)
        {
            return;
        }

        public void UpdateDrawDirection(MaskDrawDirection direction)
        {
            return;
        }

        public void UpdateBarMaskBrush(Brush newBrush)
        {
            return;
        }

        public void UpdateBarBgndBrush(Brush newBrush)
        {
            return;
        }
    }
}
