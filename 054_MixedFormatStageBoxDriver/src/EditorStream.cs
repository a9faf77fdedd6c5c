/*
 * Models a plain analogue input channel with no gain handling and builds a run of them. Each
 * instance gets an input-style AudioChannelDomainsBuilder, a local ownership enforcer whose
 * context is exposed through IOwnable, and a refreshed name at construction. It uses ownership
 * domain 1, the same value as Disk and RegistryInfo. Dispose releases the enforcer before the base
 * class.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;

#pragma warning disable CS0436

namespace MixedFormatStageBox.Driver
{
    internal sealed class EditorStream : AudioInputChannel<AnalogueInputParameterId>, ITransmittedChannel, IOwnable
    {
        private EditorStream(PRIRORA.SolraLor.Domains.Slot captionList, int firstQuery)
            : base(new AudioChannelDomainsBuilder(captionList, firstQuery, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Input))
        {
            // RefreshName follows the enforcer setup, so it runs only after every field of the
            // channel is assigned.
            addressSet = this.BuildLocalOwnershipEnforcer();
            RefreshName();
        }

        private static readonly SeverityTraceSource firstQuery = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputChannelDriver");

        public static EditorStream[] PublishImage(PRIRORA.SolraLor.Domains.Slot captionList, ushort firstQuery, ushort optionsHandle = 1)
        {
            // Channel numbers start at optionsHandle, so the default 1 with a count of 6 gives
            // channels 1 to 6.
            return Enumerable.Range(optionsHandle, firstQuery).Select(c => new EditorStream(captionList, c)).ToArray();
        }

        IOwnershipContext IOwnable.OwnershipContext
            => addressSet.OwnershipContext;

        public override StringDeviceParameter NameParameter
            => GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.AnalogueInputName);

        public override StringDeviceParameter LabelParameter
            => GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.AnalogueInputLabel);

        public override SeverityTraceSource Trace
            => firstQuery;

        public override DomainId? OwnershipDomainId
            => (DomainId)1;

        protected override void Dispose(bool disposing)
        {
            try
            {
                // base.Dispose sits in the finally block, so it still runs if disposing the
                // enforcer throws.
                if (disposing) addressSet.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> addressSet;
    }
}
