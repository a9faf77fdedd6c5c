using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIRORA.CmdInterp.OutputFormatting
{
    /// <summary>
    /// Lays rows out as a text table: a heading line, a line under it and one line per row, each
    /// column as wide as its widest cell or heading.
    /// </summary>
    /// <typeparam name="T">The type of the rows.</typeparam>
    public class Tabulator<T> : IDisposable
    {
        private const string ColumnSeparator = "  ";

        private readonly ColumnDefinition<T>[] columns;
        private readonly ColumnDefinition<T>[] verboseColumns;

        /// <summary>A table of <paramref name="columns"/>, the same whether verbose or not.</summary>
        public Tabulator(params ColumnDefinition<T>[] columns)
            : this(columns, new ColumnDefinition<T>[0])
        {
        }

        /// <summary>
        /// A table of <paramref name="columns"/>, followed by <paramref name="verboseColumns"/>
        /// when verbose output is asked for.
        /// </summary>
        public Tabulator(ColumnDefinition<T>[] columns, ColumnDefinition<T>[] verboseColumns)
        {
            this.columns = columns;
            this.verboseColumns = verboseColumns;
        }

        /// <summary>
        /// The table of <paramref name="rows"/>, without a final line break. Without rows it
        /// holds the headings only.
        /// </summary>
        /// <param name="rows">One line per row, in this order.</param>
        /// <param name="verbose">True to add the verbose columns.</param>
        /// <param name="withHeaders">False leaves out the heading line and the line under it.</param>
        public string Tabulate(IEnumerable<T> rows, bool verbose = false, bool withHeaders = true)
        {
            ColumnDefinition<T>[] shown = verbose ? columns.Concat(verboseColumns).ToArray() : columns;
            T[] rowArray = rows.ToArray();

            var cells = new string[rowArray.Length][];
            for (int i = 0; i < rowArray.Length; i++)
            {
                cells[i] = shown.Select(column => column.GetCellText(rowArray[i])).ToArray();
            }

            var widths = new int[shown.Length];
            for (int c = 0; c < shown.Length; c++)
            {
                widths[c] = cells.Select(row => row[c].Length).Concat(new[] { (shown[c].Header ?? string.Empty).Length }).Max();
            }

            var lines = new List<string>
            {
                FormatLine(shown.Select(column => column.Header ?? string.Empty).ToArray(), widths),
                FormatLine(widths.Select(width => new string('-', width)).ToArray(), widths)
            };
            if (!withHeaders)
            {
                lines.Clear();
            }
            lines.AddRange(cells.Select(row => FormatLine(row, widths)));

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Holds nothing to release; callers may still dispose it.</summary>
        public void Dispose()
        {
        }

        private static string FormatLine(string[] cells, int[] widths)
        {
            var line = new StringBuilder();
            for (int c = 0; c < cells.Length; c++)
            {
                if (c > 0)
                {
                    line.Append(ColumnSeparator);
                }
                line.Append(cells[c].PadRight(widths[c]));
            }
            return line.ToString().TrimEnd();
        }
    }
}
