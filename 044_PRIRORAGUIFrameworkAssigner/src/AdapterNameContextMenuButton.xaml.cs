/*
 * A context menu button for picking a network adapter. Choosing a menu item sends that item's
 * command parameter to the view model's hardware-name selection as a string.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for AdapterNameContextMenuButton.xaml
    /// </summary>
    public partial class AdapterNameContextMenuButton : PriroraContextMenuButton
    {
        public AdapterNameContextMenuButton() 
        {
            InitializeComponent();
        }

        protected override void SelectValueFromMenuItem(MenuItem menuItem)
        {
            // Nothing happens if the data context is not a
            // NetworkAdapterInfoAndSelectionViewModel. A command parameter that is not a string is
            // passed on as null.
            var networkAdapterInfoAndSelectionVm = DataContext as NetworkAdapterInfoAndSelectionViewModel; 
            networkAdapterInfoAndSelectionVm?.DoSelectHardwareName(menuItem.CommandParameter as string);
        }
    }
}
