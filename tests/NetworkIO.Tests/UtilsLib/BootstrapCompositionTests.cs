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

        /// <summary>
        /// 084's parameter factories and lookups, constructed as the program's server bootstrap
        /// constructs them (once per process: a second registration is refused).
        /// </summary>
        internal static readonly System.Lazy<bool> ParameterFactories = new System.Lazy<bool>(() =>
        {
            new PRIRORA.TempestDante.IODevice.ParameterFactoryBuilder();
            new PRIRORA.TempestDante.IODevice.ParameterFactoryLookupBuilder();
            return true;
        });

        /// <summary>The program whose whole server bootstrap runs.</summary>
        public sealed class Program : System.MarshalByRefObject
        {
            public int[] RunServerBootstrap()
            {
                Assert.True(EarlyRun.Value);
                Assert.Equal(0, RecordingComponent.ConstructedAt);
                BootstrapComposition.Run<IServerBootstrapComponent>(Trace);
                return new[] { RecordingEarlyComponent.ConstructedAt, RecordingComponent.ConstructedAt };
            }
        }

        [Fact]
        public void RunConstructsTheExportsFoundBesideTheProgram()
        {
            // The whole server composition registers what the tests of this process register part
            // by part, so it runs in a program of its own (an application domain, left to run
            // with its threads until the process ends).
            var domain = System.AppDomain.CreateDomain("Program", null, System.AppDomain.CurrentDomain.SetupInformation);
            var program = (Program)domain.CreateInstanceAndUnwrap(typeof(Program).Assembly.FullName, typeof(Program).FullName);
            int[] order = program.RunServerBootstrap();
            Assert.True(order[0] > 0);
            Assert.True(order[1] > order[0]);
        }
    }
}
