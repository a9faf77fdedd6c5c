using System;
using System.Collections.Generic;
using System.ComponentModel;

using PRIRORA.UIFramework.FileBrowser;

namespace PRIRORA.UIFramework.Sorter.FileBrowser
{
  /// <summary>
  /// Specifies the sorting algorithm in use with an IFileSystemTreeNodeSorter instance.
  /// </summary>
  public enum FileBrowserSortParameters
  {
    /// <summary>
    /// The Description texts serve as the display names for each sort parameter.
    /// </summary>
    [Description("None")]
    None,
    [Description("Alphanumeric")]
    Alphanumeric,
    [Description("ModifiedDateTime")]
    ModifiedDateTime,
    [Description("CreatedDateTime")]
    CreatedDateTime
  }

  /// <summary>
  /// Sorts file system nodes according to a FileBrowserSortParameters value.
  /// </summary>
  public interface IFileSystemTreeNodeSorter : IGenericSorter<FileBrowserSortParameters>
  {
    /// <summary>
    /// This event will be asserted if one or more of the properties of a sorting algorithm changes, such as the sorting
    /// parameter (alpha/time), or sort order (forward/reverse).
    /// </summary>
    event EventHandler SorterParametersChanged;

    /// <summary>
    /// Describes the sorting algorithm in use with the specific instance of the interface.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Returns an IEnumerable set of FileSystemNode instances representing the sorted nodes.
    /// </summary>
    /// <param name="nodes">The set of nodes to be sorted.</param>
    /// <returns>The set of nodes sorted, sorting is a noop if this instance's sort order parameter is None.</returns>
    IEnumerable<FileSystemNodeViewModel> GetSortedNodes(IEnumerable<FileSystemNodeViewModel> nodes);
  }
}
