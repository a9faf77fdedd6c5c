/*
 * Declares a contract for ordering file-system node view models, with a description and a
 * reversible sort direction.
 */
using System.Collections.Generic;

namespace PRIRORA.UIFramework.FileBrowser
{
    public interface IFileSystemTreeNodeSorter
    {
        string Description { get; }
        bool ReverseSort { get; }
        IEnumerable<FileSystemNodeViewModel> GetSortedNodes( IEnumerable<FileSystemNodeViewModel> nodes );
        bool SetReverseSort( bool reverse );
    }
}
