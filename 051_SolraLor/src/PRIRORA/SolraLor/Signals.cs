namespace PRIRORA.SolraLor
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Describes types of signals / audio routing types.
    /// </summary>
    [Flags]
    public enum Signals
    {
        /// <summary>
        /// Specifies no signals.
        /// </summary>
        None = 0,

        /// <summary>
        /// Communication signal types (intercoms, ...).
        /// </summary>
        [Description(@"Comms")]
        Comms = 1,

        /// <summary>
        /// Audio signal types (PCM).
        /// </summary>
        [Description(@"Audio")]
        Audio = Comms + 1,

        /// <summary>
        /// MIDI signal types is reserved currently, and may be used in a future version of NMOS IS-12.
        /// </summary>
        [Description(@"MIDI")]
        Midi = Audio << 1,

        /// <summary>
        /// Gpi signals types are used for general purpose inputs and outputs from a system.
        /// </summary>
        [Description(@"GPIO")]
        Gpi = Midi << 1,

        /// <summary>
        /// Timecode signal types are used for maintaining the presentation timecode of streams.
        /// </summary>
        [Description(@"Timecode")]
        Timecode = Gpi << 1
    }
}
