/*
 * Composes the update driver of each device family this updater supports by calling each package's
 * DriverComposer in a fixed order, with an Information trace event before and after.
 */
using System.Diagnostics;

using PRIRORA.A16_D16.Update;
using PRIRORA.A32.Update;
using PRIRORA.D64.Update;
using PRIRORA.DanteMezzCard.Update;
using PRIRORA.DanteStageBox.Update;
using PRIRORA.GPIO32.Update;
using PRIRORA.PatchR.Update;
using PRIRORA.SB_16_12.Update;
using PRIRORA.SB_32_24.Update;
using PRIRORA.Severity;


namespace NetworkIOUpdater
{
    /// <summary>
    /// Glue class to compose the update drivers of the supported Dante
    /// devices into a working application.
    /// </summary>
    internal static class UpdateDriverComposer
    {
        /// <summary>
        /// Uses its own trace source, so driver composition messages are kept apart from App.Trace.
        /// </summary>
        private static readonly SeverityTraceSource Trace =
            new SeverityTraceSource("NetworkIoUpdaterDriverComposer");

        /// <summary>
        /// Compose the update driver of each supported Dante device.
        /// </summary>
        internal static void ComposeDrivers()
        {
            Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Started Composing NetworkIOUpdater Dante Device Drivers.");

            // Called from CoreComponentsSetup.Initialise after the core components are
            // initialised. If any ComposeDriver throws, the drivers after it are not composed.
            PRIRORA.A16_D16.Update.DriverComposer.ComposeDriver();
            PRIRORA.A32.Update.DriverComposer.ComposeDriver();
            PRIRORA.D64.Update.DriverComposer.ComposeDriver();
            PRIRORA.DanteMezzCard.Update.DriverComposer.ComposeDriver();
            PRIRORA.DanteStageBox.Update.DriverComposer.ComposeDriver();
            PRIRORA.GPIO32.Update.DriverComposer.ComposeDriver();
            PRIRORA.PatchR.Update.DriverComposer.ComposeDriver();
            PRIRORA.SB_16_12.Update.DriverComposer.ComposeDriver();
            PRIRORA.SB_32_24.Update.DriverComposer.ComposeDriver();


            // Written only if all nine ComposeDriver calls return.
            Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Finished Composing NetworkIOUpdater Dante Device Drivers.");
        }
    }
}
