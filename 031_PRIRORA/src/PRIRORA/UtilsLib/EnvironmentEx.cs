using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Environment values that System.Environment lacks on .NET Framework.
    /// </summary>
    public static class EnvironmentEx
    {
        /// <summary>
        /// Milliseconds since the system started, as a 64-bit count that does not wrap after 49
        /// days as Environment.TickCount does.
        /// </summary>
        public static ulong TickCount64 => (ulong)(Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000));
    }
}
