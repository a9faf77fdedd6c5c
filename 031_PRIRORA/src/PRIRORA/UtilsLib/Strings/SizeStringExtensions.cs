using System.Globalization;

namespace PRIRORA.UtilsLib.Strings
{
    /// <summary>
    /// Formats byte counts for people to read.
    /// </summary>
    public static class SizeStringExtensions
    {
        private static readonly string[] sm_Units = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        /// <summary>
        /// Formats a byte count in the largest binary unit (1KB = 1024B) that keeps it at least 1,
        /// e.g. 1536 gives "1.50KB" and 100 gives "100B".
        /// </summary>
        public static string GetSizeReadable(this long bytes)
        {
            double value = bytes < 0 ? -(double)bytes : bytes;
            int unit = 0;
            while (value >= 1024 && unit < sm_Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }

            string number = unit == 0 ? value.ToString("0", CultureInfo.InvariantCulture) : value.ToString("0.00", CultureInfo.InvariantCulture);
            return (bytes < 0 ? "-" : string.Empty) + number + sm_Units[unit];
        }
    }
}
