/*
 * Models a GPIO input of the stage box, built from an input-style GpiChannelDomainsBuilder for the
 * given slot and number. Unlike the audio channels, it has a public constructor, adds no ownership
 * handling of its own and supplies only a trace source.
 */
using System.ComponentModel.Composition;

using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

#pragma warning disable CS0436

namespace MixedFormatStageBox.Driver
{
    internal sealed class MemoryEditor : DanteDeviceIO<GpioInputParameterId>
    {
        public MemoryEditor(PRIRORA.SolraLor.Domains.Slot captionList, int firstQuery)
            : base(new GpiChannelDomainsBuilder(captionList, firstQuery, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Input))
        {
        }

        private static readonly SeverityTraceSource firstQuery = new SeverityTraceSource("MixedFormatStageBox.Driver.GpioInputDriver");

        public override SeverityTraceSource Trace
            => firstQuery;
    }
}
