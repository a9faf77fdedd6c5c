using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Types which send and receive messages in a C# to C# network connection should
    /// be sure to mark them with the DataContract and DataMember attributes.  This does not
    /// guarantee they will in fact be serialized (if the networking code serializes, which may
    /// not be the case in the future), but it will make it easier.
    /// </summary>
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(100, typeof(ChanTileValueEventArgs))]
    [DataContract]
    [KnownType(typeof(ChanTileValueEventArgs))]
    public class TileValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Starts with an empty control list so Show can walk it before any controls are added.
        /// </summary>
        public TileValueEventArgs()
        {
            ControlList = new List<ControlId>();
        }

        /// <summary>
        /// Protobuf numbers 1 to 5 belong to this base message; the subtype carries its own
        /// numbered members under include tag 100.
        /// </summary>
        [ProtoBuf.ProtoMember(1), DataMember]
        public int TileId { get; set; }

        [ProtoBuf.ProtoMember(2), DataMember]
        public TileType TileType { get; set; }

        [ProtoBuf.ProtoMember(3), DataMember]
        public List<ControlId> ControlList { get; set; }

        /// <summary>
        /// The Anthem (connection between master tile and channels) connection state.
        /// </summary>
        /// <remarks>
        /// There might be more than one anthem connector per tile (x2 for PRIRORA). Solution is therefore not to save this in the constructor.
        /// This field name IsConnected cannot be changed since then it would break the Sila API.
        /// </remarks>
        [DataMember, ProtoBuf.ProtoMember(4)]
        public bool IsConnected { get; set; }

        /// <summary>
        /// Tiles serial number.
        /// </summary>
        [DataMember, ProtoBuf.ProtoMember(5)]
        public string TileSerial { get; set; }

        
        /// <summary>
        /// Writes to the console; the subtype's extra lines are printed after the type and before
        /// the controls.
        /// </summary>
        public void Show()
        {
            Console.WriteLine("");
            Console.WriteLine("Tile Id {0}", TileId);
            Console.WriteLine("Tile Type {0}", TileType);
            ShowDerivedInfo();
            foreach (ControlId ci in ControlList)
            {
                Console.WriteLine("  {0}", ci);
            }
            Console.WriteLine("");
        }

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        public override string ToString()
        {
            // The id prints as four hex digits, so TileId 26 appears as "0x001A".
            return string.Format(CultureInfo.InvariantCulture, "Tile ID 0x{0:X4}, type {1}, connected {2}.", TileId, TileType, IsConnected);
        }

        /// <summary>
        /// Subtypes override this to add their own lines to Show; the base adds nothing.
        /// </summary>
        protected virtual void ShowDerivedInfo()
        {
        }
    }
}
