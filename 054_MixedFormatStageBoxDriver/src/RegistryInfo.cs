/*
 * Models an analogue input channel with line gain and builds a run of them. The constructor pairs
 * a gain handler with the channel's gain parameter and the line gain range, creates a local
 * ownership enforcer and refreshes the name. ExitStub later hands an integer parameter to that
 * handler. The channel uses ownership domain 1 and exposes its ownership context through IOwnable.
 * Dispose releases the enforcer before the base class.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.SolraLor.Parameters;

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
    internal sealed class RegistryInfo : AudioInputChannel<AnalogueInputWithLineGainParameterId>, ITransmittedChannel, IOwnable
    {
        private RegistryInfo(PRIRORA.SolraLor.Domains.Slot captionList, int firstQuery)
            : base(new AudioChannelDomainsBuilder(captionList, firstQuery, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Input))
        {
            // SaveFunction reads the gain parameter from the base class, whose constructor has
            // already run, so the parameter domains exist at this point.
            sessionHandle = new GainAdjustmentHandler(SaveFunction, LineGain.ConfigureLineGainRange);
            addressSet = this.BuildLocalOwnershipEnforcer();
            RefreshName();
        }

        private static readonly SeverityTraceSource firstQuery = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithLineGainChannelDriver");

        public static RegistryInfo[] PublishImage(PRIRORA.SolraLor.Domains.Slot captionList, ushort firstQuery, ushort optionsHandle = 1)
        {
            // Numbering starts at optionsHandle, so a start of 5 with a count of 3 gives channels
            // 5, 6 and 7.
            return Enumerable.Range(optionsHandle, firstQuery).Select(c => new RegistryInfo(captionList, c)).ToArray();
        }

        IOwnershipContext IOwnable.OwnershipContext
            => addressSet.OwnershipContext;

        public override StringDeviceParameter NameParameter
            => GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithLineGainParameterId.AnalogueInputName);

        public override StringDeviceParameter LabelParameter
            => GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithLineGainParameterId.AnalogueInputLabel);

        internal GainDeviceParameter SaveFunction
            => GetDeviceParameter<GainDeviceParameter>(AnalogueInputWithLineGainParameterId.Gain);

        /// <summary>
        /// Passes the integer parameter as the handler's second modifier argument, with null for
        /// the first.
        /// </summary>
        public void ExitStub(IntDeviceParameter captionList)
            => sessionHandle.ConfigureDeviceGainRangeModifiers(null, captionList);

        public override SeverityTraceSource Trace
            => firstQuery;

        public override DomainId? OwnershipDomainId
            => (DomainId)1;

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only the managed path releases the enforcer, and the finally block still runs
                // base.Dispose if that throws.
                if (disposing) addressSet.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private readonly GainAdjustmentHandler sessionHandle;
        private readonly LocalOwnershipEnforcer<AnalogueInputWithLineGainParameterId> addressSet;
    }
}
