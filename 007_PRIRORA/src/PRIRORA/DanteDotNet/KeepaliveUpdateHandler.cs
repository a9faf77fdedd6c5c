using System;

namespace PRIRORA.DanteDotNet
{
    /// <summary>
    /// The signature of the KeepaliveUpdateRequested event.
    /// </summary>
    public delegate void KeepaliveUpdateHandler(Action update);
}
