using System;
using System.Collections.Generic;
using System.Linq;
using NetworkIO.Tests.IODevice;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SolraLor;
using Xunit;

namespace NetworkIO.Tests.IODeviceClientControl
{
    /// <summary>
    /// The server publishes the indices allocated to a device type (050's range monitor) and the
    /// classification at each (050's device functions, as its Composer registers them once a
    /// process); 049's monitor follows both through the shared assigner and its
    /// container hands each device to the handler registered for its classification.
    /// </summary>
    [Collection("Console")]
    public class ClassificationDispatchTests
    {
        private const AssignerRegularity DeviceType = AssignerRegularity.PerNetworkIOCard;

        [DeviceClassification("Test Box")]
        private sealed class BoxHandler : ClassificationsHandler
        {
            public readonly List<int> Handled = new List<int>();
            public override bool HandleClassificationAtIndex(Classification classification, int index) { Handled.Add(index); return true; }
            public override void ClearDeviceAtIndex(int index) { }
        }

        private sealed class Monitor : IndexedDeviceClassificationsMonitor
        {
            public Monitor() : base(DeviceType, AssignerFunctionLocation.Here) { }
        }

        private sealed class Allocations : IReportsAllocatedIndices
        {
            public int[] AllocatedIndices { get; private set; } = new int[0];
            public event EventHandler AllocatedIndicesChanged;
            public void Allocate(params int[] indices) { AllocatedIndices = indices; AllocatedIndicesChanged?.Invoke(this, EventArgs.Empty); }
        }

        [Fact]
        public void ADeviceOfARegisteredClassificationIsHandedToItsHandler()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var handler = new BoxHandler();
            var allocations = new Allocations();
            new DeviceRangeIndicesMonitor(DeviceType, allocations);
            var components = NetworkIO.Tests.IODeviceGenericControl.ComposerTests.Factories.Value
                .Select(factory => factory.Build(DeviceType, 7)).ToArray();
            new Monitor();

            foreach (var component in components)
                component.DeviceDriver = DeviceCommandsTests.BuildIntegratedBox(6);
            allocations.Allocate(6);

            Assert.Equal(new[] { 6 }, handler.Handled);
        }
    }
}
