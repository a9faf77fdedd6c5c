using System;
using System.Threading;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using Xunit;

namespace NetworkIO.Tests.TempestDanteIODevice
{
    /// <summary>
    /// A device's local ownership state: with no configured ownership name the local host owns by
    /// the machine name and its ConMon client's instance id; an owner equal to it reads OwnedByMe,
    /// any other OwnedBySomeoneElse, none NotOwnable.
    /// </summary>
    [Collection("Console")]
    public class LocalOwnershipStateTests
    {
        /// <summary>Hands the process's ConMon client on, as the IO device environment does (that environment is not built).</summary>
        private sealed class ProcessConMonClient : IProvidesConMonClient
        {
            public Client Client => DanteAPI.ConMonClient;
            public event EventHandler ClientAvailable { add { } remove { } }
            public bool ClientIsAvailable => Client.State == DanteFacade.ConMon.ClientState.Connected;
        }

        private sealed class Host : IHostsDeviceParameters
        {
            public SeverityTraceSource Trace { get; } = new SeverityTraceSource("Tests.OwnershipHost");
            public Families Family => default(Families);
            public bool CanBeWrittenTo => true;
        }

        internal static readonly Lazy<bool> Registered = new Lazy<bool>(() =>
        {
            DanteAPI.DanteRuntime.Start();
            Assert.True(SpinWait.SpinUntil(() => DanteAPI.ConMonClient.State == DanteFacade.ConMon.ClientState.Connected, 10000));
            ConMonClientProvider.Instance.RegisterProvider(new ProcessConMonClient());
            return true;
        });

        [Fact]
        public void TheLocalHostOwnsByMachineNameAndOnlyItsOwnerReadsOwnedByMe()
        {
            Assert.True(Registered.Value);
            var parameter = new LocalOwnershipStateDeviceParameter(new ParameterContext { Host = new Host(), Name = "IAmOwner" });

            Owner local = LocalHostOwnership.Instance.BuildOwner();
            Assert.Equal(new OwnerName(ProcessUtil.MachineName), local.Name);
            Assert.Equal(DanteAPI.ConMonClient.InstanceId.ToOwnerId(), local.Id);

            Assert.True(parameter.ConvertNativeValueToFormattedValue(new Owner(local.Id, local.Name, 0u), out OwnershipState state));
            Assert.Equal(OwnershipState.OwnedByMe, state);
            Assert.True(parameter.ConvertNativeValueToFormattedValue(new Owner(local.Id, new OwnerName("other-host"), 0u), out state));
            Assert.Equal(OwnershipState.OwnedBySomeoneElse, state);
            Assert.True(parameter.ConvertNativeValueToFormattedValue(Owner.None, out state));
            Assert.Equal(OwnershipState.NotOwnable, state);
        }
    }
}
