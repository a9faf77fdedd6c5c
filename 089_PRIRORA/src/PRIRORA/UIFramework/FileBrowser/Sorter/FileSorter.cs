using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.FileBrowser.Sorter
{
    /// <summary>
    /// Basic implemenation of IFileSystemTreeNodeSorter.
    /// </summary>
    /// <remarks>
    /// This impl is suitable or acceptable for the vast majority of use-cases.  For enhanced functionality, for example sorting on filesize or other columns
    /// that are visually less obvious in the TreeView item, you can create your own implementation by deriving from IFileSystemTreeNodeSorter
    /// </remarks>
    public class FileSorter : ViewModel, IFileSystemTreeNodeSorter
    {
        readonly SortParam[ ] validParams;
        readonly string description;

        NaturalSortComparer comparer = NaturalSortComparer.Ascending;
        readonly List<string> validValueNames;
        SortOrder sortOrder;
        SortParam sortParam;
        
        #region CONSTRUCTORS
        public FileSorter()
        {
            validParams = new[]{
                SortParam.ModifiedDateTime,
                SortParam.Alphanumeric
            };

            // Starts sortParam at the first valid param so the SortParam setter below sees a
            // change and raises PropertyChanged.
            sortParam = validParams.First();

            SortParam = SortParam.Alphanumeric;
            SortOrder = SortOrder.Ascending;
            
            this.validValueNames = new List<string>( from v in validParams select (v).ToDescription() );
            RaiseSorterParametersChanged();
        }
        #endregion


        #region PUBLIC API

        #region Properties
        public SortOrder SortOrder
        {
            get => sortOrder;
            private set
            {
                // The comparer changes only on an actual change, so setting the same order again
                // neither resets it nor raises PropertyChanged.
                if ( sortOrder != value )
                {
                    sortOrder = value;
                    switch( value )
                    {
                        case SortOrder.Ascending:
                            comparer = NaturalSortComparer.Ascending;
                            break;
                        case SortOrder.Descending:
                            comparer = NaturalSortComparer.Descending;
                            break;
                        case SortOrder.AscendingCaseSensitive:
                            comparer = NaturalSortComparer.AscendingCaseSensitive;
                            break;
                        case SortOrder.DescendingCaseSensitive:
                            comparer = NaturalSortComparer.DescendingCaseSensitive;
                            break;
                    }

                    OnPropertyChanged( "SortOrder" );
                }
            }
        }

        public SortParam SortParam
        {
            get => sortParam;
            private set
            {
                if ( sortParam != value )
                {
                    sortParam = value;

                    OnPropertyChanged("SortParam");
                }
            }
        }
        #endregion //Properties

        #region IFileSystemTreeNodeSorter Implementation
        /// <summary>
        /// Fired when the sort parameters are successfully applied.
        /// </summary>
        public event EventHandler SorterParametersChanged;

        /// <summary>
        /// Indicates if we're sorting in the reverse order of the validValueNames
        /// </summary>
        /// <value>
        /// Used to inform the user that we switched to reverse sorting if they press the same sort button they pressed last time we sorted.
        /// </value>
        public bool IsReverseSort
        {
            // True for both descending orders, case-insensitive and case-sensitive.
            get => this.comparer == NaturalSortComparer.Descending || this.comparer == NaturalSortComparer.DescendingCaseSensitive;
        }

        /// <summary>
        /// Do the sorting on the passed in sort param
        /// </summary>
        public void ApplySorting( SortParam param )
        {
            // Choosing the current param again flips the direction and keeps case sensitivity, for
            // example AscendingCaseSensitive becomes DescendingCaseSensitive.
            if ( param == sortParam )
            {
                switch( sortOrder )
                {
                    case SortOrder.Ascending: this.SortOrder = SortOrder.Descending; break;
                    case SortOrder.Descending: this.SortOrder = SortOrder.Ascending; break;
                    case SortOrder.AscendingCaseSensitive: this.SortOrder = SortOrder.DescendingCaseSensitive; break;
                    case SortOrder.DescendingCaseSensitive: this.SortOrder = SortOrder.AscendingCaseSensitive; break;
                }

            }
            else
            {
                this.SortParam = param;
                // A new param always resets to case-insensitive Ascending, dropping any
                // case-sensitive choice.
                this.SortOrder = SortOrder.Ascending;
            }
            
            // Raised on every call, because the flip changes IsReverseSort even though the
            // SortOrder notification comes from inside the setter.
            OnPropertyChanged( "IsReverseSort" );
            RaiseSorterParametersChanged( );
        }

        public string ValueName => sortParam.ToDescription();

        public List<string> ValidValueNames => this.validValueNames;

        public string Description => this.description;

        /// <summary>
        /// Return the sorted list based on the current sort param and sort order.
        /// </summary>
        public IEnumerable<FileSystemNodeViewModel> GetSortedNodes(IEnumerable<FileSystemNodeViewModel> nodes)
        {
            switch( sortParam )
            {
                case SortParam.ModifiedDateTime:
                    // Compares the timestamp string with the natural comparer, so the order
                    // follows that text rather than the underlying time value.
                    return nodes.OrderBy(node => node.ModificationTimeStr, this.comparer).ToList();
                case SortParam.Alphanumeric:
                    return nodes.OrderBy(node => node.DisplayName, this.comparer).ToList();
                default:
                    // Other params, such as None or CreatedDateTime, return the input unsorted and
                    // uncopied.
                    return nodes;
            }
        }
        #endregion //IFileSystemTreeNodeSorter Implementation

        #endregion //PUBLIC API

        #region HELPER METHODS
        void RaiseSorterParametersChanged()
        {
            SorterParametersChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion //HELPER METHODS
    }
}
