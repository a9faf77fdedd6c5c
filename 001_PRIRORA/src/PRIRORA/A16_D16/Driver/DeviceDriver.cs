/*
 * Concrete A16.D16 stage box driver built on the mixed-format stage box driver and changed only
 * through attributes and a few overrides. The attributes link it to the A16.D16 classification and
 * give its device specification. The class adds its own pair of trace sources, turns off
 * overheating announcements, and nests the factory that DriverComposer registers.
 */
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.MixedFormatStageBox.Annotations;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.A16_D16.Driver
{
    [global::PRIRORA.NetworkTypes.IODevice.DeviceClassification("A16.D16", false)]
    [global::PRIRORA.MixedFormatStageBox.Driver.DeviceSpecification(16, 16, new ushort[] { 9, 10, 11, 12 }, false, 4, 4, true, 16, 16, 1, 2, 0, ImplementsPriroraConMonProtocol = true)]
    [DeviceContracts]
    public sealed class DeviceDriver : MixedFormatStageBox.Driver.DeviceDriver
    {
        #region construct

        // Adds no state of its own; host and index go straight to the base driver.
        public DeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) {}

        #endregion
        #region trace

        // ReSharper disable StaticFieldInGenericType
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("A16_D16.Driver.DeviceDriver");
        // Separate source fixed at SourceLevels.Information, so informational messages can be
        // routed apart from the general trace.
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("A16_D16.Driver.DeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace
        {
            get 
            { 
                return trace;
            }
        }

        public override SeverityTraceSource InfoTrace
        {
            get
            { 
                return infoTrace;
            }
        }

        #endregion
        #region properties
        
        // Fixed to false for this model.
        public override bool ShouldAnnounceOverheating
        {
            get 
            { 
                return false;
            }
        }
        
        #endregion
        #region defaults

        // Creates drivers for the given classification, and only ever returns this DeviceDriver
        // type.
        internal sealed class Factory : DriverFactory<DeviceDriver>
        {
            internal Factory(DeviceClassification identifier) : base(identifier) {}

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new DeviceDriver(host, indexOnHost);
            }
        }

        #endregion
    }
}
