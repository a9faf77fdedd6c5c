/*
 * Models an analogue input channel with microphone gain and builds a run of them. The constructor
 * wires a gain handler to the channel's gain parameter and the microphone gain range, links the
 * high-pass filter switch to that handler, and sets up a mic-mode handler and a local ownership
 * enforcer. It then refreshes the name. The channel belongs to ownership domain 1 and exposes the
 * enforcer's context through IOwnable. Dispose releases the mic-mode handler and the enforcer
 * before the base class.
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
    internal sealed class Disk : AudioInputChannel<AnalogueInputWithMicParameterId>, ITransmittedChannel, IOwnable
    {
        private Disk(PRIRORA.SolraLor.Domains.Slot captionList, int firstQuery)
            : base(new AudioChannelDomainsBuilder(captionList, firstQuery, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Input))
        {
            // The gain parameter is read through the base class here. This works because C# runs
            // the base constructor first, so this channel's parameter domains already exist.
            childHandler = new GainAdjustmentHandler(NavigateEditor, MicGain.ConfigureMicGainRange);
            childHandler.ConfigureChannelGainRangeModifiers(DetachDatabase, -30f, null);
            firstSyncObject = new MicModeAutoReadOnlyHandler<AnalogueInputWithMicParameterId>(this);
            addressSet = this.BuildLocalOwnershipEnforcer();
            RefreshName();
        }

        private static readonly SeverityTraceSource firstQuery = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithMicChannelDriver");

        public static Disk[] PublishImage(PRIRORA.SolraLor.Domains.Slot captionList, ushort firstQuery, ushort optionsHandle = 1)
        {
            // Range(start, count) numbers channels from optionsHandle, so a start of 9 with a
            // count of 4 gives channels 9 to 12. The default start of 1 numbers them from 1.
            return Enumerable.Range(optionsHandle, firstQuery).Select(c => new Disk(captionList, c)).ToArray();
        }

        IOwnershipContext IOwnable.OwnershipContext
            => addressSet.OwnershipContext;

        public override StringDeviceParameter NameParameter
            => GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithMicParameterId.AnalogueInputName);

        public override StringDeviceParameter LabelParameter
            => GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithMicParameterId.AnalogueInputLabel);

        internal GainDeviceParameter NavigateEditor
            => GetDeviceParameter<GainDeviceParameter>(AnalogueInputWithMicParameterId.Gain);

        private SwitchDeviceParameter DetachDatabase
            => GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputWithMicParameterId.HighPassFilterEnable);

        /// <summary>
        /// Passes the given integer parameter to the gain handler as its second modifier argument,
        /// with null for the first.
        /// </summary>
        public void ExitStub(IntDeviceParameter captionList)
            => childHandler.ConfigureDeviceGainRangeModifiers(null, captionList);

        public override SeverityTraceSource Trace
            => firstQuery;

        public override DomainId? OwnershipDomainId
            => (DomainId)1;

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    firstSyncObject.Dispose();
                    addressSet.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private readonly GainAdjustmentHandler childHandler;
        private readonly IDisposable firstSyncObject;
        private readonly LocalOwnershipEnforcer<AnalogueInputWithMicParameterId> addressSet;
    }
}
