using System.Collections.Generic;
using NetworkTypes = PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Defines styling resource keys and mappings related to Broadcast-style foregrounds
    /// </summary>
    public static class BroadcastForegrounds
    {
        /// <remarks>
        /// Note that resource key strings are held in the compiled .grl resource
        /// stream and referenced externally in the spring renderer. 
        /// DO NOT CHANGE THESE KEY STRING VALUES!
        /// </remarks>
        public const string DarkGreyKey = "SolidBrush.DarkGrey";
        public const string MediumDarkGreyKey = "SolidBrush.MediumDarkGrey";
        public const string MediumGreyKey = "SolidBrush.MediumGrey";
        public const string StandardForegroundTextBrushKey = "StandardForegroundTextBrush";

        /// <summary>
        /// Every coloured LED, and None, gets the medium dark grey text. Only Black uses the
        /// standard foreground text brush.
        /// </summary>
        private static readonly Dictionary<NetworkTypes.LedColourType, string> brushResourceKeyByLedColour = new Dictionary<NetworkTypes.LedColourType, string>
        {
            { NetworkTypes.LedColourType.None, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.White, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Scarlet, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Green, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Blue, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Cyan, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Magenta, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Yellow, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Orange, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Purple, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Lawngreen, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Hotpink, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Royalblue, MediumDarkGreyKey },
            { NetworkTypes.LedColourType.Black, StandardForegroundTextBrushKey },
        };

        /// <summary>
        /// Returns a copy, so callers cannot change the shared mapping.
        /// </summary>
        public static Dictionary<NetworkTypes.LedColourType, string> FgBrushResourceKeyByLedColour 
            => new Dictionary<NetworkTypes.LedColourType, string>(brushResourceKeyByLedColour);
    }
}
