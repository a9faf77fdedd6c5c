/*
 * Every GpiOutputAction displays as its plain enum identifier; no value has a custom label.
 */
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    public static class EventGpiOutputActionNames
    {
        public static string FullDisplayName(this GpiOutputAction sourceType)
        {
            return sourceType.ToString();
        }
    }
}
