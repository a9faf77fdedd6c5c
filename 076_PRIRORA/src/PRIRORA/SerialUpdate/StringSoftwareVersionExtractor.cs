using System;
using System.Globalization;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// Software version in this target represents itself as a string taken from an ascii-hex representation
    /// of the string.
    /// </summary>
    public sealed class StringSoftwareVersionExtractor : IExtractsSoftwareVersion
    {
        public uint ExtractSoftwareVersion(RxMessage rxMessage)
        {
            var asciiSoftwareVersion = rxMessage.GetString();
            try
            {
                // The version string is read as a decimal number scaled by 1000, so "1.25" gives
                // 1250. Parsing uses the invariant culture.
                return (uint)(Convert.ToDouble(asciiSoftwareVersion, CultureInfo.InvariantCulture)*1000.0);
            }
            catch (FormatException)
            {
                // string's contents must have been corrupt.
                return 0;
            }
            catch (OverflowException)
            {
                // string's contents must have been corrupt.
                return 0;
            }
        }
    }
}
