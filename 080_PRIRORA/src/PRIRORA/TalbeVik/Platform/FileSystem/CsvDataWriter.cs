/*
 * Writes rows of text fields to a file as comma-separated lines, quoting fields that contain a
 * comma, a double quote, CR or LF. The StreamWriter opened by the constructor stays open across
 * WriteRowData calls and is closed only by Dispose. The writer must therefore be disposed for
 * buffered rows to reach the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public class CsvDataWriter : IDisposable
    {
        private readonly StreamWriter _csvWriter;
        private readonly char[] _charactersThatMustBeQuoted = { ',', '"', '\r', '\n' };
        private const char delimiter = ',';

        public CsvDataWriter(string filePath, bool forceOverwrite)
        {
            if(forceOverwrite)
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            _csvWriter = new StreamWriter(filePath);
        }

        public void WriteRowData(IEnumerable<string> rowData)
        {
            if (rowData == null)
            {
                throw new ArgumentNullException("rowData");
            }

            // Each field is sanitised before joining. A null field passes Sanitise unchanged and
            // is written as nothing between its delimiters.
            string[] asArray = rowData.Select(Sanitise).ToArray();
            for (int i = 0; i < asArray.Length; i++)
            {
                if (i > 0)
                {
                    _csvWriter.Write(delimiter);
                }

                _csvWriter.Write("{0}", asArray[i]);
            }

            _csvWriter.WriteLine();
        }

        private string Sanitise(string field)
        {
            // Fields that hold CR or LF are quoted even when they are otherwise only whitespace.
            if (!string.IsNullOrEmpty(field) &&
                field.Any(MustQuote))
            {
                // Example: the field a"b becomes "a""b", and x,y becomes "x,y".
                field = field.Replace("\"", "\"\""); // Handle quotes
                field = "\"" + field + "\"";
            }
            return field;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _csvWriter.Dispose();
            }
        }

        private bool MustQuote(char ch)
        {
            return _charactersThatMustBeQuoted.Contains(ch);
        }
    }
}
