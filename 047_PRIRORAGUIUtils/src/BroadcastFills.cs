/*
 * Maps LED colour values to the resource keys of gradient background brushes and adds two brush
 * extensions. One flattens a linear gradient into the single colour that averages it, and the
 * other returns a half-opacity copy of a brush. The key map is private and reaches callers only as
 * a fresh copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Defines styling resource keys and mappings related to Broadcast-style backgrounds
    /// </summary>
    public static class BroadcastFills
    {
        /// <remarks>
        /// Note that resource key strings are held in the compiled .grl resource
        /// stream and referenced externally in the spring renderer. 
        /// DO NOT CHANGE THESE KEY STRING VALUES!
        /// </remarks>
        public static readonly string BlueKey = "GradientBrush.Blue";
        public static readonly string CyanKey = "GradientBrush.Cyan";
        public static readonly string GrassGreenKey = "GradientBrush.GrassGreen";
        public static readonly string RedKey = "GradientBrush.Red";
        public static readonly string LightBlueKey = "GradientBrush.LightBlue";
        public static readonly string LightGreenKey = "GradientBrush.LightGreen";
        public static readonly string MagentaKey = "GradientBrush.Magenta";
        public static readonly string OrangeKey = "GradientBrush.Orange";
        public static readonly string PinkKey = "GradientBrush.Pink";
        public static readonly string PurpleKey = "GradientBrush.Purple";
        public static readonly string LightRedKey = "GradientBrush.LightRed";
        public static readonly string WhiteKey = "GradientBrush.White";
        public static readonly string YellowKey = "GradientBrush.Yellow";
        public static readonly string BlackKey = "GradientBrush.Black";
        public static readonly string TransparentKey = "GradientBrush.Transparent";

        /// <summary>
        /// Several LED names map to differently named keys: Scarlet to Red, Lawngreen to
        /// LightGreen, Hotpink to Pink and Royalblue to LightBlue. There is no entry for
        /// LedColourType.None, so indexing with it throws KeyNotFoundException, and TryGetValue
        /// avoids that.
        /// </summary>
        private static readonly Dictionary<LedColourType, string> brushResourceKeyByLedColour = new Dictionary<LedColourType, string>
        {
            { LedColourType.White, WhiteKey },
            { LedColourType.Scarlet, RedKey },
            { LedColourType.Green, GrassGreenKey },
            { LedColourType.Blue, BlueKey },
            { LedColourType.Cyan, CyanKey },
            { LedColourType.Magenta, MagentaKey },
            { LedColourType.Yellow, YellowKey },
            { LedColourType.Orange, OrangeKey },
            { LedColourType.Purple, PurpleKey },
            { LedColourType.Lawngreen, LightGreenKey },
            { LedColourType.Hotpink, PinkKey },
            { LedColourType.Royalblue, LightBlueKey },
            { LedColourType.Black, BlackKey }
        };

        /// <summary>
        /// Builds a new dictionary on every access, so a caller's edits stay local and each read
        /// allocates.
        /// </summary>
        public static Dictionary<LedColourType, string> BrushResourceKeyByLedColour 
            => new Dictionary<LedColourType, string>(brushResourceKeyByLedColour);

        public static SolidColorBrush ToSolidColourBrush(this LinearGradientBrush lgb)
        {
            // A null or empty stop collection falls through to return null rather than a brush.
            if (lgb.GradientStops != null && lgb.GradientStops.Count > 0)
            {
                if (lgb.GradientStops.Count == 1)
                    return new SolidColorBrush(lgb.GradientStops[0].Color);

                // Sorting a copy lets stops declared in any order be integrated left to right, and
                // the span runs between the outermost offsets, so offsets outside 0..1 also work.
                var orderedStops = lgb.GradientStops.OrderBy(d => d.Offset).ToArray();
                var span = orderedStops.Last().Offset - orderedStops.First().Offset;
                double scale = 0;
                double a = 0, r = 0, g = 0, b = 0;

                // Each segment adds its two end colours times half its share of the span, and the
                // shares sum to one, so each channel ends as the mean colour along the gradient.
                // For example, black at 0 and white at 1 give scale 0.5 and red 0.5 * (0 + 255) =
                // 127.5, which Convert.ToByte rounds to even, giving 128. If every stop shares one
                // offset, span is zero, the sums become NaN and Convert.ToByte throws
                // OverflowException.
                for (var i = 1; i < orderedStops.Count(); i++)
                {
                    // Scale is the mid-point between this member and the previous one:
                    scale = 0.5 * (orderedStops[i].Offset - orderedStops[i - 1].Offset) / span;
                    a += scale * (orderedStops[i].Color.A + orderedStops[i - 1].Color.A);
                    r += scale * (orderedStops[i].Color.R + orderedStops[i - 1].Color.R);
                    g += scale * (orderedStops[i].Color.G + orderedStops[i - 1].Color.G);
                    b += scale * (orderedStops[i].Color.B + orderedStops[i - 1].Color.B);
                }

                return new SolidColorBrush(new Color
                {
                    A = Convert.ToByte(a),
                    R = Convert.ToByte(r),
                    G = Convert.ToByte(g),
                    B = Convert.ToByte(b)
                });
            }

            return null;
        }

        public static Brush ToSemiTransparentBrush(this Brush brush)
        {
            // Cloning leaves the source brush, which may be a shared or frozen resource,
            // untouched. The copy's Opacity is set to 0.5, replacing rather than multiplying any
            // opacity it had.
            var cloned = brush.Clone();
            cloned.Opacity = 0.5;
            return cloned;
        }
    }
}
