/*
 * Lists the transmission states Off, Rehearsal and On Air at implicit values 0 to 2, so the order
 * of members sets the stored numbers.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The transmission mode
    /// </summary>
    [Serializable]
    public enum TransmissionMode
    {
        [System.ComponentModel.Description("Off")]
        Off,
        [System.ComponentModel.Description("Rehearsal")]
        Rehearsal,
        [System.ComponentModel.Description("On Air")]
        OnAir
    }
}
