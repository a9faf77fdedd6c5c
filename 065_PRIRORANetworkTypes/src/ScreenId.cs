using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The client screen id
    /// </summary>
    [Serializable]
    public enum ScreenID
    {
        /// <summary>
        /// NotDefined is zero and the internal screens take 1 to 3, so their values match their
        /// numbers.
        /// </summary>
        NotDefined = 0,
        Internal1 = 1,
        Internal2 = 2,
        Internal3 = 3,
        Ts300SmallScreen = 4,
        External = 5,
    }
}
