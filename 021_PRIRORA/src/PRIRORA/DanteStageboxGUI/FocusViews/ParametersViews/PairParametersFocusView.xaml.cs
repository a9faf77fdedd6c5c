/*
 * Code-behind for the channel-pair focus view: it loads its markup and exposes a
 * ChannelSwitchesEnabled dependency property, false by default, for bindings to read or set.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class PairParametersFocusView
    {
        public PairParametersFocusView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered under the same name as its wrapper so XAML bindings resolve it.
        /// </summary>
        public static readonly DependencyProperty ChannelSwitchesEnabledProperty =
            DependencyProperty.Register("ChannelSwitchesEnabled", typeof(bool), typeof(PairParametersFocusView), new PropertyMetadata(false));

        public bool ChannelSwitchesEnabled
        {
            get { return (bool)GetValue(ChannelSwitchesEnabledProperty); }
            set { SetValue(ChannelSwitchesEnabledProperty, value); }
        }
    }
}
