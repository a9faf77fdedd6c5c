/*
 * Sorts TileType values into families (channel, control, master) and hardware features with plain
 * switch lookups that keep no state. Every method except HasBitmapDisplays lists the members that
 * qualify and returns false by default, so a newly added TileType member lacks those features
 * until it is listed. HasBitmapDisplays instead lists the exclusions and returns true by default.
 * Several sets coincide, for example the master set and the focus fader set, so an edit to one
 * does not carry over to its twin unless it is repeated there.
 */
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Extension methods for TileType enum.
    /// </summary>
    public static class TileTypeExtensions
    {
        /// <summary>
        /// Is tile a channel?
        /// </summary>
        public static bool IsChannelTileType(this TileType tileType)
        {
            // Three channel types; Ts300Channel is also single FPGA and has a PFL button, while
            // LiveChannel has neither.
            switch (tileType)
            {
                case TileType.LiveChannel:
                case TileType.BroadcastChannel:
                case TileType.Ts300Channel:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Is tile a control tile?
        /// </summary>
        public static bool IsControlTileType(this TileType tileType)
        {
            // Same three members as HasSmallScreen, so a control type added here gives no small
            // screen result unless it is listed there too.
            switch (tileType)
            {
                case TileType.LiveControl:
                case TileType.BroadcastControl:
                case TileType.Lx50Control:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Is tile a master?
        /// </summary>
        public static bool IsMasterTileType(this TileType tileType)
        {
            // Seven members, exactly the HasFocusFader list; the two Ts300 masters count as
            // masters but are absent from HasMasterFader.
            switch (tileType)
            {
                case TileType.L500Master:
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.BroadcastMaster:
                case TileType.Ts300Master:
                case TileType.Ts300MasterWithTiny:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Is tile a TCR specific?
        /// </summary>
        public static bool IsTcrSpecificTileType(this TileType tileType)
        {
            // Only BroadcastTcrPower qualifies; it falls in none of the channel, control or master
            // families, yet it does report power and status switches.
            return tileType == TileType.BroadcastTcrPower;
        }

        /// <summary>
        /// Is tile a single FPGA type?
        /// </summary>
        public static bool IsSingleFpgaTileType(this TileType tileType)
        {
            // The two Ts300 centre types plus Ts300Channel, so every type that passes
            // IsTs300CentreTileType also passes this test.
            switch (tileType)
            {
                case TileType.Ts300Master:
                case TileType.Ts300MasterWithTiny:
                case TileType.Ts300Channel:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Is tile a centre tile in a Quasar5 system?
        /// </summary>
        public static bool IsTs300CentreTileType(this TileType tileType)
        {
            // A subset of the master family holding only the two Ts300 master variants.
            switch (tileType)
            {
                case TileType.Ts300Master:
                case TileType.Ts300MasterWithTiny:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Does tile have bitmap displays?
        /// </summary>
        public static bool HasBitmapDisplays(this TileType tileType)
        {
            // Inverted test: false for the four listed types and true for every other member,
            // including any added later; for example BroadcastTcrPower and Unknown's neighbours
            // such as LiveChannel yield true.
            switch (tileType)
            {
                case TileType.Unknown:
                case TileType.LiveExpander:
                case TileType.LiveControl:
                case TileType.Lx50Control:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Does tile have small LCD screen?
        /// </summary>
        public static bool HasSmallScreen(this TileType tileType)
        {
            // Same members as IsControlTileType.
            switch (tileType)
            {
                case TileType.LiveControl:
                case TileType.BroadcastControl:
                case TileType.Lx50Control:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Has tile got the tiny Ts300 LCD screen (LCD5)?
        /// </summary>
        public static bool HasTinyScreen(this TileType tileType)
        {
            // Only the WithTiny variant qualifies; plain Ts300Master yields false.
            switch (tileType)
            {
                case TileType.Ts300MasterWithTiny:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Does tile have LED strips?
        /// </summary>
        public static bool HasStripLights(this TileType tileType)
        {
            // Three L series masters, all three control types and LiveExpander; L500Master,
            // BroadcastMaster, the channel types and every Ts300 type yield false.
            switch (tileType)
            {
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.LiveControl:
                case TileType.Lx50Control:
                case TileType.LiveExpander:
                case TileType.BroadcastControl:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Does tile have Power and Status switches?
        /// </summary>
        public static bool HasPowerStatusSwitches(this TileType tileType)
        {
            // Close to the strip light set, but BroadcastControl is missing here, while
            // BroadcastTcrPower and Ts300MasterWithTiny are added.
            switch (tileType)
            {
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.LiveControl:
                case TileType.LiveExpander:
                case TileType.Lx50Control:
                case TileType.BroadcastTcrPower:
                case TileType.Ts300MasterWithTiny:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Does tile have Master Fader?
        /// </summary>
        public static bool HasMasterFader(this TileType tileType)
        {
            // The master family without the two Ts300 masters.
            switch (tileType)
            {
                case TileType.L500Master:
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.BroadcastMaster:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Does tile have Focus Fader?
        /// </summary>
        public static bool HasFocusFader(this TileType tileType)
        {
            // Exactly the IsMasterTileType members.
            switch (tileType)
            {
                case TileType.L500Master:
                case TileType.L100Master:
                case TileType.L200Master:
                case TileType.L300Master:
                case TileType.BroadcastMaster:
                case TileType.Ts300Master:
                case TileType.Ts300MasterWithTiny:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Does tile have PFL button?
        /// </summary>
        public static bool HasPflButton(this TileType tileType)
        {
            // Broadcast and Ts300 channels and masters; LiveChannel and the L series masters yield
            // false.
            switch (tileType)
            {
                case TileType.Ts300Channel:
                case TileType.BroadcastChannel:
                case TileType.BroadcastMaster:
                case TileType.Ts300Master:
                case TileType.Ts300MasterWithTiny:
                    return true;

                default:
                    return false;
            }
        }
    }
}
