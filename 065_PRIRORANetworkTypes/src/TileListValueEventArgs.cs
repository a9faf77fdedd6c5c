using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Contains a list of TileInfo objects, one for each tile.  Because it is possible
    /// to have several tiles of the same type, a given selectable tile needs an ID to
    /// make it unique.  This ID is generated when a selectable tile is instantiated.  The
    /// class initialization must be run in order to instantiate the selectable tiles, as
    /// it does in the master analogue control.
    /// </summary>
    [ProtoBuf.ProtoContract, DataContract]
    public class TileListValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Each entry's TileId is what tells apart several tiles of the same TileType.
        /// </summary>
        private List<TileValueEventArgs> m_tileList;

        /// <summary>
        /// Initializes a new instance of the <see cref="TileListValueEventArgs"/> class.
        /// </summary>
        public TileListValueEventArgs()
        {
            // Starts empty so that Show can count and walk the list before any tiles are added.
            TileList = new List<TileValueEventArgs>();
        }

        /// <summary>
        /// Gets or sets the tile list.
        /// </summary>
        [ProtoBuf.ProtoMember(1), DataMember]
        public List<TileValueEventArgs> TileList
        {
            get { return m_tileList; }
            set { m_tileList = value; }
        }

        /// <summary>
        /// Writes to the console; each tile prints its own block after the count.
        /// </summary>
        public void Show()
        {
            Console.WriteLine("Tile List ({0} tiles):", TileList.Count);
            foreach (TileValueEventArgs ti in TileList)
            {
                ti.Show();
            }
        }
    }
}
