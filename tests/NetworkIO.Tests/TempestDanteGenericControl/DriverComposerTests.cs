using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using NetworkIO.Tests.TempestDanteIODevice;
using DanteFacade;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.GenericControl;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assignment;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using MessageHandler = PRIRORA.WelveZo.Implementation.Messaging.MessageHandler;

namespace NetworkIO.Tests.TempestDanteGenericControl
{
    /// <summary>
    /// 085's DriverComposer as the Controller's ControllerDriverComposer runs it: the Dante devices
    /// monitor gives each Dante device on DanteDevicesHost a DeviceController and reports its index
    /// through the function 049's index allocations monitor reads; a D64 browsed on the stand-in
    /// network gets the device functions and ownership controllers this composer registers.
    /// </summary>
    [Collection("Console")]
    public class DriverComposerTests
    {
        /// <summary>Once per process: the composer registers one-per-process factories.</summary>
        internal static readonly Lazy<bool> Composed = new Lazy<bool>(() =>
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            DriverComposer.ComposeDriver();
            return true;
        });

        private static EventAssignerControl Show(string name, FunctionId functionId, Action<ValueEventArgs> shown)
        {
            var control = new EventAssignerControl(name, AssignerRegularity.PerAutomatic, 0, 0);
            control.DisplayChanged += (sender, e) => shown(e);
            AssignerTests.TheAssigner.AssignById(control, functionId, AssignerFunctionLocation.Here);
            return control;
        }

        [Fact]
        public void ABrowsedDanteDeviceGetsAControllerItsIndexIsReportedAllocatedAndItsFunctionsShowIt()
        {
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            Assert.True(Composed.Value);
            List<int> allocated = null;
            Show("GcAllocatedIndices", new FunctionId("PerRemoteIODevice", AssignerRegularity.PerRemoteIODevice, 0, 0),
                e => { if (e is IntListValueEventArgs list) allocated = list.IntListValue; });
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(GlobalDanteDeviceDriversFactoryTests.Factory);
            var node = new BrowsedDeviceProperties("gc-composed", new DeviceId(1, 2, 3, 4, 5, 6, 7, 31), GlobalDanteDeviceDriversFactoryTests.BoxModel, "Test Maker");

            var driver = builder.BuildDriverForBrowsedDevice(node, type => true).Single();
            try
            {
                // Every hosted device's index (devices this class's other tests browsed stay hosted until offline).
                Assert.Equal(DanteDevicesHost.Instance.HostedDevices.Select(d => (int)d.IndexOnHost).OrderBy(i => i), allocated.OrderBy(i => i));
                // The controller's components take the regular, one past the hosting index.
                LedStatus browsed = LedStatus.NotSet;
                Show("GcComposedBrowsed", new FunctionId("DeviceHasBeenBrowsed", AssignerRegularity.PerRemoteIODevice, driver.IndexOnHost + 1, 0),
                    e => { if (e is LedValueEventArgs led) browsed = led.LedStatus; });
                Assert.Equal(LedStatus.On, browsed);
            }
            finally
            {
                DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            }
        }

        /// <summary>The words of a device's own ownership domain as its driver addresses it: Device (0), no index, tier 1.</summary>
        private const uint DeviceDomain = 0, NoIndex = 0, DeviceTier = 1;

        /// <summary>
        /// A D64 placed on the stand-in network (reporting <paramref name="owner"/> as the owner of its
        /// own domain, if given) and browsed by the environment, with the drivers composed as
        /// the Controller's composers register them (054's and the mixed-format boxes', 050's and
        /// 052's factories, this composer); returned once its WelveZo device has agreed its contract.
        /// </summary>
        private static (StandInDevice, DanteDeviceDriver) BrowseD64(string name, string owner = null)
        {
            Assert.True(NetworkIO.Tests.MixedFormatStageBox.MixedFormatStageBoxDriverTests.Composed.Value);
            NetworkIO.Tests.GenericControl.GenericControlTests.ComposeDriver();
            Assert.True(Composed.Value);
            Assert.NotNull(DanteDeviceIOEnvironmentTests.Composed.Value);
            VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(MessageHandler.Instance);
            byte[] vendor = PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes, model = { 0, 0, 0, 0, 0, 0xAB, 0x17, 0x9b };
            var placed = StandInNetwork.PlaceDevice(name, vendor, System.Text.Encoding.ASCII.GetBytes("PRIRORA\0"), model);
            // Held before the device's status is asked for, which follows its browse and contract.
            if (owner != null) placed.SetOwner(DeviceDomain, NoIndex, DeviceTier, 0x5EA7, owner);
            var driver = DanteDeviceIOEnvironmentTests.BrowsedDriver(name);
            var device = (IxsaRio)driver.ConMonDeviceHost.ConMonDevice;
            Assert.True(SpinWait.SpinUntil(() => device.CommsContractNegotiator.AgreementStatus == AgreementStatus.Agreed, 10000));
            return (placed, driver);
        }

