using System.Diagnostics;
using System.Runtime.InteropServices;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform
{
    /// <summary>
    /// simple wrapper of Win32 API functions
    /// - QueryPerformanceCounter (for count)
    /// - QueryPerformanceFrequency (for Frequency)
    /// </summary>
    public class PerformanceCounter : WinTimer
    {
        /// <summary>
        /// May be null. The failure paths below dereference it, so passing null is only safe while
        /// the Win32 calls succeed.
        /// </summary>
        private readonly SeverityTraceSource _trace;

        /// <param name="trace">an optional (<see langword="null"/>able) SeverityTraceSource instance for diagnostic purposes</param>
        public PerformanceCounter(SeverityTraceSource trace)
        {
            _trace = trace;
        }

        /// <summary>
        /// reads the number of ticks of the hardware's counter
        /// </summary>
        /// <returns>number of ticks of the hardware's counter</returns>
        protected override long ReadCount()
        {
            // On failure the out value is still returned, so a caller cannot tell a failed read
            // from a real count.
            if (!QueryPerformanceCounter(out long count))
            {
                // Valid only because the import sets SetLastError = true. Read it before any other
                // call can overwrite it.
                int error = Marshal.GetLastWin32Error();
                _trace.TraceEvent(TraceEventType.Error, 0, $"QueryPerformanceCounter failed with error {error}. Got Count of {count}");
            }

            return count;
        }

        /// <summary>
        /// initialises the frequency once, it's a constant value after all
        /// </summary>
        /// <remarks>is called in c'tor</remarks>
        protected override void InitialiseFrequency()
        {
            // Called from the base constructor before _trace is assigned, so a failure here
            // dereferences a null _trace.
            if (!QueryPerformanceFrequency(out long frequency))
            {
                int error = Marshal.GetLastWin32Error();
                _trace.TraceEvent(TraceEventType.Error, 0, $"QueryPerformanceFrequency failed with error {error}. Got frequency of {frequency}");
            }
            
            // A zero frequency makes every Duration divide by zero, which yields infinity or NaN
            // rather than an exception.
            Frequency = frequency;
        }

        // ReSharper disable InconsistentNaming
#pragma warning disable IDE1006  // ^ Naming Styles
        [DllImport(@"KERNEL32", SetLastError = true)]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport(@"Kernel32.dll", SetLastError = true)]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);
#pragma warning restore IDE1006
        // ReSharper restore InconsistentNaming
    }
}
