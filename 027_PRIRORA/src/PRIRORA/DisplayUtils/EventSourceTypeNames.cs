/*
 * Maps EventSourceType values to spaced display labels such as "GP Input" and "Fader Open". Any
 * value without a case falls back to its enum identifier through ToString.
 */
using System;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    public static class EventSourceTypeNames
    {
        public static string FullDisplayName(this EventSourceType sourceType)
        {
            switch (sourceType)
            {
                case (EventSourceType.GpInput): return "GP Input";
                case (EventSourceType.MidiInput): return "MIDI Input";
                case (EventSourceType.AutomationOutput): return "Automation Output";
                case (EventSourceType.ConsoleFunction): return "Console Function";
                case (EventSourceType.UserKey): return "User Key";
                case (EventSourceType.FaderOpen): return "Fader Open";
                case (EventSourceType.FaderClose): return "Fader Close";
                // Path is the one label that adds a word, reading "Path Controls" rather than a
                // spaced form of the identifier.
                case (EventSourceType.Path): return "Path Controls";
                default: return sourceType.ToString();
            }
        }
    }
}
