using System.ComponentModel.Composition.Hosting;
using DanteFacade;
using PRIRORA.TempestDante;
using Xunit;

namespace NetworkIO.Tests.TempestDante
{
    public class AllocationReporterTests
    {
        [Fact]
        public void TheComposedReporterPassesOnTheSharedAllocatorsCommittedIndices()
        {
            var container = new CompositionContainer(new AssemblyCatalog(typeof(AllocationReporter).Assembly));
            var reporter = container.GetExportedValue<AllocationReporter>();
            var changes = 0;
            reporter.AllocatedIndicesChanged += (sender, e) => changes++;
            var deviceId = new DeviceId(0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10, 0x11);

            var index = BrowsedDeviceIndexAllocator.Instance.AllocateIndexToDevice(deviceId);
            BrowsedDeviceIndexAllocator.Instance.CommitAllocation(deviceId);
            try
            {
                Assert.Equal(1, changes);
                Assert.Contains(index, reporter.AllocatedIndices);
            }
            finally
            {
                BrowsedDeviceIndexAllocator.Instance.DeallocateIndexFromDevice(deviceId);
            }
        }
    }
}
