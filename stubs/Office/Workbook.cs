// Stand-in for the workbooks and worksheets of Microsoft.Office.Interop.Excel, over EPPlus packages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Workbooks, sheets, names and windows kept over EPPlus packages: each wrapper reads its
    /// package on demand, and the Application's ActiveWorkbook follows the last workbook opened or
    /// activated, or, after a close, the last one left open.
    /// </summary>
    public class Workbooks : IEnumerable
    {
        readonly Application app;
        readonly List<Workbook> books = new List<Workbook>();

        internal Workbooks(Application app) { this.app = app; }

        public int Count => books.Count;

        public Workbook this[object index] => index is string name ? Find(name) : books[Convert.ToInt32(index) - 1];

        public IEnumerator GetEnumerator() => books.ToList().GetEnumerator();

        internal Workbook Find(string name) => books.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A new workbook with one sheet, Sheet1, made active.
        /// </summary>
        public Workbook Add(object Template = null)
        {
            var package = new ExcelPackage();
            package.Workbook.Worksheets.Add("Sheet1");
            // Template is ignored, the name ends in ".xlsx" and Path is the current directory,
            // while Excel names an unsaved book "Book1" and gives it an empty Path.
            return Opened(new Workbook(app, package, Path.Combine(Directory.GetCurrentDirectory(), "Book" + (books.Count + 1) + ".xlsx")));
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var file = new FileInfo(Filename);
            if (!file.Exists)
                throw new System.Runtime.InteropServices.COMException("Sorry, we couldn't find " + Filename + ". Is it possible it was moved, renamed or deleted?");
            // Every option after Filename is ignored here, unlike Excel, which honours ReadOnly,
            // Password and the others.
            var package = new ExcelPackage();
            using (var stream = file.OpenRead())
                package.Load(stream);
            return Opened(new Workbook(app, package, file.FullName));
        }

        Workbook Opened(Workbook book)
        {
            foreach (var m in app.functions)
                book.package.Workbook.FormulaParserManager.LoadFunctionModule(m);
            books.Add(book);
            app.ActiveWorkbook = book;
            return book;
        }

        internal void Remove(Workbook book)
        {
            books.Remove(book);
            if (app.ActiveWorkbook == book)
                app.ActiveWorkbook = books.LastOrDefault();
        }
    }

    public interface _Workbook
    {
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }

    public class Workbook : _Workbook
    {
        internal readonly Application app;
        internal readonly ExcelPackage package;
        string fullName;
        Worksheet active;
        internal bool visible = true;

        internal Workbook(Application app, ExcelPackage package, string fullName)
        {
            this.app = app;
            this.package = package;
            this.fullName = fullName;
            Worksheets = new Sheets(this);
            Names = new Names(this);
            Windows = new Windows(this);
            new NameCacheReset(package.Workbook);
        }

        public Windows Windows { get; }

        public string Name => System.IO.Path.GetFileName(fullName);

        public string Path => System.IO.Path.GetDirectoryName(fullName);

        public Sheets Worksheets { get; }

        public Sheets Sheets => Worksheets;

        public Names Names { get; }

        public dynamic ActiveSheet
        {
            get
            {
                if (active == null || !package.Workbook.Worksheets.Contains(active.ws))
                    active = package.Workbook.Worksheets.Count > 0 ? new Worksheet(this, package.Workbook.Worksheets.First()) : null;
                return active;
            }
            internal set { active = value; }
        }

        internal Worksheet FindSheet(string name)
        {
            var ws = package.Workbook.Worksheets.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));
            return ws == null ? null : new Worksheet(this, ws);
        }

        /// <summary>
        /// Recalculates; a formula whose result is an array shows its first element, as a single cell does in Excel.
        /// </summary>
        internal void Calculate()
        {
            package.Workbook.Calculate();
            foreach (ExcelWorksheet sheet in package.Workbook.Worksheets)
                foreach (ExcelRangeBase cell in sheet.Cells)
                    if (cell.Value is double[] array)
                        sheet.SetValue(cell.Start.Row, cell.Start.Column, array.FirstOrDefault());
        }

        public void Activate() => app.ActiveWorkbook = this;

        public void Save() => SaveAs(fullName);

        public void SaveAs(object Filename)
        {
            fullName = System.IO.Path.GetFullPath(Convert.ToString(Filename));
            package.SaveAs(new FileInfo(fullName));
        }

        /// <summary>
        /// Unless SaveChanges is true, changes are dropped without a prompt, and Filename is
        /// ignored, while Excel saves under Filename when asked to save.
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (SaveChanges is bool save && save)
                Save();
            app.Workbooks.Remove(this);
            package.Dispose();
        }
    }

    /// <summary>
    /// The sheets of a workbook; Sheets[name or 1-based index] is late-bound, as in the interop.
    /// </summary>
    public class Sheets : IEnumerable
    {
        readonly Workbook book;

        internal Sheets(Workbook book) { this.book = book; }

        public int Count => book.package.Workbook.Worksheets.Count;

        public dynamic this[object index]
        {
            get
            {
                // A numeric index out of range throws from ElementAt rather than the COMException
                // Excel raises.
                Worksheet sheet = index is string name ? book.FindSheet(name)
                    : new Worksheet(book, book.package.Workbook.Worksheets.ElementAt(Convert.ToInt32(index) - 1));
                return sheet ?? throw new System.Runtime.InteropServices.COMException("Subscript out of range: " + index);
            }
        }

        public IEnumerator GetEnumerator() => book.package.Workbook.Worksheets.Select(ws => new Worksheet(book, ws)).ToList().GetEnumerator();

        /// <summary>
        /// A new sheet before the active one, made active.
        /// </summary>
        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // Before, After, Count and Type are ignored, so one sheet always goes before the
            // active one, where Excel places it by Before or After and adds Count sheets.
            var sheets = book.package.Workbook.Worksheets;
            string name = "Sheet" + (sheets.Count + 1);
            for (int i = sheets.Count + 1; sheets[name] != null; i++)
                name = "Sheet" + i;
            ExcelWorksheet ws = sheets.Add(name);
            Worksheet active = book.ActiveSheet;
            if (active != null && active.ws != ws)
                sheets.MoveBefore(ws.Name, active.Name);
            var sheet = new Worksheet(book, ws);
            sheet.Activate();
            return sheet;
        }
    }

    public class Worksheet
    {
        internal readonly Workbook book;
        internal ExcelWorksheet ws;

        /// <summary>
        /// A worksheet not yet in a workbook, as `new Worksheet()` gives; the code assigns a real one before use.
        /// </summary>
        public Worksheet() { }

        internal Worksheet(Workbook book, ExcelWorksheet ws)
        {
            this.book = book;
            this.ws = ws;
        }

        public Workbook Parent => book;

        public string Name
        {
            get => ws.Name;
            set => Formulas.RenameSheet(ws, value);
        }

        public Range Range => new XlRange(book.app, this, 1, 1, ExcelPackage.MaxRows, ExcelPackage.MaxColumns);

        public Tab Tab => new Tab(ws);

        public PageSetup PageSetup => new PageSetup(ws);

        public void Select(object Replace = null) => Activate();

        /// <summary>
        /// Writes the sheet as one PDF page (".pdf" added to a name without it): each row of the used area as a line of its values.
        /// </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null, object FixedFormatExtClassPtr = null)
        {
            // Type, Quality and the other options are ignored, and only plain values are drawn on
            // a single page, unlike Excel, which renders the formatted print area as PDF or XPS.
            string file = Convert.ToString(Filename);
            if (!file.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                file += ".pdf";
            if (PdfSharp.Fonts.GlobalFontSettings.FontResolver == null)
                PdfSharp.Fonts.GlobalFontSettings.FontResolver = new SystemFont();
            using (var document = new PdfSharp.Pdf.PdfDocument())
            {
                var page = document.AddPage();
                using (var graphics = PdfSharp.Drawing.XGraphics.FromPdfPage(page))
                {
                    var font = new PdfSharp.Drawing.XFont("Arial", 9);
                    Range used = UsedRange;
                    for (int r = 0; r < used.Rows.Count; r++)
                    {
                        var line = Enumerable.Range(0, used.Columns.Count).Select(c => Convert.ToString(((XlRange)used).CellValue(used.Row + r, used.Column + c), System.Globalization.CultureInfo.InvariantCulture));
                        graphics.DrawString(string.Join("  ", line), font, PdfSharp.Drawing.XBrushes.Black, 40, 50 + 12 * r);
                    }
                }
                document.Save(file);
            }
        }

        /// <summary>
        /// Removes the sheet; the sheet after it, else before it, becomes active.
        /// </summary>
        public void Delete()
        {
            var sheets = book.package.Workbook.Worksheets;
            int index = sheets.ToList().IndexOf(ws);
            bool wasActive = book.ActiveSheet == this;
            // Nothing stops removing the only sheet, which Excel refuses with an error.
            sheets.Delete(ws);
            if (wasActive && sheets.Count > 0)
                new Worksheet(book, sheets.ElementAt(Math.Min(index, sheets.Count - 1))).Activate();
        }

        public Range get_Range(object Cell1, object Cell2 = null) => Range[Cell1, Cell2];

        /// <summary>
        /// From A1 to the last cell in use.
        /// </summary>
        public Range UsedRange => ws.Dimension == null ? Range["A1"] : new XlRange(book.app, this, 1, 1, ws.Dimension.End.Row, ws.Dimension.End.Column);

        public void Activate()
        {
            book.ActiveSheet = this;
            book.Activate();
        }

        public override bool Equals(object obj) => obj is Worksheet other && other.ws == ws;

        public override int GetHashCode() => ws == null ? 0 : ws.GetHashCode();
    }

    public class Windows
    {
        readonly Workbook book;

        internal Windows(Workbook book) { this.book = book; }

        /// <summary>
        /// Any index gives this workbook's window, while Excel throws on an index past its windows.
        /// </summary>
        public Window this[object Index] => new Window(book);
    }

    /// <summary>
    /// The workbook's window: hidden or shown; FreezePanes freezes the active sheet above and left of its active cell.
    /// </summary>
    public class Window
    {
        readonly Workbook book;

        internal Window(Workbook book) { this.book = book; }

        /// <summary>
        /// A hidden workbook's window gives way: the last other visible workbook becomes active.
        /// </summary>
        public bool Visible
        {
            get => book.visible;
            set
            {
                book.visible = value;
                Workbook shown = book.app.Workbooks.Cast<Workbook>().LastOrDefault(b => b.visible);
                if (!value && book.app.ActiveWorkbook == book && shown != null)
                    shown.Activate();
            }
        }

        public bool FreezePanes
        {
            // Always false here, whereas Excel reports whether panes are frozen.
            get => false;
            set
            {
                ExcelWorksheet ws = ((Worksheet)book.ActiveSheet).ws;
                var cell = new ExcelAddressBase(ws.View.ActiveCell);
                if (value)
                    ws.View.FreezePanes(cell.Start.Row, cell.Start.Column);
                else
                    ws.View.UnFreezePanes();
            }
        }
    }

    /// <summary>
    /// A sheet's tab: Excel's ColorIndex, shown in its palette's colour.
    /// </summary>
    public class Tab
    {
        readonly ExcelWorksheet ws;

        internal Tab(ExcelWorksheet ws) { this.ws = ws; }

        public dynamic ColorIndex
        {
            get => Array.IndexOf(Palette.Colors, ws.TabColor.ToArgb() & 0xFFFFFF) + 1;
            set => ws.TabColor = Palette.Color(Convert.ToInt32(value));
        }
    }

    public class Names
    {
        readonly Workbook book;

        internal Names(Workbook book) { this.book = book; }

        /// <summary>
        /// A name of a workbook or sheet, whatever its case (EPPlus's names are case-insensitive, as Excel's); null when there is none.
        /// </summary>
        internal static ExcelNamedRange Find(ExcelNamedRangeCollection names, string name) => names.ContainsKey(name) ? names[name] : null;

        /// <summary>
        /// The workbook's name, whatever its case; throws when there is none, as Excel does.
        /// </summary>
        public Name Item(object Index, object IndexLocal = null, object RefersTo = null)
        {
            string name = Convert.ToString(Index);
            var found = Find(book.package.Workbook.Names, name);
            return found == null ? throw new System.Runtime.InteropServices.COMException("No name " + name) : new Name(book, found);
        }

        public Name Add(object Name, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null,
            object Category = null, object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null, object RefersToR1C1 = null, object RefersToR1C1Local = null)
        {
            string name = Convert.ToString(Name);
            var existing = Find(book.package.Workbook.Names, name);
            if (existing != null)
                book.package.Workbook.Names.Remove(existing.Name);
            // RefersTo must be a range here, while Excel also accepts a formula string, which
            // would fail this cast.
            var range = (XlRange)(object)RefersTo;
            return new Name(book, book.package.Workbook.Names.Add(name, range.Sheet.ws.Cells[range.Row, range.Column, range.LastRow, range.LastColumn]));
        }
    }

    public class Name
    {
        readonly Workbook book;
        readonly ExcelNamedRange name;

        internal Name(Workbook book, ExcelNamedRange name)
        {
            this.book = book;
            this.name = name;
        }

        public void Delete() => book.package.Workbook.Names.Remove(name.Name);
    }

    /// <summary>
    /// The font of the exported pages, whatever family is asked for: the system's DejaVu Sans.
    /// </summary>
    internal class SystemFont : PdfSharp.Fonts.IFontResolver
    {
        public PdfSharp.Fonts.FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new PdfSharp.Fonts.FontResolverInfo("DejaVuSans");

        public byte[] GetFont(string faceName) => File.ReadAllBytes(Directory.GetFiles("/usr/share/fonts", "DejaVuSans.ttf", SearchOption.AllDirectories).First());
    }
}
