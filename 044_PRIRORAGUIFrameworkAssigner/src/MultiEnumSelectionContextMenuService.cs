/*
 * Attached-property service that gives a FrameworkElement a TouchContextMenu fed by an
 * enum-selection provider. Setting EnumSelectionsProvider to a non-null value creates a new
 * service instance and hands it the element as Target. The Target setter then rebuilds the menu.
 * Rebuilding binds the menu's DataContext to the element's provider and its Style to the element's
 * ContextMenuStyle attached property. It then points the menu's placement at the element and
 * installs the menu as the element's context menu. Because both are bindings, later changes to the
 * provider's value or the style reach the menu without another rebuild.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using WpfCustomControls;
    using UtilsLib;
    using UIFramework.Assigner;

    [StyleTypedProperty(Property = "ContextMenuStyle", StyleTargetType = typeof(TouchContextMenu))]
    public class MultiEnumSelectionContextMenuService
    {
        private FrameworkElement target;
        /// <summary>
        /// Each service instance owns one menu. StaysOpen false lets WPF close it when the user
        /// clicks outside it.
        /// </summary>
        private readonly TouchContextMenu contextMenu = new TouchContextMenu { StaysOpen = false };

        /// <summary>
        /// Resource key made from this type and a fixed id, for looking up a context-menu style in
        /// a theme dictionary.
        /// </summary>
        public static ComponentResourceKey ContextMenuStyleKey = new ComponentResourceKey(typeof(MultiEnumSelectionContextMenuService), "ContextMenuStyle");

        public static readonly DependencyProperty EnumSelectionsProviderProperty = DependencyProperty.RegisterAttached(
            "EnumSelectionsProvider", typeof(IHasEnumSelectionViewModels), typeof(MultiEnumSelectionContextMenuService), new PropertyMetadata(null, OnEnumSelectionsProviderChanged));

        public static void SetEnumSelectionsProvider(DependencyObject element, IHasEnumSelectionViewModels value)
        {
            element.SetValue(EnumSelectionsProviderProperty, value);
        }

        public static IHasEnumSelectionViewModels GetEnumSelectionsProvider(DependencyObject element)
        {
            return (IHasEnumSelectionViewModels)element.GetValue(EnumSelectionsProviderProperty);
        }

        private static void OnEnumSelectionsProviderChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // A null value returns before any service is created, so clearing the provider leaves
            // any menu installed earlier on the element in place.
            if (GetEnumSelectionsProvider(element) == null)
            {
                return;
            }
            MultiEnumSelectionContextMenuService service = new MultiEnumSelectionContextMenuService();
            // An element that is not a FrameworkElement gives null here. The setter then sees null
            // equal to the fresh instance's null target and returns without building a menu.
            service.Target = element as FrameworkElement;
        }

        public static readonly DependencyProperty ContextMenuStyleProperty = DependencyProperty.RegisterAttached(
            "ContextMenuStyle", typeof(Style), typeof(MultiEnumSelectionContextMenuService), new PropertyMetadata(null));

        public static void SetContextMenuStyle(DependencyObject element, Style value)
        {
            element.SetValue(ContextMenuStyleProperty, value);
        }

        public static Style GetContextMenuStyle(DependencyObject element)
        {
            return (Style)element.GetValue(ContextMenuStyleProperty);
        }

        public MultiEnumSelectionContextMenuService()
        {
        }

        public FrameworkElement Target
        {
            get => target;
            private set
            {
                if (target == value)
                {
                    return;
                }
                target = value;
                RebuildContextMenu();
            }
        }

        /// <summary>
        /// With a null Target, the bindings are cleared and PlacementTarget is set to null, but no
        /// menu is removed from any element.
        /// </summary>
        private void RebuildContextMenu()
        {
            SetupEnumSelectionsBinding();
            SetupContextMenuStyleBinding();
            contextMenu.PlacementTarget = Target;
            if (Target != null)
            {
                ContextMenuService.SetContextMenu(Target, contextMenu);
            }
        }

        private void SetupEnumSelectionsBinding()
        {
            if (Target == null)
            {
                BindingOperations.ClearBinding(contextMenu, FrameworkElement.DataContextProperty);
            }
            else
            {
                // The path names the attached property itself, so the menu's DataContext becomes
                // the provider object set on the element.
                contextMenu.SetBinding(FrameworkElement.DataContextProperty, new Binding
                {
                    Source = Target,
                    Path = new PropertyPath(EnumSelectionsProviderProperty)
                });
            }
        }

        private void SetupContextMenuStyleBinding()
        {
            if (Target == null)
            {
                BindingOperations.ClearBinding(contextMenu, FrameworkElement.StyleProperty);
            }
            else
            {
                contextMenu.SetBinding(FrameworkElement.StyleProperty, new Binding()
                {
                    Source = Target,
                    Path = new PropertyPath(ContextMenuStyleProperty),
                });
            }
        }

        /// <summary>
        /// Maps each item to its generated container. Items with no container yet give null and are
        /// dropped before the cast to MenuItem.
        /// </summary>
        private IEnumerable<MenuItem> GetMenuItems()
        {
            return contextMenu.ItemContainerGenerator.Items
                .Select(contextMenu.ItemContainerGenerator.ContainerFromItem)
                .WhereNotNull()
                .Cast<MenuItem>();
        }
    }
}
