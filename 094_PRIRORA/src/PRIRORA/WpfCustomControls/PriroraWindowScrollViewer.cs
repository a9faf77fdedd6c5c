/*
 * Scroll viewer that marks each ScrollChanged event reaching it, including ones bubbling from
 * nested scroll viewers, as handled when ProcessUtil.IsOnAConsole or PretendOnAConsole is true.
 */
using System.Windows.Controls;
using PRIRORA.UtilsLib;

namespace PRIRORA.WpfCustomControls
{
    public class PriroraWindowScrollViewer : ScrollViewer
    {
        public PriroraWindowScrollViewer()
        {
            ScrollChanged += ScrollChangedHandler;
        }

        private void ScrollChangedHandler(object sender, ScrollChangedEventArgs args)
        {
            args.Handled = ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;
        }
    }
}
