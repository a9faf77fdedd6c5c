/*
 * Defines the SPL meter calibration mode, the Z, A or C weighting, and the time weighting; each
 * starts at 0.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    [Serializable]
    public enum SplMeterCalibrationMode
    {
        Uncalibrated = 0,
        Auto,
        Sensitivity
    }

    [Serializable]
    public enum SplMeterFWeight
    {
        Z = 0,
        A,
        C
    }

    [Serializable]
    public enum SplMeterTWeight
    {
        Fast = 0,
        Slow,
        Impulse
    }
}
