using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DanteFacade;
using NetworkIO.Tests.TempestDanteIODevice;
using PRIRORA.IODevice;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assignment;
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

        /// <summary>
        /// Each model browsed once a process and left hosted: taking a device off runs 052's
        /// DisconnectParameters, which fails on the parameters no controller factory serves.
        /// </summary>
        private static DanteDeviceDriver Browse(Id64 model, byte last)
        {
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.EarlyRun.Value);
            Assert.True(NetworkIO.Tests.TempestDanteGenericControl.DriverComposerTests.Composed.Value);
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.AssistantService>();
            Assert.True(NetworkIO.Tests.SB_32_24.DriverComposerTests.Composed.Value);
            var node = new BrowsedDeviceProperties("sb3224-vm", new DeviceId(1, 2, 3, 4, 5, 6, 0x74, last), model, "PRIRORA");
            return builder.ExtractAssembly(node, type => true).Cast<DanteDeviceDriver>().Single();
        }

        private static readonly Lazy<DanteDeviceDriver> A = new Lazy<DanteDeviceDriver>(() => Browse(new SB_32_24_A_DeviceClassification().ModelIds.Single(), 1));
        private static readonly Lazy<DanteDeviceDriver> B = new Lazy<DanteDeviceDriver>(() => Browse(new SB_32_24_B_DeviceClassification().ModelIds.Single(), 2));

        private static IEnumerable<string> ParameterNames(DanteDeviceDriver driver)
        {
            var device = driver is IHostsAccessibleDeviceParameters<DeviceParameterId> a
                ? a.ParametersById.Values
                : ((IHostsAccessibleDeviceParameters<CompensatedDeviceParameterId>)driver).ParametersById.Values;
            return device.Concat(driver.SelectAllIO().SelectMany(io => io.DeviceParameters))
                .Where(parameter => parameter != null).Select(parameter => parameter.Name);
        }

        [Fact]
        public void EveryControlIsNamedAfterAParameterTheDriversBuild()
        {
            var built = new HashSet<string>(ParameterNames(A.Value).Concat(ParameterNames(B.Value)));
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

        // View models are made without their constructors (WPF's dispatcher), as
        // AssignerControlViewModelTests does, and given the children their constructors would add.
        private static T Make<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));

        private static T With<T>(T target, string property, object value)
        {
            typeof(T).GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        [Fact]
        public void AChannelSwitchControlFollowsTheDevicesSwitchAtItsIndex()
        {
            var driver = A.Value;
            var enabled = Make<LedSwitchAssignerControlViewModel>();
            var input = With(Make<ChannelSwitchInputViewModel>(), "Enabled", enabled);
            input.Index = 2;
            var switches = With(Make<ChannelSwitchesViewModel>(), "Inputs",
                new ReadOnlyObservableCollection<IChannelSwitchVm>(new ObservableCollection<IChannelSwitchVm> { input }));
            var device = With(With(Make<SB_32_24_A_ViewModel>(), "Index", (int)driver.IndexOnHost), "ChannelSwitches", switches);

            using (var loader = new Loader(device, AssignerFunctionLocation.Here))
            using (var assigner = new ComponentAssigner(loader, false))
                assigner.AssignComponents();
            Assert.Equal(LedStatus.Off, enabled.LedStatus);

            driver.GetDeviceIOCollection(SubHostId.ChannelSwitch).Inputs.ElementAt(1).DeviceParameters
                .OfType<SwitchDeviceParameter>().First().ProcessNativeValue(true);
            Assert.Equal(LedStatus.On, enabled.LedStatus);
        }
    }
}
