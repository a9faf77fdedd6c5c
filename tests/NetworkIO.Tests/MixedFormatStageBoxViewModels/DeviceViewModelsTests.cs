using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using DanteFacade;
using NetworkIO.Tests.TempestDanteIODevice;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assignment;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Device;
using Xunit;
using MessageHandler = PRIRORA.WelveZo.Implementation.Messaging.MessageHandler;

namespace NetworkIO.Tests.MixedFormatStageBoxViewModels
{
    /// <summary>
    /// The mixed-format stage boxes' view models (055 and the A16.D16, D64, PatchR and A32 parts):
    /// their handlers as the Controller registers them, and their controls as 091's ComponentAssigner
    /// names them against the parameters 054's drivers register. The view models themselves need WPF
    /// (every constructor takes the application's dispatcher), so they are made uninitialized here.
    /// </summary>
    [Collection("Console")]
    public class DeviceViewModelsTests
    {
        private sealed class Host : IHostsDeviceParameters
        {
            public SeverityTraceSource Trace { get; } = new SeverityTraceSource("MfsbVmHost");
            public Families Family => default(Families);
            public bool CanBeWrittenTo => true;
        }

        /// <summary>As 062's App registers them (the stage box handlers of 022/071/074 aside).</summary>
        private static readonly Lazy<ClassificationsHandler[]> Registered = new Lazy<ClassificationsHandler[]>(() =>
        {
            var handlers = new ClassificationsHandler[]
            {
                new PRIRORA.A16_D16.ViewModels.A16_D16_ClassificationHandler(),
                new PRIRORA.A32.ViewModels.A32_ClassificationHandler(),
                new PRIRORA.D64.ViewModels.D64_ClassificationHandler(),
                new PRIRORA.PatchR.ViewModels.PatchR_FullClassificationHandler()
            };
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(handlers);
            return handlers;
        });

        private static T Make<T>() where T : class => (T)FormatterServices.GetUninitializedObject(typeof(T));

        private static void Set(object owner, string property, object value) => owner.GetType().GetProperty(property).SetValue(owner, value);

        private static string[] Parameters<TId>() where TId : struct
        {
            return ParameterRangeBuilder.Instance.BuildParameters<TId>(new Host()).Values.Where(p => p != null).Select(p => p.Name).ToArray();
        }

        [Theory]
        [InlineData(0, typeof(PRIRORA.A16_D16.Driver.DeviceClassification))]
        [InlineData(1, typeof(PRIRORA.A32.Driver.DeviceClassification))]
        [InlineData(2, typeof(PRIRORA.D64.Driver.DeviceClassification))]
        [InlineData(3, typeof(PRIRORA.PatchR.FullDriver.DeviceClassification))]
        public void EachHandlerTakesTheClassificationItsDriverPublishes(int handler, Type driverClassification)
        {
            Assert.Equal((Classification)Activator.CreateInstance(driverClassification), Registered.Value[handler].HandledClassifications.Single());
        }

