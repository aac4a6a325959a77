// ExcelHost: the stand-in for Excel. It opens workbooks in the Excel stand-in, loads the add-ins as Excel, VSTO and Excel-DNA would,
// prints the ribbon, types the given cells, clicks the given ribbon controls, recalculates, prints the cells and saves the active workbook.
// Usage: ExcelHost <workbook.xlsx|.xlsm>... [Sheet!A1=value|Sheet!A1==formula]... [ribbon control id]...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class Host
    {
        static readonly Regex cellArg = new Regex(@"^(?<cell>[^=]+![A-Za-z]{1,3}[0-9]+)=(?<value>.*)$", RegexOptions.Singleline);

        public Application Application { get; } = new Application();

        readonly IExcelAddIn functions = new ActuarialFunctions.ActuarialFunctions();

        /// <summary>
        /// Loads the worksheet functions add-in as Excel-DNA does: AutoOpen, then every public static method registered under its name.
        /// </summary>
        public Host()
        {
            ExcelDnaUtil.Application = Application;
            functions.AutoOpen();
            Application.RegisterFunctions(ExcelDnaFunction.Of(functions.GetType().Assembly));
        }

        /// <summary>
        /// Opens a workbook, or starts a new one saved under that name when there is no such file.
        /// </summary>
        public Workbook Open(string path)
        {
            if (File.Exists(path))
                return Application.Workbooks.Open(path);
            Workbook book = Application.Workbooks.Add();
            book.SaveAs(path);
            return book;
        }

        /// <summary>
        /// Types "Sheet!A1=value" or "Sheet!A1==formula" into the active workbook; a sheet not there yet is added.
        /// </summary>
        public void Type(string entry)
        {
            Match m = cellArg.Match(entry);
            string[] parts = m.Groups["cell"].Value.Split('!');
            Workbook book = Application.ActiveWorkbook;
            if (!book.Worksheets.Cast<Worksheet>().Any(s => string.Equals(s.Name, parts[0], StringComparison.OrdinalIgnoreCase)))
                ((Worksheet)book.Worksheets.Add()).Name = parts[0];
            Application.Range[m.Groups["cell"].Value].Formula = m.Groups["value"].Value;
        }

        public static bool IsCell(string arg) => cellArg.IsMatch(arg);

        /// <summary>
        /// Every non-empty cell of the workbook: "Sheet!A1 = value", then its formula.
        /// </summary>
        public static string Print(Workbook book)
        {
            var text = new StringBuilder();
            foreach (Worksheet sheet in book.Worksheets)
            {
                Range used = sheet.UsedRange;
                for (int r = used.Row; r < used.Row + used.Rows.Count; r++)
                    for (int c = used.Column; c < used.Column + used.Columns.Count; c++)
                    {
                        Range cell = sheet.Range[OfficeOpenXml.ExcelCellAddress.GetColumnLetter(c) + r];
                        object value = cell.Value2;
                        string formula = cell.Formula is string f && f.StartsWith("=") ? "   " + f : "";
                        if (value != null || formula != "")
                            text.AppendLine($"{sheet.Name}!{cell.Address.Replace("$", "")} = {Show(value)}{formula}");
                    }
            }
            return text.ToString();
        }

        static string Show(object value) => value is double d ? d.ToString("G15", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Starts the ribbon add-in as VSTO does, and takes the ribbon it hands to Office.
        /// </summary>
        public Ribbon StartRibbonAddIn()
        {
            AddIn = new ActuarialExcelAddin.ThisAddIn(Application);
            AddIn.OnStartup();
            return new Ribbon(AddIn.CreateRibbonExtensibilityObject());
        }

        public ActuarialExcelAddin.ThisAddIn AddIn { get; private set; }

        public void Close()
        {
            AddIn?.OnShutdown();
            functions.AutoClose();
        }

        [STAThread]
        public static int Main(string[] args)
        {
            var host = new Host();
            List<string> books = args.Where(a => !IsCell(a) && Regex.IsMatch(a, @"\.xls[xmb]?$", RegexOptions.IgnoreCase)).ToList();
            if (books.Count == 0)
            {
                Console.Error.WriteLine("Usage: ExcelHost <workbook.xlsx|.xlsm>... [Sheet!A1=value|Sheet!A1==formula]... [ribbon control id]...");
                return 2;
            }
            foreach (string path in books)
                host.Open(path);
            Workbook active = host.Application.Workbooks[1];
            active.Activate();
            Ribbon ribbon = host.StartRibbonAddIn();
            Console.Write(ribbon.Show());
            foreach (string cell in args.Where(IsCell))
                host.Type(cell);
            foreach (string control in args.Where(a => !IsCell(a) && !books.Contains(a)))
                ribbon.Click(control);
            host.Application.Calculate();
            Console.Write(Print(active));
            active.Save();
            host.Close();
            return 0;
        }
    }
}
