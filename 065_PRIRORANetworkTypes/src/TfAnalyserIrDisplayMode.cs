/*
 * Chooses how the impulse response is drawn: linear, log or ETC, numbered 0 to 2.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    [Serializable]
    public enum TfAnalyserIrDisplayMode
    {
        [System.ComponentModel.Description("Linear")]
        Linear = 0,
        [System.ComponentModel.Description("Log")]
        Log,
        [System.ComponentModel.Description("ETC")]
        Etc,
    }
}
