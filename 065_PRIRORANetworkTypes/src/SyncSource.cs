/*
 * Lists the clock sync sources. Internal is 0 and the rest follow as 1 to 10 in order, so
 * appending a member keeps the existing codes.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The sync source type
    /// </summary>
    [Serializable]
    public enum SyncSource
    {
        Internal = 0,
        Word,
        Aes,
        VideoPal,
        VideoNtsc,
        Madi,
        Ocp,
        Blacklight,
        Dante,
        MadiOnBlacklight,
        Video
    }
}
