using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter
{
    /// <summary>
    /// Specifies the order in which to sort (i.e., 'Ascending' is from A to Z).
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Specifies ascending order.
        /// </summary>
        Ascending,

        /// <summary>
        /// Specifies descending order.
        /// </summary>
        Descending,

        /// <summary>
        /// Specifies ascending case-sensitive order.
        /// </summary>
        AscendingCaseSensitive,

        /// <summary>
        /// Specifies descending case-sensitive order.
        /// </summary>
        DescendingCaseSensitive,
    }

    /// <summary>
    /// The base sorter class
    /// This class should be inherited in the various Sorters
    /// </summary>
    /// <typeparam name="TEnum"> must be an enum </typeparam>
    public abstract class BaseSorter<TEnum> : ViewModel
    {
        #region Private variables

        private SortOrder _sortOrder;
        private TEnum[] _allowedSortParameters;
        private NaturalSortComparer _naturalSortComparer;
        private TEnum _currentSortParam;
        private TEnum _sortParam;
        private List<string> _valueNamesList;
        private EventHandler _filterParametersChanged;
        private string m_description;

        #endregion // Private variables

        protected TEnum[] AllowedSortParameters
        {
            get { return _allowedSortParameters; }
            set { _allowedSortParameters = value; }
        }

        /// <summary>
        /// The underlying NaturalSortComparer that is used when sorting
        /// </summary>
        protected NaturalSortComparer NaturalSortComparer
        {
            get { return _naturalSortComparer; }
            set { _naturalSortComparer = value; }
        }

        /// <summary>
        /// Contains the enum info for the currently applied filter parameter
        /// </summary>
        protected TEnum CurrentSortParam
        {
            get { return _currentSortParam; }
            set { _currentSortParam = value; }
        }

        /// <summary>
        /// SortOrder that is currently applied
        /// </summary>
        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            protected set
            {
                // The comparer is swapped only on a change. Until a different order is assigned it
                // keeps its default, so a new sorter starting at Ascending, the enum's default,
                // has no comparer set yet.
                if (_sortOrder != value)
                {
                    _sortOrder = value;
                    switch (value)
                    {
                        case SortOrder.Ascending:
                            NaturalSortComparer = NaturalSortComparer.Ascending;
                            break;
                        case SortOrder.Descending:
                            NaturalSortComparer = NaturalSortComparer.Descending;
                            break;
                        case SortOrder.AscendingCaseSensitive:
                            NaturalSortComparer = NaturalSortComparer.AscendingCaseSensitive;
                            break;
                        case SortOrder.DescendingCaseSensitive:
                            NaturalSortComparer = NaturalSortComparer.DescendingCaseSensitive;
                            break;
                    }
                    OnPropertyChanged("SortOrder");
                }
            }
        }

        /// <summary>
        /// Contains the currently applied TEnum parameter
        /// </summary>
        public TEnum SortParam
        {
            get { return _sortParam; }
            protected set { _sortParam = value; }
        }

        /// <summary>
        /// Event to notify listeners that the filter parameters have changed.
        /// </summary>
        public event EventHandler SorterParametersChanged
        {
            // Lock-free subscription: retries until the combined delegate is stored against an
            // unchanged field.
            add
            {
                EventHandler original;
                EventHandler expected = _filterParametersChanged;
                do
                {
                    original = expected;
                    EventHandler processed = (EventHandler)Delegate.Combine(original, value);
                    expected = System.Threading.Interlocked.CompareExchange(ref _filterParametersChanged, processed, original);
                }
                while (expected != original);
            }
            // Same compare-and-swap retry as add, for removal.
            remove
            {
                EventHandler original;
                EventHandler expected = _filterParametersChanged;
                do
                {
                    original = expected;
                    EventHandler processed = (EventHandler)Delegate.Remove(original, value);
                    expected = System.Threading.Interlocked.CompareExchange(ref _filterParametersChanged, processed, original);
                }
                while (expected != original);
            }

        }

        /// <summary>
        /// Contains the information whether sorting is set to ascending or descending.
        /// </summary>
        public bool IsReverseSort => NaturalSortComparer == NaturalSortComparer.Descending || NaturalSortComparer == NaturalSortComparer.DescendingCaseSensitive;

        #region Public Properties
        /// <summary>
        /// ValueName for the applied filter parameter
        /// </summary>
        public string ValueName
        {
            // currently value name is identical with the static filter parameter name
            get { return this.CurrentSortParam.ToString(); }
        }

        /// <summary>
        /// List(IEnumerable) of possible ValueName Strings to be used by all sorters
        /// </summary>
        public List<string> ValidValueNames
        {
            get { return _valueNamesList; }
            protected set { _valueNamesList = value; }
        }

        /// <summary>
        /// Description for the sorter
        /// Should be overridden in derived sorters
        /// </summary>
        public string Description
        {
            get { return m_description; }
            protected set { m_description = value; }
        }

        #endregion // Public Properties

        #region private and protected functions

        /// <summary>
        /// Calls the associated event to notify association of EnumFilterParameterType changed property
        /// </summary>
        protected void CallFilterParametersChanged()
        {
            _filterParametersChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion // private and protected functions

        /// <summary>
        /// Sets the sortorder inverted
        /// Ascending to Descending
        /// AscendingCaseSensitive to DescendingCaseSensitive
        /// Descending to Ascending
        /// DescendingCaseSensitive to AscendingCaseSensitive
        /// </summary>
        protected void InvertSortOrder()
        {
            // The order changes through the property setter, so the comparer is swapped and
            // SortOrder is notified; any other value is left unchanged.
            switch (_sortOrder)
            {
                case SortOrder.Ascending:
                    SortOrder = SortOrder.Descending;
                    break;
                case SortOrder.Descending:
                    SortOrder = SortOrder.Ascending;
                    break;
                case SortOrder.AscendingCaseSensitive:
                    SortOrder = SortOrder.DescendingCaseSensitive;
                    break;
                case SortOrder.DescendingCaseSensitive:
                    SortOrder = SortOrder.AscendingCaseSensitive;
                    break;
            }
        }

        /// <summary>
        /// Always resets to Ascending. When the order was already Ascending the setter does nothing
        /// and raises no SortOrder notification, so IsReverseSort is raised separately and
        /// listeners are always told to re-sort.
        /// </summary>
        public void ApplySorting(TEnum parameter)
        {
            SortParam = parameter;
            SortOrder = SortOrder.Ascending;

            // Propagate whether it is reverse sorting to listeners
            OnPropertyChanged(nameof(IsReverseSort));
            
            CallFilterParametersChanged();
        }
    }
}
