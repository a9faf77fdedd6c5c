using System;
using System.Collections.Generic;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device
{
    /// <summary>
    /// IxsaRioComponent collection object
    /// </summary>
    internal interface ImageInvoker
    {
        /// <summary>
        /// Checks whether each component in the collection is online
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        /// Checks whether IsOnline is unknown
        /// </summary>
        bool IsOnlineAmbiguous { get; }

        /// <summary>
        /// Checks whether the collection contains components online and offline
        /// </summary>
        bool AllowsOfflineChanges { get; }

        /// <summary>
        /// Removes the specifed pair asynchronously in the background
        /// </summary>
        /// <param name="currentKeywords">Component</param>
        /// <param name="activeUserData">User object</param>
        bool DisableAddin(IxsaRioComponent currentKeywords, object activeUserData);

        /// <summary>
        /// Removes the specifed list of pairs asynchronously in the background
        /// </summary>
        /// <param name="currentKeywords">List of components and User objects</param>
        bool ClearDirectory(IEnumerable<KeyValuePair<IxsaRioComponent, object>> currentKeywords);

        /// <summary>
        /// Raised, if any IxsaRioComponent within the IxsaRioComponentCollection changes its online status
        /// </summary>
        event EventHandler IsOnlineChanged;
    }
}
