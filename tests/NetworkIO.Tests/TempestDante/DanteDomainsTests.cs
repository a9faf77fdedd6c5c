using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.Construction;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.TempestDante
{
    /// <summary>
    /// The DanteDomains level and settings as the programs start them: CoreComponentsInitialiser.Init
    /// with the program's NICs specification provider, then the DanteDomains.* functions reached
    /// through the assigner and the console.
    /// </summary>
    [Collection("Console")]
    public class DanteDomainsTests
    {
        /// <summary>A program's provider that asks for no NIC configuration, as the programs' own do when not ready.</summary>
        private sealed class NoNicsProvider : IProvidesNicsSpecification
        {
            public NicsSpecification GetSpecification(out bool isReady) { isReady = false; return null; }
            public event EventHandler SpecificationBecameReady { add { } remove { } }
            public IEnumerable<ConfigurationMode> ConfigurationModesInPriorityOrder { get { yield return ConfigurationMode.None; } }
        }

        /// <summary>
        /// The program hands in PcCryptography, whose per-user scope needs the program's product
        /// family; a test process has none, so every scope uses 079's AES here.
        /// </summary>
        private sealed class AesOnly : PRIRORA.TalbeVik.Cryptography.IProvidesCryptography
        {
            public string Encrypt(string input, string password = null, PRIRORA.TalbeVik.Cryptography.ProtectionScope scope = default) =>
                PRIRORA.TalbeVik.Cryptography.AesCryptography.Encrypt(input, password);
            public string Decrypt(string input, string password = null, PRIRORA.TalbeVik.Cryptography.ProtectionScope scope = default) =>
                PRIRORA.TalbeVik.Cryptography.AesCryptography.Decrypt(input, password);
        }

        private static readonly Lazy<bool> Started = new Lazy<bool>(() =>
        {
            if (!SystemFilePaths.ProductFileStructureKnown)
            {
                SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
            }
            if (PRIRORA.TalbeVik.Cryptography.Cryptography.CryptographyProvider == null)
            {
                PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(new AesOnly());
            }
            var unused = AssignerTests.TheAssigner;
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(() => new NoNicsProvider()));
            return true;
        });

        private static EventAssignerControl Assign(string function, int regular, Action<string> shown = null)
        {
            var unused = Started.Value;
            var control = new EventAssignerControl(function + "Control", AssignerRegularity.PerAutomatic, regular, 0);
            control.DisplayChanged += (sender, e) => shown?.Invoke((e as TextValueEventArgs)?.TxtValue);
            AssignerTests.TheAssigner.AssignByName(control, function, AssignerRegularity.PerAssigner, 0, 0, AssignerFunctionLocation.Here);
            return control;
        }

        [Fact]
        public void DomainHandlerStateIsShownAndTheLevelIsRegistered()
        {
            string shown = null;
            Assign("DanteDomains.DomainHandlerStateDescription", 82, text => shown = text);

            string output = CmdInterpTests.Type("DanteDomains PrintRequestedDomain\n");

            Assert.Equal("Disconnected", shown);
            Assert.Contains("Requested domain:", output);
        }

        [Fact]
        public void DdmAddressSetThroughTheAssignerReachesTheDomainsClient()
        {
            var control = Assign("DanteDomains.DdmNameOrIpAddress", 83);

            control.Send(new TextValueEventArgs("127.0.0.1"));
            string output = CmdInterpTests.Type("DanteDomains PrintDdmNameOrIpAddress\nDanteDomains BeginStateMachine Nonesuch\n");

            Assert.Contains("DDM Name or IP Address: 127.0.0.1", output);
            Assert.Contains("Unhandled begin reason.", output);
        }

        [Fact]
        public void ReconnectionToADdmThatDoesNotAnswerEndsDisconnected()
        {
            // The program's Dante environment starts the runtime; this test of the domains below it starts it.
            PRIRORA.DanteDotNet.DanteAPI.DanteRuntime.Start();
            var shown = new List<string>();
            Assign("DanteDomains.DomainHandlerStateDescription", 84, text => { lock (shown) shown.Add(text); });
            // Nothing answers on this machine at the DDM session port the state machine uses.
            var listener = new TcpListener(IPAddress.Loopback, 8443);
            listener.Start();
            listener.Stop();
            Func<bool> failed = () => { lock (shown) return shown.Contains("Connecting") && shown.Last() == "Disconnected"; };

            // With no DDM address the credentials' passes stop before connecting; the address's pass connects once.
            var ddm = Assign("DanteDomains.DdmNameOrIpAddress", 85);
            ddm.Send(new TextValueEventArgs(string.Empty));
            CmdInterpTests.Type("DanteDomains SetDdmUserCredentials operator secret\n");
            ddm.Send(new TextValueEventArgs("127.0.0.1"));
            Assert.True(SpinWait.SpinUntil(failed, 30000));
            lock (shown) shown.Clear();
            Assign("DanteDomains.AttemptReconnection", 86).Send(SwitchValueEventArgs.Press);

            Assert.True(SpinWait.SpinUntil(failed, 30000));
        }
    }
}
