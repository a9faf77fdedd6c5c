/*
 * Declares two contracts: one exposing a trace source, a name and an online flag, and one
 * reporting online state with a change event and applying single or batched component value
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device
{
    interface DirectoryManager
    {
        TraceSource TraceSource { get; }
        string Name { get; }
        bool IsOnline { get; }
    }

    interface OptionsSet
    {
        bool IsOnline { get; }
        bool IsOnlineAmbiguous { get; }
        bool AllowsOfflineChanges { get; }

        bool ReplaceDisk(IxsaRioComponent component, object value);
        bool InsertReference(IEnumerable<KeyValuePair<IxsaRioComponent, object>> changes);
        event EventHandler IsOnlineChanged;
    }
}
