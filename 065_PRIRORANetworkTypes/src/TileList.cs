/*
 * Defines the tile test modes and the tile types used in configuration. Tile types count up from
 * Unknown at 0 in declaration order until the last two, which are pinned to 15 and 16.
 * Ts300MasterWithTiny already falls at 14, so the pinned values continue the sequence with no gap.
 */
namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The Tile test mode
    /// </summary>
    public enum TileTestModeType
    {
        /// <summary>
        /// Off is 0, so testing is off unless a mode is set.
        /// </summary>
        Off = 0,
        Interactive,
        Soak,
        WhackAMole
    }

    /// <summary>
    /// The Tile type for configuration purposes
    /// </summary>
    public enum TileType
    {
        [System.ComponentModel.Description("Unknown Tile")]
        Unknown = 0,
        [System.ComponentModel.Description("Channel Tile")]
        LiveChannel,
        [System.ComponentModel.Description("Control Tile")]
        LiveControl,
        [System.ComponentModel.Description("L500 Master Tile")]
        L500Master,
        [System.ComponentModel.Description("L200 Master Tile")]
        L200Master,
        [System.ComponentModel.Description("L100 Master Tile")]
        L100Master,
        [System.ComponentModel.Description("L300 Master Tile")]
        L300Master,
        [System.ComponentModel.Description("Expander Tile")]
        LiveExpander,
        [System.ComponentModel.Description("Channel Tile with Meters")]
        BroadcastChannel,
        [System.ComponentModel.Description("Master Tile")]
        BroadcastMaster,
        /// <summary>
        /// Shares the display text "Control Tile" with LiveControl, so the description alone cannot
        /// tell these two types apart.
        /// </summary>
        [System.ComponentModel.Description("Control Tile")]
        BroadcastControl,
        [System.ComponentModel.Description("TCR Power Tile")]
        BroadcastTcrPower,
        [System.ComponentModel.Description("Channel Tile Without Meters")]
        Ts300Channel,                   // Ts300 Console RemoteChannelTile ID
        [System.ComponentModel.Description("S300 Master Tile")]
        Ts300Master,                    // Ts300 Console RemoteMasterControlTile ID
        [System.ComponentModel.Description("S300 Master Tile with 5\" meter screen")]
        Ts300MasterWithTiny,            // Ts300 Console RemoteMasterControlTileWithTiny
        /// <summary>
        /// If a member were inserted above this one, the implicit values would shift but these
        /// would not, and C# would let two members share 15 without any error.
        /// </summary>
        [System.ComponentModel.Description("L350/L550 Control Tile")]
        Lx50Control=15,
        [System.ComponentModel.Description("PRIRORA UF8")]
        NucleusX=16
    }
}
