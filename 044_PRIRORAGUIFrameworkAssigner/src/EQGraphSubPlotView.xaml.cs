/*
 * Code-behind that only loads the sub-plot view's markup in its constructor.
 */
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class EQGraphSubPlotView
    {
        #region Constructor

        public EQGraphSubPlotView()
        {
            InitializeComponent();
        }

        #endregion

    }
}
