using System;
using System.Collections.Generic;


namespace PRIRORA.UIFramework.FileBrowser.Sorter
{
    /// <summary>
    /// Different Sort Orders supported by <see cref="IFileSystemTreeNodeSorter"/>.
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Sorted in ascending order.
        /// </summary>
        [System.ComponentModel.Description("Ascending")]
        Ascending = 0,

        /// <summary>
        /// Sorted in ascending order, case sensitive.
        /// </summary>
        [System.ComponentModel.Description( "Ascending Case Sensitive" )]
        AscendingCaseSensitive,

        /// <summary>
        /// Sorted in descending order.
        /// </summary>
        [System.ComponentModel.Description("Descending")]
        Descending,

        /// <summary>
        /// Sorted in descending order, case sensitive.
        /// </summary>
        [System.ComponentModel.Description( "Descending Case Sensitive" )]
        DescendingCaseSensitive
    }


    /// <summary>
    /// Different Sort Parameters supported by <see cref="IFileSystemTreeNodeSorter"/>.
    /// </summary>
    public enum SortParam
    {
        /// <summary>
        /// No sorting.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None = 0,

        /// <summary>
        /// Sort by filename, alphanumerically
        /// </summary>
        [System.ComponentModel.Description("Alphanumeric")]
        Alphanumeric,

        /// <summary>
        /// Sort by modified date.
        /// </summary>
        [System.ComponentModel.Description("ModifiedDateTime")]
        ModifiedDateTime,

        /// <summary>
        /// Sort by created date.
        /// </summary>
        [System.ComponentModel.Description("CreatedDateTime")]
        CreatedDateTime,
    }



    /// <summary>
    /// Represents a pluggable interface for supplying various methods of sorting to a given TreeView.
    /// </summary>
    public interface IFileSystemTreeNodeSorter
    {
        /// <summary>
        /// Fired when the sort parameters are successfully applied.
        /// </summary>
        event EventHandler SorterParametersChanged;

        /// <summary>
        /// Sort decription of the current set of sort parameters.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// A list of valid sort values.
        /// </summary>
        List<string> ValidValueNames { get; }

        /// <summary>
        /// Get the current sort order.
        /// </summary>
        SortOrder SortOrder { get; }

        /// <summary>
        /// Get the current sort param.
        /// </summary>
        SortParam SortParam { get; }

        /// <summary>
        /// Return the sorted list based on the current sort param and sort order.
        /// </summary>
        IEnumerable<FileSystemNodeViewModel> GetSortedNodes(IEnumerable<FileSystemNodeViewModel> nodes);

        /// <summary>
        /// Do the sorting on the passed in sort param
        /// </summary>
        void ApplySorting( SortParam param );

        /// <summary>
        /// Indicates if we're sorting in the reverse order of the validValueNames
        /// </summary>
        /// <value>
        /// Used to inform the user that we switched to reverse sorting if they press the same sort button they pressed last time we sorted.
        /// </value>
        bool IsReverseSort { get; }
    }
}
