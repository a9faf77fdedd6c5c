using System;
using DanteFacade;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.GenericControl;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using NetworkIO.Tests.TempestDanteIODevice;
using Xunit;

namespace NetworkIO.Tests.TempestDanteGenericControl
{
    /// <summary>
    /// 085's generic control of Dante devices: a device's local ownership state parameter under 085's
    /// ownership controller and its switch function (085's Composer, which would register the factories,
    /// is out of the build), and a device function fed by its Dante driver as 050's DeviceController
    /// hands the driver to its components.
    /// </summary>
    [Collection("Console")]
    public class TempestDanteGenericControlTests
    {
        /// <summary>The device's ConMon value manager: records the state asked of the device.</summary>
        private sealed class ValueManager : IConMonValueManager
        {
            public object Requested { get; private set; }
            public bool GetLastReceivedState<T>(out T result) { result = default(T); return false; }
            public int? LastRequestThreadId => null;
            public int? ReceivedStateDependencyThreadId => null;
            public bool ShouldApplyReceivedState(object state) => true;
            public bool RequestSetState(object state, bool checkLastStateTime, bool pushOutState)
            {
                Requested = state;
                return true;
            }
        }

        private sealed class Host : IHostsDeviceParameters
        {
            public SeverityTraceSource Trace { get; } = new SeverityTraceSource("Tests.GcOwnershipHost");
            public Families Family => default(Families);
            public bool CanBeWrittenTo => true;
        }

        [DeviceClassification("GC Test Box")]
        private sealed class Driver : DanteDeviceDriver
        {
            private static readonly SeverityTraceSource trace = new SeverityTraceSource("Tests.GcTestBoxDriver");
            public Driver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }
            public override SeverityTraceSource Trace => trace;
            public override SeverityTraceSource InfoTrace => trace;
            public override void BuildConMonDeviceHost() { }
            protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment) => null;
        }

        private static EventAssignerControl Key(string name, FunctionId functionId, Action<LedStatus> led)
        {
            var key = new EventAssignerControl(name, AssignerRegularity.PerAutomatic, 0, 0);
            key.DisplayChanged += (sender, e) => { if (e is LedValueEventArgs value) led(value.LedStatus); };
            AssignerTests.TheAssigner.AssignById(key, functionId, AssignerFunctionLocation.Here);
            return key;
        }

        [Fact]
        public void PressingTheOwnershipSwitchAsksToOwnTheDeviceAndTheFunctionFollowsItsState()
        {
            Assert.NotNull(DanteDeviceIOEnvironmentTests.Composed.Value);
            var manager = new ValueManager();
            var parameter = new LocalOwnershipStateDeviceParameter(new ParameterContext { Host = new Host(), Name = "GcOwnership" });
            ((ISupportsConMonValueManager)parameter).ConMonValueManager = manager;
            parameter.BuildNetParameter();
            var id = new FunctionId("GcOwnership", AssignerRegularity.PerRemoteIODevice, 21, 0);
            Assert.NotNull(AssignerTests.TheAssigner);
            var function = new LocalOwnershipStateGenericFunction(id, AutoSection.NotSet);
            Assert.True(parameter.NetParameter.Attach(new LocalOwnershipStateParameterController(function), ControlLevel.Controller));
            LedStatus led = LedStatus.NotSet;
            var key = Key("GcOwnershipKey", id, status => led = status);

            Owner local = LocalHostOwnership.Instance.BuildOwner();
            parameter.ProcessNativeValue(new Owner(local.Id, new OwnerName("other-host"), 0u));
            Assert.Equal(OwnershipState.OwnedBySomeoneElse, function.CurrentEnumValue);
            Assert.NotEqual(LedStatus.On, led);

            key.Send(SwitchValueEventArgs.Press);
            key.Send(SwitchValueEventArgs.Release);
            Assert.Equal(local, manager.Requested);
            parameter.ProcessNativeValue(local);
            Assert.Equal(OwnershipState.OwnedByMe, function.CurrentEnumValue);
            Assert.Equal(LedStatus.On, led);
        }

        [Fact]
        public void TheHasBeenBrowsedFunctionLightsOnceItsDeviceIsBrowsed()
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var component = ((IBuildsDeviceControlComponent)new global::TempestDante.IODevice.GenericControl.DeviceHasBeenBrowsedAssignerFunction.Factory())
                .Build(AssignerRegularity.PerRemoteIODevice, 22);
            LedStatus led = LedStatus.NotSet;
            Key("GcBrowsedKey", new FunctionId("DeviceHasBeenBrowsed", AssignerRegularity.PerRemoteIODevice, 22, 0), status => led = status);
            var driver = new Driver(DanteDevicesHost.Instance, 900);

            component.DeviceDriver = driver;
            Assert.Equal(LedStatus.Off, led);
            driver.ApplyPreIntegrationBrowsedProperties(new BrowsedDeviceProperties("gc-box", new DeviceId(1, 2, 3, 4, 5, 6, 7, 22), new Id64(0, 0, 0, 0, 0xAB, 0x17, 0x02, 0x01), "GC Maker"));
            Assert.Equal(LedStatus.On, led);
        }
    }
}
