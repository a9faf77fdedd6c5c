namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// How <see cref="StringExtensions.Compact"/> shortens a text.
    /// </summary>
    public enum CompactMode
    {
        /// <summary>Nothing is dropped.</summary>
        None,
        /// <summary>Whitespace is dropped.</summary>
        OmitWhitespace,
        /// <summary>Vowels are dropped, except a first character.</summary>
        OmitVowelsAfterFirstCharacter,
        /// <summary>Each word but the last is cut to its first character.</summary>
        UseSingleCharacterBetweenWords,
        /// <summary>The other modes in turn, lightest first, then a cut to the length.</summary>
        Auto,
    }
}
