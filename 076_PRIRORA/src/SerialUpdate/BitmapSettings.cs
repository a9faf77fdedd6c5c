namespace SerialUpdate
{
    using System;

    /// <summary>
    /// Checks file records and validates them.
    /// </summary>
    internal class BitmapSettings
    {
        /// <summary>
        /// Extracts the data bytes of a record.
        /// </summary>
        /// <param name="record">
        /// A string that contains the record to parse.
        /// </param>
        /// <returns>
        /// The data bytes, or null if the record is not valid.
        /// </returns>
        public static byte[] ReplaceContext(string record)
        {
            byte[] data = null;

            // Record must start with "S" and pass its checksum before any data is taken.
            if (!string.IsNullOrEmpty(record) && InsertPlugin(record) && ChangeOptions(record))
            {
                int recordType = JoinComponent(record);
                int byteCount = ViewPage(record);
                // Data starts after "S", the type digit, two count digits and the address digits.
                int dataStart = 4 + GetAddressLength(recordType);
                // Count covers address, data and checksum bytes: a type 1 record with count 0x13
                // holds 0x13 - 2 - 1 = 16 data bytes.
                int dataLength = byteCount - GetAddressLength(recordType) / 2 - 1;
                data = ReadBytes(record, dataStart, dataLength);
            }

            return data;
        }

        /// <summary>
        /// Extracts the address encoded in a record.
        /// </summary>
        /// <param name="record">
        /// A string that contains the record to parse.
        /// </param>
        /// <returns>
        /// The address, or 0 if the record is empty.
        /// </returns>
        public static uint ProcessTextFile(string record)
        {
            if (string.IsNullOrEmpty(record))
            {
                return 0;
            }

            int blockLength = JoinComponent(record);
            // Address width depends on the record type; unknown types fall back to two hex digits.
            return (uint)ReadAddress(record, GetAddressLength(blockLength));
        }

        /// <summary>
        /// Extracts the address of a data record.
        /// </summary>
        /// <param name="record">
        /// A string that contains the record to parse.
        /// </param>
        /// <param name="address">
        /// Receives the address, or 0 if the record is not a data record.
        /// </param>
        /// <returns>
        /// Bool indicating pass (true) and fail (false).
        /// </returns>
        public static bool BatchBuildPackage(string record, out uint address)
        {
            if (!string.IsNullOrEmpty(record) && IsDataRecord(record))
            {
                int blockLength = JoinComponent(record);
                address = (uint)ReadAddress(record, GetAddressLength(blockLength));
                return true;
            }

            address = 0;
            return false;
        }

        /// <summary>
        /// Validates the checksum of a record.
        /// </summary>
        /// <param name="record">
        /// A string that contains the record to parse.
        /// </param>
        /// <returns>
        /// True if the checksum matches.
        /// </returns>
        public static bool ChangeOptions(string record)
        {
            if (string.IsNullOrEmpty(record))
                return false;

            // Get the number of bytes in this record.
            int numEntries = ViewPage(record);

            // The checksum follows the counted bytes (each byte is two characters).
            byte checkByte = (byte) ParseHex(record, (numEntries + 1) * 2, 2);

            // Validate the checkByte.
            uint sum = 0;
            // Sums the count byte and every byte it counts except the checksum itself, two
            // characters at a time from character 2.
            for (int i = 2, length = ((numEntries + 1) * 2); i < length; i += 2)
            {
                byte b = (byte)ParseHex(record, i, 2);
                sum += b;
            }

            // Valid records have a checksum equal to the ones' complement of the low byte of that
            // sum.
            sum = ~sum & 0xFF;

            return (checkByte == sum);
        }

        public static bool GenerateSolution(string record)
        {
            if (!string.IsNullOrEmpty(record))
            {
                int recordType = JoinComponent(record);

                // Record types 1 to 3 are data records.
                if (recordType >= 0x1 && recordType <= 0x3)
                {
                    return true;
                }
            }
            return false;
        }

        public static int JoinComponent(string record)
        {
            if (string.IsNullOrEmpty(record))
                return 0;

            // Type is the single hex digit right after "S".
            return ParseHex(record, 1, 1);
        }

        public static int ViewPage(string record)
        {
            if (string.IsNullOrEmpty(record))
                return 0;

            return ParseHex(record, 2, 2);
        }

        public static bool InsertPlugin(string record)
        {
            int startChar = 0;
            // Only the first character is checked; the rest of the record is not validated here.
            return (!string.IsNullOrEmpty(record) && record.Substring(startChar, 1).Contains("S"));
        }

        private static byte[] ReadBytes(string record, int start, int count)
        {
            var bytes = new byte[count];

            for (int i = 0; i < count; i++)
            {
                bytes[i] = (byte)ParseHex(record, start, 2);
                start += 2;
            }
            return bytes;
        }

        private static int ReadAddress(string record, int length)
        {
            return ParseHex(record, 4, length);
        }

        private static bool IsDataRecord(string record)
        {
            if (string.IsNullOrEmpty(record))
                return false;

            int recordType = JoinComponent(record);

            // Record types 1 to 3 are data records.
            if (recordType >= 0x1 && recordType <= 0x3)
            {
                return true;
            }

            return false;
        }

        private static int GetAddressLength(int recordType)
        {
            // Lengths are in hex characters, two per address byte.
            int addressLength = 2;
            switch (recordType)
            {
                case 0x0:
                    addressLength = 2*2;
                    break;
                case 0x1:
                    addressLength = 2*2;
                    break;
                case 0x2:
                    addressLength = 3*2;
                    break;
                case 0x3:
                    addressLength = 4*2;
                    break;
                case 0x5:
                    addressLength = 2*2;
                    break;
                case 0x7:
                    addressLength = 4*2;
                    break;
                case 0x8:
                    addressLength = 3*2;
                    break;
                case 0x9:
                    addressLength = 2*2;
                    break;
                default:
                    Console.WriteLine("Unknown Type {0}", recordType);
                    break;
            }

            return addressLength;
        }

        /// <summary>
        /// Any malformed or too-short field is logged and read as 0, so callers never see an
        /// exception, and a bad field can look like a real zero.
        /// </summary>
        private static int ParseHex(string record, int start, int length)
        {
            try
            {
                return int.Parse(record.Substring(start, length), System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                Console.WriteLine(
                                  "asciiHexDigitsToInt: Problems, can't convert this [{0}] to an integer ",
                                  record);
                return 0;
            }
        }
    }
}
