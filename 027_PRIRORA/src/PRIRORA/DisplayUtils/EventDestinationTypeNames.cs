/*
 * Maps each EventDestinationType to a spaced display label, spelling out GP and MIDI as in "GP
 * Output". AFV has its own case but returns the same text as its identifier. Values without a case
 * show their enum identifier through ToString.
 */
using System;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    public static class EventDestinationTypeNames
    {
        public static string FullDisplayName(this EventDestinationType destinationType)
        {
            switch (destinationType)
            {
                case (EventDestinationType.GpOutput): return "GP Output";
                case (EventDestinationType.MidiOutput): return "MIDI Output";
                case (EventDestinationType.AutomationInput): return "Automation Input";
                case (EventDestinationType.ConsoleFunction): return "Console Function";
                case (EventDestinationType.AFV): return "AFV";
                default: return destinationType.ToString();
            }
        }
    }
}
