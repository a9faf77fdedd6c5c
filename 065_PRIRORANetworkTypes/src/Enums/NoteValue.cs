namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>
    /// Musical note lengths, longest first; <see cref="NoteValueUtilities.GetNoteValueAsFraction"/>
    /// gives each one as a fraction of a whole note.
    /// </summary>
    public enum NoteValue
    {
        Whole,
        HalfDotted,
        Half,
        HalfTriplet,
        QuarterDotted,
        Quarter,
        QuarterTriplet,
        EighthDotted,
        Eighth,
        EighthTriplet,
        SixteenthDotted,
        Sixteenth,
        SixteenthTriplet,
    }
}
