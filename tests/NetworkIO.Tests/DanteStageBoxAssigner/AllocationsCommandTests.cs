using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Text.RegularExpressions;
using DanteFacade;
using NetworkIO.Tests.DanteDotNet;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.DanteStageBoxAssigner
{
    /// <summary>
    /// 018's ALLOCations command: an ICommand export that 008's DANTE level adds to itself, reading the
    /// indices the shared allocator has given to devices through 082's shared AllocationReporter.
    /// </summary>
    [Collection("Console")]
    public class AllocationsCommandTests
    {
        [Fact]
        public void AllocationsUnderDanteListsTheAllocatedIndices()
        {
            // The DANTE level as the program composes it (008's DiagnosticsComponent), then 018's
            // export added to it as that component adds each imported command.
            DanteDiagnosticsTests.Type("");
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(System.Reflection.Assembly.Load("DanteStageBox.Assigner")),
                new TypeCatalog(typeof(AllocationReporter), typeof(BrowsedDeviceIndexAllocator))));
            container.GetExportedValues<ICommand>().Single().AddToLevel(Singleton<Interp>.Instance.FindOrAddLevel("DANTE"));

            var deviceId = new DeviceId(0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x18, 0x18);
            int index = BrowsedDeviceIndexAllocator.Instance.AllocateIndexToDevice(deviceId);
            BrowsedDeviceIndexAllocator.Instance.CommitAllocation(deviceId);
            try
            {
                string output = CmdInterpTests.Type("DANTE\nALLOCations\n..\n");

                var listed = Regex.Match(output, @"Allocated indices \(total (\d+)\):\r?\n((?:\d+\r?\n)*)");
                Assert.True(listed.Success, output);
                var indices = listed.Groups[2].Value.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(int.Parse(listed.Groups[1].Value), indices.Length);
                Assert.Contains(index.ToString(), indices);
            }
            finally
            {
                BrowsedDeviceIndexAllocator.Instance.DeallocateIndexFromDevice(deviceId);
            }
        }
    }
}
