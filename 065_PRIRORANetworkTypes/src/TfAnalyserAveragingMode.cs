/*
 * Picks averaging by magnitude alone or by magnitude and phase, whose display text differs from
 * the member names.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    [Serializable]
    public enum TfAnalyserAveragingMode
    {
        [System.ComponentModel.Description("Magnitude")]
        Polar = 0,
        [System.ComponentModel.Description("Magn. & Phase")]
        Complex,
    }
}
