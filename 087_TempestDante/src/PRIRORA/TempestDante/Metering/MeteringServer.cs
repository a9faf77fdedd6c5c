/*
 * Runs a single metering service that links Dante metering messages to connected clients and their
 * meter slots. Start attaches a handler to the ConMon client's metering-message event and turns on
 * outbound metering messages. Each incoming message is then routed by its source device to that
 * device's clients, whose values SlotUpdater writes into their slots. Connecting and disconnecting
 * clients keeps the client registry, the slot allocator and the per-device metering subscription
 * in step: a device is subscribed when its first client joins and unsubscribed when its last one
 * leaves. A diagnostic FAKE command can feed random values to every client from a background
 * thread.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.MeterSlotsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.Metering
{
    /// <summary>
    /// Class used for metering data.
    /// </summary>
    public class MeteringServer : IServesMetering<MeteringClient>, IServesMetering, IDisposable
    {
        /// <summary>
        /// Lazy builds the one instance on first access, and the constructor is private, so
        /// Instance is the only way to get a server.
        /// </summary>
        private static readonly Lazy<MeteringServer> instance = new Lazy<MeteringServer>(() => new MeteringServer());

        public static MeteringServer Instance
        {
            get
            {
                return instance.Value;
            }
        }

        private MeteringServer()
        {
            slotUpdater = SlotUpdater.Instance;
            slotAllocator = new global::TempestDante.Metering.MeterSlotAllocator();
            // The first access to Instance therefore also adds the diagnostic command to the
            // shared interpreter.
            RegisterDiagnosticCommands();
        }

        private static string ResolveDeviceName(DeviceId deviceId)
        {
            return deviceId.ResolveIdToName();
        }

        private void EnableMeteringMessages()
        {
            // Start calls this only after HandleReceivedMeteringMessage has been attached to the
            // event.
            DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(new MonitoringMessageRequest(ChannelType.Metering, ChannelDirection.Outbound, true));
        }

        private void DisableMeteringMessages()
        {
            DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(new MonitoringMessageRequest(ChannelType.Metering, ChannelDirection.Outbound, false));
        }

        private void SubscribeDevice(string deviceName)
        {
            // Subscriptions are made by resolved device name, not by DeviceId. Callers skip this
            // call when the name resolves to null.
            DanteAPI.ConMonClient.DeviceChannelSubscriber.Subscribe(new SubscriptionRequest(ChannelType.Metering, deviceName));
        }

        private void UnsubscribeDevice(string deviceName)
        {
            DanteAPI.ConMonClient.DeviceChannelSubscriber.Unsubscribe(new SubscriptionRequest(ChannelType.Metering, deviceName));
        }

        /// <summary>
        /// Is the metering service currently started?
        /// </summary>
        public bool IsStarted
        {
            get
            {
                // Monitor locks are reentrant, so Start can read this property while it already
                // holds syncRoot.
                lock (syncRoot)
                {
                    return started;
                }
            }
        }

        /// <summary>
        /// Start metering service with clients
        /// </summary>
        public void Start()
        {
            Tracer.TraceEvent(TraceEventType.Information, 0, "MeteringServer.Start({0}).", DanteAPI.ConMonClient);
            // The check and the state change happen under one lock, so of two concurrent calls
            // only one starts the server and the other throws.
            lock (syncRoot)
            {
                if (IsStarted)
                {
                    throw new InvalidOperationException("MeteringServer has already been started.");
                }

                DanteAPI.ConMonClient.ReceivedMeteringMessage += HandleReceivedMeteringMessage;
                EnableMeteringMessages();
                started = true;
            }

            Tracer.TraceEvent(TraceEventType.Information, 0, "MeteringServer.Start: metering server has been started.");
        }

        /// <summary>
        /// Stop metering service. Does not drop clients.
        /// </summary>
        public void Stop()
        {
            Tracer.TraceEvent(TraceEventType.Information, 0, "MeteringServer.Stop.");
            lock (syncRoot)
            {
                // Stop makes no started check, so it can run again on a stopped server. It also
                // drops every registered client through DropAllClients, and each client is
                // notified.
                DanteAPI.ConMonClient.ReceivedMeteringMessage -= HandleReceivedMeteringMessage;
                DisableMeteringMessages();
                DropAllClients();
                started = false;
            }

            Tracer.TraceEvent(TraceEventType.Information, 0, "MeteringServer.Stop: metering server has been stopped.");
        }
        private void DistributeMeterValues(MeteringRxMessage message)
        {
            // A null result means the source device has no connected clients, and the message is
            // ignored.
            var clients = clientRegistry.GetClients(message.Head.SourceDeviceId);
            if (clients == null)
            {
                return;
            }

            // Tx and rx values are read from the message once, and the same arrays are passed for
            // every client of that device.
            var txMeterValues = message.GetTxMeterValues();
            var rxMeterValues = message.GetRxMeterValues();
            foreach (var client in clients)
            {
                slotUpdater.UpdateMeterSlots(client, txMeterValues, rxMeterValues);
            }
        }

        // This is the interface called to connect clients
        public bool ConnectClient(MeteringClient meteringClient)
        {
            // Returns false when the client is already registered or when no free slots remain for
            // its SlotRange.
            Tracer.TraceEvent(TraceEventType.Information, 0, "MeteringServer.ConnectClient({0})", meteringClient);

            bool firstClient;
            if (!clientRegistry.AddClient(meteringClient, out firstClient))
            {
                return false;
            }

            // If allocation fails, the registry entry is undone. When this was the device's only
            // client, that also removes the device entry.
            if (!slotAllocator.Allocate(meteringClient.SlotRange))
            {
                bool removeDevice;
                clientRegistry.RemoveClient(meteringClient, out removeDevice);
                return false;
            }
 
            // This flag tells the fake-value thread to reload its client snapshot.
            clientsChanged = true;
            
            // Only the first client of a device subscribes it, and later clients share that
            // subscription. If the name cannot be resolved, the client stays connected but the
            // device is not subscribed.
            if (firstClient)
            {
                var deviceName = ResolveDeviceName(meteringClient.DeviceId);
                if (deviceName != null)
                {
                    SubscribeDevice(deviceName);
                }
            }

            return true;
        }

        /// <summary>
        /// This is the interface called to disconnect clients
        /// </summary>
        public void DisconnectClient(MeteringClient client)
        {
            Tracer.TraceEvent(TraceEventType.Information, 0, "MeteringServer.DisconnectClient({0})", client);

            // Unknown clients are ignored. For a known client, its slots are released first, then
            // the device is unsubscribed if this was its last client, and the client is told it
            // was dropped.
            bool removeDevice;
            if (!clientRegistry.RemoveClient(client, out removeDevice))
            {
                return;
            }

            clientsChanged = true;
            slotAllocator.Release(client.SlotRange);
            
            if (removeDevice)
            {
                var deviceName = ResolveDeviceName(client.DeviceId);
                if (deviceName != null)
                {
                    UnsubscribeDevice(deviceName);
                }
            }

            client.HandleDroppedFromServer();
        }

        // This is the interface called to remove devices
        public void RemoveDevice(DeviceId deviceId)
        {
            Tracer.TraceEvent(TraceEventType.Information, 0, "MeteringServer.RemoveDevice({0})", deviceId);

            // Every client of the device is removed at once. A null result means the device had no
            // clients, and nothing else happens.
            var clients = clientRegistry.RemoveDevice(deviceId);
            if (clients == null)
            {
                return;
            }

            clientsChanged = true;
            var deviceName = ResolveDeviceName(deviceId);
            // If the name cannot be resolved, no unsubscription is made, but the removed clients
            // still release their slots and are notified.
            if (deviceName != null)
            {
                UnsubscribeDevice(deviceName);
            }

            foreach (var client in clients)
            {
                // Each client's slots are released before the client is notified.
                slotAllocator.Release(client.SlotRange);
                client.HandleDroppedFromServer();
            }
        }

        private void DropAllClients()
        {
            // Steps run in this order: all slots are released, the registry is emptied, each
            // device is unsubscribed, and every removed client is notified.
            Tracer.TraceEvent(TraceEventType.Information, 0, "MeteringServer.DropAllClients");

            slotAllocator.ReleaseAll();
            var array = clientRegistry.RemoveAllClients();
            clientsChanged = true;
            // Distinct keeps a device that has several clients from being unsubscribed more than
            // once.
            foreach (var deviceName in array.Select(c => c.DeviceId).Distinct().Select(ResolveDeviceName).WhereNotNull())
            {
                UnsubscribeDevice(deviceName);
            }

            foreach (var client in array)
            {
                client.HandleDroppedFromServer();
            }
        }

        private void HandleReceivedMeteringMessage(object sender, MeteringMessageEventArgs e)
        {
            var meterMessage = e.MeteringMessage;
            // A null MeteringMessage is skipped.
            if (meterMessage != null)
            {
                DistributeMeterValues(meterMessage);
            }
        }

        /// <summary>
        /// Clean up the metering service, dropping all subscriptions and disabling metering.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Disposing is a full Stop, so it also drops all clients and notifies them.
            Stop();
        }

        private void RegisterDiagnosticCommands()
        {
            // The FAKE command sits under a DanteMeteringServer command level.
            var commandLevel = new CmdLevel("DanteMeteringServer", "Dante Metering Server diagnostics");
            commandLevel.AddCmd(new Cmd("FAKE", "Generate fake meter values (toggle)", ToggleFakeMeterValues));
            Singleton<Interp>.Instance.AddCmd(commandLevel);
        }

        private void ToggleFakeMeterValues()
        {
            // The first call starts a background thread, and that thread sets generatingFakeValues
            // itself. A later call clears the flag, which ends the thread's loop after its current
            // pass.
            if (!generatingFakeValues)
            {
                var thread = new Thread(GenerateFakeMeterValues)
                {
                    Name = "Fake Dante Meter Values",
                    IsBackground = true
                };

                ThreadManager.Add(thread);
                thread.Start();
            }
            else
            {
                generatingFakeValues = false;
            }
        }

        private void GenerateFakeMeterValues()
        {
            ThreadManager.Add((string)null);
            generatingFakeValues = true;
            var random = new Random();
            MeteringClient[] array = null;

            // The loop runs about every 40 ms until generatingFakeValues is cleared.
            while (generatingFakeValues)
            {
                // Copying client collection on every iteration is expensive, so we only check if it is updated opportunistically.
                // It doesn't matter for testing purposes, as long as it always gets eventually updated.
                if (array == null || clientsChanged)
                {
                    // GetAllClients returns null when there are no clients. In that case array
                    // stays null and the registry is polled again on every pass.
                    array = clientRegistry.GetAllClients();
                }

                foreach (var client in array ?? new MeteringClient[0])
                {
                    var startingOffset = client.ChannelRanges.TxChannels.StartingOffset;
                    // When a channel range has no Count, the client's slot count is used instead.
                    var count = client.ChannelRanges.TxChannels.Count ?? client.SlotRange.Count;
                    var startingOffset2 = client.ChannelRanges.RxChannels.StartingOffset;
                    var count2 = client.ChannelRanges.RxChannels.Count ?? client.SlotRange.Count;
                    var footprint = startingOffset + count;
                    var footprint2 = startingOffset2 + count2;
                    // Each array is sized to offset plus count, so values land at their channel
                    // positions and entries below the offset keep their default. Example: tx
                    // offset 2 and count 3 with rx offset 0 and count 2 give a tx array of 5 with
                    // indexes 2 to 4 filled, and an rx array of 2.
                    var txMeterValues = new MeterValue[footprint];
                    var rxMeterValues = new MeterValue[footprint2];
                    // One loop covers both directions: the first count indexes go to tx and the
                    // rest go to rx. In the example, i = 0 to 2 fill tx 2 to 4, and i = 3 to 4
                    // fill rx 0 to 1.
                    for (var i = 0u; i < count + count2; i++)
                    {
                        var num = (float)random.NextDouble();
                        // NextDouble is in [0, 1), so the level falls in [-20, 0). For example,
                        // 0.25 gives -15.
                        var meterValue = new MeterValue(num * 20f - 20f, false);
                        if (i >= count)
                        {
                            rxMeterValues[startingOffset2 + (i - count)] = meterValue;
                        }
                        else
                        {
                            txMeterValues[startingOffset + i] = meterValue;
                        }
                    }

                    slotUpdater.UpdateMeterSlots(client, txMeterValues, rxMeterValues);
                }

                Thread.Sleep(40);
            }
        }

        private readonly SlotUpdater slotUpdater;

        private readonly global::TempestDante.Metering.MeterSlotAllocator slotAllocator;

        /// <summary>
        /// Read and written only under syncRoot.
        /// </summary>
        private bool started;

        /// <summary>
        /// Set whenever the set of clients changes. Only the fake-value loop reads it.
        /// </summary>
        private bool clientsChanged;

        /// <summary>
        /// Written by the command handler and by the generator thread, and read by the generator
        /// loop.
        /// </summary>
        private bool generatingFakeValues;

        /// <summary>
        /// Guards started only. The registry and the allocator each use their own lock.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Maps each DeviceId to an array of its connected clients.
        /// </summary>
        private readonly global::TempestDante.Metering.MeteringClientRegistry clientRegistry = new global::TempestDante.Metering.MeteringClientRegistry();

        private static readonly SeverityTraceSource Tracer = global::TempestDante.Metering.Logging.Log;
    }
}