        /// <summary>The device leaves the network and its driver, still online, is purged.</summary>
        private static void Remove(StandInDevice placed, DanteDeviceDriver driver, DeviceOwnershipViewModel ownership = null)
        {
            ownership?.OwnerName.EventAssignerControl?.PrepareForDestroy();
            ownership?.LocalOwnership.EventAssignerControl?.PrepareForDestroy();
            ownership?.LocalOwnershipSwitch.EventAssignerControl?.PrepareForDestroy();
            StandInNetwork.RemoveDevice(placed);
            DanteDeviceIOEnvironmentTests.Purge(driver);
        }

        private static T Make<T>() where T : class => (T)FormatterServices.GetUninitializedObject(typeof(T));

        private static void Set(object owner, string property, object value) => owner.GetType().GetProperty(property).SetValue(owner, value);

        /// <summary>
        /// The ownership view model of a D64 view model (055's DeviceOwnershipViewModel) with its three
        /// controls, assigned by the ComponentAssigner as the D64 handler's LoadDevice does. The view
        /// models need WPF, so they are made uninitialized.
        /// </summary>
        private static DeviceOwnershipViewModel AssignOwnership(DanteDeviceDriver driver)
        {
            var viewModel = Make<PRIRORA.D64.ViewModels.D64_ViewModel>();
            Set(viewModel, nameof(DanteDeviceViewModel.Index), (int)driver.IndexOnHost);
            var ownership = Make<DeviceOwnershipViewModel>();
            Set(ownership, nameof(ownership.OwnerName), Make<LabelDisplayViewModel>());
            Set(ownership, nameof(ownership.LocalOwnership), Make<EnumAssignerControlViewModel<OwnershipState>>());
            Set(ownership, nameof(ownership.LocalOwnershipSwitch), Make<LedSwitchAssignerControlViewModel>());
            Set(viewModel, nameof(viewModel.Ownership), ownership);
            using (var loader = new Loader(viewModel, AssignerFunctionLocation.Here))
            using (var assigner = new ComponentAssigner(loader, false))
                assigner.AssignComponents();
            return ownership;
        }

        [Fact]
        public void TheAssignerListsTheBrowsedDevicesAddressSampleRateMakerModelAndOwnerFunctionsNextToItsName()
        {
            var (placed, driver) = BrowseD64("gc-d64-functions");
            try
            {
                string functions = global::CmdInterpTests.Type($"ASSigner LFuncs -a PerRemoteIODevice -r {driver.IndexOnHost + 1} -i 0\n");
                foreach (string name in new[] { "DeviceName", "DeviceIpAddresses", "DeviceSampleRate", "DeviceManufacturer", "DeviceModel", "PRIRORA.MixedFormatStageBox.DeviceParameterId.OwnerName" })
                    Assert.Contains($"Name: \"{name}\"  Regularity: PerRemoteIODevice  Regular: {driver.IndexOnHost + 1}  Index: 0", functions);
            }
            finally
            {
                Remove(placed, driver);
            }
        }

        [Fact]
        public void PressingTheOwnershipSwitchTakesTheDeviceIntoOwnership()
        {
            // The device reports its own domain unowned (Owner.None).
            var (placed, driver) = BrowseD64("gc-d64-ownership", string.Empty);
            DeviceOwnershipViewModel ownership = null;
            try
            {
                ownership = AssignOwnership(driver);
                // A device at this index before may have left its state with the function; it is not owned.
                Assert.NotEqual(OwnershipState.OwnedByMe, ownership.LocalOwnership.Value);

                ownership.LocalOwnershipSwitch.SendPress();
                ownership.LocalOwnershipSwitch.SendRelease();
                Assert.True(SpinWait.SpinUntil(() => placed.GetOwnerName(DeviceDomain, NoIndex, DeviceTier) == ProcessUtil.MachineName, 5000), "the device owned by this machine");
                Assert.Equal(OwnershipState.OwnedByMe, ownership.LocalOwnership.Value);
                Assert.True(ownership.LocalOwnershipSwitch.BoolLedState);
                // Released, so that the function recalls no ownership into the next device at this index.
                ownership.LocalOwnership.Send(OwnershipState.NotOwned);
                Assert.True(SpinWait.SpinUntil(() => placed.GetOwnerName(DeviceDomain, NoIndex, DeviceTier) == string.Empty, 5000), "the device released");
            }
            finally
            {
                Remove(placed, driver, ownership);
            }
        }

        [Fact]
        public void TheOwnerNameShowsTheOwnerTheDeviceReports()
        {
            var (placed, driver) = BrowseD64("gc-d64-owner", "other-desk");
            DeviceOwnershipViewModel ownership = null;
            try
            {
                ownership = AssignOwnership(driver);
                Assert.True(SpinWait.SpinUntil(() => ownership.OwnerName.Label == "other-desk", 10000), "the reported owner shown, not " + ownership.OwnerName.Label);
            }
            finally
            {
                Remove(placed, driver, ownership);
            }
        }
    }
}
