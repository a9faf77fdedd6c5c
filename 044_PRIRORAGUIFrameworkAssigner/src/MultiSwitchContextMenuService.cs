/*
 * Attached properties that give an element a touch context menu listing LED switch view models.
 * Setting SwitchesProvider to a non-null value on an element that has no TouchContextMenu yet
 * creates a service instance and assigns the element as its Target. The Target setter binds the
 * menu's DataContext to the element's SwitchesProvider and its Style to the element's
 * ContextMenuStyle, then installs the menu as the element's context menu. Each time the menu
 * generates item containers, the service hooks click and touch-up handlers to every MenuItem; an
 * item event runs that switch's press command and closes the menu unless the item stays open on
 * click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.GUIFramework.Assigner {
    [StyleTypedProperty(Property = "ContextMenuStyle", StyleTargetType = typeof(TouchContextMenu))]
    public class MultiSwitchContextMenuService {
        /// <summary>
        /// Set only through the Target setter, which keeps the menu's bindings and placement in
        /// step with it.
        /// </summary>
        private FrameworkElement elementTarget;

        /// <summary>
        /// StaysOpen = false lets the menu close when focus moves away.
        /// </summary>
        private readonly TouchContextMenu contextMenu = new TouchContextMenu {
            StaysOpen = false
        };

        /// <summary>
        /// Private: instances come only from OnSwitchesProviderChanged. No reference is kept to
        /// them; each stays reachable through the handlers it attaches to its own menu, which is
        /// set on the target.
        /// </summary>
        private MultiSwitchContextMenuService() {
            contextMenu.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
            HookUpMenuItemHandlers();
        }

        /// <summary>
        /// Component resource keys for looking up a menu style and a wider menu style.
        /// </summary>
        public static ComponentResourceKey ContextMenuStyleKey = new ComponentResourceKey(typeof(MultiSwitchContextMenuService), "ContextMenuStyle");
        public static ComponentResourceKey WiderContextMenuStyleKey = new ComponentResourceKey(typeof(MultiSwitchContextMenuService), "WiderContextMenuStyle");


        public static readonly DependencyProperty SwitchesProviderProperty =
            DependencyProperty.RegisterAttached(
                "SwitchesProvider", typeof(IHasLedSwitchViewModels), typeof(MultiSwitchContextMenuService), new PropertyMetadata(null, OnSwitchesProviderChanged));

        public static readonly DependencyProperty ContextMenuStyleProperty =
            DependencyProperty.RegisterAttached(
                "ContextMenuStyle", typeof(Style), typeof(MultiSwitchContextMenuService), new PropertyMetadata(null));

        public static void SetSwitchesProvider(DependencyObject element, IHasLedSwitchViewModels value) =>
            element.SetValue(SwitchesProviderProperty, value);

        public static IHasLedSwitchViewModels GetSwitchesProvider(DependencyObject element) =>
            (IHasLedSwitchViewModels)element.GetValue(SwitchesProviderProperty);

        private static void OnSwitchesProviderChanged(DependencyObject target, DependencyPropertyChangedEventArgs args) {
            // An existing TouchContextMenu means an earlier change already built a service for
            // this element, so later provider changes reuse its menu, whose DataContext binding
            // follows the new value.
            if (ContextMenuService.GetContextMenu(target) is TouchContextMenu)
                return; // Already set
            // Clearing the provider to null creates nothing and leaves any existing menu in place.
            if (GetSwitchesProvider(target) != null)
                // ReSharper disable once ObjectCreationAsStatement
                new MultiSwitchContextMenuService {
                    Target = target as FrameworkElement
                };
        }

        public static void SetContextMenuStyle(DependencyObject element, Style value) =>
            element.SetValue(ContextMenuStyleProperty, value);

        public static Style GetContextMenuStyle(DependencyObject element) =>
            (Style) element.GetValue(ContextMenuStyleProperty);

        public FrameworkElement Target {
            get => elementTarget;
            private set {
                // Assigning the same element again skips the rebinding and menu installation.
                if (elementTarget == value)
                    return;
                elementTarget = value;
                MapElementToContextMenu();
            }
        }

        private void MapElementToContextMenu() {
            SetupItemViewModels();
            SetSyleDependingOnNumberOfButtons();

            // With a null Target the bindings are cleared and the placement target reset, but no
            // menu is removed from any element.
            contextMenu.PlacementTarget = Target;
            if (Target != null) ContextMenuService.SetContextMenu(Target, contextMenu);
        }

        private void SetupItemViewModels() {
            if (Target == null) {
                BindingOperations.ClearBinding(contextMenu, FrameworkElement.DataContextProperty);
                return;
            }
            // A binding rather than a one-time copy, so replacing the SwitchesProvider on the
            // target also replaces the menu's data.
            contextMenu.SetBinding(FrameworkElement.DataContextProperty, new Binding {Source = Target, Path = new PropertyPath(SwitchesProviderProperty)});
        }

        private void SetSyleDependingOnNumberOfButtons() {
            if (Target == null) {
                BindingOperations.ClearBinding(contextMenu, FrameworkElement.StyleProperty);
                return;
            }
            // The style follows the target's ContextMenuStyle attached property, whatever the
            // number of items.
            contextMenu.SetBinding(FrameworkElement.StyleProperty, new Binding {Source = Target, Path = new PropertyPath(ContextMenuStyleProperty)});
        }
        
        private void HookUpMenuItemHandlers() {
            foreach (var menuItem in MenuItems) {
                // Unsubscribing first keeps each handler attached once, since this method runs
                // again every time the generator reports ContainersGenerated.
                menuItem.Click -= HandleMenuClick;
                menuItem.Click += HandleMenuClick;
                menuItem.TouchUp -= HandleMenuTouch;
                menuItem.TouchUp += HandleMenuTouch;
            }
        }

        /// <summary>
        /// Maps each item to its generated container and drops items that have none yet; the Cast
        /// throws if a container is not a MenuItem.
        /// </summary>
        [ItemNotNull]
        private IEnumerable<MenuItem> MenuItems => contextMenu.ItemContainerGenerator.Items
            .Select(contextMenu.ItemContainerGenerator.ContainerFromItem)
            .WhereNotNull().Cast<MenuItem>();

        private void HandleItemEvent(MenuItem item) {
            (item.DataContext as LedSwitchAssignerControlViewModel)?.ActualPressCommand.Execute(null);

            // Items with StaysOpenOnClick set let several switches be toggled without the menu
            // closing.
            if (!item.StaysOpenOnClick)
                contextMenu.IsOpen = false;
        }

        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e) {
            // Containers exist only once generation has finished, so handlers are attached at that
            // point and not while the status is still changing.
            if (contextMenu.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
                HookUpMenuItemHandlers();
            }
        }

        private void HandleMenuTouch(object sender, TouchEventArgs e) {
            // Touch-up runs the item only when ProcessUtil.ShouldHandleTouchEvents is true;
            // otherwise the touch is left to reach the item as a click through HandleMenuClick.
            if (ProcessUtil.ShouldHandleTouchEvents) {
                HandleItemEvent((MenuItem) sender);
            }
            
        }

        private void HandleMenuClick(object sender, RoutedEventArgs e) {
            HandleItemEvent((MenuItem)sender);
        }
    }
}
