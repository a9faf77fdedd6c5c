/*
 * Attached property that ties a view model to a FrameworkElement and reports the element's load
 * state to it. The Loaded and Unloaded handlers call ViewAttached and ViewDetached on whichever
 * view model the element currently holds.
 */
using System.Windows;

namespace PRIRORA.UIFramework
{
    public class ViewModelEx
    {
        public ViewModelEx()
        {
        }

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.RegisterAttached("ViewModel", typeof(ViewModel), typeof(ViewModelEx),
                new PropertyMetadata(OnViewModelChanged));

        public static ViewModel GetViewModel(DependencyObject sender)
        {
            return (ViewModel) sender.GetValue(ViewModelProperty);
        }

        public static void SetViewModel(DependencyObject sender, ViewModel viewModel)
        {
            sender.SetValue(ViewModelProperty, viewModel);
        }

        private static void OnViewModelChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Setting the property on anything other than a FrameworkElement throws
            // InvalidCastException.
            FrameworkElement element = (FrameworkElement) d;
            // Handlers are hooked only on a change from null to non-null and unhooked on non-null
            // to null. Swapping one view model for another keeps them, and they read the current
            // value through GetViewModel.
            if (e.OldValue == null && e.NewValue != null)
            {
                element.Loaded += OnElementLoaded;
                element.Unloaded += OnElementUnloaded;
            }

            if (e.OldValue != null && e.NewValue == null)
            {
                element.Loaded -= OnElementLoaded;
                element.Unloaded -= OnElementUnloaded;
            }

            // An element that is already loaded won't raise Loaded again, so the attachment moves
            // at once. The old view model is detached and the new one attached, which keeps both
            // counters balanced.
            if (element.IsLoaded)
            {
                if (e.OldValue != null)
                {
                    ((ViewModel) e.OldValue).ViewDetached(element);
                }

                if (e.NewValue != null)
                {
                    ((ViewModel) e.NewValue).ViewAttached(element);
                }
            }
        }

        private static void OnElementLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement) sender;
            GetViewModel(element).ViewAttached(element);
        }

        private static void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement) sender;
            GetViewModel(element).ViewDetached(element);
        }
    }
}
