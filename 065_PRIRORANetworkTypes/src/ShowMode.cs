using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The show mode for the residual display
    /// </summary>
    [Serializable]
    public enum ShowMode
    {
        /// <summary>
        /// Routes is zero and so is the default mode; the notes give the usual screen for each
        /// mode.
        /// </summary>
        Routes = 0,                     // used on I/O screens
        QuickControls,                  // normally used on control room but could be configured for local/remote
        Faders,                         // normally used on overview screen numbered pages
    }
}
