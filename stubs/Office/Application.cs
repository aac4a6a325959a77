// Stand-in for the Excel application of Microsoft.Office.Interop.Excel (Excel is a Windows program, its interop is not served).
// The object model hands its work to EPPlus: each open workbook is an ExcelPackage, formulas are computed by EPPlus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using OfficeOpenXml;
using OfficeOpenXml.FormulaParsing.Excel.Functions;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        internal readonly List<IFunctionModule> functions = new List<IFunctionModule>();
        internal XlRange clipboard;
        System.Windows.Forms.Form window;

        public Application()
        {
            Workbooks = new Workbooks(this);
            WorksheetFunction = new WorksheetFunction();
        }

        public Workbooks Workbooks { get; }

        public WorksheetFunction WorksheetFunction { get; }

        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;

        public Workbook ActiveWorkbook { get; internal set; }

        public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheet;

        public Sheets Sheets => ActiveWorkbook.Sheets;

        public Sheets Worksheets => ActiveWorkbook.Worksheets;

        public Names Names => ActiveWorkbook.Names;

        public Window ActiveWindow => ActiveWorkbook.Windows[1];

        /// <summary>
        /// The active sheet's selection, and its active cell.
        /// </summary>
        public dynamic Selection => Range[ActiveSheet.ws.View.SelectedRange];

        public Range ActiveCell => Range[ActiveSheet.ws.View.ActiveCell];

        public Range Cells => Range;

        public Range Rows => Range.Rows;

        public Range Columns => Range.Columns;

        public bool ScreenUpdating { get; set; } = true;

        public bool DisplayAlerts { get; set; } = true;

        public dynamic StatusBar { get; set; } = false;

        public double InchesToPoints(double Inches) => Inches * 72;

        /// <summary>
        /// The handle of Excel's main window: a real, hidden window, so that forms can take it as their owner.
        /// </summary>
        public int Hwnd
        {
            get
            {
                if (window == null)
                    window = new System.Windows.Forms.Form() { ShowInTaskbar = false };
                return window.Handle.ToInt32();
            }
        }

        /// <summary>
        /// The active sheet's cells: Range[..] reads a reference as Excel does, from the active sheet.
        /// </summary>
        public Range Range => new XlRange(this, ActiveWorkbook?.ActiveSheet, 1, 1, ExcelPackage.MaxRows, ExcelPackage.MaxColumns);

        public Range get_Range(object Cell1, object Cell2 = null) => Range[Cell1, Cell2];

        /// <summary>
        /// An add-in's worksheet functions, computed in every workbook (Excel-DNA's registration does this through the host).
        /// </summary>
        public void RegisterFunctions(IFunctionModule module)
        {
            functions.Add(module);
            foreach (Workbook wb in Workbooks)
                wb.package.Workbook.FormulaParserManager.LoadFunctionModule(module);
        }

        public void Calculate()
        {
            foreach (Workbook wb in Workbooks.Cast<Workbook>().ToList())
                wb.Calculate();
        }

        internal static readonly Regex externalRef = new Regex(@"^'?(?:\[(?<book>[^\]]+)\])?(?<sheet>[^!]*?)'?!(?<ref>.+)$");

        /// <summary>
        /// Resolves a reference ("A1", "A1:B2", "1:1", a name, "Sheet!A1", "'[Book.xlsx]Sheet'!Name") from a sheet and a top-left cell.
        /// </summary>
        internal XlRange Resolve(string reference, Worksheet sheet, int row, int column)
        {
            Match m = externalRef.Match(reference.Trim());
            string address = reference.Trim();
            if (m.Success)
            {
                Workbook book = sheet?.Parent;
                if (m.Groups["book"].Success)
                    book = Workbooks.Find(m.Groups["book"].Value) ?? throw new System.Runtime.InteropServices.COMException("Workbook not open: " + m.Groups["book"].Value);
                sheet = book?.FindSheet(m.Groups["sheet"].Value.Replace("''", "'")) ?? throw new System.Runtime.InteropServices.COMException("Sheet not found: " + reference);
                address = m.Groups["ref"].Value;
                row = column = 1;
            }
            if (sheet == null)
                throw new System.Runtime.InteropServices.COMException("No sheet for " + reference);
            ExcelNamedRange name = Names.Find(sheet.ws.Names, address) ?? Names.Find(sheet.Parent.package.Workbook.Names, address);
            if (name != null && name.Worksheet != null)
                return new XlRange(this, sheet.Parent.FindSheet(name.Worksheet.Name), name.Start.Row, name.Start.Column, name.End.Row, name.End.Column);
            if (!ExcelCellBase.IsValidAddress(address.Replace("$", "")) && !Regex.IsMatch(address, @"^\$?\d+:\$?\d+$|^\$?[A-Za-z]+:\$?[A-Za-z]+$"))
                throw new System.Runtime.InteropServices.COMException("Not a valid reference: " + reference);
            var a = new ExcelAddressBase(address.Replace("$", ""));
            return new XlRange(this, sheet, a.Start.Row + row - 1, a.Start.Column + column - 1, a.End.Row + row - 1, a.End.Column + column - 1);
        }
    }
}
