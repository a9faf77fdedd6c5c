/*
 * Extends the stage box driver with compensated-device parameters, and builds its driver id by
 * appending ".Comp" to the id converted from the Dante device id. When IO is built, the base class
 * registers IO first, then the audio sub-host's inputs get gain conditioning from this driver, and
 * their signal clip flags are fed to the AnySignalClipped parameter. Inputs must exist before they
 * can be conditioned or registered, which fixes the order of calls.
 */
namespace DanteStageBox.Driver
{
    using DanteFacade;
    using PRIRORA.DanteStageBox;
    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DanteStageBox.Driver.Construction;
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.TempestDante;
    using PRIRORA.TempestDante.IODevice;
    using PRIRORA.TempestDante.IODevice.Construction;
    using PRIRORA.TempestDante.IODevice.Control;
    using System.Linq;

    /// <summary>
    /// Parameters are keyed by CompensatedDeviceParameterId, so every GetDeviceParameter lookup
    /// here uses that enum.
    /// </summary>
    internal abstract class CompensatedStageBoxDeviceDriver : StageBoxDeviceDriver<CompensatedDeviceParameterId>, IProvidesAnalogueGainConditioning
    {
        /// <summary>
        /// For example, a converted id "X" becomes "X.Comp".
        /// </summary>
        internal const string CompensatedDriverIdSuffix = ".Comp";

        protected CompensatedStageBoxDeviceDriver(DeviceDriverConstructionArgs constructionArgs, DanteChannelRanges channelRanges) : base(constructionArgs, channelRanges)
        {
        }

        internal static string BuildCompensatedDriverId(DeviceId deviceId)
        {
            return DanteDeviceDriver.ConvertDanteDeviceIdToDriverId(deviceId) + CompensatedDriverIdSuffix;
        }

        /// <summary>
        /// Routes the base class's id construction through the static helper, so instance and
        /// static ids agree.
        /// </summary>
        protected override string BuildDeviceId(DeviceId danteDeviceId)
        {
            return BuildCompensatedDriverId(danteDeviceId);
        }

        public IntDeviceParameter OperatingLevel =>
            base.GetDeviceParameter<IntDeviceParameter>(CompensatedDeviceParameterId.OperatingLevel);

        public SwitchDeviceParameter AutoPadEnable =>
            base.GetDeviceParameter<SwitchDeviceParameter>(CompensatedDeviceParameterId.AutoPadEnable);

        protected override void BuildAndRegisterIO(Host netHost)
        {
            // Runs first so the audio IO collection exists before it is fetched.
            base.BuildAndRegisterIO(netHost);
            DeviceIOCollection signalBank = base.GetDeviceIOCollection(SubHostId.Audio);
            // Every signal input must be a IGainAdjustmentOwner, or Cast throws while the query is
            // enumerated.
            GainConditioningExtensions.ApplyGainConditioning(from input in signalBank.Inputs.Cast<IGainAdjustmentOwner>() select input, this);
            this.RegisterSignalClipFlags(signalBank);
        }

        /// <summary>
        /// Cast and ToArray run at once, so any input that is not a CompensatedAudioInputChannel
        /// throws here; an empty collection registers an empty array.
        /// </summary>
        public void RegisterSignalClipFlags(DeviceIOCollection ioCollection)
        {
            // Every input's signal clip flags are flattened into one array, so the combined
            // parameter sees all inputs' flags together.
            BoolDeviceParameter<bool>[] switchParameters = ioCollection.Inputs
                .Cast<CompensatedAudioInputChannel>()
                .SelectMany(input => input.SignalClipFlags)
                .ToArray<BoolDeviceParameter<bool>>();
            base.GetDeviceParameter<LogicalOrDeviceParameter>(CompensatedDeviceParameterId.AnySignalClipped)
                .RegisterSwitchParameters(switchParameters);
        }

        /// <summary>
        /// Uses the channel ranges passed in at construction.
        /// </summary>
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder() =>
            new DanteAudioDeviceIOBuilder(this.DanteChannelRanges);
    }
}
