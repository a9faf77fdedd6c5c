/*
 * Extends the tile report with bay regular, strip count and strip offset as protobuf fields 1 to 3
 * of the subtype that the base contract registers under tag 100.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Chan tile reporting type.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class ChanTileValueEventArgs : TileValueEventArgs
    {
        public ChanTileValueEventArgs()
        {
        }

        [ProtoBuf.ProtoMember(1), DataMember]
        public int BayRegular { get; set; }


        [ProtoBuf.ProtoMember(2), DataMember]
        public int NumStrips { get; set; }

        [ProtoBuf.ProtoMember(3), DataMember]
        public int StripOffset { get; set; }

        /// <summary>
        /// TileValueEventArgs.Show calls this between the tile type line and the control list; it
        /// prints only BayRegular, not the strip fields.
        /// </summary>
        protected override void ShowDerivedInfo()
        {
            Console.WriteLine("Bay Regular {0}", BayRegular);
        }
    }
}
