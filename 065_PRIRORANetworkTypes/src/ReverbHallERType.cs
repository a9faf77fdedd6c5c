using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Reverb ER Hall Type
    /// </summary>
    [Serializable]
    public enum ReverbHallERType
    {
        /// <summary>
        /// Implicit values from zero; adding a hall type in the middle renumbers later ones.
        /// </summary>
        RecordingRoom = 0,
        Stadium,
        Cathedral,
        Tight,
        Ambience
    }
}
