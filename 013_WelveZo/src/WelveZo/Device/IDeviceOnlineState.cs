/*
 * Reports a device's online status, ambiguity and offline-change permission with a change event.
 * It also sets component values singly or in batches, each returning a bool result.
 */
using System;

using System.Collections.Generic;



using JetBrains.Annotations;



using PRIRORA.WelveZo.Device;



namespace WelveZo.Device

{

    internal interface IDeviceOnlineState

    {

        bool IsOnline { get; }



        bool IsOnlineAmbiguous { get; }



        bool AllowsOfflineChanges { get; }



        event EventHandler IsOnlineChanged;



        bool SetValue([NotNull] IxsaRioComponent component, [CanBeNull] object value);



        bool SetValues([NotNull] IEnumerable<KeyValuePair<IxsaRioComponent, object>> values);

    }

}
