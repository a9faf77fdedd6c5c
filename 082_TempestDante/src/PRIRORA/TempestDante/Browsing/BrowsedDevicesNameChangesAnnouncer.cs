/*
 * Keeps the last non-empty name seen for each device id and raises BrowsedDeviceNameChanged when a
 * device is first seen with a name or reports a name that differs from the stored one. Devices
 * with no name or no id are skipped.
 */
using System;
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteDotNet.Browsing;
using DanteDevice = DanteFacade.Browsing.Device;

namespace PRIRORA.TempestDante.Browsing
{
    public class BrowsedDevicesNameChangesAnnouncer
    {
        private readonly
            Dictionary<DeviceId, string> _names = new Dictionary<DeviceId, string>();

        public event EventHandler<NodeEventArgs> BrowsedDeviceNameChanged;

        internal void AddWindow(NodeSpecification specification)
        {
            var device = specification.Device;
            var name = device.Name;
            if (string.IsNullOrEmpty(name))
                return;
            var deviceId = device.SafelyGetDeviceId();
            if (deviceId is null)
                return;
            lock (_names)
            {
                // The lookup and the store happen under one lock, so two callers reporting the
                // same new name cannot both raise the event. The event itself fires outside the
                // lock.
                if (_names.TryGetValue(deviceId, out var oldName) && oldName == name)
                    return;
                _names[deviceId] = name;
            }

            OnNamedDeviceArrival(new NodeEventArgs(specification));
        }

        private void OnNamedDeviceArrival(NodeEventArgs e)
        {
            BrowsedDeviceNameChanged?.Invoke(this, e);
        }
    }
}
