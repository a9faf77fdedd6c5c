using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;
using Classification = PRIRORA.NetworkTypes.IODevice.Classification;

namespace NetworkIO.Tests.SolraLor
{
    /// <summary>
    /// The SOLRALOR command level as the program builds it: the core components are initialised,
    /// then the server bootstrap components of 051 are composed by MEF (CommandsBootstrapper adds
    /// every exported Command to the level of CmdLevelProvider), and typed input runs through the
    /// interpreter.
    /// </summary>
    [Collection("Console")]
    public class SolraLorCommandsTests
    {
        private static readonly object sm_Lock = new object();
        private static bool sm_Composed;

        internal static NetManager Start()
        {
            lock (sm_Lock)
            {
                var net = CoreComponentsTests.Start();
                if (!sm_Composed)
                {
                    // A container of its own over the 051 assembly: the process-wide one of
                    // BootstrapComposition is left to BootstrapCompositionTests.
                    // CoreComponentsImporter and LogicalDevicesRegistry export the core services.
                    var container = new CompositionContainer(new AssemblyCatalog(typeof(CmdLevelProvider).Assembly));
                    container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());
                    sm_Composed = true;
                }
                return net;
            }
        }

        private static string Type(string input)
        {
            return CmdInterpTests.Type(input);
        }

        private static Host RegisterHost(NetManager net, string name)
        {
            var host = new Host(name, new DeviceID(name), new Classification("SB 32.24", false));
            Assert.True(net.Domains.RegisterDomain(host));
            return host;
        }

        [Fact]
        public void DomainShowsRenamesAndRemoveDomainRemoves()
        {
            var net = Start();
            var host = RegisterHost(net, "CmdBoxA");

            string output = Type("SOLRALOR Domain CmdBoxA\nSOLRALOR Domain CmdBoxA -n LOCALHOST\nSOLRALOR Domain CmdBoxA -n CmdBoxB\nSOLRALOR Domain NoSuchBox\n"
                + "SOLRALOR RemoveDomain " + host.Address + "\nSOLRALOR Domain CmdBoxB\n");

            Assert.Contains("CmdBoxA", output);
            // The reserved name is refused by the Name setter, and that is reported.
            Assert.Contains("Failed to set domain", output);
            Assert.Contains("name to CmdBoxB", output);
            Assert.Contains("Unable to resolve 'NoSuchBox'.", output);
            Assert.Contains("was de-registered", output);
            Assert.Contains("Unable to resolve 'CmdBoxB'.", output);
            Assert.Null(net.Domains.GetDomain(host.Address));
        }

        [Fact]
        public void GroupParameterAffinityAndRedirectionPrint()
        {
            var net = Start();
            RegisterHost(net, "GroupBox");

            RegisterHost(net, "GroupBoxB");

            string output = Type("SOLRALOR GROUP Stage 2 GroupBox\nSOLRALOR GROUP Stage 0 GroupBoxB\nSOLRALOR GROUP\nSOLRALOR Parameter 12345\nSOLRALOR PAIRaffinity\nSOLRALOR REDirection\n");

            Assert.Contains("Assigned host to group 'Stage' index: 2", output);
            // Index 0 asks for the lowest free one, which is the one printed.
            Assert.Contains("Assigned host to group 'Stage' index: 1", output);
            Assert.Contains(">Stage\n", output.Replace("\r", ""));
            Assert.Contains("No parameter associated with UID 12345.", output);
            Assert.Contains("Usage: PAIRaffinity <address>", output);
            Assert.Contains("Printing all registered pairs", output);
        }

        [Fact]
        public void ConnectionsLevelListsRegisteredConnections()
        {
            var net = Start();
            var a = RegisterHost(net, "ConnBoxA");
            var b = RegisterHost(net, "ConnBoxB");
            var id = new ConnectionID(new Terminal(a.Address.HostID, 1), new Terminal(b.Address.HostID, 1), SignalFlows.Tx);
            Assert.Empty(net.Connections.Register(new Connection(id, new PRIRORA.SolraLor.Connections.Classification("Dante"), Signals.Audio)));

            string output = Type("SOLRALOR CONNections STATic ConnBoxA\nSOLRALOR CONNections CONNection ConnBoxB\nSOLRALOR CONNections DYN\n"
                + "SOLRALOR CONNections DYN nosuch\nSOLRALOR CONNections CONNection nosuch\n");

            Assert.Contains("Dante  ConnBoxA[1]  ConnBoxB[1]", output);
            Assert.Contains(id.ToDecoratedString(DecoratedStringFlags.None), output);
            Assert.Contains("Failed to resolve host nosuch.", output);
            Assert.Contains("Could not resolve Host 'nosuch'", output);
            // An unresolved B is ignored: A's connections are listed.
            Assert.Contains(id.ToDecoratedString(DecoratedStringFlags.None), Type("SOLRALOR CONNections CONNection ConnBoxA nosuch\n"));
        }
    }
}
