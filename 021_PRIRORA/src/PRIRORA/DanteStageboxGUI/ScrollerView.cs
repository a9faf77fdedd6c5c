/*
 * A PriroraButton with one added dependency property, IsAlert, a bindable flag that defaults to
 * false and is stored through the WPF property system.
 */
using System.Windows;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.DanteStageboxGUI
{
    public class ScrollerView : PriroraButton
    {
        public static readonly DependencyProperty IsAlertProperty =
            DependencyProperty.Register("IsAlert", typeof(bool),
                typeof(ScrollerView), new PropertyMetadata(false));

        public bool IsAlert
        {
            get { return (bool)GetValue(IsAlertProperty); }
            set { SetValue(IsAlertProperty, value); }
        }
    }
}
