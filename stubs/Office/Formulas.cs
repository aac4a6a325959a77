// Stand-in part of Microsoft.Office.Interop.Excel: formulas moved, translated and computed as Excel does. EPPlus 4.5's own R1C1
// translation reads names such as "Id" as columns, its sheet renaming breaks the other formulas, and its calculation reads a
// single-cell name wrong after a few uses ("=ID" shows #VALUE!): the stand-in works around each.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using OfficeOpenXml;
using OfficeOpenXml.FormulaParsing;
using OfficeOpenXml.FormulaParsing.Logging;

namespace Microsoft.Office.Interop.Excel
{
    internal static class Formulas
    {
        static readonly Regex r1c1 = new Regex(@"(?<![A-Za-z0-9_.])R(\[-?\d+\]|\d+)?C(\[-?\d+\]|\d+)?(?![A-Za-z0-9_(])");
        static readonly Regex a1 = new Regex(@"(?<![A-Za-z0-9_.$])(\$?)([A-Z]{1,3})(\$?)(\d+)(?![A-Za-z0-9_(])");

        /// <summary>
        /// An R1C1 formula (R[1]C[-1] relative to the cell, R2C3 absolute) in A1 style, for the cell at row, col.
        /// </summary>
        internal static string FromR1C1(string formula, int row, int col)
        {
            return r1c1.Replace(formula, m => Part(m.Groups[2].Value, col, true) + Part(m.Groups[1].Value, row, false));
        }

        static string Part(string index, int current, bool column)
        {
            bool absolute = index != "" && !index.StartsWith("[");
            int n = index == "" ? current : absolute ? int.Parse(index) : current + int.Parse(index.Trim('[', ']'));
            return (absolute ? "$" : "") + (column ? ExcelCellAddress.GetColumnLetter(n) : n.ToString());
        }

        /// <summary>
        /// The formula with its relative references moved by rows and columns, as a copy moves them.
        /// </summary>
        internal static string Shift(string formula, int rows, int columns)
        {
            return a1.Replace(formula, m => m.Groups[1].Value
                + (m.Groups[1].Value == "" ? ExcelCellAddress.GetColumnLetter(new ExcelCellAddress(m.Groups[2].Value + "1").Column + columns) : m.Groups[2].Value)
                + m.Groups[3].Value + (m.Groups[3].Value == "" ? int.Parse(m.Groups[4].Value) + rows : int.Parse(m.Groups[4].Value)));
        }

        /// <summary>
        /// Renames a sheet, and the references to it in every formula of the workbook.
        /// </summary>
        internal static void RenameSheet(ExcelWorksheet ws, string name)
        {
            var sheetRef = new Regex(@"(?<![A-Za-z0-9_.])'?" + Regex.Escape(ws.Name) + @"'?!", RegexOptions.IgnoreCase);
            string newRef = (Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_.]*$") ? name : "'" + name.Replace("'", "''") + "'") + "!";
            var formulas = ws.Workbook.Worksheets.SelectMany(s => s.Cells.Where(c => !string.IsNullOrEmpty(c.Formula)).Select(c => new { Cell = s.Cells[c.Address], c.Formula })).ToList();
            ws.Name = name;
            foreach (var f in formulas)
                f.Cell.Formula = sheetRef.Replace(f.Formula, newRef);
        }
    }

    /// <summary>
    /// Attached to a workbook's calculation as its logger, which EPPlus calls after each cell: empties EPPlus's cache of names,
    /// whose cells it reads wrong once they have been read a few times.
    /// </summary>
    internal class NameCacheReset : IFormulaParserLogger
    {
        readonly ExcelDataProvider provider;

        internal NameCacheReset(ExcelWorkbook workbook)
        {
            object parser = typeof(ExcelWorkbook).GetProperty("FormulaParser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(workbook);
            provider = (ExcelDataProvider)parser.GetType().GetField("_excelDataProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(parser);
            workbook.FormulaParserManager.AttachLogger(this);
        }

        public void LogCellCounted() => provider.Reset();

        public void Log(ParsingContext context, Exception ex) { }

        public void Log(ParsingContext context, string message) { }

        public void Log(string message) { }

        public void LogFunction(string func) { }

        public void LogFunction(string func, long milliseconds) { }

        public void Dispose() { }
    }
}
