/*
 * Right scroller button view exposing EndStopRight, a bindable flag defaulting to false, which
 * NetworkView sets true once the horizontal offset reaches the scrollable width.
 */
using System.Windows;

namespace PRIRORA.DanteStageboxGUI
{
    public partial class ScrollerRightView
    {
        public ScrollerRightView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty EndStopRightProperty =
            DependencyProperty.Register("EndStopRight", typeof(bool),
                typeof(ScrollerRightView), new PropertyMetadata(false));

        public bool EndStopRight
        {
            get { return (bool)GetValue(EndStopRightProperty); }
            set { SetValue(EndStopRightProperty, value); }
        }
    }
}
