/*
 * Loads an entire file into a new byte array by opening it read-only and reading until the stream
 * is exhausted.
 */
using System.IO;

namespace PRIRORA.UtilsLib
{
    public static class BinaryFileAccess
    {
        //reads a file into memory as a byte array
        public static byte[] ReadFileIntoMemory(string path)
        {
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                int fileLength = (int) fileStream.Length;
                var buffer = new byte[fileLength];
                int count;
                // Read may return fewer bytes than requested, so the following loop advances the
                // offset by each count until Read returns 0.
                int sum = 0;
                while ((count = fileStream.Read(buffer, sum, fileLength - sum)) > 0) sum += count;
                return buffer;
            }
        }
    }
}
