namespace PRIRORA.Diagnostics.Csv
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using UtilsLib;

    /// <summary>
    /// Utility class to export a list of dictionaries to CSV.
    /// </summary>
    public class CsvExport : IDisposable
    {
        #region Private Constants

        private const string sep = ",";

        #endregion

        #region Fields

        private readonly List<string> fields = new List<string>();
        private readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an instance (always empty).
        /// </summary>
        public CsvExport()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Always the last added row. Setting a value before any AddRow call throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Dictionary<string, object> CurrentRow
        {
            get { return this.rows[this.rows.Count - 1]; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Build row.
        /// </summary>
        /// <param name="field"> Field id </param>
        public object this[string field]
        {
            set
            {
                // Columns keep the order in which each name first appears across all rows. Each
                // lookup is linear in the column count.
                if (!this.fields.Contains(field))
                {
                    this.fields.Add(field);
                }

                this.CurrentRow[field] = value;
            }
        }

        /// <summary>
        /// Add row.
        /// </summary>
        public CsvExport AddRow()
        {
            this.rows.Add(new Dictionary<string, object>());
            return this;
        }

        /// <summary>
        /// Add rows.
        /// </summary>
        /// <typeparam name="T"> Row type </typeparam>
        /// <param name="objects"> Rows </param>
        public CsvExport AddRows<T>(IEnumerable<T> objects)
        {
            foreach (var o in objects)
            {
                AddRow();
                // Properties come from each element's runtime type rather than T, so derived-type
                // properties become extra columns. A null element throws here.
                var objType = o.GetType();
                foreach (var prop in objType.GetProperties())
                {
                    this[prop.Name] = prop.GetValue(o, null);
                }
            }

            return this;
        }

        /// <summary>
        /// Export rows to CSV string.
        /// </summary>
        public string Export()
        {
            // The "sep=," line tells spreadsheet programs which separator is used. The header row
            // follows it.
            var sb = new StringBuilder()
                .AppendLine("sep=" + sep)
                .AppendLine(string.Join(sep, this.fields.ToArray()));

            foreach (var r in this.rows.Select(this.ToCsv))
            {
                sb.AppendLine(string.Join(sep, r));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Export rows to CSV file.
        /// </summary>
        /// <param name="path"> File path </param>
        public void ExportToFile(string path)
        {
            // The path is trimmed and given a .csv ending if it lacks one. The text is written
            // with no UTF-8 preamble, unlike ExportToBytes.
            File.WriteAllText(
                CsvExtensions.PrepareCsvFilePath(path),
                this.Export());
        }

        /// <summary>
        /// Export rows to array of bytes (i.e., for creating Excel attachment).
        /// </summary>
        public byte[] ExportToBytes()
        {
            var bytes = Encoding.UTF8.GetBytes(this.Export());
            // Prepends the UTF-8 byte-order mark so the bytes open as UTF-8 text.
            return Encoding.UTF8.GetPreamble()
                .Concat(bytes)
                .ToArray();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Diposes the object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only clears the collected data. Exporting afterwards yields just the separator
                // line and an empty header.
                this.rows.Clear();
                this.fields.Clear();
            }
        }

        #endregion

        #region Helpers

        private object[] ToCsv(Dictionary<string, object> currentRow)
        {
            return this.fields
                .Select(f => DictionaryHelperFunctions.TryGetValueOrDefault(currentRow, f, string.Empty).MakeValueCsvFriendly())
                .ToArray();
        }

        #endregion
    }
}
