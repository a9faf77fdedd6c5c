/*
 * One file system entry for display: its path and FileAttributes, sent under tags 1 and 2.
 */
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Display
{
    [DataContract]
    [ProtoContract]
    public class FileSystemEntry
    {
        public FileSystemEntry(string path, FileAttributes attrs)
        {
            Path = path;
            Attrs = attrs;
        }

        public FileSystemEntry()
        {
        }

        [DataMember]
        [ProtoMember(1)] 
        public string Path { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public FileAttributes Attrs { get; set; }

        /// <summary>
        /// Tests the Directory bit, so Directory|Hidden gives true and Archive alone gives false;
        /// it is computed and not serialized.
        /// </summary>
        public bool IsDirectory => (Attrs & FileAttributes.Directory) != 0;
    }
}
