/*
 * Dispatches per-device status messages to the matching handler on a RoutingDevice. Each override
 * maps the message's DeviceId to a name and then to a RoutingDevice, and passes the payload to one
 * handler's UpdateStatus through AccessRoutingDevice. Unknown devices are silently skipped, and
 * exceptions thrown inside a handler are traced and swallowed. Component-change messages are the
 * exception: their byte bitmask is first expanded into a list of indices that is then queued on
 * the device.
 */
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Browsing;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DevicesStatusUpdateHandler : FenrovoVendorMessagesHandler
    {
        readonly TraceSource traceSource;

        public DevicesStatusUpdateHandler(TraceSource traceSource)
        {
            this.traceSource = traceSource;
        }

        /// <summary>
        /// Two-step lookup, id to name and name to device; a null name stops early with null
        /// instead of resolving further.
        /// </summary>
        RoutingDevice GetRoutingDevice(DeviceId deviceId)
        {
            var name = deviceId.ResolveIdToName();
            if (name == null) return null;
            return DeviceExtensions.ResolveNameToDevice(name);
        }

        /// <summary>
        /// CallerMemberName makes the compiler pass the calling override's name, for example
        /// "ProcessClockingStatus", so the error trace identifies which message failed.
        /// </summary>
        void AccessRoutingDevice(DeviceId deviceId, Action<RoutingDevice> action, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            RoutingDevice device = GetRoutingDevice(deviceId);
            // A message for a device that cannot be resolved is dropped with no trace.
            if (device == null) return;

            // Only the action is guarded; an exception from GetRoutingDevice is not caught here.
            try
            {
                action(device);
            }
            catch (Exception ex)
            {
                // The exception is traced at Error level and not rethrown, so a failing handler
                // does not propagate to the caller of the override.
                traceSource.TraceEvent(TraceEventType.Error, 0, "DevicesStatusUpdateHandler.AccessRoutingDevice({0}, {1}, {2}) encountered exception: {3}", deviceId, action, callerName, ex);
            }
        }

        protected override void ProcessDeviceInterfacesUpdate(DeviceId deviceId, NetworkInterfaceStatus[] networkInterfaces)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.NetworkInterfacesHandler.UpdateStatus(PerNetworkResources<NetworkInterfaceStatus>.BuildFrom(networkInterfaces));
            });
        }

        protected override void ProcessDeviceSwitchVlanStatusUpdate(DeviceId deviceId, SwitchVlanConfig[] configs, SwitchVlanId current, SwitchVlanId onReboot)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.SwitchVlanConfigHandler.UpdateStatus(configs, current, onReboot);
            });
        }

        protected override void ProcessAudioInterfaceStatus(DeviceId deviceId, AudioInterfaceStatus audioInterfaceStatus)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.AudioInterfaceStatusHandler.UpdateStatus(audioInterfaceStatus);
            });
        }

        protected override void ProcessClockingStatus(DeviceId deviceId, ClockingStatus clockingStatus)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.ClockingStatusHandler.UpdateStatus(clockingStatus);
            });
        }

        protected override void ProcessInterfaceStatsStatus(DeviceId deviceId, IfStatsStatus ifStatsStatus)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.InterfaceStatsHandler.UpdateStatus(ifStatsStatus);
            });
        }

        protected override void ProcessMasterStatus(DeviceId deviceId, MasterStatus masterStatus)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.MasterStatusHandler.UpdateStatus(masterStatus);
            });
        }

        protected override void ProcessRxChannelRxError(DeviceId deviceId, RxChannelRxErrorMessage rxChannelRxErrorMessage)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.RxChannelRxErrorHandler.UpdateStatus(rxChannelRxErrorMessage);
            });
        }

        /// <summary>
        /// This message has no payload, so the handler only records that a change occurred.
        /// </summary>
        protected override void ProcessRxFlowErrorChange(DeviceId deviceId)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.RxFlowErrorChangeHandler.UpdateStatus();
            });
        }

        protected override void ProcessTopologyChange(DeviceId deviceId)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.TopologyChangeHandler.UpdateStatus();
            });
        }

        protected override void ProcessUnicastClockingStatus(DeviceId deviceId, UnicastClockingStatus unicastClockingStatus)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.UnicastClockingStatusHandler.UpdateStatus(unicastClockingStatus);
            });
        }

        /// <summary>
        /// Decodes indices as a bitmask, eight indices per byte with the least significant bit
        /// first. Example: bytes {0x05, 0x80} give 0 and 2 from the first byte (bits 0 and 2) and
        /// 15 from the second (8 + bit 7), so the result is [0, 2, 15]. A null array yields an
        /// empty list. Decoding runs before the device lookup.
        /// </summary>
        protected override void ProcessRoutingDeviceComponentChange(DeviceId deviceId, DeviceComponentId routingDeviceComponentId, byte[] indices)
        {
            List<UInt32> subscriptions = new List<UInt32>();
            if (indices != null)
            {
                UInt32 index = 0;
                foreach (byte b in indices)
                {
                    // A zero byte has no set bits, so its inner loop is skipped.
                    if (b > 0)
                    {
                        for (byte i = 0; i < 8; ++i)
                        {
                            if ((b & (1 << i)) != 0)
                                subscriptions.Add(index + i);
                        }
                    }
                    // The offset advances for every byte, including zero bytes, so the positions
                    // of later bytes stay correct.
                    index += 8;
                }
            }

            AccessRoutingDevice(deviceId, (device) =>
            {
                // The decoded indices are queued on the device rather than applied immediately.
                device.AddComponentToUpdateBatch(routingDeviceComponentId, subscriptions.ToArray());
            });
        }

        protected override void ProcessDeviceRoutingReadyUpdate(DeviceId deviceId, RoutingReadyStatus routingReadyStatus)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.RoutingReadyHandler.UpdateStatus(routingReadyStatus);
            });
        }

        protected override void ProcessDeviceManufacturerVersionsUpdate(DeviceId deviceId, DeviceManufacturerVersionsStatus deviceManufacturerVersionsStatus)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.ManufacturerVersionsHandler.UpdateStatus(deviceManufacturerVersionsStatus);
            });
        }

        protected override void ProcessDeviceSampleRateUpdate(DeviceId deviceId, DeviceSampleRateStatus deviceSampleRateStatus)
        {
            AccessRoutingDevice(deviceId, (device) =>
            {
                device.SampleRateHandler.UpdateStatus(deviceSampleRateStatus);
            });
        }
    }
}
