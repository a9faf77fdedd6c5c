/*
 * Writes rows of strings to a text file as comma-separated lines. Instead of quoting, each cell
 * has commas, double quotes, CR and LF replaced by spaces, so every written line has exactly as
 * many fields as the row passed in. The writer stays open until Dispose, which has to be called
 * for buffered text to reach the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.FileSystem
{
    
    public class CsvDataWriter : IDisposable
    {
        private const char DelimiterChar = ',';
        private readonly StreamWriter _streamWriter;
        private readonly char[] _charactersThatMustBeReplaced = { DelimiterChar, '"', '\r', '\n' };

        public CsvDataWriter(string filePath, bool forceOverwrite)
        {
            if (forceOverwrite && File.Exists(filePath))
                File.Delete(filePath);

            _streamWriter = new StreamWriter(filePath);

        }

        public void WriteRowData(IEnumerable<string> rowData)
        {
            if (rowData == null)
            {
                throw new ArgumentNullException(nameof(rowData));
            }

            // Example: cells [a,b] [x"y] [null] become "a b", "x y" and an empty field, so the
            // line written is a b,x y, followed by a line break.
            string[] cells = rowData.Select(QuoteSolution).ToArray();
            for (int cellIndex = 0; cellIndex < cells.Length; cellIndex++)
            {
                // The delimiter goes before every cell but the first, so an empty row writes only
                // a line break.
                if (cellIndex > 0)
                {
                    _streamWriter.Write(DelimiterChar);
                }

                _streamWriter.Write("{0}", cells[cellIndex]);
            }
            _streamWriter.WriteLine();
        }

        /// <summary>
        /// Null and empty strings pass through unchanged; any other string gets each listed
        /// character replaced by a space.
        /// </summary>
        private string QuoteSolution(string inputString)
        {
            if (!string.IsNullOrEmpty(inputString))
            {
                foreach (char character in _charactersThatMustBeReplaced)
                {
                    inputString = inputString.Replace(character, ' ');
                }
            }

            return inputString;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposing the StreamWriter flushes the remaining text and closes the file.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing) return;
            _streamWriter.Dispose();
        }
    }
}
