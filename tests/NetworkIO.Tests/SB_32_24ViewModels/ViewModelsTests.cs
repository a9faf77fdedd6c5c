using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DanteFacade;
using NetworkIO.Tests.TempestDanteIODevice;
using PRIRORA.IODevice;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;
using Xunit;

namespace NetworkIO.Tests.SB_32_24ViewModels
{
    /// <summary>
    /// 074's view models as the Controller joins them: its two handlers registered as PackageSite
    /// registers them, and each control named by its attribute after a parameter of 072's driver.
    /// The view models themselves need WPF's dispatcher and are not built here.
    /// </summary>
    [Collection("Console")]
    public class ViewModelsTests
    {
        [Fact]
        public void TheControllersHandlersTakeTheClassificationsOfTheTwoDrivers()
        {
            var a = new SB_32_24_A_ClassificationHandler();
            var b = new SB_32_24_B_ClassificationHandler();

            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(new ClassificationsHandler[] { a, b });

            Assert.Equal(new Classification[] { new SB_32_24_A_DeviceClassification() }, a.HandledClassifications);
            Assert.Equal(new Classification[] { new SB_32_24_B_DeviceClassification() }, b.HandledClassifications);
        }

        private static IEnumerable<string> ParameterNames(Id64 model, byte last)
        {
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.AssistantService>();
            Assert.True(NetworkIO.Tests.SB_32_24.DriverComposerTests.Composed.Value);
            var node = new BrowsedDeviceProperties("sb3224-vm", new DeviceId(1, 2, 3, 4, 5, 6, 0x74, last), model, "PRIRORA");
            var driver = builder.ExtractAssembly(node, type => true).Cast<DanteDeviceDriver>().Single();
            try
            {
                var device = driver is IHostsAccessibleDeviceParameters<DeviceParameterId> a
                    ? a.ParametersById.Values
                    : ((IHostsAccessibleDeviceParameters<CompensatedDeviceParameterId>)driver).ParametersById.Values;
                return device.Concat(driver.SelectAllIO().SelectMany(io => io.DeviceParameters))
                    .Where(parameter => parameter != null).Select(parameter => parameter.Name).ToArray();
            }
            finally
            {
                DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }

        [Fact]
        public void EveryControlIsNamedAfterAParameterTheDriversBuild()
        {
            var built = new HashSet<string>(ParameterNames(new SB_32_24_A_DeviceClassification().ModelIds.Single(), 1)
                .Concat(ParameterNames(new SB_32_24_B_DeviceClassification().ModelIds.Single(), 2)));
            // 091's ComponentAssigner names a control's function "<enum type>.<member><suffix>".
            var named = typeof(SB_32_24_A_ViewModel).Assembly.GetTypes()
                .SelectMany(type => type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                .Select(property => (AssignableControlAttribute)Attribute.GetCustomAttribute(property, typeof(AssignableControlAttribute)))
                .Where(control => control?.ParameterId != null)
                .Select(control => control.ParameterId.GetType() + "." + control.ParameterId)
                .Distinct().ToArray();

            // The gain labels read by the view models have no device parameter behind them.
            Assert.Equal(new[]
                {
                    "PRIRORA.SB_32_24.AnalogueInputParameterId.CompensatedLineInGainLabel",
                    "PRIRORA.SB_32_24.AnalogueInputParameterId.CompensatedMicInGainLabel",
                    "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LineGainLabel",
                    "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.MicGainLabel",
                },
                named.Where(name => !built.Contains(name)).OrderBy(name => name));
            Assert.True(named.Length > 50);
        }
    }
}
