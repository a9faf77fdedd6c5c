/*
 * Reads a delimited text file into a CsvDataArray, one string array of fields per row, using the
 * Visual Basic TextFieldParser; a missing file, an empty file or any read error yields null, with
 * the reason written to the console instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.FileSystem
{
    public class CsvDataReader
    {
        private readonly string _filePath;
        /// <summary>
        /// Passed to SetDelimiters as the single delimiter, so it may be longer than one character.
        /// </summary>
        private readonly string _delimiterStr;

        public CsvDataReader(string filePath, string delimiterStr = ",")
        {
            _filePath = filePath;
            _delimiterStr = delimiterStr;
        }

        // each list is a row, values are split by the specified delimiter
        public CsvDataArray ReadDataFromFile()
        {
            CsvDataArray csvData = null;
            try
            {
                // The else below belongs to this if, so its console message covers only the
                // missing-file case.
                if(File.Exists(_filePath))
                using (var csvReader = new TextFieldParser(_filePath))
                {
                    csvReader.TextFieldType = FieldType.Delimited;
                    var csvRows = new List<string[]>();
                    csvReader.SetDelimiters(_delimiterStr);
                    while (!csvReader.EndOfData)
                    {
                        csvRows.Add(csvReader.ReadFields());
                    }
                    // A file with no rows leaves csvData null instead of building an empty array.
                    if(csvRows.Any())
                        csvData = new CsvDataArray(csvRows);
                }
                else
                    Console.WriteLine("Cannot find the CSV file: " + _filePath);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception during read of CSV: " + e);
            }

            return csvData;
        }
    }
}
