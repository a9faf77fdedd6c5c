using System.Collections.Generic;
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
    /// It is not a strict requirement.
    /// </remarks>
    [ProtoBuf.ProtoContract, DataContract]
    public class TileLayerEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The list is stored as given, and the setter accepts null.
        /// </summary>
        private List<RegularAndRegularity> m_regulars;

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLayerEventArgs" /> class.
        /// </summary>
        /// <param name="layerId">The layer id.</param>
        /// <param name="bayRegular">The bay regular.</param>
        /// <param name="regulars">The regulars.</param>
        public TileLayerEventArgs(string layerId, int bayRegular, List<RegularAndRegularity> regulars)
        {
            LayerId = layerId;
            BayRegular = bayRegular;
            // The caller's list is kept by reference, not copied.
            Regulars = regulars;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLayerEventArgs" /> class.
        /// </summary>
        public TileLayerEventArgs()
        {
            // An empty list here lets Clone run on an instance made by the parameterless
            // constructor.
            Regulars = new List<RegularAndRegularity>();
        }

        /// <summary>
        /// Gets or sets the layer id.
        /// </summary>
        /// <value>
        /// The layer id.
        /// </value>
        [ProtoBuf.ProtoMember(1), DataMember]
        public string LayerId { get; set; }

        /// <summary>
        /// Gets or sets the regulars.
        /// </summary>
        /// <value>
        /// The regulars.
        /// </value>
        [ProtoBuf.ProtoMember(2), DataMember]
        public List<RegularAndRegularity> Regulars
        {
            get { return m_regulars; }
            set { m_regulars = value; }
        }

        /// <summary>
        /// Gets or sets the bay regular, the one nearest to (or on) the channel
        /// control tile.
        /// </summary>
        /// <value>
        /// The bay regular.
        /// </value>
        [ProtoBuf.ProtoMember(3), DataMember]
        public int BayRegular { get; set; }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        /// <remarks>
        /// Subclasses must override <see cref="ValueEventArgs.Clone"/> to provide
        /// a valid copy of all their properties, both getter and setter.  Doing so will
        /// bring the resulting object to the level of autoromicity.
        /// </remarks>
        public override object Clone()
        {
            // Each element is rebuilt, not only the list, so edits to an element of the clone do
            // not reach the original.
            var result = base.Clone() as TileLayerEventArgs;
            result.Regulars = new List<RegularAndRegularity>(Regulars.Count);
            // The new element is built with regularity first and regular second, following that
            // constructor's parameter order.
            Regulars.ForEach((x) => result.Regulars.Add(new RegularAndRegularity(x.Regularity, x.Regular)));
            return result;
        }
    }
}
