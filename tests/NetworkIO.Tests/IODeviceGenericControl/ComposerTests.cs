using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NetworkIO.Tests.IODevice;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace NetworkIO.Tests.IODeviceGenericControl
{
    /// <summary>
    /// The Controller's early bootstrap composes 050's Composer by MEF; it registers the device
    /// function factories, from which each device index gets its classification, online and name
    /// functions, bound to the device that comes to that index.
    /// </summary>
    [Collection("Console")]
    public class ComposerTests
    {
        /// <summary>
        /// The factories 050's Composer registers when the program's early bootstrap composes it, once
        /// a process (every DeviceController builds each registered factory's function).
        /// </summary>
        internal static readonly System.Lazy<IBuildsDeviceControlComponent[]> Factories = new System.Lazy<IBuildsDeviceControlComponent[]>(() =>
        {
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.EarlyRun.Value);
            return DeviceControlComponentFactoryRegistry.Instance.Factories
                .Where(factory => factory.GetType().Assembly == typeof(Composer).Assembly).ToArray();
        });

        [Fact]
        public void TheComposedFactoriesPublishTheDeviceFunctionsAndTheNameFunctionShowsAHostedDevice()
        {
            var components = Factories.Value.Select(factory => factory.Build(AssignerRegularity.PerRemoteIODevice, 14)).ToArray();
            var control = new EventAssignerControl("ShownDeviceName", AssignerRegularity.PerAutomatic, 14, 0);
            string shown = null;
            control.DisplayChanged += (sender, e) => shown = (e as TextValueEventArgs)?.TxtValue;
            AssignerTests.TheAssigner.AssignById(control, new FunctionId("DeviceName", AssignerRegularity.PerRemoteIODevice, 14, 0), AssignerFunctionLocation.Here);

            var box = DeviceCommandsTests.BuildIntegratedBox(3);
            foreach (var component in components)
                component.DeviceDriver = box;

            Assert.Equal(new[] { "DeviceClassification", "DeviceIsOnline", "DeviceName" },
                components.Cast<AssignableFunction>().Select(function => function.Id.Name));
            Assert.Equal("Box 4", shown);
        }
    }
}
