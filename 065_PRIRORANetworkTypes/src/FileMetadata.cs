/*
 * Describes a file's display and product details and serves as the base type that the specific
 * metadata kinds derive from. The KnownType attributes let the DataContract serializer accept
 * those subtypes. The ProtoInclude tags 100 to 105 tell protobuf-net which subtype a message
 * holds, and they must not clash with the base member numbers 1 to 10. Each subtype numbers its
 * own members from 1 in a separate scope. Equality compares the base fields, and hashing uses the
 * display name alone.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata;

namespace PRIRORA.NetworkTypes
{

    [ProtoContract, DataContract]
    [KnownType(typeof(CsvFileMetadata))]
    [KnownType(typeof(HtmlFileMetadata))]
    [KnownType(typeof(FxSlotPresetFileMetadata))]
    [KnownType(typeof(FxRackSlotPresetFileMetadata))]
    [KnownType(typeof(OfflineConfigFileMetadata))]
    [KnownType(typeof(PathPresetFileMetadata))]
    [ProtoInclude(100, typeof(PathPresetFileMetadata))]
    [ProtoInclude(101, typeof(FxSlotPresetFileMetadata))]
    [ProtoInclude(102, typeof(FxRackSlotPresetFileMetadata))]
    [ProtoInclude(103, typeof(CsvFileMetadata))]
    [ProtoInclude(104, typeof(HtmlFileMetadata))]
    [ProtoInclude(105, typeof(OfflineConfigFileMetadata))]
    public class FileMetadata
    {
        /// <summary>
        /// Unknown is listed first, so it is also the value a default-initialised field holds.
        /// </summary>
        public enum ProductFamily
        {
            Unknown, // Not yet retrieved from webserver
            Live,    // Disk imaging product, e.g. L-Series, RedNet, HDX
            Broadcast // Media player product, e.g. Delta, Stage
        }

        /// <summary>
        /// Every string starts as empty rather than null, so the string comparisons in Equals and
        /// the DisplayName hash in GetHashCode work on a freshly built instance.
        /// </summary>
        public FileMetadata()
        {
            DisplayName = "";
            Notes = "";
            Product = ProductFamily.Unknown;
            ModelStr = "";
            SampleRateStr = "";
            ModTime = "";
            SystemInfo = "";
            DataVersionInfo = "";
            SystemVersionInfo = "";
        }

        [DataMember, ProtoMember(1)]
        public string DisplayName { get; set; }

        [DataMember, ProtoMember(2)]
        public ProductFamily Product { get; set; }

        [ProtoMember(3), DataMember]
        public string Notes { get; set; }     // e.g. channel mask names, might be empty

        [DataMember, ProtoMember(4)]
        public string ModelStr { get; set; }      // e.g. "PRIRORA XRackLib" - most Live .config files have this field

        [ProtoMember(5), DataMember]
        public string SampleRateStr { get; set; }

        [ProtoMember(6), DataMember]
        public string ModTime { get; set; }

        [ProtoMember(7), DataMember]
        public string SystemInfo { get; set; }

        [ProtoMember(8), DataMember]
        public string DataVersionInfo { get; set; } // Largely obsolete - missing from recent S5/S6 .config files

        [ProtoMember(9), DataMember]
        public string SystemVersionInfo { get; set; } // For planning system downgrading when loading preset

        [DataMember, ProtoMember(10)] // For hiding user buttons when doing S5/S6 package downgrades or upgrades
        public bool IsSystemTemplateItem { get; set; }

        #region Public methods

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a base instance never equals a subtype
            // instance even when their shared fields match.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((FileMetadata)obj);
        }

        /// <summary>
        /// Compares only the fields declared here; members added by subtypes, such as a CSV path or
        /// rack preset counts, take no part.
        /// </summary>
        public bool Equals(FileMetadata other)
        {
            return string.Equals(DisplayName, other.DisplayName) && Product.Equals(other.Product) && string.Equals(Notes, other.Notes)
                   && string.Equals(ModelStr, other.ModelStr) && string.Equals(SampleRateStr, other.SampleRateStr)
                   && string.Equals(ModTime, other.ModTime) && string.Equals(SystemInfo, other.SystemInfo) && string.Equals(DataVersionInfo, other.DataVersionInfo)
                   && string.Equals(SystemVersionInfo, other.SystemVersionInfo) && Equals(IsSystemTemplateItem, other.IsSystemTemplateItem);
        }

        public override int GetHashCode()
        {
            // Using DisplayName alone stays consistent with Equals, because any two equal
            // instances share the same DisplayName; instances that differ only in other fields
            // share a hash.
            return DisplayName.GetHashCode();
        }

        public override string ToString()
        {
            // DisplayName, Notes, ModelStr and SampleRateStr are not part of this text.
            return string.Format("Product:{0}, Info:{1}, System:{2},  Data:{3}, Write time:{4}", Product, SystemInfo, SystemVersionInfo, DataVersionInfo, ModTime);
        }
        #endregion Public methods
    }
}
