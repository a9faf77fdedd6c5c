using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace NetworkIO.Tests.UtilsLib
{
    /// <summary>
    /// The MEF start-up: the server bootstrap finds the exports in the assemblies beside the
    /// program (this test assembly among them) and constructs them, early ones first.
    /// </summary>
    [Collection("Console")]
    public class BootstrapCompositionTests
    {
        private static int sm_Order;

        [Export(typeof(IServerEarlyBootstrapComponent))]
        public sealed class RecordingEarlyComponent : ServerEarlyBootstrapComponent
        {
            public static int ConstructedAt;
            public RecordingEarlyComponent() { ConstructedAt = Interlocked.Increment(ref sm_Order); }
        }

        [Export(typeof(IServerBootstrapComponent))]
        public sealed class RecordingComponent : ServerBootstrapComponent
        {
            public static int ConstructedAt;
            public RecordingComponent() { ConstructedAt = Interlocked.Increment(ref sm_Order); }
        }

        [Fact]
        public void RunConstructsTheExportsFoundBesideTheProgram()
        {
            var trace = new TraceSource("BootstrapCompositionTests");
            // The programs initialise the core components before the bootstrap composes the
            // SolraLor commands that import them.
            NetworkIO.Tests.SolraLor.CoreComponentsTests.Start();

            BootstrapComposition.Run<IServerEarlyBootstrapComponent>(trace);
            Assert.True(RecordingEarlyComponent.ConstructedAt > 0);
            Assert.Equal(0, RecordingComponent.ConstructedAt);

            BootstrapComposition.Run<IServerBootstrapComponent>(trace);
            Assert.True(RecordingComponent.ConstructedAt > RecordingEarlyComponent.ConstructedAt);
        }
    }
}
