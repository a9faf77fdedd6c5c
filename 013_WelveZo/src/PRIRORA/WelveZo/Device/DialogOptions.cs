/*
 * Contract reporting online state, its ambiguity and offline editing, applying single or batched
 * component value changes, and raising an event when online state changes.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Device
{
    internal interface DialogOptions
    {
        bool IsOnline { get; }
        bool IsOnlineAmbiguous { get; }
        bool AllowsOfflineChanges { get; }
        bool ChangeWindow(IxsaRioComponent component, object value);

        bool GenerateDeployment(
            IEnumerable<KeyValuePair<IxsaRioComponent, object>> changes);

        event EventHandler IsOnlineChanged;
    }
}
