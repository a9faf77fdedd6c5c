/*
 * Reads a whole delimited text file into a CsvDataArray using the VisualBasic TextFieldParser,
 * which handles quoted fields. The file path and delimiter are fixed at construction, and each
 * ReadDataFromFile call rereads the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.NetworkTypes;
using Microsoft.VisualBasic.FileIO;
using System.Linq;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public class CsvDataReader
    {
        private readonly string _filePath;
        private readonly string _delimiterStr;

        public CsvDataReader(string filePath, string delimiterStr = ",")
        {
            _filePath = filePath;
            _delimiterStr = delimiterStr;
        }

        /// <summary>
        /// Returns null when the file is missing, holds no rows, or any read error occurs; the
        /// cause is only written to the console.
        /// </summary>
        public CsvDataArray ReadDataFromFile()
        {
            CsvDataArray csvArray = null;

            try
            {
                if (File.Exists(_filePath))
                {
                    using TextFieldParser parser = new TextFieldParser(_filePath) { TextFieldType = FieldType.Delimited };
                    var rows = new List<string[]>();
                    parser.SetDelimiters(new string[] { _delimiterStr });
                    while (!parser.EndOfData)
                    {
                        // Rows are kept as parsed, so they can differ in field count.
                        rows.Add(parser.ReadFields());
                    }
                    if (rows.Any())
                    {
                        csvArray = new CsvDataArray(rows);
                    }
                }
                else
                {
                    Console.WriteLine("Cannot find the CSV file: " + _filePath);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception during read of CSV: " + e);
            }

            return csvArray;
        }
    }
}
