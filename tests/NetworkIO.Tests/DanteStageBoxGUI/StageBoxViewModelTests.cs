using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using DanteFacade;
using NetworkIO.Tests.TempestDanteIODevice;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.DanteStageBoxGUI.ViewModels;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assignment;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.DanteStageBoxGUI
{
    /// <summary>
    /// 022's stage box view models. A view model's constructor takes WPF's dispatcher, which Mono
    /// lacks: the handlers run, the view models only compile.
    /// </summary>
    [Collection("Console")]
    public class StageBoxViewModelTests
    {
        /// <summary>The four handlers, registered in one call as 062's App registers them.</summary>
        private static readonly Lazy<ClassificationsHandler[]> Handlers = new Lazy<ClassificationsHandler[]>(() =>
        {
            var handlers = new ClassificationsHandler[]
            {
                new SixteenInStageBoxClassificationHandler(), new CompensatedSixteenInStageBoxViewModel.ClassificationHandler(),
                new EightInOutStageBoxClassificationHandler(), new CompensatedEightInOutStageBoxViewModel.ClassificationHandler()
            };
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(handlers);
            return handlers;
        });

        /// <summary>Each handler claims exactly the classification its model's 019 driver reports.</summary>
        [Theory]
        [InlineData(0, typeof(UncompensatedSixteenInClassification))]
        [InlineData(1, typeof(CompensatedSixteenInClassification))]
        [InlineData(2, typeof(UncompensatedEightInOutClassification))]
        [InlineData(3, typeof(CompensatedEightInOutClassification))]
        public void EachHandlerClaimsTheClassificationOfItsModelsDriver(int handler, Type driverClassification)
        {
            var expected = (Classification)Activator.CreateInstance(driverClassification);

            Assert.Equal(expected, Assert.Single(Handlers.Value[handler].HandledClassifications));
        }
    
        private static T Make<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));

        private static T With<T>(T target, string property, object value)
        {
            // The declaring type's property, whose setter may be private.
            typeof(T).GetProperty(property).DeclaringType.GetProperty(property).SetValue(target, value);
            return target;
        }

        private static ParameterRangeController Connect(Domain domain, int regular, int channel, PRIRORA.IODevice.Parameter.DeviceParameter parameter)
        {
            var controller = new ParameterRangeController(new FunctionIdFactory(AssignerRegularity.PerRemoteIODevice, regular, channel));
            controller.ConnectParameters(domain, new ReadOnlyDistinctCollection<Parameter>(new[] { parameter.NetParameter }));
            return controller;
        }

        /// <summary>
        /// The 8 I/O view model, loaded as its handler loads it (091's Loader and ComponentAssigner),
        /// names its controls as 019's driver names its parameters, at the regularity, regular and
        /// channel where 050's DeviceController connects them (085 builds one per Dante device, at
        /// PerRemoteIODevice, the device's hosting index + 1, channel 0 for the device's own): the
        /// device's values show on its controls. Only the controls under test are made, without their
        /// constructors; the parameters under test are connected as the DeviceController connects them.
        /// </summary>
        [Fact]
        public void TheEightInOutViewModelsControlsShowTheParametersOfItsDevice()
        {
            Assert.NotNull(new NetworkIO.Tests.DanteStageBox.StageBoxDriverTests.ComposedDrivers());
            NetworkIO.Tests.GenericControl.GenericControlTests.ComposeDriver();
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            var node = new BrowsedDeviceProperties("stagebox-vm", new DeviceId(1, 2, 3, 4, 5, 6, 22, 1),
                new Id64(0, 0, 0, 0, 0, 0x0B, 0x17, 0x8B), "PRIRORA");
            var driver = (DanteDeviceDriver)builder.BuildDriverForBrowsedDevice(node, type => type.Name == "UncompensatedEightInOutDeviceDriver").Single();
            var channel = driver.DanteDeviceIO.OfType<DanteDeviceIO<AnalogueOutputParameterId>>().Single(io => io.Number == 3);
            var mute = channel.GetDeviceParameter<SwitchDeviceParameter>(AnalogueOutputParameterId.Mute);
            var autoPad = ((IProvidesAnalogueGainConditioning)driver).AutoPadEnable;
            var muteFunction = Connect(channel.ParameterisedNetDomain, driver.IndexOnHost + 1, channel.Number, mute);
            var autoPadFunction = Connect(driver.NetHost, driver.IndexOnHost + 1, 0, autoPad);
            try
            {
                var output = With(With(Make<OutputChannelVm>(), "ChannelNumber", 3), "Mute", Make<LedSwitchAssignerControlViewModel>());
                var channels = With(Make<ChannelsVm>(), "Outputs", new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm> { output }));
                var box = With(With(With(Make<EightInOutStageBoxViewModel>(), "Index", (int)driver.IndexOnHost), "Channels", channels),
                    "AutoPadEnable", Make<LedSwitchAssignerControlViewModel>());
                using (var loader = new Loader(box, AssignerFunctionLocation.Here))
                using (var assigner = new ComponentAssigner(loader, false))
                    assigner.AssignComponents();

                mute.ProcessNativeValue(true);
                autoPad.ProcessNativeValue(true);

                Assert.Equal("NetIoStageBoxEightInOut.Channels.Output.Mute", output.Mute.EventAssignerControl.Name);
                Assert.Equal(LedStatus.On, output.Mute.LedStatus);
                Assert.Equal(LedStatus.On, box.AutoPadEnable.LedStatus);
            }
            finally
            {
                muteFunction.DisconnectParameters(new ReadOnlyDistinctCollection<Parameter>(new[] { mute.NetParameter }));
                autoPadFunction.DisconnectParameters(new ReadOnlyDistinctCollection<Parameter>(new[] { autoPad.NetParameter }));
                DanteDeviceIOEnvironmentTests.Purge(driver);
                driver.Dispose();
            }
        }

        /// <summary>021's outputs view calls (false, true, false) when it shows with no selection.</summary>
        [Fact]
        public void ShowingTheOutputsWithNothingSelectedKeepsTheCompensatedOutputSelectionUntilAReset()
        {
            var output = new NetworkIO.Tests.SB_32_24ViewModels.ViewModelsTests.SelectableChannel();
            var channels = With(Make<CompensatedChannelsVm>(), "SelectedOutputChannel", output);

            channels.SetSelectedChannel(false, true, false);
            Assert.Same(output, channels.SelectedOutputChannel);
            channels.SetSelectedChannel(false, true, true);
            Assert.Null(channels.SelectedOutputChannel);
        }
    }
}
