using System;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// The inputs a timecode port can take its timecode from. One bit per source, so a value can
    /// also name the set of sources a port offers (<see cref="TimecodeSource"/>).
    /// </summary>
    [Flags]
    public enum TimecodeSourceNames
    {
    }
}
