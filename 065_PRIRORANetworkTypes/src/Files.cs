using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;
using Utils;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract, DataContract]
    public class CsvFileMetadata : FileMetadata
    {
        public CsvFileMetadata() { }

        [ProtoMember(1), DataMember]
        public string FullPath { get; set; }

        [ProtoMember(2), DataMember]
        public CsvDataArray CsvData { get; set; }

        [ProtoMember(3), DataMember]
        public string UserInfoStr { get; set; }

        public bool DataValid
        {
            get { return CsvData != null; }
        }
    }

    [ProtoContract, DataContract]
    public class DirItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DirItem" /> class for a directory.
        /// </summary>
        /// <param name="d">The d.</param>
        public DirItem(DirectoryInfo d)
        {
            // Root.FullName is the drive name or UNC share root. A root directory has no parent,
            // so its parent falls back to the root itself.
            ItemRoot = d.Root.FullName; // drive name or UNC path.
            ItemParent = d.Parent != null ? d.Parent.FullName : ItemRoot;

            Init(d);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirItem" /> class for a file.
        /// </summary>
        /// <param name="f">The f.</param>
        public DirItem(FileInfo f)
        {
            // Directory can be null for a bare file name, in which case root and parent both fall
            // back to the file's own full path.
            ItemRoot = f.Directory != null ? f.Directory.Root.FullName : f.FullName;
            ItemParent = f.Directory != null ? f.Directory.FullName : f.FullName;

            Init(f);
        }

        /// <summary>
        /// BrowseLimit starts at the item root, so by default browsing may go up to the drive or
        /// share root. The base FileMetadata is created so that ItemNotes never dereferences null.
        /// </summary>
        private void Init(FileSystemInfo fsInfo)
        {
            Attributes = fsInfo.Attributes;
            ItemName = fsInfo.Name;
            ItemNameWithoutExtension = Path.GetFileNameWithoutExtension(fsInfo.FullName);
            ItemFullPath = fsInfo.FullName;
            UIPath = fsInfo.FullName;
            ModificationTime = fsInfo.LastWriteTime;
            BrowseLimit = ItemRoot;
            ItemMetaData = new FileMetadata();
        }

        // serialised constructor
        public DirItem()
        {
        }

        /// <summary>
        /// Tests the Directory flag bit. With Attributes left at zero, as after the parameterless
        /// constructor, this is false.
        /// </summary>
        public bool IsDirectoryType => (Attributes & FileAttributes.Directory) > 0;

        [DataMember, ProtoMember(1)]
        public FileAttributes Attributes { get; set; }

        /// <summary>
        /// Gets or sets the directory/file name.
        /// </summary>
        /// <value>The name of the item.</value>
        [ProtoMember(2), DataMember]
        public string ItemName { get; set; }

        /// <summary>
        /// Gets or sets the name of the item without extension.
        /// </summary>
        /// <value>The name of the item without extension.</value>
        [DataMember, ProtoMember(3)]
        public string ItemNameWithoutExtension { get; set; }

        /// <summary>
        /// Gets or sets the name to be displayed in the app; needs to take embedded status of drive into account
        /// </summary>
        /// <value>The UI name.</value>
        [ProtoMember(4), DataMember]
        public string UIName { get; set; }

        /// <summary>
        /// Gets or sets the full path of item on SD card.
        /// </summary>
        /// <value>The full path.</value>
        [ProtoMember(5), DataMember]
        public string ItemFullPath { get; set; }

        [DataMember, ProtoMember(6)]
        public string UIPath { get; set; }

        [DataMember, ProtoMember(7)]
        public string UIDriveName { get; set; }

        /// <summary>
        /// Gets or sets the item root (eg drive name or unc path)
        /// </summary>
        /// <value>The item root.</value>
        [ProtoMember(8), DataMember]
        public string ItemRoot { get; set; }

        /// <summary>
        /// Gets or sets the item parent.
        /// </summary>
        /// <value>The item parent.</value>
        [ProtoMember(9), DataMember]
        public string ItemParent { get; set; }

        /// <summary>
        /// Gets or sets the item notes.
        /// </summary>
        /// <value>The item notes.</value>
        public string ItemNotes
        {
            // Throws if ItemMetaData is null, which can happen after deserialising an item that
            // carried no metadata.
            get { return ItemMetaData.Notes; }
            set { ItemMetaData.Notes = value; }
        }

        [DataMember, ProtoMember(11)]
        public FileMetadata ItemMetaData { get; set; }

        /// <summary>
        /// Gets the browse limit (eg root directory that the user can browse to).
        /// </summary>
        /// <value>The browse limit.</value>
        [ProtoMember(12), DataMember]
        public string BrowseLimit { get; private set; }

        [DataMember, ProtoMember(13)]
        public DateTime ModificationTime { get; set; }

        [ProtoMember(14), DataMember]
        public string FileExtension { get; set; }

        [ProtoMember(15), DataMember]
        public bool IsServerHighlighted { get; set; }

        #region Public methods

        /// <summary>
        /// Updates the browse limit for instance where network share name is longer than directory.
        /// </summary>
        /// <param name="limit">The limit.</param>
        public void UpdateBrowseLimit(string limit)
        {
            try
            {
                BrowseLimit = limit;
                // The path shown to the user is the drive label plus the part of the full path
                // from the limit's last backslash onward. For example, with limit
                // "\\srv\share\dir", UIDriveName "X:" and full path "\\srv\share\dir\a.txt", the
                // cut starts at index 14 and gives "X:\dir\a.txt".
                UIPath = UIDriveName + ItemFullPath.Substring(BrowseLimit.LastIndexOf('\\'));
            }
            catch (ArgumentOutOfRangeException)
            {
                // If the full path is shorter than that index, Substring throws, and the raw full
                // path is shown instead.
                UIPath = ItemFullPath;
            }
        }

        #endregion Public methods

        #region Public methods

        public override string ToString()
        {
            return string.Format("path={0} name={1} root={2} isdir={3} parent={4} UIpath={5}",
                ItemFullPath, ItemName, ItemRoot, IsDirectoryType, ItemParent, UIPath);
        }
        #endregion Public methods
    }

    /// <summary>
    /// Snapshot of a drive's state, taken at construction. The values do not update afterwards.
    /// </summary>
    [ProtoContract, DataContract]
    public class DriveItem
    {
        #region Drive members

        [ProtoMember(1), DataMember]
        private DriveType m_type;

        [ProtoMember(2), DataMember]
        private bool m_isReady;

        [ProtoMember(3), DataMember]
        private string m_systemName; // e.g. C:\ Drive

        [ProtoMember(4), DataMember]
        private string m_volumeName; // e.g. User label

        [ProtoMember(5), DataMember]
        private string m_userName; // e.g. C

        [ProtoMember(6), DataMember]
        private long m_availableFreeSpace;

        [ProtoMember(7), DataMember]
        private long m_totalFreeSpace;

        [ProtoMember(8), DataMember]
        private bool m_isSelected;

        #endregion Drive members

        public DriveItem()
        {
        }

        public DriveItem(DriveInfo d)
        {
            m_type = d.DriveType;
            m_isReady = d.IsReady;
            m_systemName = d.Name;
            // VolumeLabel and the free-space reads come from DriveInfo and throw on a drive that
            // is not ready.
            if (m_isReady)
            {
                m_volumeName = d.VolumeLabel;
                m_availableFreeSpace = d.AvailableFreeSpace;
                m_totalFreeSpace = d.TotalFreeSpace;
            }
            // This is hard coded accessing the first character of the drive name
            m_userName = m_systemName[0].ToString(CultureInfo.InvariantCulture);
            // in linux will look like "/home/", otherwise "C:\" is what we expect
        }

        #region Public properties

        public DriveType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public bool IsReady
        {
            get { return m_isReady; }
            set { m_isReady = value; }
        }

        /// <summary>
        /// Gets or sets the name of the drive (eg. C:\).
        /// </summary>
        /// <value>The name of the system.</value>
        public string SystemName
        {
            get { return m_systemName; }
            set { m_systemName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the volume. (eg. User label).
        /// </summary>
        /// <value>The name of the volume.</value>
        public string VolumeName
        {
            get { return m_volumeName; }
            set { m_volumeName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the user (eg. C).
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public long AvailableFreeSpace
        {
            get { return m_availableFreeSpace; }
            set { m_availableFreeSpace = value; }
        }

        public long TotalFreeSpace
        {
            get { return m_totalFreeSpace; }
            set { m_totalFreeSpace = value; }
        }

        /// <summary>
        /// Used to mask a drive, where required
        /// </summary>
        /// <value>The name of the system.</value>
        public bool IsSelected
        {
            get { return m_isSelected; }
            set { m_isSelected = value; }
        }

        #endregion Public properties

        #region Public methods

        public override string ToString()
        {
            // Formats with the current culture, although only strings, enums and a bool are
            // written.
            return string.Format("type:{0} name: {1} username: {2} selected: {3}"
                , m_type, m_systemName, m_userName, m_isSelected);
        }

        #endregion Public methods
    }

    /// <summary>
    /// Free-space report for several drives. The parameterless constructor starts with an empty
    /// list so a received message with no entries is never null.
    /// </summary>
    [ProtoContract, DataContract]
    public class DriveSpaceInfoValueEventArgs : ValueEventArgs
    {
        public DriveSpaceInfoValueEventArgs(List<DriveSpaceInfo> infos)
        {
            DriveSpaceInfos = infos;
        }

        // de serialising constructor
        public DriveSpaceInfoValueEventArgs()
        {
            DriveSpaceInfos = new List<DriveSpaceInfo>();
        }

        [DataMember, ProtoMember(1)]
        public List<DriveSpaceInfo> DriveSpaceInfos { get; private set; }

        [ProtoContract, DataContract]
        public class DriveSpaceInfo
        {
            public DriveSpaceInfo()
            {
            }

            [ProtoMember(1), DataMember]
            public string DriveName { get; set; }

            [DataMember, ProtoMember(2)]
            public long DriveCapacity { get; set; }

            [ProtoMember(3), DataMember]
            public long DriveAvailableSpace { get; set; }
        }
    }
}
