// The part of ThisAddIn that VSTO generates, and its Globals: the add-in's host (ExcelHost here, Office and VSTO in Excel)
// creates it with the Excel application, then raises Startup and Shutdown.
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace ActuarialExcelAddin
{
    public sealed partial class ThisAddIn
    {
        internal Excel.Application Application;

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public ThisAddIn(Excel.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
            InternalStartup();
        }

        public void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        public void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }

    internal sealed partial class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
