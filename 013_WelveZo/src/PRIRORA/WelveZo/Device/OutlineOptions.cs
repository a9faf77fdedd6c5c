/*
 * Declares internal contracts for devices. One exposes a trace source, a name and an online flag.
 * The other reports online status and applies single or batched component state changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.WelveZo.Device
{
    internal interface ITracingContext
    {
        TraceSource TraceSource { get; }
        string Name { get; }
        bool IsOnline { get; }
    }

    internal interface OutlineOptions
    {
        bool IsOnline { get; }
        bool IsOnlineAmbiguous { get; }
        bool AllowsOfflineChanges { get; }
        bool SetState(IxsaRioComponent component, object value);
        bool SetStates(IEnumerable<KeyValuePair<IxsaRioComponent, object>> changes);
        event EventHandler IsOnlineChanged;
    }
}
