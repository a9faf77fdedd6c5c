/*
 * Shared MEF part that keeps one RemoteDevice per device ID and one PathInvoker per ConMon Client,
 * and routes received instructions to the matching RemoteDevice. Devices are registered through
 * GetOrBuildRemoteDevice. The constructor subscribes to MessageHandler.ReceivedInstruction, and
 * each received Status, Broadcast or Monitoring instruction is looked up by its DeviceId and
 * passed to RemoteDevice.ProcessMonitoringInstruction. Both maps are guarded by locking on the
 * dictionaries themselves, and the pathInvokers lock is only taken inside the remoteDevices lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using WelveZo;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.Severity;

namespace PRIRORA.WelveZo
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class RemoteDeviceMessenger
    {
        private static readonly SeverityTraceSource TraceSource =
            SeverityTraceSource.Build<RemoteDeviceMessenger>(true);

        private readonly MessageHandler messageHandler;

        private readonly Dictionary<DeviceId, RemoteDevice> remoteDevices =
            new Dictionary<DeviceId, RemoteDevice>();

        /// <summary>
        /// Several devices on the same Client share one PathInvoker; entries are never removed
        /// here.
        /// </summary>
        private readonly Dictionary<Client, PathInvoker> pathInvokers =
            new Dictionary<Client, PathInvoker>();

        /// <summary>
        /// Receives the shared MessageHandler through MEF and subscribes at once, so instructions
        /// can arrive before any device is registered; those are logged as warnings and dropped.
        /// </summary>
        [ImportingConstructor]
        private RemoteDeviceMessenger([Import(RequiredCreationPolicy = CreationPolicy.Shared)] MessageHandler
            messageHandler)
        {
            this.messageHandler = messageHandler;
            messageHandler.ReceivedInstruction += OnReceivedInstruction;
        }

        /// <summary>
        /// Returns null when the device has no readable ID. An existing entry is returned as is and
        /// conMonClient then goes unused, so a device stays bound to the PathInvoker it was first
        /// built with.
        /// </summary>
        public RemoteDevice GetOrBuildRemoteDevice(Device browsingDevice, Client conMonClient)
        {
            var deviceId = browsingDevice.SafelyGetDeviceId();
            if (deviceId == null)
                return null;

            RemoteDevice remoteDevice;
            PathInvoker pathInvoker;
            lock (remoteDevices)
            {
                if (!remoteDevices.TryGetValue(deviceId, out remoteDevice))
                {
                    pathInvoker = GetOrCreatePathInvoker(conMonClient);
                    remoteDevice = remoteDevices[deviceId] = new RemoteDevice(browsingDevice, pathInvoker);
                }
            }

            return remoteDevice;
        }

        /// <summary>
        /// Finds the entry by Device equality rather than by ID; when nothing matches,
        /// FirstOrDefault yields a default pair whose key is null, and false is returned.
        /// </summary>
        public bool RemoveDevice(Device browsingDevice)
        {
            lock (remoteDevices)
            {
                var deviceId = remoteDevices.FirstOrDefault(kv =>
                    kv.Value.BrowsedDevice.Equals(browsingDevice)).Key;

                if (deviceId == null)
                    return false;

                remoteDevices.Remove(deviceId);
            }

            return true;
        }

        public RemoteDevice GetRemoteDevice(Device device)
        {
            var deviceId = device.SafelyGetDeviceId();
            if (deviceId == null)
                return null;

            RemoteDevice remoteDevice;
            lock (remoteDevices)
            {
                return remoteDevices.TryGetValue(deviceId, out remoteDevice) ? remoteDevice : null;
            }
        }

        private PathInvoker GetOrCreatePathInvoker(Client conMonClient)
        {
            PathInvoker pathInvoker;
            lock (pathInvokers)
            {
                if (!pathInvokers.TryGetValue(conMonClient, out pathInvoker))
                {
                    pathInvokers[conMonClient] = pathInvoker = new PathInvoker(messageHandler, conMonClient);
                }
            }

            return pathInvoker;
        }

        private void OnReceivedInstruction(object sender, InstructionEventArgs instructionEventArgs)
        {
            // Only inbound instructions are handled; those in the other direction are ignored.
            if (instructionEventArgs.Direction != ChannelDirection.Receive)
                return;

            ProcessInstruction(instructionEventArgs);
        }

        private void ProcessInstruction(InstructionEventArgs instructionEventArgs)
        {
            // Control, Metering and every other channel type fall through without effect.
            switch (instructionEventArgs.ChannelType)
            {
                case ChannelType.Status:
                case ChannelType.Broadcast:
                case ChannelType.Monitoring:
                    ForwardInstruction(instructionEventArgs.Instruction);
                    break;
                case ChannelType.Control:
                    break;
                case ChannelType.Metering:
                    break;
                // All others irrelevant.
            }
        }

        private void ForwardInstruction(Instruction instruction)
        {
            var deviceId = instruction.DeviceId;
            RemoteDevice remoteDevice;
            // Only the lookup runs under the lock; ProcessMonitoringInstruction runs outside it,
            // so component updates don't hold up threads that register or remove devices.
            lock (remoteDevices)
            {
                if (!remoteDevices.TryGetValue(deviceId, out remoteDevice))
                {
                    TraceSource.TraceEvent(TraceEventType.Warning, 0,
                        "No known device (ID {0}) to forward instruction to.", deviceId);
                    return;
                }
            }

            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                "Forwarding instruction to {0}", remoteDevice);
            remoteDevice.ProcessMonitoringInstruction(instruction);
        }
    }
}
