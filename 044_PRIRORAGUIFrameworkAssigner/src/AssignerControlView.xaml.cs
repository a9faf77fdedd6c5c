/*
 * Declares an empty user control with only a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    public class AssignerControlView : UserControl
    {
        public AssignerControlView()
        {
        }
    }
}
