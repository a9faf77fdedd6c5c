/*
 * Shuts the machine down by launching the Windows shutdown command, logging the attempt and any
 * launch failure through a named trace source.
 */
using PRIRORA.Severity;
using System;
using System.Diagnostics;


namespace PRIRORA.TalbeVik
{
    public class PowerManagement
    {
        private static readonly SeverityTraceSource trace 
            = new SeverityTraceSource("PowerManagement", SourceLevels.Information);

        public PowerManagement()
        {
        }

        public static void PowerOff()
        {
            trace.TraceInformation("Powering off.");

            try
            {
                // The -p switch turns the computer off at once and -f forces running applications
                // closed; Process.Start returns without waiting, and launch errors are only
                // logged.
                Process.Start(new ProcessStartInfo("shutdown", "-p -f")
                    {
                        CreateNoWindow = true, UseShellExecute = false
                    });
            }
            catch (Exception e)
            {
                trace.TraceEvent(
                    TraceEventType.Error, 0, "Error while trying to power off: {0}", e);
            }
        }
    }
}
