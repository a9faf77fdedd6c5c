using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.BrowserBase;
using PRIRORA.UIFramework.Converters;
using PRIRORA.UIFramework.Sorter.FileBrowser;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.FileBrowser
{
  /// <Summary>
  /// ViewModel for the 2 panes that browse file systems
  /// </Summary>
  public class FileBrowserViewModel : ViewModel
  {
    #region PublicFields
    /// <Summary>
    /// Triggered when the contents of this pane are changed
    /// </Summary>
    public event EventHandler CurrentDirContentsChanged;

    /// <Summary>
    /// Initiates a directory change to a specified subdirectory, in BrowserManager
    /// </Summary>
    public BrowserViewChangeDelegate ChangeToSubDirHandler;

    /// <Summary>
    /// Notifies BrowserManager that the set of 'checked' nodes in this ViewModel has changed
    /// </Summary>
    public BrowserNodeListChangeDelegate BrowserCheckedNodesChanged;

    /// <Summary>
    /// Notifies BrowserManager that the set of 'highlighted' nodes in this ViewModel has changed
    /// </Summary>
    public BrowserNodeListChangeDelegate BrowserHighlightNodesChanged;

    #endregion PublicFields

    #region PrivateFields

    private static readonly SeverityTraceSource Severity = new GuiSeverityTraceSource("FileBrowserViewModel", SourceLevels.Warning);

    private readonly RangeEnabledObservableCollection<FileSystemNodeViewModel> _fileSystemNodes =
      new RangeEnabledObservableCollection<FileSystemNodeViewModel>();

    private readonly BrowserPaneType _paneType;

    private SelectionMode _uiSelectionMode;

    private readonly DiskBrowserViewModel _diskBrowser;

    private readonly FileOperationViewModel _newDirectory;

    private readonly FileOperationViewModel _goToParentDir;

    private FileSystemNodeViewModel _curDir;

    private FileSystemNodeViewModel _curScrollViewNode;

    private FileSystemNodeViewModel _firstHighlightedNode;

    private string _newDirName;
    private IFileSystemTreeNodeFilter _nodeFilter;
    private IFileSystemTreeNodeSorter _nodeSorter;
    private RenameValidationRule _renameValidation;
    private NewFolderValidationRule _newFolderValidation;
    private List<ValidationRule> _renameValidationRules;
    private List<ValidationRule> _newFolderValidationRules;

    private IEnumerable<FileSystemNodeViewModel> _curUnfilteredDirContents;

    private ICommand _toggleCheckStatusCommand;
    private ICommand _goToSubDirCommand;
    private ICommand _goToParentDirCommand;
    private ICommand _checkAllCommand;
    private ICommand _sortNodesCommand;

    private bool _allChecked;
    private bool _isRootChecked;
    private bool _isRootEditable;
    private bool _isAllCheckedAvailable;

    private IList<Object> _selectedFileObjects;

    #endregion PrivateFields

    #region Constructor

    /// <Summary>
    /// Constructor
    /// </Summary>
    /// <param name="paneType">MyComputerPane or SharedRootPane</param>
    /// <param name="isSortingPersisted">Whether we want to persist the current sorting</param>
    /// <param name="persistedCfgKey">What configuration key under which do we persist it?</param>
    public FileBrowserViewModel(
      BrowserPaneType paneType, bool isSortingPersisted = false, string persistedCfgKey = "")
    {
      _paneType = paneType;

      _diskBrowser = new DiskBrowserViewModel(PaneType)
      {
        InputEnabled = true,
      };

      _newDirectory = new FileOperationViewModel(FileOperation.MakeNewDir, PaneType, "New Folder")
      {
        Enabled = true
      };

      _goToParentDir = new FileOperationViewModel(FileOperation.GoToParentDir, PaneType, '⮤'.ToString());

      // A placeholder node, so _curDir is never null before the first Update and GoToRootDir has
      // something to read.
      _curDir = new FileSystemNodeViewModel(); // nothing really

      InitializeCommands();

      // Passing null installs default rules, so RenameValidation and NewFolderValidation are never
      // null; the CurrentDirectoryNode and CurrentUnfilteredDirContents setters rely on that.
      SetPathNameValidationRules(null, null);

      // The sorter is installed during construction, so every pane sorts even if the caller never
      // sets one. A filter is optional and stays null until SetNodeFilter is called.
      SetNodeSorter(new FileSorter(isSortingPersisted, persistedCfgKey));

    }

    #endregion Constructor

    #region PublicProperties

    /// <Summary>
    /// Which of the two browser panes: SharedRootPane or MyComputerPane?
    /// </Summary>
    public BrowserPaneType PaneType {
      get { return _paneType; }
    }

    /// <Summary>
    /// Sets the selection mode of this pane
    /// </Summary>
    public SelectionMode UiSelectionMode {
      get { return _uiSelectionMode; }
      set { _uiSelectionMode = value; }
    }

    /// <Summary>
    /// The disk browser associated with this browser pane
    /// </Summary>
    public DiskBrowserViewModel DiskBrowser {
      get { return _diskBrowser; }
    }

    /// <Summary>
    /// The new directory button for this browser pane
    /// </Summary>
    public FileOperationViewModel NewDirectory {
      get { return _newDirectory; }
    }

    /// <Summary>
    /// The go to parent dir for this browser pane
    /// </Summary>
    public FileOperationViewModel GoToParentDir {
      get { return _goToParentDir; }
    }

    /// <Summary>
    /// The filter applied to the nodes of this pane
    /// </Summary>
    public IFileSystemTreeNodeFilter NodeFilter {
      get { return _nodeFilter; }
      private set { _nodeFilter = value; }
    }

    /// <Summary>
    /// The sorter applied to the nodes of this pane
    /// </Summary>
    public IFileSystemTreeNodeSorter NodeSorter {
      get { return _nodeSorter; }
      set { _nodeSorter = value; }
    }

    /// <Summary>
    /// The directory whose contents are displayed in this pane
    /// </Summary>
    public FileSystemNodeViewModel CurrentDirectoryNode {
      get {
        return _curDir;
      }
      private set {
        _curDir = value;
        // Both validation rules follow the current directory, so new-folder and rename checks run
        // against the folder being shown.
        NewFolderValidation.ParentDirectory = RenameValidation.ParentDirectory = _curDir;
        OnPropertyChanged("CurrentDirectoryNode");
      }
    }

    /// <Summary>
    /// The contents of the currently-displayed directory
    /// </Summary>
    public RangeEnabledObservableCollection<FileSystemNodeViewModel> CurrentDirContents {
      get { return _fileSystemNodes; }
    }

    /// <Summary>
    /// The unfiltered contents of the currently-displayed directory
    /// </Summary>
    public IEnumerable<FileSystemNodeViewModel> CurrentUnfilteredDirContents {
      get {
        return _curUnfilteredDirContents;
      }
      set {
        // Null is ignored and a list with the same items in the same order is treated as no
        // change, so validation rules are not re-pointed and CurrentDirContentsChanged is not
        // raised. Update still goes on to refresh the displayed nodes either way.
        if (value == null || (_curUnfilteredDirContents != null && _curUnfilteredDirContents.SequenceEqual(value))) {
          return;
        }

        _curUnfilteredDirContents = value;
        // Both validation rules share the unfiltered contents, so name clashes are checked against
        // entries the filter hides as well as visible ones.
        RenameValidation.ParentDirContents = NewFolderValidation.ParentDirContents = _curUnfilteredDirContents;
        CurrentDirContentsChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <Summary>
    /// The new name of the directory to be created in this panel
    /// </Summary>
    public string NewDirectoryName {
      get { return _newDirName; }
      set {
        _newDirName = value;
        OnPropertyChanged("NewDirectoryName");
      }
    }

    /// <Summary>
    /// Are all nodes in the current directory checked?
    /// </Summary>
    public bool AllChecked {
      get { return _allChecked; }
      private set {
        if (value != _allChecked) {
          _allChecked = value;
          OnPropertyChanged("AllChecked");
        }
      }
    }

    /// <Summary>
    /// Does the current directory contain a system template?
    /// </Summary>
    public bool IsSystemTemplateActive {
      get { return _isRootChecked; }
      private set {
        if (value != _isRootChecked) {
          _isRootChecked = value;
          OnPropertyChanged("IsSystemTemplateActive");
        }
      }
    }

    public bool IsSystemTemplateEditable {
      get { return _isRootEditable; }
      private set {
        if (value != _isRootEditable) {
          _isRootEditable = value;
          OnPropertyChanged("IsSystemTemplateEditable");
        }
      }
    }

    /// <summary>
    /// Specifies whether the check all boxes are active in this pane
    /// </summary>
    public bool IsAllCheckedAvailable {
      get { return _isAllCheckedAvailable; }
      set {
        if (value == _isAllCheckedAvailable) {
          return;
        }
        _isAllCheckedAvailable = value;
        OnPropertyChanged("IsAllCheckedAvailable");
        // Turning availability off also clears every check, not only the check boxes' enabled
        // state, and then reports the new checked set.
        ToggleNode(_isAllCheckedAvailable);
      }
    }

    /// <summary>
    /// Gets the highlighted node object.
    /// </summary>
    public FileSystemNodeViewModel CurrentHighlightedNode {
      get {
        return GetHighlightedNodes().FirstOrDefault();
      }
    }

    /// <summary>
    /// Gets/sets the current highlighted node object list.
    /// </summary>
    public IList<Object> CurrentHighlightedNodeList {
      get {
        return _selectedFileObjects;
      }
      set {
        _selectedFileObjects = value;
        var highlightedNodes = GetHighlightedNodes();
        // The first highlighted node is remembered so RefreshDisplayedNodes can restore the
        // highlight after the list is rebuilt.
        _firstHighlightedNode = highlightedNodes.FirstOrDefault();
        CallHighlightedNodesChanged(highlightedNodes);
      }
    }

    /// <summary>
    /// The current node to scroll into view
    /// </summary>
    public FileSystemNodeViewModel CurrentScrollViewNode {
      get {
        return _curScrollViewNode;
      }
      set {
        _curScrollViewNode = value;
        OnPropertyChanged("CurrentScrollViewNode");
      }
    }

    /// <summary>
    /// Specifies all the 'checked' and 'file type' nodes in the current directory
    /// </summary>
    public IEnumerable<CheckableFileSystemNodeViewModel> CurrentCheckedItems {
      get {
        return CurrentCheckableItems.Where(node => node.IsChecked);
      }
    }

    /// <summary>
    /// Specifies all the 'file type' nodes in the current directory
    /// </summary>
    public IEnumerable<CheckableFileSystemNodeViewModel> CurrentCheckableItems {
      get { return CurrentDirContents.OfType<CheckableFileSystemNodeViewModel>(); }
    }

    /// <summary>
    /// The rename validation rule used by this browser
    /// </summary>
    public RenameValidationRule RenameValidation {
      get { return _renameValidation; }
      private set { _renameValidation = value; }
    }

    /// <summary>
    /// The new folder validation rule used by this browser
    /// </summary>
    public NewFolderValidationRule NewFolderValidation {
      get { return _newFolderValidation; }
      private set { _newFolderValidation = value; }
    }

    /// <summary>
    /// The Rename validation rules used by this browser
    /// </summary>
    public List<ValidationRule> RenameValidationRulesList {
      get { return _renameValidationRules; }
      private set { _renameValidationRules = value; }
    }

    /// <summary>
    /// The new folder validation rules used by this browser
    /// </summary>
    public List<ValidationRule> NewFoldeValidationRulesList {
      get { return _newFolderValidationRules; }
      private set { _newFolderValidationRules = value; }
    }

    /// <summary>
    /// Sets the validation rules used by the rename and new dir commands (with check for null)
    /// </summary>
    /// <param name="renameRule">The rename rule to use</param>
    /// <param name="newDirRule">The new dir rule to use</param>
    public void SetPathNameValidationRules(
      RenameValidationRule renameRule, NewFolderValidationRule newDirRule)
    {
      RenameValidation = renameRule ?? new RenameValidationRule();
      RenameValidationRulesList = new List<ValidationRule> { RenameValidation };

      NewFolderValidation = newDirRule ?? new NewFolderValidationRule();
      NewFoldeValidationRulesList = new List<ValidationRule> { NewFolderValidation };
    }

    /// <summary>
    /// Sets additional invalid chars for both validation rules
    /// </summary>
    /// <param name="myExtraChars"></param>
    public void SetExtraInvalidChars(string myExtraChars)
    {
      RenameValidation.ExtraInvalidChars = NewFolderValidation.ExtraInvalidChars = myExtraChars;
    }

    /// <summary>
    /// Sets the node filter for this pane
    /// </summary>
    public void SetNodeFilter(IFileSystemTreeNodeFilter filter)
    {
      // Unsubscribing from the old filter first stops it from keeping this pane alive and from
      // triggering refreshes after it has been replaced. Passing null removes filtering, but the
      // displayed list is only rebuilt on the next refresh.
      if (NodeFilter != null) {
        NodeFilter.FilterParametersChanged -= OnNodeFilterChange;
        NodeFilter = null;
      }

      if (filter != null) {
        NodeFilter = filter;
        NodeFilter.FilterParametersChanged += OnNodeFilterChange;
      }
    }

    /// <summary>
    /// Sets the node sorter for this pane
    /// </summary>
    public void SetNodeSorter(IFileSystemTreeNodeSorter sorter)
    {
      // Same unsubscribe-then-subscribe order as SetNodeFilter, so that only the current sorter
      // can trigger a refresh.
      if (NodeSorter != null) {
        NodeSorter.SorterParametersChanged -= OnNodeSorterChange;
        NodeSorter = null;
      }

      if (sorter != null) {
        NodeSorter = sorter;
        NodeSorter.SorterParametersChanged += OnNodeSorterChange;
      }
    }

    /// <summary>
    /// Enable or disable the disk browser in this pane
    /// </summary>
    public void SetDiskBrowserEnabled(bool enabled)
    {
      DiskBrowser.InputEnabled = enabled;
    }

    /// <summary>
    /// Sets a new file browser based on the directory that the user selected.
    /// </summary>
    /// <param name="newDirNode">The new directory node</param>
    /// <param name="dirNodeContents">The contents of the directory (may include fsNodeType <see cref="FileType.Unknown"/> for SharedRootDirs)!</param>
    public void Update(FileSystemNodeViewModel newDirNode, List<FileSystemNodeViewModel> dirNodeContents)
    {
      // update the current directory
      CurrentDirectoryNode = newDirNode;

      // update the pane's contents
      CurrentUnfilteredDirContents = dirNodeContents;
      // Assigning the commands here, not in RefreshDisplayedNodes, means every node, including
      // ones the filter hides, opens as a subfolder on double-click. This line relies on the
      // setter having accepted the list; passing null leaves the previous contents in place, and a
      // null first list throws here.
      CurrentUnfilteredDirContents.ToList().ForEach(AttachDoubleClickCommand);

      // The parent-folder button is disabled when the pane is already at the path it may not
      // browse above.
      GoToParentDir.Enabled = newDirNode.Path != newDirNode.BrowseLimitPath;

      // update our new directory name
      RefreshDisplayedNodes(CurrentUnfilteredDirContents);
      // The suggested folder name is computed from the unfiltered contents, so it will not clash
      // with hidden entries either.
      NewDirectoryName = DisplayConversion.GetNextUniqueFolderName(CurrentUnfilteredDirContents);
    }

    /// <summary>
    /// Sets a new file browser based on the directory that the user selected.
    /// </summary>
    /// <param name="newDirNode">The new directory node</param>
    /// <param name="dirNodeContents">The contents of the directory (must contain only files/folders!)</param>
    public void Update(CheckableFileSystemNodeViewModel newDirNode, List<CheckableFileSystemNodeViewModel> dirNodeContents)
    {
      // The casted list is a new list, so the base Update always sees a fresh instance; a list
      // with the same items in the same order is still treated as unchanged.
      Update(newDirNode, dirNodeContents.Cast<FileSystemNodeViewModel>().ToList());
      // Only this overload recomputes the checked state, because the general overload may receive
      // nodes that cannot be checked.
      UpdateRenameCheckedNode();
    }

    #endregion PublicProperties

    #region PrivateMethods

    /// <summary>
    /// Filters and sorts the supplied FileSystemNodeViewModels (the contents of the current directory),
    /// attaches the check command to them and displays them in this pane
    /// </summary>
    private void RefreshDisplayedNodes(IEnumerable<FileSystemNodeViewModel> vms)
    {
      // Both flags are worked out from the unfiltered nodes, so a system template hidden by the
      // filter still counts. IsSystemTemplateEditable reads ToggleCheckEnabled before the loop
      // below overwrites it with IsAllCheckedAvailable.
      IsSystemTemplateActive = vms.Any(s => s.Metadata.IsSystemTemplate);
      IsSystemTemplateEditable = vms.Any(s => {
        var checkable = s as CheckableFileSystemNodeViewModel;
        return checkable != null && checkable.ToggleCheckEnabled;
      });

      var finalItems = ApplyFilterAndSorter(vms);
      finalItems.OfType<CheckableFileSystemNodeViewModel>().ForEach(node => {
        node.ToggleCheckCommand = ToggleItemCheckStatusCommand;
        node.ToggleCheckEnabled = IsAllCheckedAvailable;
      });
      // Captured before the collection is replaced, because rebuilding the list can change the
      // view's selection and with it _firstHighlightedNode.
      var lastHighlightedNode = _firstHighlightedNode;

      // Rebuilding only when the filtered, sorted list differs avoids resetting the view and
      // scroll position on a refresh that changes nothing. The command and ToggleCheckEnabled
      // assignments above run regardless, so checkable nodes pick up the current
      // IsAllCheckedAvailable even when the list is unchanged.
      if (!CurrentDirContents.SequenceEqual(finalItems)) {
        CurrentDirContents.ClearAndAddRange(finalItems);

        var nodeToBeHighlighted = CurrentDirContents.FirstOrDefault(x => x.IsHighlighted);
        // When no new node carries the highlight flag, the previous highlight is found again by
        // Path, because the new list may hold different node instances for the same entries.
        if (nodeToBeHighlighted == null && lastHighlightedNode != null) {
          nodeToBeHighlighted = CurrentDirContents.FirstOrDefault(x => x.Path.Equals(lastHighlightedNode.Path));
        }

        // Set to null when nothing matches, which clears the scroll target.
        CurrentScrollViewNode = nodeToBeHighlighted;
      }
    }

    /// <summary>
    /// Called when the NodeFilter parameters change, and we need to filter/sort the node list again
    /// </summary>
    private void OnNodeFilterChange(object caller, EventArgs ea)
    {
      if (CurrentUnfilteredDirContents != null) {
        RefreshDisplayedNodes(CurrentUnfilteredDirContents);
      }
    }

    /// <summary>
    /// Called when the NodeSorter parameters change, and we need to filter/sort the node list again
    /// </summary>
    private void OnNodeSorterChange(object caller, EventArgs ea)
    {
      if (CurrentUnfilteredDirContents != null) {
        RefreshDisplayedNodes(CurrentUnfilteredDirContents);
      }
    }

    /// <summary>
    /// Enables or disables checking of all checkable nodes in the pane
    /// </summary>
    private void ToggleNode(bool isCheckableFile)
    {
      foreach (var node in CurrentCheckableItems) {
        node.ToggleCheckEnabled = isCheckableFile;
        if (!isCheckableFile) {
          node.IsChecked = false;
        }
      }
      UpdateRenameCheckedNode();
    }

    /// <summary>
    /// Call the HighlightedNodesChanged delegate with all highlighted nodes
    /// </summary>
    /// <param name="highlightedNodes">The highlighted node to be called</param>
    private void CallHighlightedNodesChanged(List<FileSystemNodeViewModel> highlightedNodes)
    {
      // An exception thrown by a listener is logged and swallowed so that a selection change in
      // the view does not fail.
      try {
        if (Severity.TraceInformation) {
          Severity.TraceEvent(TraceEventType.Information, 0, $"CallHighlightedNodesChanged: node count={highlightedNodes?.Count.ToStringCurrentCulture() ?? "null"}");
          Severity.TraceEvent(TraceEventType.Information, 0, $"CallHighlightedNodesChanged: nodes=[{highlightedNodes?.AsString(false, false, " ") ?? "null"}]");
        }
        BrowserHighlightNodesChanged?.Invoke(PaneType, highlightedNodes);
      } catch (Exception ex) {
        Severity.TraceEvent(TraceEventType.Error, 0, $"CallHighlightedNodesChanged threw {ex}");
      }
    }

    /// <summary>
    /// Get highlighted node object list.
    /// </summary>
    private List<FileSystemNodeViewModel> GetHighlightedNodes()
    {
      if (_selectedFileObjects != null) {
        // The view may supply mixed objects; only file system nodes are kept, and a null list
        // gives an empty list, never null.
        return _selectedFileObjects.OfType<FileSystemNodeViewModel>().ToList();
      }
      return new List<FileSystemNodeViewModel>();
    }

    #endregion PrivateMethods

    #region Commands

    /// <Summary>
    /// Invoked when <see cref="CheckableFileSystemNodeViewModel.IsChecked" /> is toggled.
    /// parm: The FileSystemNode whose <see cref="CheckableFileSystemNodeViewModel.IsChecked" /> status has been toggled
    /// returns void
    /// </Summary>
    public ICommand ToggleItemCheckStatusCommand {
      get { return _toggleCheckStatusCommand; }
      private set { _toggleCheckStatusCommand = value; }
    }

    /// <Summary>
    /// Invoked when user request to go to the sub directory from the <see cref="FileBrowserViewModel"/>.
    /// </Summary>
    public ICommand GoToSubDirDirCommand {
      get { return _goToSubDirCommand; }
      private set { _goToSubDirCommand = value; }
    }

    /// <Summary>
    /// Invoked when user request to go to the root directory from the <see cref="FileBrowserViewModel"/>.
    /// </Summary>
    public ICommand GoToRootDirCommand {
      get { return _goToParentDirCommand; }
      private set { _goToParentDirCommand = value; }
    }

    /// <Summary>
    /// Invoked when the user toggles the CheckAll checkbox.
    /// param: the status of the checkbox
    /// returns void
    /// </Summary>
    public ICommand ToggleCheckAllNodesCommand {
      get { return _checkAllCommand; }
      private set { _checkAllCommand = value; }
    }

    /// <Summary>
    /// Invoked when the user request a sorting option from the context menu.
    /// param: Sorting Value
    /// returns void
    /// </Summary>
    public ICommand SortNodesCommand {
      get { return _sortNodesCommand; }
      private set { _sortNodesCommand = value; }
    }

    private void GoToSubDir(object obj)
    {
      var oldDir = obj as FileSystemNodeViewModel;
      // Anything that is not a directory node, including files, is ignored.
      if (oldDir != null && oldDir.IsDir) {
        CallChangeToSubDir(oldDir.Path);
      }
    }

    private void GoToRootDir(object obj)
    {
      if (_curDir != null) {
        // Despite the field name, this moves to RootPath, not to the immediate parent.
        CallChangeToSubDir(_curDir.RootPath);
      }
    }

    private void ToggleSingleCheck(object obj)
    {
      var node = GetNodeByObject(obj);
      if (node != null) {
        var isChecked = node.IsChecked;
        node.IsChecked = !isChecked;
        UpdateRenameCheckedNode();
      }
    }

    private void ToggleAllChecked(object obj)
    {
      // The check-all command ignores its parameter and flips the stored state, so the view's
      // checkbox and AllChecked must stay in step; UpdateRenameCheckedNode recomputes AllChecked
      // afterwards.
      AllChecked = !AllChecked;
      SetCheckedState(AllChecked);
    }

    private void SetCheckedState(bool newState)
    {
      foreach (var node in CurrentCheckableItems) {
        node.IsChecked = newState;
      }

      UpdateRenameCheckedNode();
    }

    private void SortNodes(object obj)
    {
      var sortingMethod = obj.ToString();
      FileBrowserSortParameters sortingEnumValue;
      var isSortingSelected = sortingMethod.TryGetEnumValue(out sortingEnumValue);
      // The value must parse as a FileBrowserSortParameters name and also be one the current
      // sorter lists as valid. A null parameter throws on ToString. A successful ApplySorting is
      // expected to raise SorterParametersChanged, which redraws the pane through
      // OnNodeSorterChange.
      if (isSortingSelected && NodeSorter.ValidValueNames.Contains(sortingMethod)) {
        NodeSorter.ApplySorting(sortingEnumValue);
      }
    }

    /// <Summary>
    /// Initializes all ICommands in this class.
    /// </Summary>
    private void InitializeCommands()
    {
      ToggleItemCheckStatusCommand = new SimpleCommand() { ExecuteDelegate = ToggleSingleCheck };
      GoToRootDirCommand = new SimpleCommand() { ExecuteDelegate = GoToRootDir };
      GoToSubDirDirCommand = new SimpleCommand() { ExecuteDelegate = GoToSubDir };
      ToggleCheckAllNodesCommand = new SimpleCommand() { ExecuteDelegate = ToggleAllChecked };
      SortNodesCommand = new SimpleCommand() { ExecuteDelegate = SortNodes };
    }

    /// <summary>
    /// Filter and Sort the nodes in current directory.
    /// </summary>
    private List<FileSystemNodeViewModel> ApplyFilterAndSorter(IEnumerable<FileSystemNodeViewModel> nodes)
    {
      if (NodeFilter != null) {
        nodes = NodeFilter.GetFilteredNodes(nodes);
      }
      if (NodeSorter != null) {
        nodes = NodeSorter.GetSortedNodes(nodes);
      }
      return new List<FileSystemNodeViewModel>(nodes);
    }

    private CheckableFileSystemNodeViewModel GetNodeByObject(object o)
    {
      var node = o as CheckableFileSystemNodeViewModel;
      if (node != null) {
        // Looks the node up by reference among the displayed items, so a node from an earlier
        // listing or hidden by the filter returns null and the toggle does nothing.
        return CurrentDirContents.OfType<CheckableFileSystemNodeViewModel>().FirstOrDefault(n => ReferenceEquals(n, node));
      }
      // A parameter that is not a checkable node throws instead of being ignored, unlike
      // GoToSubDir, which quietly ignores anything that is not a directory.
      throw new InvalidCastException("Bad node object during ICommand");
    }

    private void CallChangeToSubDir(string newDir)
    {
      ChangeToSubDirHandler?.Invoke(PaneType, newDir);
    }

    private void UpdateRenameCheckedNode()
    {
      // An empty directory reports AllChecked as false, because All() alone returns true for an
      // empty sequence. For example, three checkable files with two checked give false, and all
      // three checked give true.
      AllChecked = CurrentCheckableItems.Any() && CurrentCheckableItems.All(node => node.IsChecked);
      // The rename rule is given the first checked node in display order, or null when nothing is
      // checked.
      RenameValidation.CurrentCheckedNode = CurrentCheckedItems.FirstOrDefault();
      BrowserCheckedNodesChanged?.Invoke(PaneType, CurrentCheckedItems);
    }

    private void AttachDoubleClickCommand(FileSystemNodeViewModel node)
    {
      node.DoubleClickCommand = GoToSubDirDirCommand;
    }

    #endregion Commands
  }
}
