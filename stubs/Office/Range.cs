// Stand-in for the Range of Microsoft.Office.Interop.Excel: a block of cells of an EPPlus worksheet.
// Range is an interface, as in the interop, since its members Range[..] share its name; XlRange does the work.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    public interface Range
    {
        Range this[object Cell1, object Cell2 = null] { get; }
        Range Range { get; }
        Range get_Range(object Cell1, object Cell2 = null);
        dynamic Value { get; set; }
        dynamic Value2 { get; set; }
        dynamic Formula { get; set; }
        int Row { get; }
        int Column { get; }
        int Count { get; }
        Range Rows { get; }
        Range Columns { get; }
        string Address { get; }
        Worksheet Worksheet { get; }
    }

    public class XlRange : DynamicObject, Range
    {
        internal readonly Application app;
        internal readonly Worksheet Sheet;
        internal readonly int Row1, Col1, Row2, Col2;
        readonly Unit unit;

        internal enum Unit { Cells, Rows, Columns }

        internal XlRange(Application app, Worksheet sheet, int row1, int col1, int row2, int col2, Unit unit = Unit.Cells)
        {
            this.app = app;
            Sheet = sheet;
            Row1 = Math.Min(row1, row2);
            Col1 = Math.Min(col1, col2);
            Row2 = Math.Min(Math.Max(row1, row2), ExcelPackage.MaxRows);
            Col2 = Math.Min(Math.Max(col1, col2), ExcelPackage.MaxColumns);
            this.unit = unit;
        }

        ExcelWorksheet ws => Sheet.ws;

        internal int LastRow => Row2;

        internal int LastColumn => Col2;

        /// <summary>
        /// A reference read from this range's top-left cell, or the block that spans two ranges.
        /// </summary>
        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                XlRange first = Cell1 as XlRange ?? app.Resolve(Convert.ToString(Cell1), Sheet, Row1, Col1);
                if (Cell2 == null || Cell2 is Missing)
                    return first;
                XlRange second = Cell2 as XlRange ?? app.Resolve(Convert.ToString(Cell2), Sheet, Row1, Col1);
                return new XlRange(app, first.Sheet, Math.Min(first.Row1, second.Row1), Math.Min(first.Col1, second.Col1),
                    Math.Max(first.Row2, second.Row2), Math.Max(first.Col2, second.Col2));
            }
        }

        public Range Range => this;

        public Range get_Range(object Cell1, object Cell2 = null) => this[Cell1, Cell2];

        public int Row => Row1;

        public int Column => Col1;

        public int Count => unit == Unit.Rows ? Row2 - Row1 + 1 : unit == Unit.Columns ? Col2 - Col1 + 1 : (Row2 - Row1 + 1) * (Col2 - Col1 + 1);

        public Range Rows => new XlRange(app, Sheet, Row1, Col1, Row2, Col2, Unit.Rows);

        public Range Columns => new XlRange(app, Sheet, Row1, Col1, Row2, Col2, Unit.Columns);

        /// <summary>
        /// As Excel writes it: "$B$3", "$A$1:$C$4".
        /// </summary>
        public string Address => Row1 == Row2 && Col1 == Col2 ? CellAddress(Row1, Col1) : CellAddress(Row1, Col1) + ":" + CellAddress(Row2, Col2);

        static string CellAddress(int row, int col) => "$" + ExcelCellAddress.GetColumnLetter(col) + "$" + row;

        public Worksheet Worksheet => Sheet;

        /// <summary>
        /// As Excel gives it: a number as double, a date as DateTime, an empty cell as null; more than one cell as a 1-based object[,].
        /// </summary>
        public dynamic Value
        {
            get => Read((r, c) => CellValue(r, c));
            set => Write(value);
        }

        /// <summary>
        /// Value, with dates as their serial number.
        /// </summary>
        public dynamic Value2
        {
            get => Read((r, c) => CellValue(r, c) is DateTime d ? d.ToOADate() : CellValue(r, c));
            set => Write(value);
        }

        /// <summary>
        /// "=..." for a cell with a formula, else its value.
        /// </summary>
        public dynamic Formula
        {
            get => Read((r, c) => string.IsNullOrEmpty(ws.Cells[r, c].Formula) ? CellValue(r, c) : "=" + ws.Cells[r, c].Formula);
            set => Write(value);
        }

        object Read(Func<int, int, object> convert)
        {
            if (Row1 == Row2 && Col1 == Col2)
                return convert(Row1, Col1);
            var values = (object[,])Array.CreateInstance(typeof(object), new[] { Row2 - Row1 + 1, Col2 - Col1 + 1 }, new[] { 1, 1 });
            for (int r = Row1; r <= Row2; r++)
                for (int c = Col1; c <= Col2; c++)
                    values[r - Row1 + 1, c - Col1 + 1] = convert(r, c);
            return values;
        }

        internal object CellValue(int row, int col)
        {
            object v = ws.GetValue(row, col);
            switch (v)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b;
                case DateTime d: return d;
                case ExcelErrorValue e: return e.ToString();
                case IConvertible n: return Convert.ToDouble(n, CultureInfo.InvariantCulture);
                default: return v;
            }
        }

        /// <summary>
        /// Writes a value, an object[,] of values, or a formula ("=...") into every cell, as typing would; then recalculates.
        /// </summary>
        void Write(object value)
        {
            for (int r = Row1; r <= Row2; r++)
                for (int c = Col1; c <= Col2; c++)
                    SetCell(ws.Cells[r, c], value is object[,] a ? a[r - Row1 + a.GetLowerBound(0), c - Col1 + a.GetLowerBound(1)] : value);
            if (app.Calculation == XlCalculation.xlCalculationAutomatic)
                Sheet.book.Calculate();
        }

        static void SetCell(ExcelRange cell, object value)
        {
            if (value is string s && s.StartsWith("=") && s.Length > 1)
            {
                cell.Formula = s.Substring(1);
                return;
            }
            cell.Formula = null;
            if (value is string text && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                cell.Value = number;
            else if (value is int || value is long || value is float || value is decimal)
                cell.Value = Convert.ToDouble(value);
            else
                cell.Value = value;
        }

        /// <summary>
        /// The non-empty cells' values, row by row, within the sheet's used area.
        /// </summary>
        internal IEnumerable<object> UsedValues()
        {
            var dim = ws.Dimension;
            if (dim == null)
                yield break;
            for (int r = Row1; r <= Math.Min(Row2, dim.End.Row); r++)
                for (int c = Col1; c <= Math.Min(Col2, dim.End.Column); c++)
                    yield return CellValue(r, c);
        }

        /// <summary>
        /// Late-bound members resolve without regard to case, as through COM's IDispatch.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var p = GetType().GetProperty(binder.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            result = p?.GetValue(this);
            return p != null;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            var p = GetType().GetProperty(binder.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            p?.SetValue(this, value);
            return p != null;
        }
    }
}
