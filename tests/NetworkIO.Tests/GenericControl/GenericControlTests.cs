using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib.Platform.Composition;
using NetworkIO.Tests.SolraLor;
using Xunit;

namespace NetworkIO.Tests.GenericControl
{
    /// <summary>
    /// The generic control of 052 as a driver joins it: a gain function under a
    /// GainParameterController attached to a device's GainParameter; and the SOLRALOR GenericControl
    /// level composed by MEF over 051's SOLRALOR level.
    /// </summary>
    [Collection("Console")]
    public class GenericControlTests
    {
        private static readonly object sm_Lock = new object();
        private static bool sm_Composed;

        /// <summary>A gain function as a driver builds one, without storage or grouping.</summary>
        private sealed class Gain : GainParameterControlRealGenericFunction
        {
            public Gain(string name)
            {
                SetFunctions(new KnobGenericAssignerFunction(new FunctionId(name, AssignerRegularity.PerConsole, 0, 0), DisplayAs.DisplayAsGain,
                        new[] { name }, this),
                    new NoGenericStorage(this), new NoGenericGrouping(this));
            }
        }

        /// <summary>The device end of a parameter: the value the hardware holds.</summary>
        private sealed class Device : Parameter<double>.ISetsValue
        {
            public double FormattedValue { get; private set; }
            public bool IsReadOnly => false;
            public PropagationPolicy PropagationPolicy => PropagationPolicy.OwnsState;
            public bool IsActive => true;
            public bool IsEnabled => true;
            public string Name { get; set; }
            public LedColourType Colour => LedColourType.NotSet;
            public event EventHandler<ParameterValueUpdatedEventArgs<double>> ValueUpdated;
            public event EventHandler IsReadOnlyChanged { add { } remove { } }
            public event EventHandler IsActiveChanged { add { } remove { } }
            public event EventHandler IsEnabledChanged { add { } remove { } }
            public event EventHandler<NameChangedEventArgs> NameChanged { add { } remove { } }

            public bool RequestSet(double value)
            {
                Update(value);
                return true;
            }

            public void Update(double value)
            {
                double old = FormattedValue;
                FormattedValue = value;
                ValueUpdated?.Invoke(this, new ParameterValueUpdatedEventArgs<double>(value, old));
            }
        }

        private static (Gain, Device) Link(string name, double deviceValue)
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            var gain = new Gain(name);
            var device = new Device { Name = name };
            device.Update(deviceValue);
            var parameter = new GainParameter(name, device, null);
            Assert.True(parameter.Attach(new GainParameterController(gain), ControlLevel.Controller));
            return (gain, device);
        }

        [Fact]
        public void LinkedParameterFollowsItsFunctionAndBack()
        {
            var (gain, device) = Link("GenCtlGain", -6);
            Assert.Equal(-6, gain.CurrentRealValue.RealValue);

            device.Update(3);
            Assert.Equal(3, gain.CurrentRealValue.RealValue);

            gain.SetValue(new RealValueEventArgs(-12));
            Assert.Equal(-12, device.FormattedValue);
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
            Link("GenCtlListed", 1);

            string output = CmdInterpTests.Type("SOLRALOR GenericControl ParameterController -n GenCtlListed\n"
                + "SOLRALOR GenericControl ParameterController -n NoSuchController\n");

            Assert.Contains("regularity", output);
            Assert.Contains("GenCtlListed", output);
            Assert.Contains("No controllers found.", output);
        }
    }
}
