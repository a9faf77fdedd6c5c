/*
 * A context menu button whose menu opens beside the button, using a custom popup placement instead
 * of the default position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ConnectionContextMenuButton.xaml
    /// </summary>
    public partial class ConnectionContextMenuButton : PriroraContextMenuButton
    {
        public ConnectionContextMenuButton() 
        {
            InitializeComponent();
            // This is set after InitializeComponent so that the ContextMenu created from the XAML
            // exists when the callback is attached.
            ContextMenu.CustomPopupPlacementCallback = PlacePopupBesideButton;
        }

        private CustomPopupPlacement[] PlacePopupBesideButton(Size popupSize, Size targetSize, Point offset)
        {
            // Shifts the placement right by the button's own Width. A Width of 24 moves the popup
            // 24 units along the horizontal axis.
            offset.X += Width;
            return new[]
            {
                new CustomPopupPlacement(offset, PopupPrimaryAxis.Horizontal)
            };
        }
    }
}
