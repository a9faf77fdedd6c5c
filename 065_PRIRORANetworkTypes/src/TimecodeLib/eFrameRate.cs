using System;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// Timecode frame rates. One bit per rate, so a value can also name a set of rates
    /// (<see cref="eFrameRateHelper.HasSingleValue"/>, <see cref="eFrameRateHelper.HasValue"/>).
    /// </summary>
    [Flags]
    public enum eFrameRate
    {
        FPS24 = 1,
        FPS25 = 2,
        FPS30 = 4,
        FPS24df = 8,
        FPS25df = 16,
        FPS30df = 32,
    }
}
