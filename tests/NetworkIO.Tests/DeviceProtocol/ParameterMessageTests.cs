using System.Linq;
using System.Threading;
using DanteFacade;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Ownership;
using NetworkIO.Tests.TempestDanteIODevice;
using Xunit;
using MessageHandler = PRIRORA.WelveZo.Implementation.Messaging.MessageHandler;

namespace NetworkIO.Tests.DeviceProtocol
{
    [Collection("Console")]
    public class ParameterMessageTests
    {
        /// <summary>
        /// A browsed A16.D16 gets its driver from the environment's browse, whose WelveZo device agrees its
        /// contract with the placed device; an input mute set through the driver's parameter reaches the
        /// device as the vendor protocol's input mute of that channel.
        /// </summary>
        [Fact]
        public void AnInputMuteSetOnTheDriverReachesTheDeviceAsItsWelveZoParameter()
        {
            Assert.True(NetworkIO.Tests.MixedFormatStageBox.MixedFormatStageBoxDriverTests.Composed.Value);
            Assert.NotNull(DanteDeviceIOEnvironmentTests.Composed.Value);
            // As 084's CoreComponentsInitialiser registers it: the devices' control answers reach 013's gateway.
            VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(MessageHandler.Instance);
            // The driver's input mute: AnalogueInputParameterId.Ownership, [ParameterId(ParameterId.InputMute)].
            const uint mute = (uint)ParameterId.InputMute;
            byte[] vendor = PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes, model = { 0, 0, 0, 0, 0, 0xAB, 0x17, 0x99 };
            // The maker's devices browse with the manufacturer text 084's PriroraDeviceClassification reads; the driver
            // names no contract versions (no Versions attribute) and agrees a device that reports none.
            var placed = StandInNetwork.PlaceDevice("a16d16-message", vendor, System.Text.Encoding.ASCII.GetBytes("PRIRORA\0"), model);
            // The device holds the mute of each of its 16 inputs (unmuted), which its bulk status reports.
            for (uint c = 1; c <= 16; c++) placed.SetParameter(mute, 0, c);
            DanteDeviceDriver driver = null;
            try
            {
                driver = DanteDeviceIOEnvironmentTests.BrowsedDriver(placed.Name);
                IxsaRio device = null;
                Assert.True(SpinWait.SpinUntil(() => (device = (IxsaRio)driver.ConMonDeviceHost?.ConMonDevice) != null && device.CommsContractNegotiator.AgreementStatus != AgreementStatus.Pending, 10000));
                Assert.Equal(AgreementStatus.Agreed, device.CommsContractNegotiator.AgreementStatus);

                var input = driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.OfType<DanteDeviceIO<AnalogueInputParameterId>>().First();
                var channel = (uint)input.PriroraConMonComponentsChannelNumber;
                // As a control does: the channel is owned before it is changed.
                var ownership = input.GetDeviceParameter<LocalOwnershipStateDeviceParameter>(AnalogueInputParameterId.LocalOwnershipState);
                // The request is taken once the device's status has reached the parameter, and the channel is
                // owned once the device has answered: only then does it take changes.
                Assert.True(SpinWait.SpinUntil(() => ownership.RequestSet(OwnershipState.OwnedByMe), 5000));
                Assert.True(SpinWait.SpinUntil(() => ownership.FormattedValue == OwnershipState.OwnedByMe, 5000));
                Assert.True(input.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.Ownership).RequestSet(true));
                Assert.True(SpinWait.SpinUntil(() => placed.GetParameter(mute, channel) == 1, 5000));
            }
            finally
            {
                StandInNetwork.RemoveDevice(placed);
                if (driver != null) DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }
    }
}
