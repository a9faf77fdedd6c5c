using System;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using Xunit;

namespace NetworkIO.Tests.TempestDanteIODevice
{
    /// <summary>
    /// Parameters marked MicModeOnly are read-only unless the channel's analogue input mode is Mic.
    /// </summary>
    public class MicModeAutoReadOnlyHandlerTests
    {
        public enum TestInputParameterId
        {
            [Factory(typeof(AnalogueInputModeDeviceParameter.ParameterFactory)), ProvidesAnalogueInputMode]
            Mode,

            [Factory(typeof(ColourDeviceParameter.ParameterFactory)), MicModeOnly]
            MicColour
        }

        private sealed class TestChannel : IHostsAccessibleDeviceParameters<TestInputParameterId>
        {
            public TestChannel() { ParametersById = ParameterRangeBuilder.Instance.BuildParameters<TestInputParameterId>(this); }
            public EnumeratedParametersCollection<TestInputParameterId> ParametersById { get; }
            public T GetDeviceParameter<T>(TestInputParameterId id) where T : DeviceParameter => ParametersById[id] as T;
            public SeverityTraceSource Trace { get; } = new SeverityTraceSource("TestChannel");
            public Families Family => default(Families);
            public bool CanBeWrittenTo => true;
            public bool DeviceParametersReady => true;
            public event EventHandler DeviceParametersReadyChanged { add { } remove { } }
            public void PerformActionOnDeviceParameters(Action<DeviceParameter> action, Func<DeviceParameter, bool> predicate) { }
        }

        static MicModeAutoReadOnlyHandlerTests()
        {
            // The program's server bootstrap registers 084's parameter factories.
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.ParameterFactories.Value);
        }

        [Fact]
        public void MicOnlyParametersAreReadOnlyOutsideMicMode()
        {
            var channel = new TestChannel();
            new MicModeAutoReadOnlyHandler<TestInputParameterId>(channel);
            var mode = channel.GetDeviceParameter<AnalogueInputModeDeviceParameter>(TestInputParameterId.Mode);
            var micColour = channel.ParametersById[TestInputParameterId.MicColour];

            mode.RequestSet(AnalogueInputMode.Line);
            Assert.True(micColour.IsReadOnly);

            mode.RequestSet(AnalogueInputMode.Mic);
            Assert.False(micColour.IsReadOnly);
        }

        [Fact]
        public void MicOnlyParametersAreReadOnlyWhenTheInputIsInLineModeBeforeTheHandlerIsMade()
        {
            var channel = new TestChannel();
            var mode = channel.GetDeviceParameter<AnalogueInputModeDeviceParameter>(TestInputParameterId.Mode);
            var micColour = channel.ParametersById[TestInputParameterId.MicColour];
            mode.RequestSet(AnalogueInputMode.Line);

            new MicModeAutoReadOnlyHandler<TestInputParameterId>(channel);
            Assert.True(micColour.IsReadOnly);
        }
    }
}
