/*
 * Chooses which analyser graph is shown: none, magnitude, phase or impulse response, at fixed
 * values 0 to 3.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    [Serializable]
    public enum TfAnalyserGraph
    {
        [System.ComponentModel.Description("None")]
        None = 0,
        [System.ComponentModel.Description("Magnitude")]
        Mag = 1,
        [System.ComponentModel.Description("Phase")]
        Phase = 2,
        [System.ComponentModel.Description("Impulse Response")]
        Ir = 3,
    }
}
