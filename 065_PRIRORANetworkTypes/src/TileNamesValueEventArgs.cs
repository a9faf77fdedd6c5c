/*
 * Carries a list of integer and string pairs as protobuf field 1. The parameterless constructor
 * starts Tiles as an empty list; the other constructor keeps the caller's own list instance, so
 * later changes to that list show through here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [ProtoBuf.ProtoContract, DataContract]
    public class TileNamesValueEventArgs : ValueEventArgs
    {
        private List<Tuple<int, string>> m_tiles;

        public TileNamesValueEventArgs(List<Tuple<int, string>> tiles)
        {
            Tiles = tiles;
        }

        public TileNamesValueEventArgs()
        {
            Tiles = new List<Tuple<int, string>>();
        }

        [ProtoBuf.ProtoMember(1), DataMember]
        public List<Tuple<int, string>> Tiles
        {
            get { return m_tiles; }
            set { m_tiles = value; }
        }
    }
}
