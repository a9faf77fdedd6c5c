using System.Windows.Input;

using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
  /// <summary>
  /// Adds a checked state and a toggle command to a file-system node view model; both flags raise
  /// change notifications only when their value actually changes.
  /// </summary>
  public class CheckableFileSystemNodeViewModel: FileSystemNodeViewModel
  {
    public CheckableFileSystemNodeViewModel(DirItem dirItem) : base(dirItem)
    { }

    public CheckableFileSystemNodeViewModel(DirItem dirItem, FsNodeMetadataViewModel mdVm) : base(dirItem, mdVm)
    { }

    public bool IsChecked
    {
      get => m_checked;
      set
      {
        if (m_checked != value)
        {
          m_checked = value;
          OnPropertyChanged(nameof(IsChecked));
        }
      }
    }

    public bool ToggleCheckEnabled
    {
      get => _toggleCheckEnabled;
      set
      {
        if (_toggleCheckEnabled != value)
        {
          _toggleCheckEnabled = value;
          OnPropertyChanged(nameof(ToggleCheckEnabled));
        }
      }
    }

    public ICommand ToggleCheckCommand
    {
      // Falls back to s_defaultCommand while no command has been assigned; assigning null restores
      // that fallback.
      get => m_checkCommand ?? s_defaultCommand;
      set => m_checkCommand = value;
    }

    private ICommand m_checkCommand;
    private bool m_checked;
    private bool _toggleCheckEnabled;
  }
}
