/*
 * Turns a path numbering scheme into a display label: Static shows as Default and Renumber as
 * Auto-Renumber.
 */
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class PathNumberingSchemeNames
    {
        public static string FullDisplayName(this PathNumberingScheme scheme)
        {
            switch (scheme)
            {
                case PathNumberingScheme.Static:
                    return "Default";
                case PathNumberingScheme.Renumber:
                    return "Auto-Renumber";
                default:
                    // Any other value shows Unknown.
                    return "Unknown";
            }
        }
    }
}
