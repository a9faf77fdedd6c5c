/*
 * Powers the machine off by launching the Windows shutdown command with -p, to turn off now, and
 * -f, to force applications to close. The process is started without a window and is not waited
 * on; a failure to start it is only traced.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform
{
    public static class PowerManagement
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("PowerManagement", SourceLevels.Information);
        public static void PowerOff()
        {
            Trace.TraceInformation("Powering off.");
            try
            {
                Process.Start(
                    new ProcessStartInfo("shutdown", "-p -f")
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false
                    });
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Error while trying to power off: {0}", e);
            }
        }
    }
}
