/*
 * Code-behind with no logic of its own; the constructor only loads the input reassign matrix
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class InputReassignMatrix
    {
        #region Constructor

        public InputReassignMatrix()
        {
            InitializeComponent();
        }

        #endregion
    }
}
