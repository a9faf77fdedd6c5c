using System;
using System.Linq;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public static class FileExtensionUtilsEx
    {
        /// <summary>
        /// Find the last extension of a string. Note: extensions start with '.'
        /// </summary>
        /// <param name="fileOrDirName">String to look in.</param>
        /// <returns>The last extension in the string.</returns>
        public static string GetLastExtension(this string fileOrDirName)
        {
            // Dots inside folder names count too. For example "a.b\\c" gives ".b\\c".
            if (fileOrDirName.Contains('.'))
            {
                int startPos = fileOrDirName.LastIndexOf(".", StringComparison.Ordinal);
                return fileOrDirName.Substring(startPos);
            }
            return String.Empty;
        }

        /// <summary>
        /// Find all extensions in a string. Note: extensions start with '.'
        /// </summary>
        /// <param name="fileOrDirName">String to look in.</param>
        /// <returns>The first full extension in the given string</returns>
        public static string GetAllExtensions(this string fileOrDirName)
        {
            if (fileOrDirName.Contains('.'))
            {
                // This takes everything from the first dot. For example "show.v2.zip" gives
                // ".v2.zip".
                int startPos = fileOrDirName.IndexOf(".", StringComparison.Ordinal);
                if(startPos > -1)
                    return fileOrDirName.Substring(startPos);
            }
            return String.Empty;
        }

        /// <summary>
        /// Strip all extensions from the given string. Note: extensions start with '.'
        /// </summary>
        /// <param name="fileOrDirName">String to strip extensions from.</param>
        /// <returns>The given string with all extensions removed.</returns>
        public static string GetNameWithNoExtensions(this string fileOrDirName)
        {
            if (string.IsNullOrWhiteSpace(fileOrDirName))
                return String.Empty;
            // When there is no dot, startPos is -1 and SubstringFile returns the whole string. A
            // leading dot, as in ".cfg", gives an empty name.
            int startPos = fileOrDirName.IndexOf(".", StringComparison.Ordinal);
            return SubstringFile(0, startPos, fileOrDirName);
        }

        /// <summary>
        /// Strip final extension from the given string. Note: extensions start with '.'
        /// </summary>
        /// <param name="fileOrDirName">String to strip extension from.</param>
        /// <returns>The given string with final extension removed.</returns>
        public static string GetNameWithoutFinalExtension(this string fileOrDirName)
        {
            if (string.IsNullOrWhiteSpace(fileOrDirName))
                return String.Empty;
            int startPos = fileOrDirName.LastIndexOf(".", StringComparison.Ordinal);
            return SubstringFile(0, startPos, fileOrDirName);
        }

        /// <summary>
        /// Strip the given extension from the given string if it is at the end.
        /// </summary>
        public static string RemoveSpecificExtensionFromEnd(this string fileName, string extension)
        {
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(extension))
                return fileName;

            // This strips only when the extension sits at the very end. For example "a.zip" with
            // ".zip" gives "a". When the whole name is the extension, startPos is 0 and the name
            // is returned unchanged.
            int startPos = fileName.LastIndexOf(extension, StringComparison.Ordinal);

            if (startPos + extension.Length == fileName.Length)
            {
                if (startPos > 0)
                    return fileName.Substring(0, startPos);
                else
                    return fileName;
            }

            return fileName;
        }

        /// <summary>
        /// Substrings a string with array checking.
        /// </summary>
        private static string SubstringFile(int startPos, int length, string inStr)
        {
            if (string.IsNullOrWhiteSpace(inStr))
                return inStr;
            // Here length is used as an end index. A negative value (no dot) is replaced by the
            // full length, and the name comes back whole.
            if (length > inStr.Length || length < startPos)
                length = inStr.Length;
            if (startPos < 0)
                return inStr;
            return inStr.Substring(startPos, length);
        }
    }
}
