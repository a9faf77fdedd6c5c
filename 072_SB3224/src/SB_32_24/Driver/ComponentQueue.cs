/*
 * Abstract Dante device driver that also holds a device-level local ownership enforcer and adds
 * miscellaneous IO. The constructor builds the enforcer before calling FinishInit.
 * BuildAndRegisterMiscIO then attaches Dante modules on the Gpio sub-host, followed by
 * channel-switch inputs on the DSP sub-host. Each count comes from the device's specification
 * attribute, and a count of zero skips that step. Every channel-switch input gets its own
 * enforcer, all bound to the state parameter the subclass supplies through ConnectActivity.
 * Disposal releases the enforcer before the base driver.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
    [SuppressMessage( "ReSharper", "InconsistentNaming" )]
    abstract class ComponentQueue< TParameterId > : DanteDeviceDriver< TParameterId >, IOwnable
        where TParameterId : struct
    {
        // explicit as multiple user model may also be shared
        readonly LocalOwnershipEnforcer<TParameterId>           ownershipEnforcer;

        /// <summary>
        /// Subclasses return the parameter holding local ownership state. It is fetched once per
        /// BuildChannelSwitchInputs call and shared by every channel-switch input's enforcer.
        /// </summary>
        protected abstract LocalOwnershipStateDeviceParameter ConnectActivity();

        protected ComponentQueue([NotNull] IHostsDevices hostsDevices, ushort number)
        : base( hostsDevices,
                number )
        {
            // Assigned before FinishInit runs, so anything reached from there that reads
            // OwnershipContext finds a built enforcer rather than null.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer<TParameterId>();
            FinishInit();
        }
        IOwnershipContext IOwnable.OwnershipContext => ownershipEnforcer.OwnershipContext;

        /// <summary>
        /// AES channels pair ContextEditor inputs with DatabaseDesigner outputs.
        /// </summary>
        protected override AudioDeviceIOBuilder GetAesChannelsBuilder() => new PathSettings();

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder() => new ActionResolver();
        /// <summary>
        /// Builds the channel-switch inputs under the DSP sub-host, using ChannelSwitchCount from
        /// the specification attribute. With a count of 0, nothing is built, attached or fetched.
        /// </summary>
        void BuildChannelSwitchInputs()
        {
            ushort count = SB_32_24_SpecificationAttribute.GetValue<ushort>( this, specification => specification.ChannelSwitchCount );

            if ( count > 0 )
            {
                MemoryInvoker inputBuilder = new MemoryInvoker();

                inputBuilder.Count = count;

                // inputBuilder and builder are the same object. It is disposed after the
                // collection is attached and every enforcer has been built.
                using ( MemoryInvoker builder = inputBuilder )
                {
                    DeviceIOCollection collection = BuildAndAttachDeviceIOCollection( SubHostId.DSP,
                                                                                      builder );

                    // Called only when at least one input exists, and only after the collection is
                    // attached.
                    LocalOwnershipStateDeviceParameter ownershipState = ConnectActivity();

                    // The Cast relies on every input in this collection being a
                    // ChannelSwitchInput, which is the only type MemoryInvoker.BuildOne returns.
                    // Each input gets an enforcer bound to the same ownershipState.
                    collection.Inputs.Cast<ChannelSwitchInput>().ForEach( BuildOwnershipEnforcer );

                    void BuildOwnershipEnforcer( ChannelSwitchInput input ) => input.BuildLocalOwnershipEnforcer( ownershipState );
                }
            }
        }
        /// <summary>
        /// Builds Dante modules under the Gpio sub-host through TreeNodeType, using
        /// DanteModuleCount. A count of 0 skips the whole step.
        /// </summary>
        void BuildDanteModules()
        {
            ushort count = SB_32_24_SpecificationAttribute.GetValue<ushort>( this, specification => specification.DanteModuleCount );

            if ( count > 0 )
            {
                TreeNodeType moduleBuilder = new TreeNodeType();

                moduleBuilder.Count = count;

                using ( TreeNodeType builder = moduleBuilder )
                {
                    BuildAndAttachDeviceIOCollection( SubHostId.Gpio,
                                                      builder );
                }
            }
        }
        /// <summary>
        /// Dante modules are attached before channel-switch inputs.
        /// </summary>
        protected override void BuildAndRegisterMiscIO()
        {
            BuildDanteModules();

            BuildChannelSwitchInputs();
        }
        /// <summary>
        /// The DANTE sub-host is named "Analogue"; every other id falls back to the base name.
        /// </summary>
        protected override string NameFromSubHostId( SubHostId subHostId )
        {
            if ( subHostId == SubHostId.DANTE )
                return "Analogue";

            return base.NameFromSubHostId( subHostId );
        }
        public override IProvidesAudioChannelDrivers GetInputAudioChannelDrivers() => new InputAudioChannelDriversProvider( this );

        public override IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers() => new OutputAudioChannelDriversProvider( this );

        /// <summary>
        /// Each read builds new input and output providers and concatenates their routing-mapped
        /// channels, inputs first. The Cast to IMeterable fails during enumeration if a channel
        /// does not implement it.
        /// </summary>
        public override IEnumerable< IMeterable > MeteredComponents => GetInputAudioChannelDrivers().RoutingMappedChannels.Concat( GetOutputAudioChannelDrivers().RoutingMappedChannels ).Cast< IMeterable >();

        protected override void Dispose( bool disposing )
        {
            try
            {
                if ( disposing )
                {
                    // The enforcer is released only on explicit disposal. The finally block still
                    // runs base disposal if that release throws.
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose( disposing );
            }
        }
    }
}
