/*
 * Adds one tile regular number to the tile report and prints it through the ShowDerivedInfo hook,
 * which TileValueEventArgs.Show calls right after printing the tile type.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Logitonix fader tile reporting type.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class LogitonixTileValueEventArgs : TileValueEventArgs
    {
        public LogitonixTileValueEventArgs()
        {
        }

        [ProtoBuf.ProtoMember(1), DataMember]
        public int TileRegular { get; set; }

        protected override void ShowDerivedInfo()
        {
            Console.WriteLine(string.Format("Tile Regular {0}", TileRegular));
        }
    }
}
