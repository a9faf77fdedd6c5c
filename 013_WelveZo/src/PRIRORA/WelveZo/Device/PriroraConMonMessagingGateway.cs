/*
 * Bridges ConMon messaging to the device registry. It builds IxsaRio devices and their
 * controllers, registers each device when it is built and unregisters it when it is destroyed.
 * Received instructions are forwarded to every registered device with the instruction's device id.
 * Each registered device's state IsValidChanged is relayed as DeviceValidationStateChanged, after
 * mapping the state back to its device by reference. The constructor subscribes to the instruction
 * handler, so forwarding starts as soon as the gateway exists.
 */
namespace PRIRORA.WelveZo.Device
{
    using Client = PRIRORA.DanteDotNet.ConMon.Client;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using DanteDotNet.Browsing;
    using DanteDotNet.ConMon;
    using DanteFacade;
    using DanteFacade.ConMon;
    using WelveZo.Implementation;
    using WelveZo.Implementation.Messaging;
    using UtilsLib;

    public sealed class PriroraConMonMessagingGateway : ConMonMessagingGateway<DevicesController>
    {
        /// <summary>
        /// Backing delegate for DeviceValidationStateChanged; it is written only through the
        /// compare-and-swap loops in the event accessors.
        /// </summary>
        private EventHandler<IxsaRioEventArgs> deviceValidationStateChanged;

        /// <summary>
        /// Subscribes to the shared message handler so that received instructions reach the
        /// forwarding overloads below.
        /// </summary>
        public PriroraConMonMessagingGateway()
        {
            // forward monitoring instructions to known devices' container
            MessageHandler.Instance.ReceivedInstruction += this.ForwardMonitoringInstruction;
        }

        public IxsaRio GetDevice(DanteFacade.Browsing.Device browsingDevice)
        {
            // Returns null when the browsing device yields no id, before the registry is
            // consulted.
            var deviceId = browsingDevice.SafelyGetDeviceId();
            if (deviceId == null)
            {
                return null;
            }

            // The null-conditional operators cover a registry that returns null for an unknown id.
            // Only IxsaRio entries are kept, and the first one is returned when several share the
            // id.
            var devices = DeviceRegistry.Instance.GetDevices(deviceId)?.OfType<IxsaRio>();
            return devices?.FirstOrDefault();
        }

        /// <summary>
        /// Selects the known device whose state is the supplied object.
        /// </summary>
        /// <param name="state">The device state. This cannot be null.</param>
        /// <returns>The first device with the given state, or null if there is none.</returns>
        private IxsaRio SelectDevice(global::WelveZo.Device.ParameterStateManager state)
        {
            PriroraAssert.Assert(state != null);
            // Matches by reference rather than by equality, so only the device that owns this
            // exact state object is found.
            return DeviceRegistry.Instance.AllDevices.OfType<IxsaRio>().FirstOrDefault(x => ReferenceEquals(x.State, state));
        }

        protected override DevicesController BuildDeviceController(Client conMonClient)
        {
            PriroraAssert.Assert(conMonClient != null);
            return new DevicesController(conMonClient);
        }

        protected override ConMonDevice BuildConMonDevice(
            DeviceConstructionArguments constructionArguments, DevicesController deviceController)
        {
            PriroraAssert.Assert(deviceController != null);
            // The 'as' cast yields null when the arguments are of another type, and that null is
            // passed on to the IxsaRio constructor.
            return new IxsaRio(constructionArguments as PriroraDeviceConstructionArguments, deviceController);
        }

        protected override void HandleDeviceBuilt(ConMonDevice conMonDevice)
        {
            PriroraAssert.Assert(conMonDevice is IxsaRio);
            // Registration and subscription here are mirrored in HandleDeviceDestroyed. Keeping
            // them paired stops a destroyed device from raising validation events.
            DeviceRegistry.Instance.Register((IxsaRio)conMonDevice);
            ((IxsaRio)conMonDevice).State.IsValidChanged += this.OnIsValidChanged;
        }

        protected override void HandleDeviceDestroyed(ConMonDevice conMonDevice)
        {
            PriroraAssert.Assert(conMonDevice is IxsaRio);
            DeviceRegistry.Instance.Unregister((IxsaRio)conMonDevice);
            ((IxsaRio)conMonDevice).State.IsValidChanged -= this.OnIsValidChanged;
        }

