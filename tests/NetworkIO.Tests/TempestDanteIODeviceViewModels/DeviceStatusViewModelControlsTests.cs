using System.Linq;
using System.Reflection;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.WelveZo;
using Xunit;

namespace NetworkIO.Tests.TempestDanteIODeviceViewModels
{
    /// <summary>
    /// Each control of 086's fan, supply and temperature view models follows the function 091's
    /// ComponentAssigner names after its parameter; the device publishes the parameters 084's
    /// drivers register (their lookups, through the program's bootstrap) under the same names.
    /// </summary>
    public class DeviceStatusViewModelControlsTests
    {
        private sealed class Host : IHostsDeviceParameters
        {
            public SeverityTraceSource Trace { get; } = new SeverityTraceSource("StatusVmHost");
            public Families Family => default(Families);
            public bool CanBeWrittenTo => true;
        }

        private static string[] Registered<TId>() where TId : struct
        {
            return ParameterRangeBuilder.Instance.BuildParameters<TId>(new Host()).Values.Where(p => p != null).Select(p => p.Name).ToArray();
        }

        [Fact]
        public void EveryControlNamesAParameterTheDriversRegister()
        {
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.ParameterFactories.Value);
            var registered = Registered<FanParameterId>().Concat(Registered<PsuParameterId>()).Concat(Registered<TemperatureSensorParameterId>());

            var controls = new[] { typeof(FanViewModel), typeof(PsuViewModel), typeof(TemperatureSensorViewModel) }
                .SelectMany(type => type.GetProperties())
                .Select(property => property.GetCustomAttribute<AssignableControlAttribute>())
                .Where(control => control != null)
                .Select(control => control.ParameterId.GetType() + "." + control.ParameterId + control.Suffix)
                .ToArray();

            Assert.Equal(5, controls.Length);
            // The over-heat threshold is shown with no device parameter behind it.
            Assert.Equal(new[] { typeof(TemperatureSensorParameterId) + ".OverHeatThreshold" }, controls.Except(registered));
        }
    }
}
