/*
 * Relays selection changes from several lists to a shared IMultiListSelector. Each list is tagged
 * with the attached ListIndex property. ListSelectionChanged reads that tag from the event source
 * and passes it, with the added and removed items, to the selector. Nothing happens while no
 * selector is set.
 */
using System.Windows;
using System.Windows.Controls;

using PRIRORA.DisplayUtils;

namespace PRIRORA.WpfCustomControls
{
    public class MultiListView : ContentControl
    {
        public static readonly DependencyProperty MultiListSelectorProperty =
          DependencyProperty.Register("MultiListSelector", typeof(IMultiListSelector), typeof(MultiListView), new PropertyMetadata(null));

        public IMultiListSelector MultiListSelector
        {
            get { return (IMultiListSelector)GetValue(MultiListSelectorProperty); }
            set { SetValue(MultiListSelectorProperty, value); }
        }

        public static readonly DependencyProperty ListIndexProperty =
            DependencyProperty.RegisterAttached("ListIndex", typeof(int), typeof(MultiListView),
              new PropertyMetadata(0));

        public static int GetListIndex(FrameworkElement element)
        {
            return (int)element.GetValue(ListIndexProperty);
        }

        public static void SetListIndex(FrameworkElement element, int value)
        {
            element.SetValue(ListIndexProperty, value);
        }

        public void ListSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            var context = MultiListSelector;
            if (context == null)
            {
                return;
            }

            // ListIndex defaults to 0, so untagged lists report as the first list. OriginalSource
            // is the list that raised the event, not this control.
            var listIndex = GetListIndex(args.OriginalSource as FrameworkElement);
            context.RefreshSelections(listIndex, args.AddedItems, args.RemovedItems);
        }
    }
}
