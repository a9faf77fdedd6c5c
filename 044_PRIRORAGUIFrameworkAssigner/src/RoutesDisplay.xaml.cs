/*
 * Code-behind that keeps the routes list's vertical scroll offset in step with an external
 * RealValueViewModel supplied through ScrollPosition. Two inputs must both be present before
 * scrolling works: the model, attached in UpdateDataContext when the property changes, and the
 * list's ScrollViewer, captured when the list box loads. Either one may arrive first, so each path
 * calls UpdateVerticalScrollPosition, which returns early while the other is still missing.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework;
using PRIRORA.WpfCustomControls;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for RoutesDisplay.xaml
    /// </summary>
    public partial class RoutesDisplay
    {
        ScrollViewer _listScrollViewer;
        RealValueViewModel _scrollPositionModel;

        public RoutesDisplay()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ScrollPositionProperty = DependencyProperty.Register(
            "ScrollPosition", typeof (RealValueViewModel), typeof (RoutesDisplay), new PropertyMetadata(default(RealValueViewModel), (o, args) => ((RoutesDisplay)o).UpdateDataContext()));

        public RealValueViewModel ScrollPosition
        {
            get { return (RealValueViewModel) GetValue(ScrollPositionProperty); }
            set { SetValue(ScrollPositionProperty, value); }
        }

        /// <summary>
        /// Unsubscribes from the previous model before taking the new one, so a replaced model no
        /// longer moves this list; a null ScrollPosition leaves nothing attached.
        /// </summary>
        void UpdateDataContext()
        {
            if (_scrollPositionModel != null)
            {
                _scrollPositionModel.ValueChanged -= ScrollPositionViewModel_ValueChanged;
                _scrollPositionModel = null;
            }

            _scrollPositionModel = ScrollPosition;

            if (_scrollPositionModel == null)
            {
                return;
            }

            _scrollPositionModel.ValueChanged += ScrollPositionViewModel_ValueChanged;

            UpdateVerticalScrollPosition();
        }

        void RoutesDisplayListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            var listBox = sender as PriroraListBox;
            PriroraAssert.Assert(listBox != null);
            _listScrollViewer = listBox.GetScrollViewer();
            UpdateVerticalScrollPosition();
        }

        void ScrollPositionViewModel_ValueChanged(object sender, System.EventArgs eventArgs)
        {
            UpdateVerticalScrollPosition();
        }

        void UpdateVerticalScrollPosition()
        {
            var viewModel = _scrollPositionModel;
            if (viewModel == null) { return; }
            if (_listScrollViewer == null) { return; }

            // fixing division by zero
            var maxValue = viewModel.Maximum;
            double newOffset;
            if(maxValue.Equals(0.0))
                newOffset = 0.0;
            else
            {
                var value = viewModel.Value;
                // Maps Value on the range 0 to Maximum onto 0 to ScrollableHeight; for example, a
                // ScrollableHeight of 400, a Maximum of 100 and a Value of 25 give an offset of
                // 100.
                newOffset = _listScrollViewer.ScrollableHeight / maxValue * value;
            }

            _listScrollViewer.ScrollToVerticalOffset(newOffset);
        }
    }
}
