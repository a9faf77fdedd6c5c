using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// N.B. Below values are used for indexing into order of processing settings arrays, so ensure they are represented by contiguous values
    /// </summary>
    [Serializable]
    public enum ProcessingOrderElement
    {
        /// <summary>
        /// Invalid is zero, so real elements start at 1; with contiguous values an array indexed by
        /// them needs Count + 1 slots or an offset of one.
        /// </summary>
        Invalid = 0,
        Input = 1,
        MultiInput,
        BusSummer,
        EQ,
        Comp,
        Gate,
        Fader,
        Filter,
        AllPass,
        Delay,
        InsertA,
        InsertB,
        TalkbackInject,
        BusTrim,
        MatrixSummer,
        Dynamics1,
        Dynamics2,
        Fader2,
        /// <summary>
        /// These later members extend the run at its end, so indices of earlier ones stay stable.
        /// </summary>
        ToneIdTbInject,     // v5.6.0
        PreToneIdTb,        // v5.6.0
        EmptyPath,          // v6.0.0 Added so that we can have path elements with no actual processing in them
        SimpleBusTrim,      // v6.0.0 Added so that we can allow the AES16 user to be able to do asymmetric AFL from pre fader input gain
    }
}
