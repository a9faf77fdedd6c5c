using PRIRORA.NetworkTypes;
using System;


namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// View model wrapping the metadata of a file system node.
    /// </summary>
    public class FsNodeMetadataViewModel : ViewModel
    {
        private FileMetadata _metadata;
        private string _fullInformation;
        private string _summary;

        public FsNodeMetadataViewModel(FileMetadata metadata)
        {
            Update(metadata);
        }

        public FsNodeMetadataViewModel()
        {
            // A blank FileMetadata keeps the forwarding properties from dereferencing null.
            Update(new FileMetadata());
        }

        //
        //  The metadata object that was given to the constructor.
        // 
        public FileMetadata OriginalMetadata => _metadata;


        /// <summary>
        /// These read through to the wrapped metadata, so they change only when Update swaps it and
        /// raises notifications.
        /// </summary>
        public string FileDisplayName => _metadata.DisplayName;     // note: in VM for XAML or usable in code via VM.Metadata.FileDisplayName
        public string SystemInfo => _metadata.SystemInfo;
        public string LastSavedTimeStr => _metadata.ModTime;

        public string Notes
        {
            get => _metadata.Notes;
            set
            {
                _metadata.Notes = value;
                OnPropertyChanged(nameof(Notes));
            }
        }

        public string Summary => _summary;                          // some subset of metadata for compact uses, such as in line items (is OK if empty/null)
        public string FullInformation => _fullInformation;          // provide freeform info. about the file via FileInformation message
        public bool IsSystemTemplate => _metadata.IsSystemTemplateItem;      // provide FileMetadata::IsSystemTemplateItem for PresetBrowser usage
        public bool IsPathPresetMetaData => OriginalMetadata is PathPresetFileMetadata;

        public void Update(FileMetadata metadata)
        {
            _metadata = metadata;
            OnPropertyChanged(nameof(SystemInfo));
            OnPropertyChanged(nameof(Notes));
            OnPropertyChanged(nameof(LastSavedTimeStr));
            OnPropertyChanged(nameof(FileDisplayName));
            // Summary and FullInformation are not raised here; they change only through their own
            // setters.
            OnPropertyChanged(nameof(IsSystemTemplate));
        }

        public void SetFileSummary(string info)
        {
            _summary = info;
            OnPropertyChanged(nameof(Summary));
        }

        public void SetFileInformation(string info)
        {
            _fullInformation = info;
            OnPropertyChanged(nameof(FullInformation));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == GetType() && Equals((FsNodeMetadataViewModel)obj);
        }

        public bool Equals(FsNodeMetadataViewModel other)
        {
            // Summary is not compared, so two view models that differ only in summary are equal.
            return _metadata.Equals(other._metadata) && string.Equals(_fullInformation, other._fullInformation);
        }

        public override int GetHashCode()
        {
            // Hashes the display name only; it throws if that is null.
            return FileDisplayName.GetHashCode();
        }

        public override string ToString()
        {
            return "name=" + FileDisplayName + " info=" + SystemInfo + " time=" + LastSavedTimeStr;
        }
    }
}