        /// <summary>Each control's function as ComponentAssigner names it (its ".Switch" variant is 085's switch of that parameter).</summary>
        private static void CollectControls()
        {
            AppDomain.CurrentDomain.SetData(nameof(CollectControls), typeof(MixedFormatStageBoxViewModel).Assembly.GetTypes()
                .SelectMany(type => type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .Select(property => property.GetCustomAttribute<AssignableControlAttribute>())
                .Where(control => control?.ParameterId != null)
                .Select(control => control.ParameterId.GetType() + "." + control.ParameterId)
                .Distinct().ToArray());
        }

        [Fact]
        public void EveryStageBoxControlNamesAParameterTheDriverRegisters()
        {
            Assert.True(NetworkIO.Tests.MixedFormatStageBox.MixedFormatStageBoxDriverTests.Composed.Value);
            var registered = Parameters<DeviceParameterId>().Concat(Parameters<AnalogueInputParameterId>())
                .Concat(Parameters<AnalogueInputWithMicParameterId>()).Concat(Parameters<AnalogueInputWithLineGainParameterId>())
                .Concat(Parameters<AnalogueOutputParameterId>()).Concat(Parameters<DigitalInputParameterId>())
                .Concat(Parameters<DigitalOutputParameterId>()).Concat(Parameters<DigitalInputPairParameterId>())
                .Concat(Parameters<GpioInputParameterId>()).Concat(Parameters<GpioOutputParameterId>())
                .Concat(Parameters<GpioOutputWithoutOwnershipParameterId>());

            // Reflected in a domain of its own: once any test has made Mono lay out MeterViewModel (whose
            // System.Windows.Visibility field it cannot resolve), no type holding a meter can be reflected.
            var domain = AppDomain.CreateDomain("MfsbViewModelControls", null, AppDomain.CurrentDomain.SetupInformation);
            string[] controls;
            try
            {
                domain.DoCallBack(CollectControls);
                controls = (string[])domain.GetData(nameof(CollectControls));
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            Assert.Equal(69, controls.Length);
            // Shown with no device parameter behind them (no partner on the driver side).
            Assert.Equal(new[]
            {
                typeof(AnalogueInputParameterId) + ".UncompensatedClipFlag",
                typeof(AnalogueInputWithLineGainParameterId) + ".UncompensatedSignalClipFlag",
                typeof(AnalogueInputWithMicParameterId) + ".UncompensatedClipFlag",
                typeof(DeviceParameterId) + ".OperatingLevelValue"
            }, controls.Except(registered).OrderBy(name => name));
        }

        /// <summary>
        /// A PatchR on the stand-in network, its driver built by the environment's browse: a GPO of its view model (PatchR's GPOs have no ownership),
        /// assigned by the ComponentAssigner as the PatchR handler's LoadDevice does, shows the
        /// device's GPO state, and a press of it reaches the device. The GPO's parameters are connected
        /// as 050's DeviceController connects a channel: a ParameterRangeController whose
        /// FunctionIdFactory takes the device's regularity, the regular one past its index on the host,
        /// and the channel number.
        /// </summary>
        [Fact]
        public void ThePatchRViewModelsGpoFollowsTheDeviceAndSendsBackToIt()
        {
            NetworkIO.Tests.GenericControl.GenericControlTests.ComposeDriver();
            Assert.True(NetworkIO.Tests.MixedFormatStageBox.MixedFormatStageBoxDriverTests.Composed.Value);
            Assert.NotNull(DanteDeviceIOEnvironmentTests.Composed.Value);
            VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(MessageHandler.Instance);
            const uint gpo = (uint)PRIRORA.WelveZo.ParameterId.GpoState;
            byte[] vendor = PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes, model = { 0, 0, 0, 0, 0, 0xAB, 0x17, 0x9e };
            // PatchR's classification names no manufacturer; the device reports no contract version.
            var placed = StandInNetwork.PlaceDevice("patchr-viewmodel", vendor, null, model);
            // Every GPO of the device is on.
            for (uint c = 1; c <= 4; c++) placed.SetParameter(gpo, 1, c);
            DanteDeviceDriver driver = null;
            ParameterRangeController channelControl = null;
            ReadOnlyDistinctCollection<Parameter> parameters = null;
            try
            {
                driver = DanteDeviceIOEnvironmentTests.BrowsedDriver(placed.Name);
                // The driver builds its I/O once it has joined the host.
                Assert.True(SpinWait.SpinUntil(() => driver.GetDeviceIOCollection(SubHostId.Gpi) != null, 5000));
                var output = driver.GetDeviceIOCollection(SubHostId.Gpi).Outputs.OfType<DanteDeviceIO<GpioOutputWithoutOwnershipParameterId>>().First();
                channelControl = new ParameterRangeController(new FunctionIdFactory(AssignerRegularity.PerRemoteIODevice, driver.IndexOnHost + 1, output.Number));
                parameters = new ReadOnlyDistinctCollection<Parameter>(new[] { output.GetDeviceParameter<DeviceParameter>(GpioOutputWithoutOwnershipParameterId.Value).NetParameter });
                channelControl.ConnectParameters(output.ParameterisedNetDomain, parameters);
                // Connected as the device joins the host, before it reports its state (the controller starts Off).
                IxsaRio device = null;
                Assert.True(SpinWait.SpinUntil(() => (device = (IxsaRio)driver.ConMonDeviceHost?.ConMonDevice) != null && device.CommsContractNegotiator.AgreementStatus == AgreementStatus.Agreed, 10000));

                var viewModel = Make<PRIRORA.PatchR.ViewModels.PatchR_FullViewModel>();
                Set(viewModel, nameof(DanteDeviceViewModel.Index), (int)driver.IndexOnHost);
                var gpio = Make<GpioViewModel>();
                var range = Make<GpioRangeViewModel>();
                var gpoViewModel = Make<GpioOutputWithoutOwnershipViewModel>();
                gpoViewModel.GpoNumber = output.Number;
                var gpoControl = Make<LedSwitchAssignerControlViewModel>();
                Set(gpoViewModel, nameof(gpoViewModel.GpOutput), gpoControl);
                Set(range, nameof(range.Gpos), new ReadOnlyObservableCollection<IGpoVm>(new ObservableCollection<IGpoVm> { gpoViewModel }));
                typeof(GpioViewModel).GetField("_gpioRangeViewModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gpio, range);
                Set(viewModel, nameof(viewModel.Gpio), gpio);
                using (var loader = new Loader(viewModel, AssignerFunctionLocation.Here))
                using (var assigner = new ComponentAssigner(loader, false))
                    assigner.AssignComponents();

                Assert.Equal("PatchR.GPIO.IO.Output.State", gpoControl.EventAssignerControl.Name);
                Assert.True(SpinWait.SpinUntil(() => gpoControl.BoolLedState, 5000), "the device's GPO state shown");
                gpoControl.SendPress();
                gpoControl.SendRelease();
                Assert.True(SpinWait.SpinUntil(() => placed.GetParameter(gpo, (uint)output.PriroraConMonComponentsChannelNumber) == 0, 5000), "the press sent to the device");
            }
            finally
            {
                if (parameters != null) channelControl.DisconnectParameters(parameters);
                StandInNetwork.RemoveDevice(placed);
                if (driver != null) DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }
    }
}
