using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib.Platform.Composition;
using NetworkIO.Tests.IODevice;
using NetworkIO.Tests.SolraLor;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.GenericControl
{
    /// <summary>
    /// The generic control of 052 as a driver joins it: the controllers the Profiler builds, from the
    /// factories 052's Composer registers in the program's early bootstrap, for a device's
    /// BoolParameter (and the momentary form of a SwitchWithMomentaryParameter) and
    /// FloatGainParameter, keyed through the assigner; a ParameterRangeController linking a hosted
    /// device's parameters as 050's DeviceController does; and the SOLRALOR GenericControl level
    /// composed by MEF over 051's SOLRALOR level.
    /// </summary>
    [Collection("Console")]
    public class GenericControlTests
    {
        private static readonly object sm_Lock = new object();
        private static bool sm_Composed;

        /// <summary>The device end of a parameter: the value the hardware holds.</summary>
        internal sealed class Device<T> : Parameter<T>.ISetsValue
        {
            public T FormattedValue { get; private set; }
            public bool IsReadOnly => false;
            public PropagationPolicy PropagationPolicy => PropagationPolicy.OwnsState;
            public bool IsActive => true;
            public bool IsEnabled => true;
            public string Name { get; set; }
            public LedColourType Colour => LedColourType.NotSet;
            public event EventHandler<ParameterValueUpdatedEventArgs<T>> ValueUpdated;
            public event EventHandler IsReadOnlyChanged { add { } remove { } }
            public event EventHandler IsActiveChanged { add { } remove { } }
            public event EventHandler IsEnabledChanged { add { } remove { } }
            public event EventHandler<NameChangedEventArgs> NameChanged { add { } remove { } }

            public bool RequestSet(T value)
            {
                Update(value);
                return true;
            }

            public void Update(T value)
            {
                T old = FormattedValue;
                FormattedValue = value;
                ValueUpdated?.Invoke(this, new ParameterValueUpdatedEventArgs<T>(value, old));
            }
        }

        /// <summary>
        /// The factories 052's Composer registers when the program's early bootstrap composes it,
        /// once a process.
        /// </summary>
        internal static void ComposeDriver()
        {
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.EarlyRun.Value);
        }

        /// <summary>
        /// A device's parameter under the controller the Profiler builds for it, and a control
        /// assigned to <paramref name="keyedFunction"/>.
        /// </summary>
        private static EventAssignerControl Link<TController>(Parameter parameter, string name, string keyedFunction)
            where TController : IMapsToParameter
        {
            ComposeDriver();
            var controller = Profiler.Instance.BuildController(parameter, new FunctionId(name, AssignerRegularity.PerConsole, 0, 0));
            Assert.True(parameter.Attach(Assert.IsType<TController>(controller), ControlLevel.Controller));
            var key = new EventAssignerControl(keyedFunction + "Key", AssignerRegularity.PerAutomatic, 0, 0);
            AssignerTests.TheAssigner.AssignById(key, new FunctionId(keyedFunction, AssignerRegularity.PerConsole, 0, 0), AssignerFunctionLocation.Here);
            return key;
        }

        private static (Device<bool>, EventAssignerControl) Link(string name)
        {
            var device = new Device<bool> { Name = name };
            return (device, Link<BoolParameterController>(new BoolParameter(name, device), name, name));
        }

        [Fact]
        public void BoolParameterFollowsItsSwitchAndBack()
        {
            var (device, key) = Link("GenCtlBool");
            LedStatus led = LedStatus.NotSet;
            key.DisplayChanged += (sender, e) => led = ((LedValueEventArgs)e).LedStatus;

            key.Send(SwitchValueEventArgs.Press);
            key.Send(SwitchValueEventArgs.Release);
            Assert.True(device.FormattedValue);

            device.Update(false);
            Assert.Equal(LedStatus.Off, led);
            key.Send(SwitchValueEventArgs.Press);
            Assert.True(device.FormattedValue);
            Assert.Equal(LedStatus.On, led);
        }

        [Fact]
        public void MomentaryFormHoldsTheSwitchOnlyWhilePressed()
        {
            var device = new Device<bool> { Name = "GenCtlMomentary" };
            var key = Link<BoolParameterController>(new SwitchWithMomentaryParameter(device.Name, device), device.Name, "GenCtlMomentary.Momentary");

            key.Send(SwitchValueEventArgs.Press);
            Assert.True(device.FormattedValue);
            key.Send(SwitchValueEventArgs.Release);
            Assert.False(device.FormattedValue);
        }

        [Fact]
        public void GainParameterFollowsItsKnobWithinItsRangeAndBack()
        {
            var device = new Device<float> { Name = "GenCtlGain" };
            var range = new DecibelRange();
            range.SetUpperAndLower(60, -10);
            var knob = Link<FloatAnalogueGainParameterController>(new FloatGainParameter(device.Name, device, range), device.Name, device.Name);
            double shown = double.NaN;
            knob.DisplayChanged += (sender, e) => shown = ((RealValueEventArgs)e).RealValue;

            knob.Send(new RealValueEventArgs(24));
            Assert.Equal(24f, device.FormattedValue);
            knob.Send(new RealValueEventArgs(80));
            Assert.Equal(60f, device.FormattedValue);

            device.Update(-6);
            Assert.Equal(-6, shown);
        }

        [Fact]
        public void RangeControllerLinksAHostedDevicesParametersOnItsDomainToTheirFunctions()
        {
            ComposeDriver();
            var box = DeviceCommandsTests.BuildIntegratedBox(11);
            var net = NetManager.Instance;
            // The program's own node controls the device's host, as a Permission ADD gives it.
            net.Permissions.Register(new Permission(new Address(net.LocalId), box.NetHost.Address, OwnerLevel.Owner, Priority.Overriding, ControlLevel.Controller));
            new ParameterRangeController(new FunctionIdFactory(AssignerRegularity.PerRemoteIODevice, 12, 0))
                .ConnectParameters(box.NetHost, new ReadOnlyDistinctCollection<Parameter>(box.Parameters.Select(p => p.NetParameter)));
            var key = new EventAssignerControl("RangedMuteKey", AssignerRegularity.PerAutomatic, 0, 0);
            AssignerTests.TheAssigner.AssignById(key, new FunctionId("Mute", AssignerRegularity.PerRemoteIODevice, 12, 0), AssignerFunctionLocation.Here);
            ushort before = DeviceCommandsTests.TestBox.TheWord.Values[0];

            key.Send(SwitchValueEventArgs.Press);
            key.Send(SwitchValueEventArgs.Release);

            Assert.Equal(1 - before, DeviceCommandsTests.TestBox.TheWord.Values[0]);
        }

        [Fact]
        public void ParameterControllerCommandListsControllers()
        {
            SolraLorCommandsTests.Start();
            lock (sm_Lock)
            {
                if (!sm_Composed)
                {
                    // 052's parts over 051's SOLRALOR level, as the program's composition joins them.
                    var container = new CompositionContainer(new AggregateCatalog(
                        new AssemblyCatalog(typeof(ParameterController).Assembly),
                        new TypeCatalog(typeof(PRIRORA.SolraLor.Diagnostics.CmdLevelProvider))));
                    container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());
                    sm_Composed = true;
                }
            }
            Link("GenCtlListed");

            string output = CmdInterpTests.Type("SOLRALOR GenericControl ParameterController -n GenCtlListed\n"
                + "SOLRALOR GenericControl ParameterController -n NoSuchController\n");

            Assert.Contains("regularity", output);
            Assert.Contains("GenCtlListed", output);
            Assert.Contains("No controllers found.", output);
        }
    }
}
