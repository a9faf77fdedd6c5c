using System.Runtime.InteropServices;

namespace PRIRORA.TalbeVik.Platform
{
    /// <summary>
    /// simple wrapper of Win32 API
    /// <list type="TickCounter">GetTickCount</list>
    /// </summary>
    public class TickCounter : WinTimer
    {
        /// <summary>
        /// GetTickCount counts milliseconds since boot in a 32-bit value and wraps after about 49.7
        /// days.
        /// </summary>
        [DllImport(@"KERNEL32")]
        private static extern uint GetTickCount();

        /// <summary>
        /// reads the number of ticks of the hardware's counter
        /// </summary>
        /// <returns>number of ticks of the hardware's counter</returns>
        protected override long ReadCount()
        {
            // Widened to long without wrap handling. A run across the wrap gives a large negative
            // duration.
            return GetTickCount();
        }

        /// <summary>
        /// initialises the frequency once, it's a constant value after all
        /// </summary>
        protected override void InitialiseFrequency()
        {
            // One count per millisecond, so 1500 counts equals 1.5 seconds.
            Frequency = 1000;
        }
    }
}
