using PRIRORA.NetworkTypes;
using System.Collections.Generic;
namespace PRIRORA.UIFramework.FileBrowser
{
  /// <summary>
  /// Selected disk has changed.
  /// </summary>
  public delegate void DiskSelectedDelegate(BrowserPaneType browserPane, SelectableDiskInfoViewModel dvm);

  /// <summary>
  /// Raised when a pane navigates to a different node path.
  /// </summary>
  public delegate void BrowserViewChangeDelegate(BrowserPaneType browserPane, string newNodePath);
  public delegate void BrowserNodeListChangeDelegate(BrowserPaneType browserPane,
    IEnumerable<FileSystemNodeViewModel> nodes);

  /// <summary>
  /// Command facility used by UI to issue commands
  /// </summary>
  public interface IFileSystemCommandHandler
  {
    void DescendDirectory(BrowserPaneType browserPane, string newdirPath);
    void AscendDirectory(BrowserPaneType browserPane);
    void MakeDirectory(BrowserPaneType browserPane, string parentDir, string newDir);
    /// <summary>
    /// With isMove false the source paths are copied, otherwise moved, from the source pane into
    /// destPath of the destination pane.
    /// </summary>
    void CopyOrMove(BrowserPaneType source, BrowserPaneType dest, List<string> sourcePaths, string destPath, bool isMove);
    void Delete(BrowserPaneType browserPane, List<string> paths);
    void Rename(BrowserPaneType browserPane, string parentDirPath, string oldName, string newName);
    void SetAttributes(BrowserPaneType browserPane, List<string> sourcePaths, System.IO.FileAttributes attrs);
    void SelectDisk(BrowserPaneType browserPane, string diskRoot);
  void SetSystemTemplatesMode(BrowserPaneType browserPane, bool isTemplatesMode);
  void SetUserTemplatesMode(BrowserPaneType browserPane, bool isTemplatesMode);
  }

  /// <summary>
  /// A delegate that's used to inform owning views on which file op was triggered if any on the control either by
  /// actual operation, or because they wish to know what operation is about to occur to operate in concert with the
  /// control.  If this is implemented the owner may toggle EditModeEnabled to change the effect of the control (show
  /// checkboxes).
  /// </summary>
  public delegate void FileOperationDelegate(BrowserPaneType paneType, FileOperation fo);
  public delegate void EditModeEnabledChangeDelegate(bool editEnabled);

  /// <summary>
  /// The operation reported through FileOperationDelegate before or when it occurs.
  /// </summary>
  public enum FileOperation
  {
    Rename,
    Copy,
    Move,
    Delete,
    ToggleReadOnly,
    MakeNewDir,
    GoToParentDir
  }

  /// <summary>
  /// Filters a list of nodes returning the specified set to display according to a filtering criteria.
  /// </summary>
  public interface IFileSystemTreeNodeFilter
  {
    /// <summary>
    /// Will request when a filter criteria (such as file type) has changed.
    /// </summary>
    event System.EventHandler FilterParametersChanged;
    /// <summary>
    /// Returns the requested/filtered nodes.
    /// </summary>
    IEnumerable<FileSystemNodeViewModel> GetFilteredNodes(IEnumerable<FileSystemNodeViewModel> theNodes);
  }
}
