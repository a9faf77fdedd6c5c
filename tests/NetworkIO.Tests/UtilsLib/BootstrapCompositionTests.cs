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

        private static readonly TraceSource Trace = new TraceSource("BootstrapCompositionTests");

        /// <summary>
        /// The program's early composition, once per process as in the program: its components
        /// register functions (035's RefreshDanteDevices) on the assigner made before.
        /// </summary>
        internal static readonly System.Lazy<bool> EarlyRun = new System.Lazy<bool>(() =>
        {
            // The programs initialise the core components before the bootstrap composes the
            // SolraLor commands that import them.
            NetworkIO.Tests.SolraLor.CoreComponentsTests.Start();
            Assert.NotNull(AssignerTests.TheAssigner);
            BootstrapComposition.Run<IServerEarlyBootstrapComponent>(Trace);
            return true;
        });

        [Fact]
        public void RunConstructsTheExportsFoundBesideTheProgram()
        {
            var trace = Trace;
            Assert.True(EarlyRun.Value);
            Assert.True(RecordingEarlyComponent.ConstructedAt > 0);
            Assert.Equal(0, RecordingComponent.ConstructedAt);

            BootstrapComposition.Run<IServerBootstrapComponent>(trace);
            Assert.True(RecordingComponent.ConstructedAt > RecordingEarlyComponent.ConstructedAt);
        }
    }
}