        private void OnIsValidChanged(object sender, EventArgs e)
        {
            // The sender must be a device state, because any other type makes the cast throw. A
            // state whose device is no longer registered yields null, and no event is raised.
            IxsaRio device = this.SelectDevice((global::WelveZo.Device.ParameterStateManager)sender);
            if (device != null)
            {
                this.OnDeviceValidationStateChanged(new IxsaRioEventArgs(device));
            }
        }

        private void ForwardMonitoringInstruction(object sender, InstructionEventArgs e)
        {
            // Only received (Rx) instructions are forwarded; all others are ignored.
            if (e.Direction == ChannelDirection.Rx)
            {
                this.ForwardMonitoringInstruction(e);
            }
        }

        private void ForwardMonitoringInstruction(InstructionEventArgs args)
        {
            PriroraAssert.Assert(args != null);

            // Status instructions are dropped, while Control, VendorBroadcast and Monitoring are
            // forwarded. Any other channel type falls out of the switch and is ignored.
            switch (args.ChannelType)
            {
                case ChannelType.Status:
                    // nothing to do
                    break;
                case ChannelType.Control:
                case ChannelType.VendorBroadcast:
                case ChannelType.Monitoring:
                    this.ForwardMonitoringInstruction(args.Instruction);
                    return;
            }
        }

        private void ForwardMonitoringInstruction(Implementation.Instruction instruction)
        {
            PriroraAssert.Assert(instruction != null);

            DeviceId deviceId = instruction.DeviceId;
            IxsaRio[] devices;
            lock (this.m_lock)
            {
                // The lookup is copied into an array under the lock, so the forwarding loop below
                // runs without holding it.
                devices = DeviceRegistry.Instance.GetDevices(deviceId)?.OfType<IxsaRio>().ToArray();
                if (devices == null || !devices.Any())
                {
                    this.TraceEvent(
                        TraceEventType.Warning,
                        $"PriroraConMonMessagingGateway.ForwardMonitoringInstruction({deviceId}): no known device to forward instruction to.");
                    return; // short-circuit when there are no known devices with this device id
                }
            }

            foreach (var device in devices)
            {
                this.TraceEvent(
                    TraceEventType.Verbose,
                    $"PriroraConMonMessagingGateway.ForwardMonitoringInstruction({deviceId}): forwarding instruction to {device}.");
                // HandleInstruction runs outside the lock, once for each device that shares the
                // id.
                device.HandleInstruction(instruction);
            }
        }

        public event EventHandler<IxsaRioEventArgs> DeviceValidationStateChanged
        {
            add
            {
                // Lock-free add: combine the handler with a snapshot, then publish the result only
                // if the field still holds that snapshot; otherwise retry with the value another
                // thread stored. For example, if two subscribers race, one CompareExchange fails
                // and returns the other's result, and the loop combines onto it, so neither
                // handler is lost.
                EventHandler<IxsaRioEventArgs> deviceValidationStateChanged = this.deviceValidationStateChanged;
                EventHandler<IxsaRioEventArgs> comparand;
                do
                {
                    comparand = deviceValidationStateChanged;
                    EventHandler<IxsaRioEventArgs> value2 = 
                        (EventHandler<IxsaRioEventArgs>)Delegate.Combine(comparand, value);
                    deviceValidationStateChanged = 
                        Interlocked.CompareExchange(ref this.deviceValidationStateChanged, value2, comparand);
                }
                while (deviceValidationStateChanged != comparand);
            }
            remove
            {
                // Uses the same compare-and-swap retry as add, but with Delegate.Remove; removing
                // a handler that is not subscribed leaves the list unchanged.
                EventHandler<IxsaRioEventArgs> deviceValidationStateChanged = this.deviceValidationStateChanged;
                EventHandler<IxsaRioEventArgs> comparand;
                do
                {
                    comparand = deviceValidationStateChanged;
                    EventHandler<IxsaRioEventArgs> value2 =
                        (EventHandler<IxsaRioEventArgs>)Delegate.Remove(comparand, value);
                    deviceValidationStateChanged =
                        Interlocked.CompareExchange(ref this.deviceValidationStateChanged, value2, comparand);
                }
                while (deviceValidationStateChanged != comparand);
            }
        }

        private void OnDeviceValidationStateChanged(IxsaRioEventArgs args)
        {
            // Copying the field to a local means a concurrent remove between the null check and
            // the call cannot make the call hit null.
            var eventHandler = this.deviceValidationStateChanged;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }
    }
}
