using System;
using PRIRORA.TempestDante.Metering;
using Xunit;

/// <summary>
/// The overload listeners of a meter slot, as the slot updater looks them up to tell each of an
/// overload on that slot.
/// </summary>
public class SignalOverloadListenerRegistryTests
{
    private sealed class Listener : IHandlesSignalOverload
    {
        public int MeterSlotNumber { get; set; }
        public void HandleOverload() { }
        public Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback { get; set; }
    }

    [Fact]
    public void ListenersAreListedPerSlotUntilDeregistered()
    {
        var registry = SignalOverloadListenerRegistry.Instance;
        var first = new Listener { MeterSlotNumber = 8101 };
        var second = new Listener { MeterSlotNumber = 8101 };

        registry.RegisterHandler(first);
        registry.RegisterHandler(second);
        Assert.Equal(new IHandlesSignalOverload[] { first, second }, registry.GetHandlers(8101));

        registry.DeregisterHandler(first);
        Assert.Equal(new IHandlesSignalOverload[] { second }, registry.GetHandlers(8101));
        registry.DeregisterHandler(second);
        Assert.Null(registry.GetHandlers(8101));
        Assert.Throws<ArgumentException>(() => registry.RegisterHandler(new Listener { MeterSlotNumber = -1 }));
    }

    [Fact]
    public void DeregisteringAListenerThatIsNotListedKeepsTheSlotsOtherListener()
    {
        var registry = SignalOverloadListenerRegistry.Instance;
        var listed = new Listener { MeterSlotNumber = 8102 };
        registry.RegisterHandler(listed);

        registry.DeregisterHandler(new Listener { MeterSlotNumber = 8102 });
        Assert.Equal(new IHandlesSignalOverload[] { listed }, registry.GetHandlers(8102));
        registry.DeregisterHandler(listed);
        Assert.Null(registry.GetHandlers(8102));
    }
}
