/*
 * Gives access to MidiController objects by integer index.
 */
namespace PRIRORA.TalbeVik.IO
{
    public interface IHasMidiControllers
    {
        MidiController GetMidiController(int index);
    }
}
