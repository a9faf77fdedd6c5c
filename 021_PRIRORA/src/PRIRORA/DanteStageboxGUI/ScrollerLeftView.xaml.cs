/*
 * Left scroller button view exposing EndStopLeft, a bindable flag defaulting to false, which
 * NetworkView sets true when its device list sits fully scrolled to the left.
 */
using System.Windows;

namespace PRIRORA.DanteStageboxGUI
{
    public partial class ScrollerLeftView
    {
        public ScrollerLeftView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty EndStopLeftProperty =
            DependencyProperty.Register("EndStopLeft", typeof(bool),
                typeof(ScrollerLeftView), new PropertyMetadata(false));

        public bool EndStopLeft
        {
            get { return (bool)GetValue(EndStopLeftProperty); }
            set { SetValue(EndStopLeftProperty, value); }
        }
    }
}
