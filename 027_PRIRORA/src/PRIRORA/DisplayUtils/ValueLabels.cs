/*
 * Maps a display type and a numeric value to a short text label, such as L, C or R for Speed3 at
 * -1, 0 and 1, and returns null when the type or value has no label.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public static class ValueLabels
    {
        public static string ValueLabel(this DisplayAs displayAs, double value)
        {
            string label = null;

            // Values are matched by exact double equality, so only the listed values get a label;
            // 0.5 under Speed3 returns null.
            if (displayAs == DisplayAs.Speed3)
            {
                if (value == -1.0)
                {
                    label = "L";
                }
                else if (value == 0.0)
                {
                    label = "C";
                }
                else if (value == 1.0)
                {
                    label = "R";
                }
            }
            else if (displayAs == DisplayAs.Speed6)
            {
                if (value == 0.0)
                {
                    label = "F";
                }
                else if (value == 1.0)
                {
                    label = "R";
                }
            }
            else if (displayAs == DisplayAs.AspectRatio)
            {
                if (value == 0.0)
                {
                    label = "B";
                }
                else if (value == 1.0)
                {
                    label = "T";
                }
            }
            else if (displayAs == DisplayAs.Speed5)
            {
                if (value == 0.0)
                {
                    label = "Fast";
                }
                else if (value == 1.0)
                {
                    label = "Slow";
                }
            }
            else if (displayAs == DisplayAs.InfinityBypass)
            {
                // The cast truncates toward zero before the infinity test, so 7.9 is tested as 7.
                if (Constants.FXConstants.AutoPanLfoStepsIsConsideredInfinite((int)value))
                {
                    label = "∞";
                }
            }
            return label;
        }
    }
}
