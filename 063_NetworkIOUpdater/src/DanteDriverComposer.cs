/*
 * Composes the update driver for each supported device family, writing an Information trace before
 * and after. The drivers run one after another on the calling thread in a fixed order: A16_D16,
 * A32, D64, DanteMezzCard, DanteStageBox, GPIO32, PatchR, SB_16_12, SB_32_24.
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
    static class DanteDriverComposer {
        #region Static Fields
        private static SeverityTraceSource s_trace = new SeverityTraceSource("NetworkIoUpdaterDriverComposer");
        #endregion

        #region Methods
        internal static void ComposeDrivers() {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Started Composing NetworkIOUpdater Dante Device Drivers.");
            // Nothing here catches exceptions, so a failure in any ComposeDriver call stops the
            // remaining drivers from being composed and the Finished trace from being written.
            PRIRORA.A16_D16.Update.DriverComposer.ComposeDriver();
            PRIRORA.A32.Update.DriverComposer.ComposeDriver();
            PRIRORA.D64.Update.DriverComposer.ComposeDriver();
            PRIRORA.DanteMezzCard.Update.DriverComposer.ComposeDriver();
            PRIRORA.DanteStageBox.Update.DriverComposer.ComposeDriver();
            PRIRORA.GPIO32.Update.DriverComposer.ComposeDriver();
            PRIRORA.PatchR.Update.DriverComposer.ComposeDriver();
            PRIRORA.SB_16_12.Update.DriverComposer.ComposeDriver();
            PRIRORA.SB_32_24.Update.DriverComposer.ComposeDriver();
            s_trace.TraceEvent(TraceEventType.Information, 0, "Finished Composing NetworkIOUpdater Dante Device Drivers.");
        }
        #endregion
    }
}
