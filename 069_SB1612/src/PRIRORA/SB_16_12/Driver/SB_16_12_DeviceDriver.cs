/*
 * Provides the common base driver for the board family. It builds the local ownership enforcer and
 * selects the builders for AES channels, diagnostic events, Dante modules and channel switch
 * inputs. Counts come from SB_16_12_SpecificationAttribute values. The Dante module and channel
 * switch builds each get one ownership parameter from the subclass, and that parameter is shared
 * by every channel in that collection. The enforcer belongs to the driver, which disposes of it.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.SB_16_12.Driver.Construction;
using PRIRORA.SB_16_12;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_16_12.Driver
{
    internal abstract class SB_16_12_DeviceDriver<TCategory> : DanteDeviceDriver<TCategory>, IOwnable where TCategory : struct
    {
        /// <summary>
        /// Always false, so this driver never asks for overheating to be announced.
        /// </summary>
        public override bool ShouldAnnounceOverheating { get { return false; } }

        /// <summary>
        /// Explicit implementation, so the context is reachable only through an IOwnable reference.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext { get { return ownershipEnforcer.OwnershipContext; } }

        private readonly LocalOwnershipEnforcer<TCategory> ownershipEnforcer;

        protected abstract LocalOwnershipStateDeviceParameter BuildOwnershipEnforcerParameter();

        protected SB_16_12_DeviceDriver(IHostsDevices device, ushort model)
            : base(device, model)
        {
            // The enforcer is assigned before FinishInit runs, so the field is set by the time
            // FinishInit executes.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            FinishInit();
        }

        protected override AudioDeviceIOBuilder GetAesChannelsBuilder()
        {
            return new DigitalInputChannelsBuilder();
        }

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
        {
            return new DiagnosticEventsBuilder();
        }

        private void BuildAndStoreChannelSwitchInputIO()
        {
            // Integer division gives one channel switch input per pair of AES inputs. For example,
            // 16 AES inputs give 8, and 1 gives 0. The result is cast back to ushort.
            var count = (ushort)(SB_16_12_SpecificationAttribute.GetValue<ushort>(this, specification => specification.AesInputCount) / 2);
            // With no channel switch inputs, no collection is built or attached.
            if (count == 0)
            {
                return;
            }

            // The builder is disposed when this block ends, after the collection has been
            // attached.
            using (var builder = new ChannelSwitchInputBuilder
            {
                Count = count
            })
            {
                var collection        = BuildAndAttachDeviceIOCollection(SubHostId.ChannelSwitch, builder);
                // Called once per collection, so every channel switch input shares this single
                // parameter instance.
                var localOwnershipMap = BuildOwnershipEnforcerParameter();

                // Cast throws InvalidCastException if any input in the collection is not a
                // ChannelSwitchInput.
                collection.Inputs.Cast<ChannelSwitchInput>().ForEach(inputChannel => inputChannel.BuildLocalOwnershipEnforcer(localOwnershipMap));
            }
        }

        private void BuildAndStoreDanteModuleIO()
        {
            var count = SB_16_12_SpecificationAttribute.GetValue<ushort>(this, specification => specification.DanteModuleCount);
            if (count == 0)
            {
                return;
            }

            using (var builder = new DanteModuleIOBuilder
            {
                Count = count
            })
            {
                var collection        = BuildAndAttachDeviceIOCollection(SubHostId.DanteModule, builder);
                // Built once here and shared by every module in this collection.
                var localOwnershipMap = BuildOwnershipEnforcerParameter();

                // OfType skips inputs of other types instead of throwing, so plain modules and
                // modules with Src are each wired by their own pass.
                collection.Inputs.OfType<DanteModule>().ForEach(i => i.BuildLocalOwnershipEnforcer(localOwnershipMap));
                collection.Inputs.OfType<DanteModuleWithSrc>().ForEach(i => i.BuildLocalOwnershipEnforcer(localOwnershipMap));
            }
        }

        protected override void BuildAndRegisterMiscIO()
        {
            // Dante modules are built and attached before the channel switch inputs.
            BuildAndStoreDanteModuleIO();
            BuildAndStoreChannelSwitchInputIO();
        }

        protected override string NameFromSubHostId(SubHostId subHostId)
        {
            switch (subHostId)
            {
                // Only Analogue gets a name here; every other sub-host id falls back to the base
                // naming.
                case SubHostId.Analogue: 
                    return "Analogue";
                default:
                    return base.NameFromSubHostId(subHostId);
            }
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
        /// Each read creates new input and output providers and lists input channels before output
        /// channels. Cast is lazy, so a channel that is not IMeterable throws only while the
        /// sequence is being enumerated.
        /// </summary>
        public override IEnumerable<IMeterable> MeteredComponents { get { return GetInputAudioChannelDrivers().RoutingMappedChannels.Concat(GetOutputAudioChannelDrivers().RoutingMappedChannels).Cast<IMeterable>(); } }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The enforcer is disposed only on an explicit Dispose, not on the finalizer
                    // path.
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                // In finally, so base disposal still runs if disposing the enforcer throws.
                base.Dispose(disposing);
            }
        }
    }
}
