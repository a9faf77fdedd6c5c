/*
 * Holds the load, save and save-as commands of a file dialog and works out which buttons are
 * enabled. Every input that affects enabling calls EditDialog after it changes: the three
 * permission flags, the two inhibit flags and the current load and save target nodes. EditDialog
 * then recomputes LoadEnabled, SaveEnabled and SaveAsEnabled together. The save-as keyboard title,
 * the default file name and the two extra load flags are stored and notified but take no part in
 * that recomputation.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.UIFramework.FileBrowser
{
  public class LoadSaveButtonsViewModel: ViewModel
  {
    /// <summary>
    /// The two extra load commands are optional and stay null when omitted.
    /// </summary>
    public LoadSaveButtonsViewModel(ICommand load, ICommand save, ICommand saveas, 
      ICommand loadWithoutExternalRoutes = null, ICommand loadWithOwnershipOverride = null)
    {
      LoadCommand = load;
      SaveCommand = save;
      SaveAsCommand = saveas;
      LoadWithoutExternalRoutesCommand = loadWithoutExternalRoutes;
      LoadWithOwnershipOverrideCommand = loadWithOwnershipOverride;

      AnyCommandsAllowed = SaveCommandsAllowed = true;
      OnlySaveAsCommandAllowed = false;

      // With both permissions true and no targets yet, EditDialog yields LoadEnabled false,
      // SaveEnabled false and SaveAsEnabled true.
      EditDialog();
    }

    #region Public properties
    public string SaveAsStr
    {
      get => _SaveAsStr;
      set
      {
        if (_SaveAsStr == value)
          return;
        _SaveAsStr = value;
        OnPropertyChanged(nameof(SaveAsStr));
      }
    }

    public string SaveAsKeyboardTitle
    {
      get => _SaveAsKeyboardTitle;
      private set
      {
        if (_SaveAsKeyboardTitle == value) return;
        _SaveAsKeyboardTitle = value;
        OnPropertyChanged(nameof(SaveAsKeyboardTitle));
      }
    }

    public virtual string DefaultSaveAsFileName
    {
      get => _defaultSaveAsFileName;
      private set
      {
        if(_defaultSaveAsFileName == value) return;
        _defaultSaveAsFileName = value;
        OnPropertyChanged(nameof(DefaultSaveAsFileName));
      }
    }

    /// <summary>
    /// Both setters are private, so this is the only way to change the title and default file name
    /// from outside; each raises its own notification only on a real change.
    /// </summary>
    public void SetSaveAsKeyboardWindowNames(string title, string fileName)
    {
      SaveAsKeyboardTitle = title;
      DefaultSaveAsFileName = fileName;
    }


    /// <summary>
    /// Stored and notified only; EditDialog does not read it.
    /// </summary>
    public bool LoadWithoutExternalRoutesAllowed
    {
      get => _loadWithoutExternalRoutesAllowed;
      set
      {
        if(_loadWithoutExternalRoutesAllowed == value) return;
        _loadWithoutExternalRoutesAllowed = value;
        OnPropertyChanged(nameof(LoadWithoutExternalRoutesAllowed));
      }
    }

    public bool LoadWithOwnershipOverrideAllowed
    {
      get => _loadWithOwnershipOverrideAllowed;
      set
      {
        if(_loadWithOwnershipOverrideAllowed == value) return;
        _loadWithOwnershipOverrideAllowed = value;
        OnPropertyChanged(nameof(LoadWithOwnershipOverrideAllowed));
      }
    }

    public bool AnyCommandsAllowed { get; private set; }

    public bool SaveCommandsAllowed { get; private set; }

    public bool OnlySaveAsCommandAllowed { get; private set; }

    public bool LoadEnabled
    {
      get => _loadEnabled;
      private set
      {
        if (_loadEnabled == value) return;
        _loadEnabled = value;
        OnPropertyChanged(nameof(LoadEnabled));
      }
    }

    public bool SaveEnabled
    {
      get => _saveEnabled;
      private set
      {
        if (_saveEnabled == value) return;
        _saveEnabled = value;
        OnPropertyChanged(nameof(SaveEnabled));
      }
    }

    public bool SaveAsEnabled
    {
      get => _saveAsEnabled;
      // Publicly settable, but the next EditDialog call overwrites whatever value is set here.
      set
      {
        if (_saveAsEnabled == value) return;
        _saveAsEnabled = value;
        OnPropertyChanged(nameof(SaveAsEnabled));
      }
    }

    /// <summary>
    /// Load button inhibited (containing view decides this based on some rules - other button displays in dialog)
    /// </summary>
    public bool LoadInhibited
    {
      get => _loadInhibited;
      set
      {
        // No notification is raised for this property itself; only the enabled flags that
        // EditDialog changes are notified.
        _loadInhibited = value;
        EditDialog();
      }
    }

    /// <summary>
    /// Save button inhibited (containing view decides this based on some rules - other button displays in dialog)
    /// </summary>
    public bool SaveInhibited
    {
      get => _saveInhibited;
      set
      {
        _saveInhibited = value;
        EditDialog();
      }
    }

    public FileSystemNodeViewModel CurrentLoadTargetNode
    {
      get => _currentLoadTargetNode;
      set
      {
        _currentLoadTargetNode = value;
        // EditDialog runs before this property's notification, so listeners already see the
        // updated enabled flags when it arrives.
        EditDialog();
        OnPropertyChanged(nameof(CurrentLoadTargetNode));
      }
    }

    public FileSystemNodeViewModel CurrentSaveTargetNode
    {
      get => _currentSaveTargetNode;
      set
      {
        _currentSaveTargetNode = value;
        EditDialog();
        OnPropertyChanged(nameof(CurrentSaveTargetNode));
      }
    }

    public List<ValidationRule> SaveAsValidationRules
    {
      get => _saveAsValidationRules;
      set => _saveAsValidationRules = value;
    }
    #endregion

    #region Public methods
    public void SetAnyCommandsAllowed(bool active)
    {
      // Turning this off disables all three buttons regardless of the other flags.
      AnyCommandsAllowed = active;
      EditDialog();
    }

    public void SetSaveCommandsAllowed(bool saveAllowed)
    {
      SaveCommandsAllowed = saveAllowed;
      EditDialog();
    }

    public void SetOnlySaveAsCommandAllowed(bool saveAsOnlyAllowed)
    {
      OnlySaveAsCommandAllowed = saveAsOnlyAllowed;
      EditDialog();
    }
    #endregion

    #region Private helpers
    /// <summary>
    /// Load needs a non-null target that is a file and no inhibit. Save additionally needs save
    /// permission, OnlySaveAs off and a target that is not read-only. Save-as needs either save
    /// permission or OnlySaveAs. With AnyCommandsAllowed true, SaveCommandsAllowed false and
    /// OnlySaveAsCommandAllowed true, Save is disabled while Save-as is enabled. AnyCommandsAllowed
    /// false disables all three.
    /// </summary>
    void EditDialog()
    {
      LoadEnabled = AnyCommandsAllowed && _currentLoadTargetNode != null && _currentLoadTargetNode.IsFile && !LoadInhibited;
      SaveEnabled = AnyCommandsAllowed && SaveCommandsAllowed && !OnlySaveAsCommandAllowed && 
        _currentSaveTargetNode != null && _currentSaveTargetNode.IsFile && !_currentSaveTargetNode.IsReadOnly && !SaveInhibited;
      SaveAsEnabled = AnyCommandsAllowed && (SaveCommandsAllowed || OnlySaveAsCommandAllowed);
    }
    #endregion

    #region Properties
    string _SaveAsStr;
    public ICommand LoadWithoutExternalRoutesCommand { get; }
    public ICommand LoadWithOwnershipOverrideCommand { get; }
    public ICommand LoadCommand { get; }
    public ICommand SaveAsCommand { get; }
    public ICommand SaveCommand { get; }
    string _SaveAsKeyboardTitle;
    string _defaultSaveAsFileName;
    bool _loadEnabled;
    bool _saveEnabled;
    bool _saveAsEnabled;
    bool _loadWithoutExternalRoutesAllowed;
    bool _loadWithOwnershipOverrideAllowed;

    bool _loadInhibited;
    bool _saveInhibited;

    FileSystemNodeViewModel _currentLoadTargetNode;
    FileSystemNodeViewModel _currentSaveTargetNode;
    List<ValidationRule> _saveAsValidationRules;
    #endregion
  }
}
