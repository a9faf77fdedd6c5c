/*
 * Holds the state of a two-pane file browser, left (Lhs) and right (Rhs). It records whether the
 * browser is enabled, the directory each pane shows, the items listed in it and the drives each
 * pane may choose from. The class is also the serialized base for three more specific navigator
 * messages. The file adds HtmlFileMetadata, a metadata subtype that FileMetadata registers under
 * protobuf tag 104. ToString gives a one-line summary, while Show writes a fuller listing to the
 * console.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.NetworkTypes.OfflineConfig;
using PRIRORA.NetworkTypes.PatchRoutingArgs;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(OfflineConfigBrowserEventArgs))]
    [ProtoInclude(238, typeof(ProjectNavigatorAssignerArgs))]
    [ProtoInclude(239, typeof(PatchRoutingFileNavigatorAssignerArgs))]
    public class FileNavigatorAssignerArgs : ValueEventArgs
    {
        /// <summary>
        /// The lists start empty so callers can add to them at once; the browse directories stay
        /// null until set.
        /// </summary>
        public FileNavigatorAssignerArgs()
        {
            LhsDirItems = new List<DirItem>();
            RhsDirItems = new List<DirItem>();
            AvailableLhsDrives = new List<DriveItem>();
            AvailableRhsDrives = new List<DriveItem>();
        }

        [DataMember, ProtoMember(1)]
        public bool BrowserIsEnabled { get; set; }

        [DataMember, ProtoMember(2)]
        public DirItem LhsBrowseDir { get; set; }

        [DataMember, ProtoMember(3)]
        public List<DirItem> LhsDirItems { get; set; }

        /// <summary>
        /// Superseded by IsServerHighlighted in DirItem.
        /// </summary>
        /// <value>The highlighted lhs dir item.</value>
        [Obsolete("Superseded by IsServerHighlighted in DirItem.")]
        [DataMember, ProtoMember(4)]
        public DirItem HighlightedLhsDirItem { get; set; }

        [DataMember, ProtoMember(5)]
        public DirItem RhsBrowseDir { get; set; }

        [DataMember, ProtoMember(6)]
        public List<DirItem> RhsDirItems { get; set; }

        [DataMember, ProtoMember(7)]
        public List<DriveItem> AvailableLhsDrives { get; set; }

        [DataMember, ProtoMember(8)]
        public List<DriveItem> AvailableRhsDrives { get; set; }

        #region Public methods

        public override string ToDisplayString()
        {
            return ToString();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // A pane with no browse directory prints as null instead of throwing.
            sb.AppendFormat(CultureInfo.InvariantCulture, "LhsDir={0},", LhsBrowseDir != null ? LhsBrowseDir.ItemFullPath : "null");
            sb.AppendFormat(CultureInfo.InvariantCulture, "RhstDir={0},", RhsBrowseDir != null ? RhsBrowseDir.ItemFullPath : "null");
            sb.AppendFormat(CultureInfo.InvariantCulture, "UIEnabled={0} ", BrowserIsEnabled);

            return sb.ToString();
        }

        /// <summary>
        /// Each line starts with the preamble, for example an indent, and item lines get two extra
        /// leading spaces; a highlighted item ends with an asterisk.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Browser enabled: {1}", preamble, BrowserIsEnabled);
            Console.WriteLine("{0}Lhs Browse Dir: {1}", preamble, LhsBrowseDir);
            Console.WriteLine("{0}Lhs Dir Items:", preamble);

            // A list replaced with null prints No items instead of being iterated.
            if (LhsDirItems != null)
            {
                foreach (DirItem item in LhsDirItems)
                {
                    Console.WriteLine("  {0}{1} {2}", preamble, item, item.IsServerHighlighted ? "*" : "");
                }
            }
            else
            {
                Console.WriteLine("  {0}No items.", preamble);
            }

            Console.WriteLine("{0}Rhs Browse Dir: {1}", preamble, RhsBrowseDir);
            Console.WriteLine("{0}Rhs Dir Items:", preamble);

            if (RhsDirItems != null)
            {
                foreach (DirItem item in RhsDirItems)
                {
                    Console.WriteLine("  {0}{1} {2}", preamble, item, item.IsServerHighlighted ? "*" : "");
                }
            }
            else
            {
                Console.WriteLine("  {0}No items.", preamble);
            }
        }

        #endregion Public methods
    }

    [ProtoContract, DataContract]
    public class HtmlFileMetadata : FileMetadata
    {
        public HtmlFileMetadata()
        {
        }

        /// <summary>
        /// Numbered 1 within the subtype's own scope, so it does not collide with FileMetadata's
        /// DisplayName, which is also 1.
        /// </summary>
        [ProtoMember(1), DataMember]
        public string InfoStr { get; set; }    // Some Delta files have this field
    }
}
