/*
 * Gives four EventType values spaced labels like "Automation Input" and "User Key". Other values
 * display as the enum identifier returned by ToString.
 */
using System;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    public static class EventTypeNames
    {
        public static string FullDisplayName(this EventType eventType)
        {
            switch (eventType)
            {
				case (EventType.AutomationInput): return "Automation Input";
                case (EventType.AutomationOutput): return "Automation Output";
                case (EventType.ConsoleFunction): return "Console Function";
                case (EventType.UserKey): return "User Key";
                // Unlisted values are not hidden; they show their raw identifier.
                default: return eventType.ToString();
            }
        }
    }
}
