/*
 * Base for SB_32_24 Dante device drivers, generic over the parameter id type. Construction builds
 * a local ownership enforcer, which supplies the driver's IOwnable context, before FinishInit is
 * called. The BuildAndRegisterMiscIO override builds Dante modules and then channel switches, each
 * only when the SB_32_24_SpecificationAttribute on the concrete driver gives a non-zero count.
 * Each built item gets its own enforcer, tied to the ownership state parameter that the derived
 * class supplies.
 */
using System.Linq;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;
using PRIRORA.WelveZo;

namespace SB_32_24.Driver
{
    internal abstract class SB_32_24_DeviceDriverBase<TParameterId> : PriroraDanteDeviceDriver<TParameterId>, IOwnable where TParameterId : struct
    {
        private readonly LocalOwnershipEnforcer<TParameterId> ownershipEnforcer;

        protected abstract LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter();

        protected SB_32_24_DeviceDriverBase(IHostsDevices host, ushort index) : base(host, index)
        { 
            // Assigned before FinishInit, so the enforcer already exists if that call leads to
            // code that reads OwnershipContext.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            FinishInit();
        }

        public override bool ShouldAnnounceOverheating => false;

        /// <summary>
        /// Explicit implementation: the context can only be reached through an IOwnable reference.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => ownershipEnforcer.OwnershipContext;

        protected override AudioDeviceIOBuilder GetAesChannelsBuilder() => new DeviceAudioIOBuilder();

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder() => new DiagnosticEventsBuilder();

        private void BuildChannelSwitches()
        {
            // Read from the attribute on the concrete driver class. A count of 0 skips the
            // ChannelSwitch sub-host entirely.
            var count = SB_32_24_SpecificationAttribute.GetValue(this, spec => spec.ChannelSwitchCount);
            if (count != 0)
                using (var builder = new ChannelSwitchInputIOBuilder { Count = count })
                {
                    var collection = BuildAndAttachDeviceIOCollection(SubHostId.ChannelSwitch, builder);
                    // Every channel switch shares the one ownership state from GetLocalOwnershipStateParameter,
                    // so they take and release ownership together with it.
                    var binder = new ChannelSwitchOwnershipBinder();
                    binder.ownershipState = GetLocalOwnershipStateParameter();
                    // Cast throws if any input is not a ChannelSwitchInput, unlike the OfType
                    // filtering that the Dante modules use.
                    collection.Inputs.Cast<ChannelSwitchInput>().ForEach(binder.BindChannelSwitch);
                }
        }

        private void BuildDanteModules()
        {
            // The same zero-count rule applies here, for the DanteModule sub-host.
            var count = SB_32_24_SpecificationAttribute.GetValue(this, spec => spec.DanteModuleCount);
            if (count != 0)
                using (var builder = new DanteModuleIOBuilder { Count = count })
                {
                    var collection = BuildAndAttachDeviceIOCollection(SubHostId.DanteModule, builder);
                    var binder = new DanteModuleOwnershipBinder();
                    binder.ownershipState = GetLocalOwnershipStateParameter();
                    // Each module is bound with the enforcer for its own parameter id type. Inputs
                    // of neither type are skipped without error.
                    collection.Inputs.OfType<DanteModule>().ForEach(binder.BindDanteModule);
                    collection.Inputs.OfType<DanteModuleWithSrc>().ForEach(binder.BindDanteModuleWithSrc);
                }
        }

        protected override void BuildAndRegisterMiscIO()
        {
            // Dante modules are built before channel switches. Each call to GetLocalOwnershipStateParameter
            // happens in this order.
            BuildDanteModules();
            BuildChannelSwitches();
        }
        
        /// <summary>
        /// Only the Audio sub-host is renamed, to Analogue; every other id keeps the base name.
        /// </summary>
        protected override string NameFromSubHostId(SubHostId subHostId) =>
            subHostId == SubHostId.Audio ? "Analogue" : base.NameFromSubHostId(subHostId);

        public override IProvidesAudioChannelDrivers GetInputAudioChannelDrivers() =>
            new InputAudioChannelDriversProvider(this);

        public override IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers() =>
            new OutputAudioChannelDriversProvider(this);

        /// <summary>
        /// Inputs come before outputs. New providers are created on every read, and Cast throws if
        /// a routing-mapped channel is not IMeterable.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IMeterable> MeteredComponents =>
            GetInputAudioChannelDrivers().RoutingMappedChannels.Concat(GetOutputAudioChannelDrivers()
                .RoutingMappedChannels).Cast<IMeterable>();

        protected override void Dispose(bool disposing)
        {
            // The finally block runs base disposal even if the enforcer's Dispose throws. The
            // enforcer is disposed only on the disposing path.
            try
            {
                if (disposing)
                    ownershipEnforcer.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        
        /// <summary>
        /// Holds the ownership state in a field, so BindChannelSwitch can be passed to ForEach as a
        /// method group.
        /// </summary>
        private sealed class ChannelSwitchOwnershipBinder
        {
            public LocalOwnershipStateDeviceParameter ownershipState;
        
            internal void BindChannelSwitch(ChannelSwitchInput channelSwitch) => 
                channelSwitch.BuildLocalOwnershipEnforcer(ownershipState);
        }
        
        private sealed class DanteModuleOwnershipBinder
        {
            public LocalOwnershipStateDeviceParameter ownershipState;

            internal void BindDanteModule(DanteModule module) =>
                module.BuildLocalOwnershipEnforcer<DanteModuleParameterId>(ownershipState);

            internal void BindDanteModuleWithSrc(DanteModuleWithSrc module) =>
                module.BuildLocalOwnershipEnforcer<DanteModuleWithSrcParameterId>(ownershipState);
        }
    }
}
