using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The touch sensor event type
    /// </summary>
    [Serializable]
    public enum TouchEventType
    {
        /// <summary>
        /// TouchOn is zero, so a default touch event reads as a touch.
        /// </summary>
        TouchOn = 0,
        TouchOff
    }
}
