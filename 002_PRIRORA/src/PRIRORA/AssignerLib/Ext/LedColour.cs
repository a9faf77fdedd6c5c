using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Ext
{
    public static class LedColour
    {
        /// <summary>
        /// The colour an LED shows: its own main colour, or the base colour its function was
        /// prepared with while the main colour is not set.
        /// </summary>
        public static LedColourType GetDisplayColour(LedColourType mainColour, LedColourType baseColour)
        {
            return mainColour != LedColourType.NotSet ? mainColour : baseColour;
        }
    }
}
