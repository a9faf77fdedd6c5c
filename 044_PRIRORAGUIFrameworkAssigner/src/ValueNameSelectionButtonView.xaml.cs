/*
 * A context-menu button that hands the chosen menu item to a value-name view model: the item's
 * CommandParameter string goes to the DataContext's RequestSetValue. It also adds a popup
 * placement, which defaults to Left and which its property setter limits to Left or Right. It adds
 * its own ButtonTitle property as well, which defaults to an empty string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ValueNameSelectionButtonView.xaml
    /// </summary>
    public partial class ValueNameSelectionButtonView : PriroraContextMenuButton
    {
        public ValueNameSelectionButtonView()
        {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty PopupPlacementProperty =
            DependencyProperty.Register(
            "PopupPlacement",
            typeof(PlacementMode),
            typeof(ValueNameSelectionButtonView),
            new PropertyMetadata(PlacementMode.Left));

        public static readonly DependencyProperty ButtonTitleProperty =
            DependencyProperty.Register(
            "ButtonTitle",
            typeof(string),
            typeof(ValueNameSelectionButtonView),
            new PropertyMetadata(""));

        public PlacementMode PopupPlacement
        {
            get { return (PlacementMode)GetValue(PopupPlacementProperty); }
            set
            {
                // Other placements are silently ignored by this setter, so the previous value
                // stays; XAML and bindings write through SetValue directly and skip this check.
                if (value == PlacementMode.Left ||
                    value == PlacementMode.Right)
                {
                    SetValue(PopupPlacementProperty, value);
                }
            }
        }

        /// <summary>
        /// Hides the base member of the same name, so code typed as PriroraContextMenuButton reads the
        /// base value, not this one.
        /// </summary>
        public new string ButtonTitle
        {
            get { return (string)this.GetValue(ButtonTitleProperty); }
            set { this.SetValue(ButtonTitleProperty, value); }
        }

        protected override void SelectValueFromMenuItem(MenuItem menuItem)
        {
            // If DataContext does not implement IValueNameDisplayAndSelection, the selection is
            // dropped; a CommandParameter that is not a string arrives as null.
            if (this.DataContext is IValueNameDisplayAndSelection displayAndSelectionData)
            {
                displayAndSelectionData.RequestSetValue(menuItem.CommandParameter as string);
            }
        }
    }
}
