/*
 * A UserControl whose code-behind only loads its markup; it defines no properties or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class RemoteMachineListView : UserControl
    {
        public RemoteMachineListView()
        {
            InitializeComponent();
        }
    }
}
