/*
 * Wraps one DirItem for display in a browser pane. Names, paths, extension, highlight state and
 * both modification time strings are copied once when the node is built, while IsReadOnly and
 * Attributes read the wrapped item on every call. Equality compares path, attributes, time,
 * metadata and both highlight flags, but the hash uses Path alone, so equal nodes always hash
 * alike. The parameterless constructor leaves no wrapped item, so members that read it need one of
 * the DirItem constructors.
 */
using System;
using System.IO;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class FileSystemNodeViewModel : ViewModel, IEquatable<FileSystemNodeViewModel>
    {
        private readonly bool _isDirectory;
        private readonly DirItem _fileSystemDirReference;

        /// <summary>
        /// Builds a fresh metadata view model from the item's own metadata; the other constructor
        /// lets a caller share an existing one.
        /// </summary>
        public FileSystemNodeViewModel(DirItem dirItem) : this(dirItem, new FsNodeMetadataViewModel(dirItem.ItemMetaData))
        {
        }

        public FileSystemNodeViewModel(DirItem dirItem, FsNodeMetadataViewModel mdVm)
        {
            _fileSystemDirReference = dirItem;
            _isDirectory            = dirItem.IsDirectoryType;
            Metadata                = mdVm;

            Path                    = _fileSystemDirReference.ItemFullPath;
            // Name is the key used for lookups and renames, while DisplayName is only what the
            // user sees.
            Name                    = _fileSystemDirReference.ItemName;             // the search key
            DisplayName             = _fileSystemDirReference.UIName;               // what to display to the user
            DisplayPath             = _fileSystemDirReference.UIPath;
            FileExtension           = _fileSystemDirReference.FileExtension;
            // Starts from the server's highlight flag; setting it here goes through the setter, so
            // a true value raises PropertyChanged during construction.
            IsHighlighted           = _fileSystemDirReference.IsServerHighlighted;

            // The round-trip "o" form is fixed-width ISO 8601 text, so it sorts in time order as a
            // plain string when the values share the same kind; the default form below follows the
            // current culture and is for display.
            SortableModificationTimeStr = _fileSystemDirReference.ModificationTime.ToString("o");
            ModificationTimeStr         = _fileSystemDirReference.ModificationTime.ToString();

            // some extras
            ParentPath              = _fileSystemDirReference.ItemParent;
            BrowseLimitPath         = _fileSystemDirReference.BrowseLimit;
            RootPath                = _fileSystemDirReference.ItemRoot;
        }

        /// <summary>
        /// Every copied property stays null and no DirItem is wrapped.
        /// </summary>
        public FileSystemNodeViewModel() : base()
        {
        }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set
            {
                if (_isHighlighted != value)
                {
                    _isHighlighted = value;
                    OnPropertyChanged(nameof(IsHighlighted));
                }
            }
        }

        public bool HighlightInhibited
        {
            get => _highlightInhibited;
            set
            {
                if (_highlightInhibited != value)
                {
                    _highlightInhibited = value;
                    OnPropertyChanged(nameof(HighlightInhibited));
                }
            }
        }

        /// <summary>
        /// Shared by all nodes; the getter falls back to it when no command has been set or after
        /// null is assigned.
        /// </summary>
        protected static readonly ICommand s_defaultCommand = new SimpleCommand { ExecuteDelegate = o => DoNothing(o) };
        private ICommand m_doubleClickCommand;
        public ICommand DoubleClickCommand
        {
            get { return m_doubleClickCommand ?? s_defaultCommand; }
            set
            {
                m_doubleClickCommand = value;
            }
        }

        public bool IsDir => _isDirectory;
        public bool IsFile => !_isDirectory;
        /// <summary>
        /// A directory never reports read-only even when its flag is set, so the dual-pane Move and
        /// Delete checks treat checked directories as writable.
        /// </summary>
        public bool IsReadOnly => IsFile && _fileSystemDirReference.Attributes.HasFlag(System.IO.FileAttributes.ReadOnly);
        public FileAttributes Attributes => _fileSystemDirReference.Attributes;

        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public string DisplayPath { get; private set; }
        public string Path { get; private set; }

        // extra info, regarding the system the path lives on...
        public string ParentPath { get; private set; }
        public string RootPath { get; private set; }
        public string BrowseLimitPath { get; private set; }
        public string FileExtension { get; private set; }
        public string ModificationTimeStr { get; private set; }
        public string SortableModificationTimeStr { get; private set; }
        public FsNodeMetadataViewModel Metadata { get; private set; }

        private bool _isHighlighted = false; // visibly highlighted in some way in the viewmodel (e.g., by server command via FsNodeViewModelCreator::MakeFsNodeVm())
        private bool _highlightInhibited = false;

        // 
        //  Default (no-op) double click command.
        // 
        private static void DoNothing(object args)
        {
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FileSystemNodeViewModel);
        }

        /// <summary>
        /// Name and DisplayName are not compared; metadata equality compares the underlying
        /// FileMetadata and the full-information text.
        /// </summary>
        public bool Equals(FileSystemNodeViewModel other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (Path == other.Path)
                   && (Attributes == other.Attributes)
                   && (ModificationTimeStr.Equals(other.ModificationTimeStr))
                   && Metadata.Equals(other.Metadata)
                   && (HighlightInhibited.Equals(other.HighlightInhibited))
                   && (IsHighlighted.Equals(other.IsHighlighted))
                    ;
        }

        /// <summary>
        /// Only Path is hashed, so the same file seen before and after an attribute change lands in
        /// the same bucket but is not equal.
        /// </summary>
        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }

        public override string ToString()
        {
            // RO shows the raw flag, so unlike IsReadOnly it can be true for a directory.
            return ($"Path={Path}, DisplayName={DisplayName} RO={Attributes.HasFlag(System.IO.FileAttributes.ReadOnly)}");
        }
    }
}
