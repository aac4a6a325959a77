using System;
using System.Diagnostics;
using System.IO;
using ExcelHost;
using OfficeOpenXml;
using Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActuarialExcelAddin.Tests
{
    /// <summary>
    /// A host (Excel's stand-in with the functions add-in loaded) on a new book.xlsx in a temporary folder.
    /// </summary>
    public class HostFixture : IDisposable
    {
        /// <summary>
        /// The user's data folder in the registry, as the run found it.
        /// </summary>
        protected static readonly string DataFolderBefore = LicenceKeyExtractor.GetRegistryValue(0, "Data").ToString();

        /// <summary>
        /// The add-in's data folder for the whole run: a temporary folder, in the registry while Constants reads it once, as at Excel's start.
        /// </summary>
        static HostFixture()
        {
            // The process id keeps this run's data folder apart from other runs. DataFolderBefore
            // is initialised before this body runs, so it still holds the user's value.
            LicenceKeyExtractor.SetRegistryValue(0, "Data", Path.Combine(Path.GetTempPath(), "aea-tests-data-" + Process.GetCurrentProcess().Id));
            // A static constructor runs only once, so forcing it now fixes the temporary folder in
            // Constants for the whole run, whatever the registry says later.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Constants).TypeHandle);
            // Must come after the forced constructor: restoring first would make Constants read
            // the user's folder.
            LicenceKeyExtractor.SetRegistryValue(0, "Data", DataFolderBefore);
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a folder of its own.
        /// </summary>
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "aea-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly Host host;

        public HostFixture()
        {
            Directory.CreateDirectory(dir);
            host = new Host();
            host.Open(Path.Combine(dir, "book.xlsx"));
        }

        /// <summary>
        /// Makes a workbook of one sheet from rows of values (row 1 first), with names over A1-style addresses, and opens it beside book.xlsx.
        /// </summary>
        protected string DataBook(string file, string sheet, object[][] rows, params string[] namesAndAddresses)
        {
            string path = Book(Path.Combine(dir, file), sheet, rows, namesAndAddresses);
            host.Open(path);
            // Puts book.xlsx back in front after opening the data book, for the formulas Eval
            // types.
            host.Application.Workbooks["book.xlsx"].Activate();
            return path;
        }

        /// <summary>
        /// Makes a workbook of one sheet from rows of values (row 1 first), with names over A1-style addresses, or adds the sheet to it.
        /// </summary>
        protected static string Book(string path, string sheet, object[][] rows, params string[] namesAndAddresses)
        {
            // Over an existing file the package loads it, so a second call adds a sheet; a sheet
            // or name already in the book makes EPPlus throw.
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                ExcelWorksheet ws = package.Workbook.Worksheets.Add(sheet);
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        ws.Cells[r + 1, c + 1].Value = rows[r][c];
                // Pairs of name then address; an odd count throws on the missing address.
                for (int i = 0; i < namesAndAddresses.Length; i += 2)
                    package.Workbook.Names.Add(namesAndAddresses[i], ws.Cells[namesAndAddresses[i + 1]]);
                package.Save();
            }
            return path;
        }

        /// <summary>
        /// Types the formula in Sheet1!A1 and gives the value Excel then shows.
        /// </summary>
        protected object Eval(string formula)
        {
            host.Type("Sheet1!A1=" + formula);
            return host.Application.Range["Sheet1!A1"].Value;
        }

        public virtual void Dispose()
        {
            host.Close();
            // Windows will not delete a folder that is the current directory, so the process
            // leaves it first.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(dir, true);
        }
    }
}
