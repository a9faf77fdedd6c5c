/*
 * Maps one file path onto numbered sibling files. The path is split once into directory, base name
 * and extension. ComposeFilePath builds a numbered name from those parts, and
 * InitialSequenceNumbers scans the directory for file names that parse back into numbers.
 */
using PRIRORA.UtilsLib.FileRotate;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace SolraLor {

   /// <summary>
   /// Helper for enumerating loadables. This helper maintains file path related logic.
   /// </summary>
   [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.")]
   internal sealed class EmulatorLoaderGroupAttribute : IComposesSequencedFilePaths {

      private readonly string directory;

      private readonly string baseName;

      private readonly string extension;

      public EmulatorLoaderGroupAttribute(string filePath) {
         directory = Path.GetDirectoryName(filePath);
         baseName = Path.GetFileNameWithoutExtension(filePath);
         extension = Path.GetExtension(filePath);
      }

      public IEnumerable<ulong> InitialSequenceNumbers {
         get {
            // A bare file name such as "app.txt" gives an empty directory, so the current
            // directory is scanned instead.
            string searchDirectory = directory == "" ? "." : directory;
            if (!Directory.Exists(searchDirectory)) {
               return Enumerable.Empty<ulong>();
            }

            try {
               // The query is lazy: the directory is read only when the caller enumerates it, and
               // again on each enumeration. Extensions are stripped before matching, so
               // "app_12.bak" also yields 12.
               var query =
                  Directory.EnumerateFiles(searchDirectory)
                     .Select(Path.GetFileNameWithoutExtension)
                     .Where(HasBaseName)
                     .Select(ParseFileName)
                     .Where(entry => entry.isValid)
                     .Select(entry => entry.sequenceNumber);
               return query;
            }
            catch (Exception) {
               throw;
            }
         }
      }

      public string ComposeFilePath(ulong sequenceNumber) {
         // For "logs/app.txt" and 7 this gives "logs/app_7.txt".
         return Path.Combine(directory, baseName + "_" + sequenceNumber + extension);
      }

      //Strip name from leading chars, parse number and store it in sequenceNumber.
      private bool TryParseSequenceNumber(string fileName, out ulong sequenceNumber) {
         if (!fileName.StartsWith(baseName)) {
            sequenceNumber = 0;
            return false;
         }

         // After the base name, leading non-digits are skipped and only the first run of digits is
         // parsed, so "app_7_2" gives 7. A name with no digits, or with a value past
         // ulong.MaxValue, fails and the file is dropped.
         return ulong.TryParse(
            new string(
               fileName.Skip(baseName.Length)
                        .SkipWhile(c => !char.IsDigit(c))
                        .TakeWhile(char.IsDigit)
                        .ToArray()),
            out sequenceNumber);
      }

      private bool HasBaseName(string fileName) {
         return fileName.StartsWith(baseName);
      }

      private PageInfoGroupAttribute<ulong, bool> ParseFileName(string fileName) {
         ulong num;
         var isValid = TryParseSequenceNumber(fileName, out num);
         return new PageInfoGroupAttribute<ulong, bool>(num, isValid);
      }
   }
}
