using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// Provides some utility functions for S-Record files.
    /// </summary>
    public static class ProgFileParser
    {
        public const string FlashFileExtension = ".flash", BinFileExtension = ".bin";
        /// <summary>
        /// Compares with case sensitivity, so ".FLASH" or ".Bin" are not recognised.
        /// </summary>
        static bool HasExtension(string prog, string ext) { return Path.GetExtension(prog) == ext; }
        public static bool IsFlashFile(this string filePath) { return HasExtension(filePath, FlashFileExtension); }
        public static bool IsBinFile(this string filePath) { return HasExtension(filePath, BinFileExtension); }
        /// <summary>
        /// Return the bytes in the file at the provided path.
        /// </summary>
        public static byte[] ReadFile(string filePath)
        {
            byte[] fileContents;

            try
            {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // Read file into memory.
                    var fileLen = (int) fs.Length;
                    fileContents = new Byte[fileLen];

                    int n;
                    int count = 0;
                    // Read may return fewer bytes than asked, so it loops until the stream ends.
                    while ((n = fs.Read(fileContents, count, fileLen - count)) > 0)
                        count += n;
                }
            }
            catch (Exception ex)
            {
                // Any read error is logged and turned into a null result rather than thrown.
                Console.WriteLine("ReadFile: file {0} failed with {1}", filePath, ex.Message);
                fileContents = null;
            }
            return fileContents;
        }
        /// <summary>
        /// Earlier flash files did not specify a required version, so this function returns 0 as affirmation that there is not a
        /// specified required minimum version.
        /// </summary>
        public static uint ReadRequiredVersion(string filePath, string firmwareVersionSearchKey)
        {
            if (string.IsNullOrEmpty(filePath)
                || string.IsNullOrEmpty(firmwareVersionSearchKey))
                return 0;

            byte[] fileContents;

            try
            {
                fileContents = ReadFile(filePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ReadRequiredVersion can't read file, {0}", ex.Message);
                return 0;
            }

            int indexOfVersionStart = IndexOf(fileContents, ToAsciiBytes(firmwareVersionSearchKey));
            // A match at offset 0 is also treated as not found, as is -1.
            if (indexOfVersionStart <= 0)
                return 0;

            // We don't need to worry about a zero terminating string - just look to the first space after the key.
            var versionStart = indexOfVersionStart + firmwareVersionSearchKey.Length;
            var bufferAfterSearchKey = System.Text.Encoding.ASCII.GetString(fileContents,
                versionStart, Math.Min(16, fileContents.Length - versionStart));
            var firstSpace = bufferAfterSearchKey.IndexOf(' ');
            if (firstSpace <= 0)
                return 0;
            var versionString = bufferAfterSearchKey.Substring(0, firstSpace);

            double version;

            try
            {
                // Invariant culture so "1.25" parses the same under any system locale.
                version = Convert.ToDouble(versionString, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ReadRequiredVersion error: {0}", ex.Message);
                return 0;
            }
            // Scaled to thousandths, e.g. "1.25" gives 1250; digits past the third decimal are
            // dropped.
            return (uint) (version * 1000);
        }

        /// <summary>
        /// Convenience version of ConvertFlashFileToBinFile that returns the path of the produced .bin file,
        /// or null if the conversion did not happen.
        /// </summary>
        public static string ConvertFlashFileToBinFile(string filePath, Func<string, bool> doOverwrite)
        {
            uint dataStartAddress;
            string binFilePath;
            return ConvertFlashFileToBinFile(filePath, out binFilePath, out dataStartAddress, doOverwrite) ? binFilePath : null;
        }
        /// <summary>
        /// Takes an S-Record flash file as input and attempts to produce from it a .bin file that contains just the raw
        /// data, whose path is returned in <paramref name="binFilePath"/>, along with the start address of the data in <paramref name="dataStartAddress"/>.
        /// This .bin file will be left in the same directory as the .flash file.
        /// If you request overwrite (in the case that it already exists) and there is a problem extracting the .bin file, the pre-existing .bin file will be lost.
        /// </summary>
        /// <returns>True if all goes well.</returns>
        public static bool ConvertFlashFileToBinFile(string filePath, out string binFilePath, out uint dataStartAddress, Func<string, bool> doOverwrite)
        {
            binFilePath = null;
            dataStartAddress = 0;

            if (string.IsNullOrEmpty(filePath))
                return false;

            if (!IsFlashFile(filePath))
                return false;

            var fileName = Path.GetFileName(filePath);
            Debug.Assert(fileName != null);
            var dirName = Path.GetDirectoryName(filePath);
            Debug.Assert(dirName != null);
            // Swaps the extension, e.g. "app.flash" gives "app.bin" in the same directory.
            var binFileName = fileName.Substring(0, fileName.Length - FlashFileExtension.Length) + BinFileExtension;
            binFilePath = dirName + Path.DirectorySeparatorChar + binFileName;
            // An existing .bin is kept only when the callback declines the overwrite.
            if (File.Exists(binFilePath) && !doOverwrite(binFileName))
            {
                return false;
            }

            // FileMode.Create truncates any existing .bin before parsing starts, so a failed
            // conversion loses the old file.
            using (BinaryWriter bw = new BinaryWriter(File.Open(binFilePath, FileMode.Create)))
            {
                bool succeeded = false;
                try
                {
                    using (var sr = new StreamReader(filePath))
                    {
                        int lineNumber = 0;
                        String line;
                        var dataStartAddressFound = false;
                        while ((line = sr.ReadLine()) != null)
                        {
                            uint addressOfDataOnLine;
                            // The address of the first line that yields one becomes the data start
                            // address; later addresses are ignored.
                            if (!dataStartAddressFound && global::SerialUpdate.SRecordHelper.TryGetLength(line, out addressOfDataOnLine))
                            {
                                dataStartAddress = addressOfDataOnLine;
                                dataStartAddressFound = true;
                            }
                            byte[] dataBytes = global::SerialUpdate.SRecordHelper.GetDataBytes(line);
                            if (dataBytes == null)
                                throw new ArgumentException(string.Format("Bad S-Record at line {0}", lineNumber), "filePath");
                            if (global::SerialUpdate.SRecordHelper.Is8BitFileFormat(line))
                                bw.Write(dataBytes);
                            ++lineNumber;
                        }
                        succeeded = true;
                    }
                }
                finally
                {
                    // On an exception the partial .bin is deleted before the exception propagates.
                    if (!succeeded)
                    {
                        bw.Close();
                        File.Delete(binFilePath);
                        binFilePath = null;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true if a call to <see cref="MatchesAt"/> would be a bad idea.
        /// </summary>
        static bool IsSearchInvalid(byte[] haystack, byte[] needle) { return haystack == null || needle == null || haystack.Length == 0 || needle.Length == 0 || needle.Length > haystack.Length; }
        /// <summary>
        /// Given a <paramref name="haystack"/> array and a <paramref name="needle"/> array, this returns true if there is a needle in the
        /// haystack at <paramref name="offset"/>.
        /// </summary>
        static bool MatchesAt(byte[] haystack, int offset, byte[] needle)
        {
            // Guards the loop below against reading past the end of the haystack.
            if(needle.Length > haystack.Length - offset)
                return false;

            return !needle.Where((t, i) => haystack[offset + i] != t).Any();
        }
        /// <summary>
        /// Find the first occurrence of needle within haystack and return its offset in haystack.
        /// Returns -1 if either array is null or empty or if needle can't be found in haystack.
        /// </summary>
        static int IndexOf(byte[] haystack, byte[] needle)
        {
            if (IsSearchInvalid(haystack, needle))
                return -1;

            // Tries every offset; MatchesAt rejects offsets too close to the end.
            for (int dataPos = 0; dataPos < haystack.Length; dataPos++)
            {
                if (MatchesAt(haystack, dataPos, needle))
                    return dataPos;
            }
            return -1;
        }
        static byte[] ToAsciiBytes(string firmwareVersionSearchKey)
        {
            // Null or empty keys give null, which IndexOf treats as not found.
            if (!string.IsNullOrEmpty(firmwareVersionSearchKey))
                return new System.Text.ASCIIEncoding().GetBytes(firmwareVersionSearchKey);
            return null;
        }
    }
}
