using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace NetworkIO.Tests.DanteDotNet
{
    /// <summary>
    /// The DANTE console level as the program builds it: 008's server bootstrap components are
    /// composed by MEF and typed input runs through the interpreter.
    /// </summary>
    [Collection("Console")]
    public class DanteDiagnosticsTests
    {
        /// <summary>
        /// A container of its own over the 008 assembly, as BootstrapComposition would compose it;
        /// composed once, since each composition adds its DANTE level to the shared interpreter.
        /// </summary>
        private static readonly Lazy<CompositionContainer> Composed = new Lazy<CompositionContainer>(() =>
        {
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(PRIRORA.DanteDotNet.Diagnostics.ICommand).Assembly),
                new AssemblyCatalog(typeof(PRIRORA.WelveZo.Diagnostics.Command).Assembly),
                new AssemblyCatalog(System.Reflection.Assembly.Load("WelveZo.Device.Diagnostics")),
                new AssemblyCatalog(typeof(PRIRORA.WelveZo.Device.IxsaRio).Assembly),
                new AssemblyCatalog(System.Reflection.Assembly.Load("TempestDante.Diagnostics"))));
            container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());
            return container;
        });

        internal static string Type(string input)
        {
            var unused = Composed.Value;
            var output = new StringWriter();
            var consoleOut = Console.Out;
            var consoleIn = Console.In;
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));
            try
            {
                Singleton<Interp>.Instance.SetWriter(output);
                Singleton<Interp>.Instance.CmdInterpLoop(null, "-B");
            }
            finally
            {
                Console.SetOut(consoleOut);
                Console.SetIn(consoleIn);
            }
            return output.ToString();
        }

        [Fact]
        public void TheDanteLevelIsComposedByMefAndEntered()
        {
            var output = Type("DANTE\n..\n");

            // The prompt of the entered level; an unknown level would be refused instead.
            Assert.Contains(">DANTE>", output);
            Assert.DoesNotContain("Unknown command", output);
        }

        [Fact]
        public void BrowsingDevicesReportsAnEmptyNetwork()
        {
            // Device.GetAllValidDevices reads the registered browsers, started or stopped.
            var output = Type("DANTE\nBrowsing\nDevices\n..\n..\n");

            Assert.Contains("No devices.", output);
        }

        [Fact]
        public void DomainsStateShowsTheDomainHandlersState()
        {
            var output = Type("DANTE\nDomains\nState\n..\n..\n");

            Assert.Contains("State is: Disconnected", output);
        }

        [Fact]
        public void RoutingPingOfADeviceNotOpenSaysThereIsNoConnection()
        {
            var output = Type("DANTE\nRouting\nPING stagebox-1\n..\n..\n");

            Assert.Contains("No existing connection to any device with name \"stagebox-1\".", output);
        }

        [Fact]
        public void RoutingOpenLocalOpensThisMachinesDevice()
        {
            var output = Type("DANTE\nRouting\nOPENLocal\n..\n..\n");

            Assert.Contains("Successfully opened connection to local device.", output);
        }

        [Fact]
        public void KeepAliveSaysThereIsNoKeepaliveServerWithoutAClientProvider()
        {
            // Only a registered ConMon client provider (the IO device environment) hands over a
            // client with a keep-alive server; the diagnostics alone have none.
            var output = Type("DANTE\nKeepAlive\n..\n");

            Assert.Contains("KeepaliveServer is not available in current environment.", output);
        }

        [Fact]
        public void ConmonGlobalSubscribeIsListedByPrintGlobalAndGoneAfterGlobalUnsubscribe()
        {
            // The program runs the shared runtime (its Dante environment starts it); the local ConMon
            // server connects the client and answers its requests as the runtime processes events.
            PRIRORA.DanteDotNet.DanteAPI.DanteRuntime.Start();
            const string subscriptions = "DANTE\nConmon\nSUBscriptions\n";

            Type(subscriptions + "GSUBscribe Metering\n..\n..\n..\n");
            Assert.True(SpinWait.SpinUntil(() => Type(subscriptions + "PrintGlobal\n..\n..\n..\n").Contains("Channel Metering, Subscribed True"), 10000));

            Type(subscriptions + "GUNSUBscribe Metering\n..\n..\n..\n");
            Assert.True(SpinWait.SpinUntil(() => !Type(subscriptions + "PrintGlobal\n..\n..\n..\n").Contains("Channel Metering"), 10000));
        }

        [Fact]
        public void ConmonSubscribeOfADeviceNotOnTheNetworkIsRefusedAndNothingIsListed()
        {
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            PRIRORA.DanteDotNet.Diagnostics.ConMon.Command.Trace.Listeners.Add(listener);
            try
            {
                var output = Type("DANTE\nConmon\nSUBscriptions\nSUBscribe stagebox-1 Status\nPrintDevice\n..\n..\n..\n");

                // The stand-in network has no devices, so the name is not resolved and no request is sent.
                listener.Flush();
                Assert.Contains("Unknown device.", trace.ToString());
                Assert.Contains("No client subscriptions.", output);
            }
            finally
            {
                PRIRORA.DanteDotNet.Diagnostics.ConMon.Command.Trace.Listeners.Remove(listener);
            }
        }
    }
}
