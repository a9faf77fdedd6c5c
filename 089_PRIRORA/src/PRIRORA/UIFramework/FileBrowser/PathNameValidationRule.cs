using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace PRIRORA.UIFramework.FileBrowser
{
  /// <summary>
  /// Validates a proposed file or directory name against invalid characters, reserved device names,
  /// a leading dot and a parent path; subclasses decide uniqueness.
  /// </summary>
  public abstract class PathNameValidationRule : ValidationRule
  {
    private const string SEMANTECTICS_TOKEN_NAME = "@";
    private List<char> _invalidChars;
    private string _extraInvalidChars;
    /// <summary>
    /// Matching against these is exact and case-sensitive, so "CON" or "aux.txt" are not rejected
    /// by this list.
    /// </summary>
    private List<string> _invalidFileNames = new List<string>
    {
        "aux", "com1", "com2", "com3", "com4", "com5", "com6", "com7", "com8", "com9", "lpt1", "lpt2", "lpt3", "lpt4", "lpt5",
        "lpt6", "lpt7", "lpt8", "lpt9", "con", "nul", "prn"
    };
    private FileSystemNodeViewModel _parentDirectory;
    private IEnumerable<FileSystemNodeViewModel> _dirContents;
    private FileSystemNodeViewModel _currentCheckedNode;


    protected PathNameValidationRule()
    {
      CalcInvalidChars();
    }

    public string ExtraInvalidChars
    {
      get => _extraInvalidChars;

      set
      {
        _extraInvalidChars = value;
        CalcInvalidChars();
      }
    }

    /// <summary>
    /// Specifies a list of file names that are invalid (by default the Microsoft illegal names) - these do not
    /// include the extension portion of a name.
    /// </summary>
    public List<string> InvalidfileNames
    {
      get => _invalidFileNames;
      set => _invalidFileNames = value;
    }

    /// <summary>
    /// If a directory node is being renamed, this contains the parent directory node (so to get the new path of the
    /// item you have to combine its Path property with a separator and the answer to the node's Path).
    /// </summary>
    public FileSystemNodeViewModel ParentDirectory
    {
      get => _parentDirectory;
      set => _parentDirectory = value;
    }

    /// <summary>
    /// Contains vms of nodes in the parent directory of either the item being renamed, or the directory inside which a
    /// new item will be created.
    /// </summary>
    public IEnumerable<FileSystemNodeViewModel> ParentDirContents
    {
      get => _dirContents;
      set => _dirContents = value;
    }

    public FileSystemNodeViewModel CurrentCheckedNode
    {
      get => _currentCheckedNode;
      set => _currentCheckedNode = value;
    }

    #region ValidationRule overrides
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // Null input is treated as an empty string, which then fails the whitespace check.
      var v = value ?? string.Empty;
      var val = v.ToString();
      // Characters and reserved names are checked on the untrimmed text; only the uniqueness check
      // uses the trimmed name.
      if (HasValidParentPathName() && HasValidFileOrDirName(val))
      {
        var trimmedVal = val.Trim();
        var result = IsUniqueFileOrDirectoryName(trimmedVal);
        if (!result)
        {
          return new ValidationResult(false, "File Already Exists");
        }
        return new ValidationResult(true, string.Empty);
      }

      return new ValidationResult(false, "Invalid or illegal name");

    }
    #endregion

    protected List<char> InvalidChars => _invalidChars;

    protected abstract bool IsUniqueFileOrDirectoryName(string newName);
    #region Protected virtual methods
    /// <summary>
    /// Ensures the proposed name is a valid filename.
    /// </summary>
    /// <param name="nameString">The name string to test (does not include any parent drive or directory)</param>
    /// <returns>True if name is valid, false if not;  similar rule need not be performed for directory names.
    /// </returns>
    protected virtual bool HasValidFileOrDirName(string nameString)
    {
      if (string.IsNullOrWhiteSpace(nameString))
        return false;
      var allAreValid = InvalidChars.All(n => !nameString.Contains(n.ToString(CultureInfo.InvariantCulture)));
      var notInvalidFileName = !_invalidFileNames.Contains(nameString);
      var doesntStartWithDot = !nameString.StartsWith(".");
      return allAreValid && notInvalidFileName && doesntStartWithDot;
    }

    /// <summary>
    /// Ensures the proposed parent path node doesn't contain invalid characters.
    /// </summary>
    /// <returns>True if parent path name is valid, false if invalid path name.</returns>
    protected virtual bool HasValidParentPathName()
    {
      // A missing parent directory makes every name invalid.
      return null != ParentDirectory && Path.GetInvalidPathChars().All(ParentPathLacksChar);
    }
    #endregion

    #region Private helpers
    /// <summary>
    /// If any extra invalid characters are set - merge them into the list of invalid file chars.
    /// </summary>
    void CalcInvalidChars()
    {
      // By default "@" is added to the platform's invalid file name characters.
      var extraList = SEMANTECTICS_TOKEN_NAME.ToList();

      // A non-blank ExtraInvalidChars replaces "@" rather than adding to it; e.g. "#$" gives the
      // platform set plus '#' and '$' but not '@'.
      if (!string.IsNullOrWhiteSpace(ExtraInvalidChars))
      {
        extraList = ExtraInvalidChars.ToCharArray().ToList();
      }
      _invalidChars = Path.GetInvalidFileNameChars().ToList().Union(extraList).ToList();
    }

    /// <summary>
    /// Helper method to ensure the parent directory path doesn't contain the specified character.
    /// </summary>
    /// <param name="newChar">The character to test</param>
    /// <returns>True if the parent directory path doesn't contain the specified char.</returns>
    private bool ParentPathLacksChar(char newChar)
    {
      return !ParentDirectory.Path.Contains(newChar.ToString());
    }
    #endregion
  }
}
