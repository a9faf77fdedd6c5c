using System;
using System.Diagnostics;
using Xunit;

namespace NetworkIO.Tests.TempestUtils
{
    /// <summary>
    /// The line the programs log at start-up (SeverityTraceSource.Begin) describes this process.
    /// </summary>
    public class ProcessUtilTests
    {
        [Fact]
        public void SystemInformationNamesProcessMachineAndRuntime()
        {
            string info = PRIRORA.TempestUtils.ProcessUtil.GetSystemInformationString();

            Assert.Contains("(process " + Process.GetCurrentProcess().Id + ") on " + Environment.MachineName, info);
            Assert.Contains("CLR " + Environment.Version, info);
        }
    }
}
