using System;
using System.Collections.Generic;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device
{
    /// <summary>
    /// The device a component belongs to, as the component sees it: online status and the calls
    /// that hand requested component states to the device (implemented by IxsaRio).
    /// </summary>
    internal interface ProjectDictionary
    {
        /// <summary>The device is online.</summary>
        bool UnregisterConnection { get; }

        /// <summary>The device's online status is ambiguous.</summary>
        bool FindBookmark { get; }

        bool AllowsOfflineChanges { get; }

        /// <summary>Hands one component's requested state to the device.</summary>
        bool DisableQueue(IxsaRioComponent component, object state);

        /// <summary>Hands several components' requested states to the device.</summary>
        bool ExitLine(IEnumerable<KeyValuePair<IxsaRioComponent, object>> statesByComponent);

        /// <summary>Raised when the device's online status changes.</summary>
        event EventHandler wrapperCollection;
    }

    /// <summary>
    /// The device a device helper traces through (implemented by IxsaRio).
    /// </summary>
    internal interface OutlineEditor
    {
        System.Diagnostics.TraceSource DisableProcess { get; }

        /// <summary>The device name.</summary>
        string ListTextFile { get; }

        /// <summary>The device is online.</summary>
        bool UnregisterConnection { get; }
    }
}
