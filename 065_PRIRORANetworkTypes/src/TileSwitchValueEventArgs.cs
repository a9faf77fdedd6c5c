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
    /// <remarks>
    /// Most of our C# to C# message types are derived from <see cref="ValueEventArgs"/>.
    /// </remarks>
    [ProtoBuf.ProtoContract, DataContract]
    public class TileSwitchValueEventArgs : SwitchValueEventArgs
    {
        /// <summary>
        /// The field itself carries the protobuf number and is readonly, so it is set only by the
        /// constructor or the serializer.
        /// </summary>
        [ProtoBuf.ProtoMember(1), DataMember]
        readonly TileInfo m_originatingTileInfo;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TileSwitchValueEventArgs" /> class.
        /// </summary>
        /// <param name="switchValue">The switch value.</param>
        /// <param name="originatingTileId">The originating tile id.</param>
        public TileSwitchValueEventArgs(SwitchEventType switchValue, int originatingTileId)
            : base(switchValue)
        {
            // Only the id travels inside the nested TileInfo, so a receiver gets the same id back
            // as a TileInfo.
            m_originatingTileInfo = new TileInfo(originatingTileId);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileSwitchValueEventArgs" /> class.
        /// </summary>
        public TileSwitchValueEventArgs()
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the originating tile information.
        /// </summary>
        /// <value>
        /// The originating tile information.
        /// </value>
        public TileInfo OriginatingTileInfo
        {
            get { return m_originatingTileInfo; }
        }

        #endregion Public Properties

        public override string ToString()
        {
            // Concatenating a null TileInfo yields an empty string, not an exception.
            return base.ToString() + " " + OriginatingTileInfo;
        }

        /// <summary>
        /// Tile information.
        /// </summary>
        [ProtoBuf.ProtoContract, DataContract]
        public class TileInfo
        {
            /// <summary>
            /// The serializer writes the field, so the private setter does not stop the id being
            /// restored on receipt.
            /// </summary>
            [ProtoBuf.ProtoMember(1), DataMember] int m_tileId;

            public TileInfo(int tileId)
            {
                TileId = tileId;
            }

            /// <summary>
            /// Needed so serializers can build an empty instance before filling the field.
            /// </summary>
            public TileInfo()
            {
            }

            /// <summary>
            /// Gets the tile id.
            /// </summary>
            /// <value>
            /// The tile id.
            /// </value>
            public int TileId { get { return m_tileId; } private set { m_tileId = value; } }

            public override string ToString()
            {
                // The invariant culture keeps the id free of culture-specific formatting in logs.
                return TileId.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
