/*
 * Parses single lines of an S-record file. Character 1 holds the record type and characters 2–3
 * hold the count of bytes that follow; after them come the address, the data and a one-byte
 * checksum, all in ASCII hex. GetDataBytes checks for the leading 'S' and a valid checksum before
 * it slices out the data bytes. GetBytesPerBlock gives the address width in hex digits for each
 * record type. When hex cannot be parsed, AsciiHexDigitsToInt prints a message and yields 0, and
 * the helpers that call it use that 0 as an ordinary value.
 */
using System;

namespace SerialUpdate
{
    class SRecordHelper
    {
        public SRecordHelper() { }

        public static byte[] GetDataBytes(String line)
        {
            byte[] hexaDecimalBytes = null;
            if (!String.IsNullOrEmpty(line))
            {
                bool hasValidFileStart = ValidFileStart(line);
                bool canPassSanityTest = SanityTest(line);//see if the record is consistent
                if (hasValidFileStart && canPassSanityTest)
                {
                    int numOfBitsInString = GetAsciiBitWidth(line);
                    int indexOfHexaCount = GetAsciiIndexToLengthField(line);
                    // Data begins after "S", the type, the two count digits and the address
                    // digits. For example, an S1 record has a 4-digit address, so its data starts
                    // at character 8.
                    int startIndexOfData = 4 + GetBytesPerBlock(numOfBitsInString);
                    // The count covers address, data and checksum. For example, a count of 0x13
                    // (19) in an S1 record, minus 2 address bytes and 1 checksum byte, leaves 16
                    // data bytes.
                    int numOfBytes = indexOfHexaCount - GetBytesPerBlock(numOfBitsInString) / 2 - 1;//2hex digitds==1byte , so we need to divide by 2
                    hexaDecimalBytes = ParseHexaDecimalBytes(line, startIndexOfData, numOfBytes); //break the contents into bytes
                }
            }
            return hexaDecimalBytes;
        }
        public static uint GetLength(String line)
        {
            if (!String.IsNullOrEmpty(line))
            {
                int numOfBitsInString = GetAsciiBitWidth(line);
                // Reads GetBytesPerBlock(type) hex digits starting at index 4, which is the
                // address field in this layout. For example, "S1130100..." gives 0x0100.
                return (uint)CountTheValidBytes(line, GetBytesPerBlock(numOfBitsInString));
            }
            
            return 0;
        }

        /// <summary>
        /// Behaves like GetLength but accepts only record types 1–3. Any other type returns false
        /// with length 0.
        /// </summary>
        public static bool TryGetLength(String line, out uint length)
        {
            if (!String.IsNullOrEmpty(line) && HasDataRecordType(line))
            {
                length = (uint)CountTheValidBytes(line, GetBytesPerBlock(GetAsciiBitWidth(line)));
                return true;
            }

            length = 0;
            return false;
        }

        /// <summary>
        /// Adds every byte from the count byte through the last data byte, then keeps the one's
        /// complement of the low byte. For example, in "S1030000FC" the sum is 0x03+0x00+0x00 = 3,
        /// ~3 &amp; 0xFF = 0xFC, and that matches.
        /// </summary>
        public static bool SanityTest(String line)
        {
            if (!String.IsNullOrEmpty(line))
            {
                int lengthDigit = GetAsciiIndexToLengthField(line) + 1;// The length parameter index
                // The checksum byte starts at character (count+1)*2, right after the last counted
                // byte.
                byte residue = (byte)AsciiHexDigitsToInt(line, lengthDigit * 2, 2);//The hexa value found there is the checksum
                uint sum = 0;
                for (int loop = 2; loop < (lengthDigit * 2); loop += 2)
                {
                    byte value = (byte)AsciiHexDigitsToInt(line, loop, 2);
                    sum += value;
                }
                // ~ flips all 32 bits of the uint, so the mask keeps only the low byte before the
                // comparison.
                sum = ~sum & 0xFF;
                return residue == sum;
            }
            return false;
        }

        /// <summary>
        /// True only for types 1, 2 and 3, the same test as HasDataRecordType.
        /// </summary>
        public static bool Is8BitFileFormat(String line)
        {
            if (!String.IsNullOrEmpty(line))
            {
                int bitValue = GetAsciiBitWidth(line);
                if (bitValue == 1 || bitValue == 2 || bitValue == 3)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the single hex digit at index 1, the record type, despite the name. An empty
        /// line gives 0.
        /// </summary>
        public static int GetAsciiBitWidth(String line)
        {
            if (!String.IsNullOrEmpty(line))
            {
                return AsciiHexDigitsToInt(line, 1, 1);
            }
            return 0;
        }

        /// <summary>
        /// Returns the two-digit count byte at characters 2–3, not an index.
        /// </summary>
        public static int GetAsciiIndexToLengthField(String line)
        {
            if (!String.IsNullOrEmpty(line))
            {
                return AsciiHexDigitsToInt(line, 2, 2);
            }
            return 0;
        }

        public static bool ValidFileStart(String line)
        {
            if (!String.IsNullOrEmpty(line))
            {
                // Checks only that the first character is an uppercase 'S'.
                return line.Substring(0, 1).Contains("S");
            }
            return false;
        }

        /// <summary>
        /// Reads amount consecutive hex pairs. Pairs past the end of the line become 0 through
        /// AsciiHexDigitsToInt.
        /// </summary>
        private static byte[] ParseHexaDecimalBytes(string line, int indexOfData, int amount)
        {
            var buffer = new byte[amount];//create a byte buffer big enough
            for (var loop = 0; loop < amount; loop++)
            {
                buffer[loop] = (byte)AsciiHexDigitsToInt(line, indexOfData, 2);//get a byte from the ascii hexadecimal digits
                indexOfData += 2;//Increment source index by 2 since hexadecimal digits
            }
            return buffer;
        }

        private static int CountTheValidBytes(string line, int amount)
        {
            return AsciiHexDigitsToInt(line, 4, amount);
           
        }

        private static bool HasDataRecordType(string line)
        {
            int recordType = GetAsciiBitWidth(line);
            if (recordType == 1 || recordType == 2 || recordType == 3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the number of hex digits in the address field: 4 for types 0, 1, 5 and 9, 6 for
        /// types 2 and 8, and 8 for types 3 and 7. Any other type, such as 4 or 6, prints a message
        /// and falls back to 2.
        /// </summary>
        private static int GetBytesPerBlock(int recordType)
        {
            int result = 2;
            switch (recordType)
            {
                case 0:
                    result = 4;
                    break;
                case 1:
                    result = 4;
                    break;
                case 2:
                    result = 6;
                    break;
                case 3:
                    result = 8;
                    break;
                case 5:
                    result = 4;
                    break;
                case 7:
                    result = 8;
                    break;
                case 8:
                    result = 6;
                    break;
                case 9:
                    result = 4;
                    break;
                default:
                    Console.WriteLine("Unknown Type {0}", recordType);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Just parse any ascii word of hexadecimal digits to an integer
        /// </summary>
        /// <param name="line">The string to parse hex out of</param>
        /// <param name="begin">Where to start parsing from</param>
        /// <param name="amount">Number of hexadecimal digits to parse</param>
        private static int AsciiHexDigitsToInt(string line, int begin, int amount)
        {
            // A Substring that runs out of range and text that is not hex both end up in the
            // catch, which returns 0.
            try
            {// Just parse any ascii word of hexadecimal digits to an integer
                return Int32.Parse(line.Substring(begin, amount), System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                Console.WriteLine("asciiHexDigitsToInt: Problems, can't convert this [{0}] to an integer ", line);
                return 0;
            }
        }
    }
}
