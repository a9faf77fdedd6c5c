using System;

namespace PRIRORA.CmdInterp.OutputFormatting
{
    /// <summary>
    /// One column of a <see cref="Tabulator{T}"/>: its header and how a row gives its cell.
    /// </summary>
    /// <typeparam name="T">The type of the rows.</typeparam>
    public class ColumnDefinition<T>
    {
        /// <summary>Gives the value of a row's cell; null leaves the cell empty.</summary>
        public delegate object SelectValue(T row);

        private readonly string header;
        private readonly SelectValue selectValue;

        public ColumnDefinition(string header, SelectValue select)
        {
            this.header = header;
            this.selectValue = select;
        }

        /// <summary>The column's heading.</summary>
        public string Header
        {
            get { return header; }
        }

        /// <summary>
        /// A column filled only for rows that are a <typeparamref name="TRow"/>; the cell of any
        /// other row is empty.
        /// </summary>
        public static ColumnDefinition<T> Build<TRow>(string header, Func<TRow, object> selectValue)
        {
            return new ColumnDefinition<T>(header, row => row is TRow ? selectValue((TRow)(object)row) : null);
        }

        /// <summary>
        /// A column whose value is read from a part of the row: <paramref name="selectPart"/>
        /// gives the part and <paramref name="selectValue"/> the value from it. A row whose part
        /// is null shows <paramref name="valueIfPartIsNull"/>.
        /// </summary>
        public static ColumnDefinition<T> Build<TPart>(string header, Func<T, TPart> selectPart, Func<TPart, object> selectValue, object valueIfPartIsNull = null)
        {
            return new ColumnDefinition<T>(header, row =>
            {
                TPart part = selectPart(row);
                return part == null ? valueIfPartIsNull : selectValue(part);
            });
        }

        /// <summary>The text of <paramref name="row"/>'s cell in this column.</summary>
        internal string GetCellText(T row)
        {
            object value = selectValue(row);
            return value == null ? string.Empty : value.ToString();
        }
    }
}
