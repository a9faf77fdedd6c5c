/*
 * Gives scene-scope display labels for the three MultiEQ filter update modes.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class FilterUpdateModeNames
    {
        public static string FullDisplayName(this FilterUpdateMode mode)
        {
            switch (mode)
            {
                case FilterUpdateMode.MultiEQSingle:
                    return "Single Scene";
                case FilterUpdateMode.MultiEQGroup:
                    return "Group Scenes";
                case FilterUpdateMode.MultiEQAll:
                    return "All Scenes";
                default:
                    // Modes without a case show their raw enum identifier, so new enum values
                    // still display something readable.
                    return mode.ToString();
            }
        }
    }
}
