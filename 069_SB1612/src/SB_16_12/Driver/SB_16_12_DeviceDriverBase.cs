/*
 * Shared base for both SB 16.12 drivers, generic over the parameter id enum each variant uses. The
 * constructor builds a local ownership enforcer, which is exposed through IOwnable and disposed
 * with the driver, and then calls FinishInit. During misc IO construction the base builds Dante
 * modules first and channel-switch inputs second. Each count is read from the
 * SB_16_12_Specification attribute on the concrete class, and every built item gets an enforcer
 * fed by the subclass's local ownership state parameter. The base also names the audio sub-host
 * "Analogue" and meters the routing-mapped channels of both inputs and outputs.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver
{
    internal abstract class SB_16_12_DeviceDriverBase<TParameterId> : PriroraDanteDeviceDriver<TParameterId>, IOwnable
        where TParameterId : struct
    {
        #region Constructors

        /// <summary>
        /// The readonly enforcer is assigned before FinishInit is called, so it is already set by
        /// the time FinishInit runs.
        /// </summary>
        protected SB_16_12_DeviceDriverBase(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
            _localOwnershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer<TParameterId>(this);
            FinishInit();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Overheating is never announced through the base, even though both subclasses register
        /// clip flags on the OverheatFlagAttribute parameter.
        /// </summary>
        public override bool ShouldAnnounceOverheating { get { return false; } }

        /// <summary>
        /// Explicit implementation, so the context is reachable only through an IOwnable reference
        /// and comes from the enforcer built in the constructor.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext { get { return _localOwnershipEnforcer.OwnershipContext; } }

        protected override AudioDeviceIOBuilder GetAesChannelsBuilder()
        {
            return new DigitalInputChannelsBuilder();
        }

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
        {
            return new DiagnosticEventsBuilder();
        }

        /// <summary>
        /// Dante modules are built before channel-switch inputs; both call
        /// GetLocalOwnershipStateParameter, so the subclass parameter must already exist.
        /// </summary>
        protected override void BuildAndRegisterMiscIO()
        {
            BuildDanteModules();
            BuildAesInputs();
        }

        /// <summary>
        /// Only the audio sub-host is renamed; every other id keeps the base naming.
        /// </summary>
        protected override string NameFromSubHostId(SubHostId subHostId)
        {
            if (subHostId == SubHostId.Audio)
            {
                return "Analogue";
            }
            return base.NameFromSubHostId(subHostId);
        }

        public override IProvidesAudioChannelDrivers GetInputAudioChannelDrivers()
        {
            return new InputAudioChannelDriversProvider(this);
        }

        public override IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers()
        {
            return new OutputAudioChannelDriversProvider(this);
        }

        /// <summary>
        /// Recomputed on every read: new providers are created, and inputs come before outputs.
        /// Cast throws if a routing-mapped channel is not IMeterable.
        /// </summary>
        public override IEnumerable<IMeterable> MeteredComponents
        {
            get
            {
                return GetInputAudioChannelDrivers().RoutingMappedChannels.
                    Concat<DanteDeviceIO>(GetOutputAudioChannelDrivers().RoutingMappedChannels).
                    Cast<IMeterable>();
            }
        }

        /// <summary>
        /// The enforcer is disposed only on explicit disposal, and base disposal still runs in the
        /// finally block if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    _localOwnershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Privates/Internals

        private readonly LocalOwnershipEnforcer<TParameterId> _localOwnershipEnforcer;

        /// <summary>
        /// Each variant returns the parameter from its own id set; the builders below attach every
        /// channel-switch input and Dante module to it.
        /// </summary>
        protected abstract LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter();

        private void BuildAesInputs()
        {
            // Integer division halves the AES input count. A value of 4 gives 2 channel-switch
            // inputs, 5 also gives 2, and 0 or 1 give 0, in which case no collection is built.
            var count = (ushort)(SB_16_12_SpecificationAttribute.GetValue<ushort>(this, spec => spec.AesInputCount) / 2);
            if (count != 0)
            {
                // The builder is disposed once the collection is attached, after each input has
                // its enforcer.
                using (var builder = new ChannelSwitchInputBuilder { Count = count })
                {
                    var deviceIOCollection = BuildAndAttachDeviceIOCollection(SubHostId.ChannelSwitch, builder);
                    var ownershipState = GetLocalOwnershipStateParameter();
                    deviceIOCollection.Inputs.Cast<ChannelSwitchInput>().
                        ForEach(input => input.BuildLocalOwnershipEnforcer(ownershipState));
                }
            }
        }

        private void BuildDanteModules()
        {
            // A count of 0 skips building, so no Dante module collection is attached.
            var count = SB_16_12_SpecificationAttribute.GetValue<ushort>(this, spec => spec.DanteModuleCount);
            if (count != 0)
            {
                using (var builder = new DanteModuleIOBuilder { Count = count })
                {
                    var deviceIOCollection = BuildAndAttachDeviceIOCollection(SubHostId.DanteModule, builder);
                    var ownershipState = GetLocalOwnershipStateParameter();
                    // OfType filters by runtime type, so each module kind gets an enforcer typed
                    // to its own parameter id enum.
                    deviceIOCollection.Inputs.OfType<DanteModule>().
                        ForEach(module => module.BuildLocalOwnershipEnforcer<DanteModuleParameterId>(ownershipState));
                    deviceIOCollection.Inputs.OfType<DanteModuleWithSrc>().
                        ForEach(module => module.BuildLocalOwnershipEnforcer<DanteModuleWithSrcParameterId>(ownershipState));
                }
            }
        }

        #endregion
    }
}
