using System;
using System.Linq;
using System.Threading;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.Metering;
using Xunit;

/// <summary>
/// The Dante metering server on the process's ConMon client, connected to this machine's ConMon
/// server stand-in, as the IO device environment starts it; its console level is DanteMeteringServer.
/// </summary>
[Collection("Console")]
public class MeteringServerTests
{
    private sealed class Client : MeteringClient
    {
        public Client(DeviceId deviceId) : base(deviceId, new DanteChannelRanges(new RangeSpecifier(2, 0), new RangeSpecifier(2, 0))) { }
        public override SlotRange SlotRange { get; } = new SlotRange(4);
        public int Drops;
        protected override void HandleDroppedFromServer() => Drops++;
    }

    private sealed class Listener : IHandlesSignalOverload
    {
        public int Overloads;
        public int MeterSlotNumber { get; set; }
        public void HandleOverload() => Overloads++;
        public Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback { get; set; }
    }

    private static PRIRORA.DanteDotNet.ConMon.Client ConnectedClient()
    {
        var client = DanteAPI.ConMonClient;
        DanteAPI.DanteRuntime.Start();
        Assert.True(SpinWait.SpinUntil(() => client.State == DanteFacade.ConMon.ClientState.Connected, 10000));
        // The I/O device environment starts the server when the program starts it; these tests start it themselves.
        if (MeteringServer.Instance.IsStarted)
        {
            MeteringServer.Instance.Stop();
            Assert.True(SpinWait.SpinUntil(() => !ReceivesMetering(client), 10000));
        }
        return client;
    }

    private static bool ReceivesMetering(PRIRORA.DanteDotNet.ConMon.Client client) =>
        client.ChannelRegistrar.OutboundMonitoringChannels.Contains(ChannelType.Metering);

    private static double Slot(int slot) => PRIRORA.MeterSlotsLib.MeterSlots.GetRawMeterValue(new MeterEntry(MeterDomain.Dante, 0, slot));

    [Fact]
    public void StartingRegistersForMeteringMessagesAndStoppingDropsTheRegistrationAndTheClients()
    {
        var client = ConnectedClient();
        var server = MeteringServer.Instance;
        var meteringClient = new Client(client.InstanceId.DanteDeviceId);

        server.Start();
        Assert.True(server.IsStarted);
        Assert.Throws<InvalidOperationException>(() => server.Start());
        Assert.True(SpinWait.SpinUntil(() => ReceivesMetering(client), 10000));
        Assert.True(server.ConnectClient(meteringClient));
        Assert.False(server.ConnectClient(meteringClient));

        server.Stop();
        Assert.False(server.IsStarted);
        Assert.True(SpinWait.SpinUntil(() => !ReceivesMetering(client), 10000));
        // Dropped with the server: connecting it again is accepted.
        Assert.True(server.ConnectClient(meteringClient));
        server.DisconnectClient(meteringClient);
    }

    [Fact]
    public void MeterValuesOfAMeteringMessageReachTheClientsSlotsAndAClippedChannelsOverloadListener()
    {
        var client = ConnectedClient();
        var server = MeteringServer.Instance;
        var meteringClient = new Client(client.InstanceId.DanteDeviceId);
        server.Start();
        Assert.True(SpinWait.SpinUntil(() => ReceivesMetering(client), 10000));
        Assert.True(server.ConnectClient(meteringClient));
        var slots = meteringClient.SlotRange.Numbers.ToArray();
        var listener = new Listener { MeterSlotNumber = slots[0] };
        SignalOverloadListenerRegistry.Instance.RegisterHandler(listener);
        try
        {
            // Version 1, 2 transmit and 2 receive channels; peaks in dB below full scale, the first clipped.
            var body = new byte[] { 1, 0, 0, 2, 0, 2, 0, 12, 30, 6 };
            // Fenrovo's vendor id, as the stand-in API has it (all zero), marks a device's metering message.
            var message = new TxMessage(new VendorId(new byte[8]), new MessagePayload(body), "metering");
            client.RequestSendMonitoringMessage(new TxMessageRequest(message), ChannelType.Metering);

            var expected = new[] { 0.0, -12.0, -30.0, -6.0 };
            Assert.True(SpinWait.SpinUntil(() => listener.Overloads == 1 && slots.Select(Slot).SequenceEqual(expected), 10000));
            Assert.True(PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(new MeterEntry(MeterDomain.Dante, 0, slots[0])));
            Assert.False(PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(new MeterEntry(MeterDomain.Dante, 0, slots[1])));
        }
        finally
        {
            SignalOverloadListenerRegistry.Instance.DeregisterHandler(listener);
            server.Stop();
        }
    }

    [Fact]
    public void FakeTypedInTheDanteMeteringServerLevelFeedsValuesToTheClientsSlotsUntilTypedAgain()
    {
        var server = MeteringServer.Instance;
        var meteringClient = new Client(new DeviceId(0, 0x1d, 0xc1, 0xff, 0xfe, 1, 2, 3));
        Assert.True(server.ConnectClient(meteringClient));
        var slot = meteringClient.SlotRange.Numbers.Last();
        try
        {
            var before = Slot(slot);
            CmdInterpTests.Type("DanteMeteringServer\nFAKE\n..\n");
            // Fake levels lie between -20 and 0 dB.
            Assert.True(SpinWait.SpinUntil(() => !Slot(slot).Equals(before) && Slot(slot) >= -20 && Slot(slot) < 0, 10000));
        }
        finally
        {
            CmdInterpTests.Type("DanteMeteringServer\nFAKE\n..\n");
            server.DisconnectClient(meteringClient);
        }
    }

    [Fact]
    public void RemovingADeviceWhoseNameCannotBeResolvedDropsItsClientsAndFreesTheirSlots()
    {
        var server = MeteringServer.Instance;
        // No device on the network carries this id, so its name cannot be resolved.
        var meteringClient = new Client(new DeviceId(0, 0x1d, 0xc1, 0xff, 0xfe, 4, 5, 6));
        Assert.True(server.ConnectClient(meteringClient));
        Assert.DoesNotContain(0, meteringClient.SlotRange.Numbers);

        server.RemoveDevice(meteringClient.DeviceId);
        Assert.Equal(1, meteringClient.Drops);
        // A released range holds no slot: its numbers read 0.
        Assert.All(meteringClient.SlotRange.Numbers, number => Assert.Equal(0, number));
    }
}
