/*
 * Declares two internal contracts. One exposes a device's trace source, name and online flag. The
 * other sets component states singly or in batch, with online, buffering and offline-change flags
 * and a change event.
 */
namespace WelveZo.Device
{
    using System;
    using System.Diagnostics;
    using PRIRORA.WelveZo.Device;

    internal interface IDeviceContext
    {
        TraceSource TraceSource { get; }
        string Name { get; }
        bool IsOnline { get; }
    }

    internal interface ISetsComponentStates
    {
        bool IsOnline { get; }
        bool IsBuffering { get; }
        bool AllowsOfflineChanges { get; }

        bool SetComponentState(IxsaRioComponent component, object state);
        bool SetComponentStates(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<IxsaRioComponent, object>> states);
        event EventHandler StateChanged;
    }
}
