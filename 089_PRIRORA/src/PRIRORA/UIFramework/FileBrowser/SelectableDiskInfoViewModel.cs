using System.Windows.Input;

namespace PRIRORA.UIFramework.FileBrowser
{
  /// <summary>
  /// Adds a selected flag and a select command to a disk view model; Selected notifies only on an
  /// actual change.
  /// </summary>
  public class SelectableDiskInfoViewModel: DiskInfoViewModel
  {
    public SelectableDiskInfoViewModel(ICommand selectCommand, string diskPath): base(diskPath)
    {
      SelectDriveCommand = selectCommand;
    }

    /// <summary>
    /// Leaves SelectDriveCommand null until it is assigned through its setter.
    /// </summary>
    public SelectableDiskInfoViewModel(string diskPath) : base(diskPath)
    {
    }

    public ICommand SelectDriveCommand { get; set; }

    public bool Selected
    {
      get => _isSelected;
      set 
      {
        if (_isSelected != value)
        {
         _isSelected = value;
          OnPropertyChanged(nameof(Selected));
        }
      }
    }

    bool _isSelected;
  }
}
