// Stand-in for the Range of Microsoft.Office.Interop.Excel: a block of cells of an EPPlus worksheet.
// Range is an interface, as in the interop, since its members Range[..] share its name; XlRange does the work.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Reflection;
using OfficeOpenXml;
using OfficeOpenXml.Style;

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
        dynamic FormulaR1C1 { set; }
        int Row { get; }
        int Column { get; }
        int Count { get; }
        Range Rows { get; }
        Range Columns { get; }
        Range Cells { get; }
        Range EntireColumn { get; }
        string Address { get; }
        RangeIndexer End { get; }
        Range get_End(XlDirection Direction);
        RangeIndexer Offset { get; }
        Borders Borders { get; }
        Font Font { get; }
        Interior Interior { get; }
        Comment Comment { get; }
        dynamic NumberFormat { get; set; }
        dynamic HorizontalAlignment { get; set; }
        dynamic VerticalAlignment { get; set; }
        dynamic WrapText { get; set; }
        dynamic Select();
        dynamic Activate();
        dynamic Copy(object Destination = null);
        dynamic PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteValues, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone, object SkipBlanks = null, object Transpose = null);
        dynamic AutoFill(Range Destination, object Type = null);
        dynamic AutoFilter();
        dynamic AutoFit();
        Comment AddComment(object Text = null);
    }

    /// <summary>
    /// Late-bound members resolve without regard to case, as through COM's IDispatch.
    /// </summary>
    public abstract class LateBound : DynamicObject
    {
        PropertyInfo Property(string name) => GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = Property(binder.Name)?.GetValue(this);
            return Property(binder.Name) != null;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            Property(binder.Name)?.SetValue(this, value);
            return Property(binder.Name) != null;
        }
    }

    /// <summary>
    /// An indexed property: End[direction], Offset[rows, columns].
    /// </summary>
    public class RangeIndexer
    {
        readonly Func<object, object, Range> get;

        internal RangeIndexer(Func<object, object, Range> get) { this.get = get; }

        public Range this[object Index1, object Index2 = null] => get(Index1, Index2);
    }

    public class XlRange : LateBound, Range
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
            Row1 = Math.Max(1, Math.Min(row1, row2));
            Col1 = Math.Max(1, Math.Min(col1, col2));
            Row2 = Math.Min(Math.Max(row1, row2), ExcelPackage.MaxRows);
            Col2 = Math.Min(Math.Max(col1, col2), ExcelPackage.MaxColumns);
            this.unit = unit;
        }

        ExcelWorksheet ws => Sheet.ws;

        ExcelRange cells => ws.Cells[Row1, Col1, Row2, Col2];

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

        public Range Cells => new XlRange(app, Sheet, Row1, Col1, Row2, Col2);

        public Range EntireColumn => new XlRange(app, Sheet, 1, Col1, ExcelPackage.MaxRows, Col2);

        /// <summary>
        /// As Excel writes it: "$B$3", "$A$1:$C$4".
        /// </summary>
        public string Address => Row1 == Row2 && Col1 == Col2 ? CellAddress(Row1, Col1) : CellAddress(Row1, Col1) + ":" + CellAddress(Row2, Col2);

        static string CellAddress(int row, int col) => "$" + ExcelCellAddress.GetColumnLetter(col) + "$" + row;

        /// <summary>
        /// The cell Ctrl+arrow reaches from the top-left cell: the end of its block, or the start of the next one.
        /// </summary>
        public RangeIndexer End => new RangeIndexer((direction, unused) => get_End((XlDirection)direction));

        public Range get_End(XlDirection Direction)
        {
            int dr = Direction == XlDirection.xlDown ? 1 : Direction == XlDirection.xlUp ? -1 : 0;
            int dc = Direction == XlDirection.xlToRight ? 1 : Direction == XlDirection.xlToLeft ? -1 : 0;
            int lastRow = ws.Dimension?.End.Row ?? 0, lastCol = ws.Dimension?.End.Column ?? 0;
            Func<int, int, bool> filled = (r, c) => r >= 1 && c >= 1 && r <= lastRow && c <= lastCol && ws.GetValue(r, c) != null;
            int row = Row1, col = Col1;
            if (filled(row, col) && filled(row + dr, col + dc))
            {
                while (filled(row + dr, col + dc)) { row += dr; col += dc; }
            }
            else
            {
                do { row += dr; col += dc; }
                while (!filled(row, col) && row >= 1 && col >= 1 && row <= Math.Min(lastRow, ExcelPackage.MaxRows) && col <= Math.Min(lastCol, ExcelPackage.MaxColumns));
                if (!filled(row, col))
                {
                    row = dr > 0 ? ExcelPackage.MaxRows : dr < 0 ? 1 : row;
                    col = dc > 0 ? ExcelPackage.MaxColumns : dc < 0 ? 1 : col;
                }
            }
            return new XlRange(app, Sheet, row, col, row, col);
        }

        public RangeIndexer Offset => new RangeIndexer((rows, columns) =>
        {
            int dr = rows is Missing || rows == null ? 0 : Convert.ToInt32(rows);
            int dc = columns is Missing || columns == null ? 0 : Convert.ToInt32(columns);
            return new XlRange(app, Sheet, Row1 + dr, Col1 + dc, Row2 + dr, Col2 + dc);
        });

        /// <summary>
        /// As Excel gives it: a number as double, a date as DateTime, an empty cell as null; more than one cell as a 1-based object[,].
        /// </summary>
        public dynamic Value
        {
            get => Read((r, c) => CellValue(r, c));
            set => Write((object)value, SetCell);
        }

        /// <summary>
        /// Value, with dates as their serial number.
        /// </summary>
        public dynamic Value2
        {
            get => Read((r, c) => CellValue(r, c) is DateTime d ? d.ToOADate() : CellValue(r, c));
            set => Write((object)value, SetCell);
        }

        /// <summary>
        /// "=..." for a cell with a formula, else its value.
        /// </summary>
        public dynamic Formula
        {
            get => Read((r, c) => string.IsNullOrEmpty(ws.Cells[r, c].Formula) ? CellValue(r, c) : "=" + ws.Cells[r, c].Formula);
            set => Write((object)value, SetCell);
        }

        /// <summary>
        /// A formula in R1C1 style: references relative to the cell (R[1]C[-1]) or absolute (R2C3).
        /// </summary>
        public dynamic FormulaR1C1
        {
            set => Write((object)value, (cell, v) => SetCell(cell, v is string s ? Formulas.FromR1C1(s, cell.Start.Row, cell.Start.Column) : v));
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
        /// Writes a value, or an object[,] of values, into every cell; then recalculates while calculation is automatic.
        /// </summary>
        void Write(object value, Action<ExcelRange, object> set)
        {
            for (int r = Row1; r <= Row2; r++)
                for (int c = Col1; c <= Col2; c++)
                    set(ws.Cells[r, c], value is object[,] a ? a[r - Row1 + a.GetLowerBound(0), c - Col1 + a.GetLowerBound(1)] : value);
            Recalculate();
        }

        /// <summary>
        /// Recalculates the workbook while calculation is automatic, as Excel does after a change.
        /// </summary>
        void Recalculate()
        {
            if (app.Calculation == XlCalculation.xlCalculationAutomatic)
                Sheet.book.Calculate();
        }

        /// <summary>
        /// As typing would: "=..." is a formula, a number in text is a number.
        /// </summary>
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
        /// The cells' values, row by row, within the sheet's used area.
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
        /// This range clipped to the sheet's used area (whole rows and columns are held as such by EPPlus otherwise).
        /// </summary>
        ExcelRange UsedCells => ws.Cells[Row1, Col1, Math.Max(Row1, Math.Min(Row2, ws.Dimension?.End.Row ?? 1)), Math.Max(Col1, Math.Min(Col2, ws.Dimension?.End.Column ?? 1))];

        public Borders Borders => new Borders(cells.Style.Border);

        public Font Font => new Font(cells.Style.Font);

        public Interior Interior => new Interior(cells.Style.Fill);

        public Comment Comment => new Comment(ws.Cells[Row1, Col1].Comment);

        public Comment AddComment(object Text = null) => new Comment(ws.Cells[Row1, Col1].AddComment(Convert.ToString(Text), Environment.UserName));

        public dynamic NumberFormat
        {
            get => cells.Style.Numberformat.Format;
            set => cells.Style.Numberformat.Format = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public dynamic HorizontalAlignment
        {
            get => cells.Style.HorizontalAlignment;
            set => cells.Style.HorizontalAlignment = (XlHAlign)value == XlHAlign.xlHAlignLeft ? ExcelHorizontalAlignment.Left : ExcelHorizontalAlignment.Right;
        }

        public dynamic VerticalAlignment
        {
            get => cells.Style.VerticalAlignment;
            set => cells.Style.VerticalAlignment = ExcelVerticalAlignment.Bottom;
        }

        public dynamic WrapText
        {
            get => cells.Style.WrapText;
            set => cells.Style.WrapText = (bool)value;
        }

        /// <summary>
        /// Selects the range on its sheet, which becomes the active one; the top-left cell is the active cell.
        /// </summary>
        public dynamic Select()
        {
            Sheet.Activate();
            SetSelection(Address.Replace("$", ""));
            return true;
        }

        /// <summary>
        /// Makes the cell active, within the selection when it is there, else selecting it.
        /// </summary>
        public dynamic Activate()
        {
            var selection = new ExcelAddressBase(ws.View.SelectedRange);
            if (Sheet.book.ActiveSheet != Sheet || Row1 < selection.Start.Row || Row1 > selection.End.Row || Col1 < selection.Start.Column || Col1 > selection.End.Column)
                return Select();
            SetSelection(selection.Address);
            return true;
        }

        /// <summary>
        /// The sheet's selection, with this range's top-left cell as the active cell.
        /// </summary>
        void SetSelection(string selection)
        {
            ws.View.ActiveCell = ExcelCellAddress.GetColumnLetter(Col1) + Row1;
            ws.View.SelectedRange = selection;
        }

        /// <summary>
        /// Copies to a destination, or to the clipboard for a later PasteSpecial.
        /// </summary>
        public dynamic Copy(object Destination = null)
        {
            if (Destination is XlRange target)
                cells.Copy(target.ws.Cells[target.Row1, target.Col1]);
            else
                app.clipboard = this;
            return true;
        }

        /// <summary>
        /// Pastes the clipboard's values, number formats or formats from this range's top-left cell; what was pasted is its sheet's selection.
        /// </summary>
        public dynamic PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteValues, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone, object SkipBlanks = null, object Transpose = null)
        {
            XlRange source = app.clipboard;
            var target = new XlRange(app, Sheet, Row1, Col1, Row1 + source.Row2 - source.Row1, Col1 + source.Col2 - source.Col1);
            for (int r = 0; r <= source.Row2 - source.Row1; r++)
                for (int c = 0; c <= source.Col2 - source.Col1; c++)
                {
                    ExcelRange from = source.ws.Cells[source.Row1 + r, source.Col1 + c], to = ws.Cells[Row1 + r, Col1 + c];
                    if (Paste != XlPasteType.xlPasteFormats)
                        SetCell(to, source.CellValue(source.Row1 + r, source.Col1 + c));
                    if (Paste == XlPasteType.xlPasteFormats && source.ws.Workbook == ws.Workbook)
                        to.StyleID = from.StyleID;
                    else if (Paste != XlPasteType.xlPasteValues)
                        to.Style.Numberformat.Format = from.Style.Numberformat.Format;
                }
            SetSelection(target.Address.Replace("$", ""));
            Recalculate();
            return true;
        }

        /// <summary>
        /// Fills the destination from this cell: its formula with the relative references moved, or its value.
        /// </summary>
        public dynamic AutoFill(Range Destination, object Type = null)
        {
            var target = (XlRange)Destination;
            string formula = ws.Cells[Row1, Col1].Formula;
            object value = ws.Cells[Row1, Col1].Value;
            for (int r = target.Row1; r <= target.Row2; r++)
                for (int c = target.Col1; c <= target.Col2; c++)
                    if (!string.IsNullOrEmpty(formula))
                        ws.Cells[r, c].Formula = Formulas.Shift(formula, r - Row1, c - Col1);
                    else
                        ws.Cells[r, c].Value = value;
            Recalculate();
            return true;
        }

        /// <summary>
        /// Filter buttons on the block's header row, from this range down to the last row in use.
        /// </summary>
        public dynamic AutoFilter()
        {
            ws.Cells[Row1, Col1, Math.Max(Row1, ws.Dimension?.End.Row ?? Row1), Math.Min(Col2, ws.Dimension?.End.Column ?? Col1)].AutoFilter = true;
            return true;
        }

        /// <summary>
        /// Widths to fit the columns' contents.
        /// </summary>
        public dynamic AutoFit()
        {
            if (ws.Dimension != null)
                UsedCells.AutoFitColumns();
            return true;
        }
    }

    public class Font
    {
        readonly ExcelFont font;

        internal Font(ExcelFont font) { this.font = font; }

        public dynamic FontStyle
        {
            get => font.Bold ? "Bold" : "Regular";
            set
            {
                font.Bold = Convert.ToString(value).Contains("Bold");
                font.Italic = Convert.ToString(value).Contains("Italic");
            }
        }

        public dynamic ColorIndex
        {
            get => font.Color.Indexed - 7;
            set => font.Color.Indexed = Convert.ToInt32(value) + 7;
        }

        public dynamic Name
        {
            get => font.Name;
            set => font.Name = Convert.ToString(value);
        }

        public dynamic Size
        {
            get => font.Size;
            set => font.Size = Convert.ToSingle(value);
        }
    }

    /// <summary>
    /// A cell's fill: Excel's ColorIndex n is the workbook's indexed colour n + 7.
    /// </summary>
    public class Interior
    {
        readonly ExcelFill fill;

        internal Interior(ExcelFill fill) { this.fill = fill; }

        public dynamic ColorIndex
        {
            get => fill.BackgroundColor.Indexed - 7;
            set
            {
                fill.PatternType = ExcelFillStyle.Solid;
                fill.BackgroundColor.Indexed = Convert.ToInt32(value) + 7;
            }
        }

        public dynamic Pattern
        {
            get => fill.PatternType == ExcelFillStyle.Solid ? XlPattern.xlPatternSolid : (XlPattern)0;
            set => fill.PatternType = ExcelFillStyle.Solid;
        }
    }

    public class Borders
    {
        readonly OfficeOpenXml.Style.Border border;

        internal Borders(OfficeOpenXml.Style.Border border) { this.border = border; }

        public Border this[XlBordersIndex Index] =>
            new Border(Index == XlBordersIndex.xlEdgeLeft ? border.Left : Index == XlBordersIndex.xlEdgeTop ? border.Top : Index == XlBordersIndex.xlEdgeBottom ? border.Bottom : border.Right);
    }

    public class Border
    {
        readonly ExcelBorderItem item;

        internal Border(ExcelBorderItem item) { this.item = item; }

        public dynamic LineStyle
        {
            get => item.Style == ExcelBorderStyle.None ? 0 : XlLineStyle.xlContinuous;
            set => item.Style = ExcelBorderStyle.Thin;
        }

        public dynamic Weight
        {
            get => item.Style == ExcelBorderStyle.Medium ? XlBorderWeight.xlMedium : 0;
            set => item.Style = ExcelBorderStyle.Medium;
        }
    }

    public class Comment
    {
        readonly ExcelComment comment;

        internal Comment(ExcelComment comment) { this.comment = comment; }

        public bool Visible
        {
            get => comment.Visible;
            set => comment.Visible = value;
        }
    }
}
