// Stand-in for Microsoft.Office.Interop.Excel's PageSetup: Excel's print settings on EPPlus's, where EPPlus has the same setting
// (margins come in points, EPPlus keeps inches).
using System;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Copies Excel-style print settings onto the EPPlus worksheet's printer and footer settings,
    /// turning margins from points into inches (36 points gives 0.5). It has only setters, unlike
    /// Excel, where these properties can also be read.
    /// </summary>
    public class PageSetup
    {
        readonly ExcelWorksheet ws;

        internal PageSetup(ExcelWorksheet ws) { this.ws = ws; }

        ExcelPrinterSettings printer => ws.PrinterSettings;

        static decimal Inches(double points) => (decimal)(points / 72);

        public string PrintArea { set => printer.PrintArea = string.IsNullOrEmpty(value) ? null : ws.Cells[value.Replace("$", "")]; }

        public string PrintTitleRows { set { if (!string.IsNullOrEmpty(value)) printer.RepeatRows = new ExcelAddress(value); } }

        public string PrintTitleColumns { set { if (!string.IsNullOrEmpty(value)) printer.RepeatColumns = new ExcelAddress(value); } }

        public string LeftFooter { set => ws.HeaderFooter.OddFooter.LeftAlignedText = value; }

        public string CenterFooter { set => ws.HeaderFooter.OddFooter.CenteredText = value; }

        public string RightFooter { set => ws.HeaderFooter.OddFooter.RightAlignedText = value; }

        public double LeftMargin { set => printer.LeftMargin = Inches(value); }

        public double RightMargin { set => printer.RightMargin = Inches(value); }

        public double TopMargin { set => printer.TopMargin = Inches(value); }

        public double BottomMargin { set => printer.BottomMargin = Inches(value); }

        public double HeaderMargin { set => printer.HeaderMargin = Inches(value); }

        public double FooterMargin { set => printer.FooterMargin = Inches(value); }

        public bool PrintHeadings { set => printer.ShowHeaders = value; }

        public bool PrintGridlines { set => printer.ShowGridLines = value; }

        public XlPrintLocation PrintComments { set { } }

        public bool CenterHorizontally { set => printer.HorizontalCentered = value; }

        public bool CenterVertically { set => printer.VerticalCentered = value; }

        public XlPageOrientation Orientation { set => printer.Orientation = value == XlPageOrientation.xlLandscape ? eOrientation.Landscape : eOrientation.Portrait; }

        public bool Draft { set => printer.Draft = value; }

        public int FirstPageNumber { set { } }

        /// <summary>
        /// Every value gives down-then-over here, while Excel also honours xlOverThenDown.
        /// </summary>
        public XlOrder Order { set => printer.PageOrder = ePageOrder.DownThenOver; }

        public bool BlackAndWhite { set => printer.BlackAndWhite = value; }

        /// <summary>
        /// False: the page is scaled to FitToPagesWide and FitToPagesTall.
        /// </summary>
        public object Zoom { set => printer.FitToPage = value is bool zoom && !zoom; }

        public object FitToPagesWide { set => printer.FitToWidth = value is bool ? 0 : Convert.ToInt32(value); }

        public object FitToPagesTall { set => printer.FitToHeight = value is bool ? 0 : Convert.ToInt32(value); }

        public XlPrintErrors PrintErrors { set { } }
    }
}
