/*
 * Code-behind whose constructor only loads the matching markup; it adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class InputReassignMatrixPresets
    {
        #region Constructor

        public InputReassignMatrixPresets()
        {
            InitializeComponent();
        }

        #endregion
    }
}
