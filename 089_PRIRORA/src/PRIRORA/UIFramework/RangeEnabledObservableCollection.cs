/*
 * An observable collection that can load many items with one Reset notice instead of one notice
 * per item. Bulk methods write to the inner Items list directly and then raise Count, indexer and
 * Reset notices together; while notifications are disabled those notices are skipped, and
 * re-enabling sends a single Reset so listeners resynchronise.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PRIRORA.UIFramework
{
    public class RangeEnabledObservableCollection<T> : ObservableCollection<T>
    {
        //Global flag for any sub class
        private bool m_IsNotificationEnabled = true;

        public RangeEnabledObservableCollection() { }

        /// <summary>
        /// Only the bulk methods' notices are suppressed; the inherited Add, Remove and similar
        /// methods still notify.
        /// </summary>
        public void DisableCollectionChangedNotifications()
        {
            m_IsNotificationEnabled = false;
        }

        public void EnableCollectionChangedNotifications()
        {
            m_IsNotificationEnabled = true;
            FireCollectionReset();
        }

        public void AddRange(IEnumerable<T> items)
        {
            // CheckReentrancy throws InvalidOperationException when called from inside a
            // CollectionChanged handler while more than one handler is attached.
            CheckReentrancy();

            foreach (T item in items)
            {
                // Writing to Items bypasses InsertItem, so no per-item events are raised; an empty
                // sequence still ends with a Reset.
                Items.Add(item);
            }

            FireCollectionReset();
        }

        public void ClearAndAddRange(IEnumerable<T> items)
        {
            CheckReentrancy();

            Items.Clear();

            foreach (T item in items)
            {
                Items.Add(item);
            }

            FireCollectionReset();
        }

        private void FireCollectionReset()
        {
            if (m_IsNotificationEnabled)
            {
                // Count and Item[] are the property names ObservableCollection itself raises, so
                // bindings on them refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
