/*
 * Hosts two master plots that share one MultiEQGraphCalc. Setting MultiGraphCalc raises the change
 * callback, which copies the new value to both firstMasterPlot and secondMasterPlot, null
 * included. The plots therefore always follow whatever calculator this control holds.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.DisplayUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class EQOverviewControl
    {
        #region Constructor

        public EQOverviewControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Display Dependency Properties

        public static readonly DependencyProperty MultiGraphCalcProperty = DependencyProperty.Register(
            "MultiGraphCalc",
            typeof(MultiEQGraphCalc),
            typeof(EQOverviewControl),
            new FrameworkPropertyMetadata(MultiGraphCalcChangedCallBack));

        private static void MultiGraphCalcChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EQOverviewControl)d).UpdatePlots();
        }

        /// <summary>
        /// WPF calls the change callback only when the value actually changes, so assigning the
        /// same calculator again does not push it to the plots a second time.
        /// </summary>
        private void UpdatePlots()
        {
            firstMasterPlot.MultiGraphCalc = MultiGraphCalc;
            secondMasterPlot.MultiGraphCalc = MultiGraphCalc;
        }


        public MultiEQGraphCalc MultiGraphCalc
        {
            get { return (MultiEQGraphCalc)GetValue(MultiGraphCalcProperty); }
            set { SetValue(MultiGraphCalcProperty, value); }
        }
        #endregion
    }
}
