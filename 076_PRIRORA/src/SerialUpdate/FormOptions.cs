/*
 * Parses single S-record text lines, which carry the type digit after the leading 'S', a two-digit
 * byte count, an address whose width depends on the type, the data bytes and a trailing checksum.
 * IncreaseAction checks a line and returns its data, while AttachCondition and GenerateDialog read
 * its address. All of them rely on fixed character offsets into the line. Malformed hex does not
 * throw; it is logged to the console and read as zero.
 */
using System;
using System.Globalization;

namespace SerialUpdate
{
    internal class FormOptions
    {
        public FormOptions()
        {
        }

        /// <summary>
        /// Returns null unless the line starts with 'S' and its checksum matches. For "S113…" with
        /// a 4-digit address, data starts at character 4 + 4 = 8. The count 0x13 = 19 covers 2
        /// address bytes and 1 checksum byte, which leaves 19 - 2 - 1 = 16 data bytes.
        /// </summary>
        public static byte[] IncreaseAction(string line)
        {
            byte[] data = null;
            if ( !string.IsNullOrEmpty(line) && ExitDialog(line) && JoinEditor(line) )
            {
                int fileType = ExtractActivity(line);
                var numberLines = CleanBookmark(line);
                int start = 4 + GetAddressDigits(fileType);
                int length = numberLines - (GetAddressDigits(fileType) / 2) - 1;

                data = ParseBytes(line, start, length);
            }

            return data;
        }

        /// <summary>
        /// Unlike GenerateDialog, this reads the address for any record type, using the width that
        /// GetAddressDigits gives for that type.
        /// </summary>
        public static uint AttachCondition(string line)
        {
            if ( !string.IsNullOrEmpty(line) )
            {
                int fileType = ExtractActivity(line);
                return (uint)ParseAddress(line, GetAddressDigits(fileType));
            }
            return 0;
        }

        public static bool GenerateDialog(string line, out uint address)
        {
            bool returnValue = false;
            address = 0;

            if ( !string.IsNullOrEmpty(line) && IsDataRecord(line) )
            {
                address = (uint)ParseAddress(line, GetAddressDigits(ExtractActivity(line)));
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// The checksum byte sits just after the counted bytes, so with a count of 19 it is read at
        /// character (19 + 1) * 2 = 40. Every byte from the count field up to it is summed, and the
        /// line is valid when the low byte of the ones' complement of that sum equals the checksum
        /// byte.
        /// </summary>
        public static bool JoinEditor(string line)
        {
            int checksumPos;
            byte checksumFile;
            uint checksumCalc;

            if ( !string.IsNullOrEmpty(line) )
            {
                checksumPos = CleanBookmark(line) + 1;
                checksumFile = (byte)HexToInt(line, checksumPos * 2, 2);

                checksumCalc = 0;
                for ( int i = 2, j = (checksumPos * 2); i < j; i += 2 )
                {
                    byte fileInfo = (byte)HexToInt(line, i, 2);
                    checksumCalc += fileInfo;
                }
                checksumCalc = ~checksumCalc & 0xFF;

                return (checksumFile == checksumCalc);
            }
            else
            {
                return false;
            }
        }

        public static bool DisableConnection(string line)
        {
            if ( !string.IsNullOrEmpty(line) )
            {
                int fileType = ExtractActivity(line);

                // Types 1 to 3 are the data records, with 16-, 24- and 32-bit addresses;
                // IsDataRecord applies the same test.
                if ( fileType >= 1 && fileType <= 3 )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static int ExtractActivity(string line)
        {
            return string.IsNullOrEmpty(line) ? 0 : HexToInt(line, 1, 1);
        }

        public static int CleanBookmark(string line)
        {
            return string.IsNullOrEmpty(line) ? 0 : HexToInt(line, 2, 2);
        }

        public static bool ExitDialog(string line)
        {
            return !string.IsNullOrEmpty(line) && line.Substring(0, 1).Contains("S");
        }

        static byte[] ParseBytes(string line, int start, int length)
        {
            byte[] bytes = new byte[length];

            for ( int i = 0; i < length; i++ )
            {
                bytes[i] = (byte)HexToInt(line, start, 2);
                start += 2;
            }

            return bytes;
        }

        static int ParseAddress(string line, int addressDigits)
        {
            return HexToInt(line, 4, addressDigits);
        }

        static bool IsDataRecord(string line)
        {
            int fileType = ExtractActivity(line);

            if ( fileType >= 1 && fileType <= 3 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the width in hex characters: 4, 6 or 8 for the 16-, 24- and 32-bit address
        /// types. An unknown type is logged and falls back to 2.
        /// </summary>
        static int GetAddressDigits(int recordType)
        {
            int addressDigits = 2;

            switch ( recordType )
            {
                case 0:
                case 1:
                case 5:
                case 9:
                {
                    addressDigits = 4;
                    break;
                }

                case 2:
                case 8:
                {
                    addressDigits = 6;
                    break;
                }

                case 3:
                case 7:
                {
                    addressDigits = 8;
                    break;
                }

                default:
                {
                    Console.WriteLine("Unknown Type {0}", recordType);
                    break;
                }
            }

            return addressDigits;
        }

        /// <summary>
        /// Any parse failure, including a substring that runs past the end of the line, is logged
        /// and gives 0, so callers cannot tell a bad field from a real zero.
        /// </summary>
        static int HexToInt(string line, int start, int length)
        {
            try
            {
                return int.Parse(line.Substring(start, length), NumberStyles.HexNumber);
            }
            catch ( Exception )
            {
                Console.WriteLine("asciiHexDigitsToInt: Problems, can't convert this [{0}] to an integer ", line);
                return 0;
            }
        }
    }
}
