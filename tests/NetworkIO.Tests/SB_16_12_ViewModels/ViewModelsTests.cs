using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DanteFacade;
using NetworkIO.Tests.TempestDanteIODevice;
using PRIRORA.IODevice;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using Xunit;

namespace NetworkIO.Tests.SB_16_12_ViewModels
{
    /// <summary>
    /// 071's view models are compile-only under Mono (every view model's constructor takes WPF's
    /// dispatcher): what runs are their handlers and the names their attributes give the controls.
    /// </summary>
    [Collection("Console")]
    public class ViewModelsTests
    {
        [Fact]
        public void TheHandlersRegisteredAsTheControllerRegistersThemClaimTheirDriversClassifications()
        {
            var handlers = new ClassificationsHandler[] { new SB_16_12_A_ClassificationHandler(), new SB_16_12_B_ClassificationHandler() };
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(handlers);

            Assert.Equal(new Classification[] { new SB_16_12_A_DeviceClassification() }, handlers[0].HandledClassifications);
            Assert.Equal(new Classification[] { new SB_16_12_B_DeviceClassification() }, handlers[1].HandledClassifications);
        }

        // Labels the view models show that no driver parameter stands behind (added to 069's enums).
        private static readonly string[] NoParameter =
        {
            "PRIRORA.SB_16_12.AnalogueInputParameterId.MicGainLabel", "PRIRORA.SB_16_12.AnalogueInputParameterId.LineGainLabel",
            "PRIRORA.SB_16_12.CompensatedAnalogueInputParameterId.normGainLabel", "PRIRORA.SB_16_12.CompensatedAnalogueInputParameterId.normMicGainLabel",
        };

        private static string[] ParameterNamesOfABrowsed(byte model, byte last)
        {
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            Assert.True(NetworkIO.Tests.SB_16_12.DriverComposerTests.Composed.Value);
            var node = new BrowsedDeviceProperties("sb1612-vm", new DeviceId(1, 2, 3, 4, 5, 6, 0x71, last), new Id64(0, 0, 0, 0, 0, model, 0x17, 0x97), "PRIRORA");
            var driver = builder.BuildDriverForBrowsedDevice(node, type => true).Cast<DanteDeviceDriver>().Single();
            try
            {
                return driver.Parameters.Concat(driver.SelectAllIO().SelectMany(io => io.DeviceParameters))
                    .Select(parameter => parameter.NetParameter.Name).ToArray();
            }
            finally
            {
                DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }

        /// <summary>
        /// 091's ComponentAssigner names a control's function "enum type.member" (plus the control's
        /// suffix) at the device view model's scope; 048 names the driver's parameter the same way and
        /// 085 registers the device's functions PerRemoteIODevice.
        /// </summary>
        [Fact]
        public void EveryParameterControlOfTheViewModelsFollowsAParameterOfTheBrowsedDriver()
        {
            var parameters = ParameterNamesOfABrowsed(0xAB, 11).Concat(ParameterNamesOfABrowsed(0xBB, 12));
            var controls = from type in typeof(SB_16_12_A_ViewModel).Assembly.GetTypes()
                           from property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                           let control = property.GetCustomAttribute<AssignableControlAttribute>()
                           where control?.ParameterId != null
                           select control.ParameterId.GetType() + "." + control.ParameterId;

            Assert.Equal(NoParameter.OrderBy(name => name), controls.Distinct().Except(parameters).OrderBy(name => name));
            Assert.All(new[] { typeof(SB_16_12_A_ViewModel), typeof(SB_16_12_B_ViewModel) },
                type => Assert.Equal(AssignerRegularity.PerRemoteIODevice, type.GetCustomAttribute<ScopeRegularityAttribute>().Regularity));
        }

        [Fact]
        public void ShowingTheOutputsWithNothingSelectedKeepsTheCompensatedOutputSelectionUntilAReset()
        {
            // 021's outputs view calls (false, true, false) when it shows with no selection and
            // (false, true, true) when it hides; the constructor needs WPF's dispatcher.
            var channels = (IChannelsVm)FormatterServices.GetUninitializedObject(typeof(CompensatedChannelsViewModel));
            var channel = new NetworkIO.Tests.SB_32_24ViewModels.ViewModelsTests.SelectableChannel();
            channels.SelectedOutputChannel = channel;

            channels.SetSelectedChannel(false, true, false);
            Assert.Same(channel, channels.SelectedOutputChannel);
            channels.SetSelectedChannel(false, true, true);
            Assert.Null(channels.SelectedOutputChannel);
        }
    }
}
