/*
 * Helpers that put values and file paths into CSV form, plus an extension that exports a sequence
 * of objects to the file named by the filepath switch. TryExportToCsvFile reads the switch,
 * normalizes the path, fills a CsvExport from the objects' public properties and writes the file.
 */
namespace PRIRORA.Diagnostics.Csv
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using CmdInterp;

    /// <summary>
    /// Provides CSV file extensions.
    /// </summary>
    public static class CsvExtensions
    {
        #region Public Constants

        public const string FileExtension = ".csv";
        public const string FilePathArgumentName = "filepath";

        #endregion

        #region Public Static Fields

        /// <summary>
        /// Declares -f under the same name that TryExportToCsvFile later queries.
        /// </summary>
        public static readonly Argument FilePathArgument =
            new SwitchValueArgument('f', FilePathArgumentName, "Path of CSV file to export to.");

        #endregion

        #region Methods

        /// <summary>
        /// Trims the path and appends ".csv" when it is missing. The check is case-sensitive, so "
        /// log " becomes "log.csv" but "log.CSV" becomes "log.CSV.csv".
        /// </summary>
        public static string PrepareCsvFilePath(this string filePath)
        {
            filePath = filePath.Trim();
            if (!filePath.EndsWith(FileExtension))
            {
                return filePath + FileExtension;
            }

            return filePath;
        }

        /// <summary>
        /// Null and SQL null values both export as empty cells.
        /// </summary>
        public static string MakeValueCsvFriendly(this object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var nullableValue = value as INullable;
            if (nullableValue != null && nullableValue.IsNull)
            {
                return string.Empty;
            }

            if (value is DateTime)
            {
                var dt = (DateTime)value;
                // A DateTime at exactly midnight is written as yyyy-MM-dd only.
                if (Math.Abs(dt.TimeOfDay.TotalSeconds) < Double.Epsilon)
                {
                    return dt.ToString("yyyy-MM-dd");
                }

                return dt.ToString("yyyy-MM-dd HH:mm:ss");
            }

            var output = value.ToString();

            // Escape double quotes.
            if (output.Contains(",")
                || output.Contains("\"")
                || output.Contains("\n")
                || output.Contains("\r"))
            {
                output = "\"" + output.Replace("\"", "\"\"") + "\"";
            }

            // Excel string limit.
            if (output.Length > 30000)
            {
                if (output.EndsWith("\""))
                {
                    output = output.Substring(0, 30000) + "\"";
                }
                else
                {
                    output = output.Substring(0, 30000);
                }
            }

            // Excel CSV import limit.
            if (output.Length > 32767)
            {
                return output.Substring(0, 32767);
            }

            return output;
        }

        public static bool TryExportToCsvFile<T>(this IEnumerable<T> results, UserArgumentValues args)
            where T : class
        {
            string filePath;
            // Without the filepath switch, nothing is written and false is returned, so the caller
            // can tell that no export happened.
            if (!args.GetValueForArgument(FilePathArgumentName, out filePath))
            {
                return false;
            }

            // Normalized here for the message; ExportToFile normalizes again, which leaves a path
            // that already ends in ".csv" unchanged.
            filePath = PrepareCsvFilePath(filePath);
            Console.WriteLine("Exporting results to {0}...", filePath);
            using (var csv = new CsvExport())
            {
                csv.AddRows(results)
                    .ExportToFile(filePath);
            }

            return true;
        }

        #endregion
    }
}
