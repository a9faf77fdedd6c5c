using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib.Platform.Composition;
using NetworkIO.Tests.SolraLor;
using Xunit;

namespace NetworkIO.Tests.GenericControl
{
    /// <summary>
    /// The generic control of 052 as a driver joins it: the bool controller the Profiler builds for a
    /// device's BoolParameter (and the momentary form of a SwitchWithMomentaryParameter), keyed
    /// through the assigner; and the SOLRALOR GenericControl level composed by MEF over 051's
    /// SOLRALOR level.
    /// </summary>
    [Collection("Console")]
    public class GenericControlTests
    {
        private static readonly object sm_Lock = new object();
        private static bool sm_Composed;
        private static bool sm_Registered;

        /// <summary>The device end of a parameter: the value the hardware holds.</summary>
        private sealed class Device : Parameter<bool>.ISetsValue
        {
            public bool FormattedValue { get; private set; }
            public bool IsReadOnly => false;
            public PropagationPolicy PropagationPolicy => PropagationPolicy.OwnsState;
            public bool IsActive => true;
            public bool IsEnabled => true;
            public string Name { get; set; }
            public LedColourType Colour => LedColourType.NotSet;
            public event EventHandler<ParameterValueUpdatedEventArgs<bool>> ValueUpdated;
            public event EventHandler IsReadOnlyChanged { add { } remove { } }
            public event EventHandler IsActiveChanged { add { } remove { } }
            public event EventHandler IsEnabledChanged { add { } remove { } }
            public event EventHandler<NameChangedEventArgs> NameChanged { add { } remove { } }

            public bool RequestSet(bool value)
            {
                Update(value);
                return true;
            }

            public void Update(bool value)
            {
                bool old = FormattedValue;
                FormattedValue = value;
                ValueUpdated?.Invoke(this, new ParameterValueUpdatedEventArgs<bool>(value, old));
            }
        }

        /// <summary>
        /// A device's bool parameter under the controller the Profiler builds for it (the factories
        /// registered as 052's DriverComposer does), and a key assigned to <paramref name="keyedFunction"/>.
        /// </summary>
        private static (Device, EventAssignerControl) Link(BoolParameter parameter, Device device, string keyedFunction)
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            lock (sm_Lock)
            {
                if (!sm_Registered)
                    Profiler.Instance.RegisterParameterControllerFactories(new BoolParameterControllerFactory(),
                        new SwitchWithMomentaryParameterControllerFactory());
                sm_Registered = true;
            }
            var controller = Profiler.Instance.BuildController(parameter, new FunctionId(device.Name, AssignerRegularity.PerConsole, 0, 0));
            Assert.True(parameter.Attach(Assert.IsType<BoolParameterController>(controller), ControlLevel.Controller));
            var key = new EventAssignerControl(keyedFunction + "Key", AssignerRegularity.PerAutomatic, 0, 0);
            AssignerTests.TheAssigner.AssignById(key, new FunctionId(keyedFunction, AssignerRegularity.PerConsole, 0, 0), AssignerFunctionLocation.Here);
            return (device, key);
        }

        private static (Device, EventAssignerControl) Link(string name)
        {
            var device = new Device { Name = name };
            return Link(new BoolParameter(name, device), device, name);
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
            var device = new Device { Name = "GenCtlMomentary" };
            (device, var key) = Link(new SwitchWithMomentaryParameter(device.Name, device), device, "GenCtlMomentary.Momentary");

            key.Send(SwitchValueEventArgs.Press);
            Assert.True(device.FormattedValue);
            key.Send(SwitchValueEventArgs.Release);
            Assert.False(device.FormattedValue);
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
