/*
 * Spells out the NoteOn, NoteOff and ProgramChange MIDI commands with spaces for display. Other
 * commands keep their enum identifier.
 */
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.DisplayUtils
{
    public static class MidiMessageCommandNames
    {
        public static string FullDisplayName(this MidiMessage.Command command)
        {
            switch (command)
            {
                case MidiMessage.Command.NoteOn: return "Note On";
                case MidiMessage.Command.NoteOff: return "Note Off";
                case MidiMessage.Command.ProgramChange: return "Program Change";
            }
            // Reached only when no case returned, so this acts as the switch's default.
            return command.ToString();
        }
    }
}
