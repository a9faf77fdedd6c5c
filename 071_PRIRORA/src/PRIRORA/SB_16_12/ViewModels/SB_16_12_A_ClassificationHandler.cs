/*
 * Maps the "SB 16.12" device classification to a view model tree for the rev A unit. The handler's
 * BuildDanteDeviceViewModel returns a new SB_16_12_A_ViewModel, whose parameterless constructor
 * chains to a private one with fixed channel, fader and module counts. That constructor creates
 * every child component and control and registers them together through AddChildren. The SRC
 * switch is not stored but read on demand from the second Dante module, and Regular turns the
 * zero-based Index into a one-based scope specifier.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using SB_16_12.ViewModels;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Classification handler for the SB 16.12
    /// </summary>
    [DeviceClassification("SB 16.12")]
    public sealed class SB_16_12_A_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SB_16_12_A_ClassificationHandler"/> class.
        /// </summary>
        public SB_16_12_A_ClassificationHandler()
        {
        }

        /// <inheritdoc />
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            // A new view model is built on each call, so devices never share an instance.
            return new SB_16_12_A_ViewModel();
        }
    }

    /// <summary>
    /// Container view model for the SB 16.12 rev A.
    /// </summary>
    [ScopeNamePrefix("NetIoSB1612A.")]
    [ScopeRegularity(AssignerRegularity.PerRemoteIODevice)]
    [DeviceClassification("SB 16.12")]
    public class SB_16_12_A_ViewModel : SB_16_12_ViewModel,
        IOwnable, IHasChannels, IHasAesChannels, IHasOperatingLevel, IHasDanteModules, IHasSrcOnSecondDanteModule,
        IHasRecalibrateAll, IResettable
    {
        /// <inheritdoc />
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        /// <inheritdoc />
        [AssignableComponent(nameof(OperatingLevel))]
        public IOperatingLevel OperatingLevel { get; private set; }

        /// <inheritdoc />
        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership { get; private set; }

        /// <inheritdoc />
        [AssignableComponent(nameof(Channels))]
        public IChannelsVm Channels { get; private set; }

        /// <inheritdoc />
        [AssignableComponent(nameof(AesChannels))]
        public IAesChannelsVm AesChannels { get; private set; }

        /// <inheritdoc />
        [AssignableComponent(nameof(DanteModules))]
        public IDanteModulesVm DanteModules { get; private set; }

        /// <inheritdoc />
        [DeviceControl(nameof(RecalibrateAll), (DeviceParameterId)SB_16_12.DeviceParameterId.SecondaryPowerSupplyState)]
        public LedSwitchAssignerControlViewModel RecalibrateAll { get; private set; }

        /// <inheritdoc />
        [AssignableControl(
                "DeviceReset",
                SB_16_12.DeviceParameterId.ResetDevice,
                null)]
        public LedSwitchAssignerControlViewModel Reset { get; private set; }

        /// <inheritdoc cref="IHasSrcOnSecondDanteModule.SrcOnSecondDanteModuleEnabled"/>
        public LedSwitchAssignerControlViewModel SrcOnSecondDanteModuleEnabled
        {
            // This is computed on every read rather than cached, so it reflects whichever module
            // object is at that position at the time.
            get
            {
                // Index 1 is the second Dante module, which with the default count of two is the
                // last one. If that module does not implement IDanteModuleWithSrcVm, the as cast
                // yields null.
                var module1 = DanteModules.Modules[1] as IDanteModuleWithSrcVm;
                // The null-conditional operator returns null instead of throwing when the module
                // has no SRC support.
                return module1?.SrcEnabled;
            }
        }

        /// <inheritdoc />
        protected override string UserFriendlyClassification => "SB 16.12";

        /// <inheritdoc />
        public SB_16_12_A_ViewModel()
            : this(16, 8, 4, 4, 2)
        {
        }

        /// <summary>
        /// The public constructor passes 16 digital outputs, 8 faders, 4 AES channels, 4 AES faders
        /// and 2 Dante modules. The base arguments 1, 2, 1 are in the positions the rev B view
        /// model fills with its encoder switch event, LED and latched switch counts.
        /// </summary>
        private SB_16_12_A_ViewModel(
            int numDigitalOutputs,
            int numFaders,
            int numAesChannels,
            int numAesFaders,
            int numDanteModules)

            : base(1, 2, 1)
        {
            // Each interface-typed property is assigned inside the array initializer and cast back
            // to its concrete type so it fits the ViewModel array. After this call every component
            // property is non-null and registered as a child.
            AddChildren(
                new ViewModel[]
                {
                    (OperatingLevel = new OperatingLevelViewModel()) as OperatingLevelViewModel,
                    (Ownership = new DeviceOwnershipViewModel()) as DeviceOwnershipViewModel,
                    (Channels = new ChannelsViewModel(numDigitalOutputs, numFaders)) as ChannelsViewModel,
                    (AesChannels = new DigitalChannelsViewModel(numAesChannels, numAesFaders)) as DigitalChannelsViewModel,
                    (DanteModules = new DanteModulesViewModel(numDanteModules)) as DanteModulesViewModel,
                    RecalibrateAll = new LedSwitchAssignerControlViewModel(),
                    Reset = new LedSwitchAssignerControlViewModel()
                });
        }
    }
}
