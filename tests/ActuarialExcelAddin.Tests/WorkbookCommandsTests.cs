/*
 * Builds a small model workbook with EPPlus, opens it in the host and clicks the ribbon's workbook
 * commands on it. The model has Data, Output, Statement and Param sheets and the names Batch,
 * Scenario and PivotDescr. Each result is checked through Saved, which saves the live workbook and
 * reloads the file with EPPlus, so formulas, names, styles and tab colours are read as they were
 * written to disk. xUnit runs the constructor again for each test, so every test starts from the
 * same model. A few asserts also call a MenuFunctionsUtilities helper directly, for a case the
 * model can't produce.
 */
using System.IO;
using System.Linq;
using ActuarialExcelAddin.Menus;
using ExcelHost;
using OfficeOpenXml;
using PdfSharp.Pdf.IO;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace ActuarialExcelAddin.Tests
{
    /// <summary>
    /// The ribbon's workbook commands, clicked on a small model: Data (one record a row), Output (row 2 computed from the ID),
    /// Statement, and Param (the Batch range, the Scenario variable, the PivotDescr parameters).
    /// Behind the licence check: the test starts ThisAddIn and creates NormalMenu itself, as Office would with a licence.
    /// </summary>
    public class WorkbookCommandsTests : HostFixture
    {
        readonly Ribbon ribbon;
        readonly Excel.Application app;

        public WorkbookCommandsTests()
        {
            string path = Path.Combine(dir, "model.xlsx");
            using (var package = new ExcelPackage())
            {
                var data = package.Workbook.Worksheets.Add("Data");
                // A header row plus three records. EPPlus cells are 1-based, so rows[r][c] goes to
                // Cells[r + 1, c + 1].
                object[][] rows =
                {
                    new object[] { "ID", "Name", "Age", "Salary" },
                    new object[] { 1, "Ann", 40, 50000 },
                    new object[] { 2, "Bob", 50, 60000 },
                    new object[] { 3, "Cy", 60, 70000 },
                };
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < 4; c++)
                        data.Cells[r + 1, c + 1].Value = rows[r][c];
                var output = package.Workbook.Worksheets.Add("Output");
                output.Cells["A1"].Value = "ID";
                output.Cells["B1"].Value = "Age x 2";
                output.Cells["C1"].Value = "Salary (k)";
                // ID, AGE and SALARY are names that exist only after FeuilleInput creates them on
                // the Input sheet.
                output.Cells["A2"].Formula = "ID";
                output.Cells["B2"].Formula = "AGE*2";
                output.Cells["C2"].Formula = "SALARY/1000";
                var statement = package.Workbook.Worksheets.Add("Statement");
                statement.Cells["A1"].Value = "Statement for";
                statement.Cells["B1"].Formula = "NAME";
                var param = package.Workbook.Worksheets.Add("Param");
                param.Cells["A1"].Value = "Base";
                // Each Batch row pairs a scenario with its IDs: "1-2" gives IDs 1 and 2, and 3
                // gives ID 3.
                param.Cells["B1"].Value = "1-2";
                param.Cells["A2"].Value = "High";
                param.Cells["B2"].Value = 3;
                package.Workbook.Names.Add("Batch", param.Cells["A1:B2"]);
                package.Workbook.Names.Add("Scenario", param.Cells["D1"]);
                param.Cells["D1"].Value = "Base";
                param.Cells["F1"].Value = "Interest rate (a long label)";
                param.Cells["G1"].Value = 0.05;
                // This ten-decimal percentage format is checked later to survive CopierParametres.
                param.Cells["G1"].Style.Numberformat.Format = "0.0000000000%";
                package.Workbook.Names.Add("PivotDescr", param.Cells["F1:G1"]);
                package.SaveAs(new FileInfo(path));
            }
            // The model is opened before the add-in starts, so the ribbon acts on it.
            host.Open(path);
            app = host.Application;
            host.StartRibbonAddIn();
            ribbon = new Ribbon(new NormalMenu());
        }

        /// <summary>
        /// The model as saved now.
        /// </summary>
        ExcelWorkbook Saved()
        {
            Excel.Workbook book = app.Workbooks["model.xlsx"];
            book.Save();
            // Reloaded from disk, so the asserts see the file exactly as Excel saved it.
            return new ExcelPackage(new FileInfo(Path.Combine(dir, "model.xlsx"))).Workbook;
        }

        [Fact]
        public void FeuilleInput_TransposesTheFirstRecordAndNamesEachVariable()
        {
            Dialogs.Answer(() => ribbon.Click("FeuilleInput"));
            ExcelWorkbook saved = Saved();
            ExcelWorksheet input = saved.Worksheets["Input"];
            Assert.Equal(new object[] { "ID", "Name", "Age", "Salary" }, Enumerable.Range(1, 4).Select(r => input.Cells[r, 1].Value));
            // EPPlus reads the saved numbers back as double, so 1 and 40 become 1.0 and 40.0.
            Assert.Equal(new object[] { 1.0, "Ann", 40.0, 50000.0 }, Enumerable.Range(1, 4).Select(r => input.Cells[r, 2].Value));
            // Row 3 looks up column 3 of the Data block for the current ID, which is Age.
            Assert.Equal("VLOOKUP(Id,Data,ROW(),FALSE)", input.Cells["B3"].Formula);
            Assert.Equal("'Data'!$A$1:$D$4", saved.Names["Data"].FullAddressAbsolute);
            Assert.Equal(new[] { "'Input'!$B$1", "'Input'!$B$2", "'Input'!$B$3", "'Input'!$B$4" }, new[] { "ID", "NAME", "AGE", "SALARY" }.Select(n => saved.Names[n].FullAddressAbsolute));
            // Setting ID to 3 makes the lookups find Cy: AGE becomes 60, so Output!B2 (AGE*2)
            // becomes 120.
            app.Range["ID"].Value = 3;
            Assert.Equal(60.0, app.Range["AGE"].Value);
            Assert.Equal(120.0, app.Range["Output!B2"].Value);
            // 26 one-letter plus 676 two-letter columns make 702, so column 703 is the first
            // three-letter column.
            Assert.Equal("AAA", MenuFunctionsUtilities.ColToLetter(703));   // a Data column past ZZ
        }

        [Fact]
        public void FeuilleInput_WithoutData_SaysSoAndChangesNothing()
        {
            // After the rename, no sheet is called Data.
            app.Worksheets["Data"].Name = "Records";
            var titles = Dialogs.Answer(() => ribbon.Click("FeuilleInput"), Dialogs.OK);
            Assert.Equal(new[] { "Data Sheet Missing" }, titles);
            Assert.Null(Saved().Worksheets["Input"]);
        }

        [Fact]
        public void FeuilleResultats_OneRowPerIdAsOutputComputesIt()
        {
            Dialogs.Answer(() => ribbon.Click("FeuilleInput"));
            // OK accepts the ID selection dialog as offered. The sheet name takes "Base" from the
            // Scenario cell.
            var titles = Dialogs.Answer(() => ribbon.Click("FeuilleResultats"), Dialogs.OK);
            Assert.Equal(new[] { "Select the IDs" }, titles);
            ExcelWorkbook saved = Saved();
            ExcelWorksheet res = saved.Worksheets["Res.Base(All)"];
            Assert.Equal(new object[] { "ID", "Age x 2", "Salary (k)" }, Enumerable.Range(1, 3).Select(c => res.Cells[1, c].Value));
            // Rows 2 to 4 hold, for each ID, the Output row: for ID 1, age 40 gives 80 and salary
            // 50000 gives 50.
            Assert.Equal(new object[] { 1.0, 80.0, 50.0, 2.0, 100.0, 60.0, 3.0, 120.0, 70.0 }, Enumerable.Range(2, 3).SelectMany(r => Enumerable.Range(1, 3).Select(c => res.Cells[r, c].Value)));
            Assert.StartsWith("Time: 0:", res.Cells["A1"].Comment.Text);
            Assert.Equal("'Res.Base(All)'!$A$1:$C$4", saved.Names["ResBaseAll"].FullAddressAbsolute);
            Assert.True(res.Cells["A1:C4"].AutoFilter);
            // The frozen pane starts at A2, so the header row stays in view.
            Assert.Matches("<pane [^>]*topLeftCell=\"A2\"[^>]*state=\"frozen\"", res.WorksheetXml.OuterXml);
            // Only RGB is compared; the alpha byte is masked off.
            Assert.Equal(System.Drawing.Color.FromArgb(0, 255, 0).ToArgb() & 0xFFFFFF, System.Convert.ToInt32(res.TabColor.ToArgb() & 0xFFFFFF));
            Assert.Equal(3, MenuFunctionsUtilities.CountIDs(MenuFunctionsUtilities.DecomposeList("0-3")));   // the empty cell below the IDs is no ID 0
        }

        [Fact]
        public void FeuilleResultats_WithoutId_StopsWithNothingCreated()
        {
            // FeuilleInput hasn't run, so the ID name doesn't exist yet.
            var titles = Dialogs.Answer(() => ribbon.Click("FeuilleResultats"), Dialogs.OK);
            Assert.Equal(new[] { "Create Results Sheet" }, titles);
            Assert.DoesNotContain(Saved().Worksheets, w => w.Name.StartsWith("Res."));
        }

        [Fact]
        public void FeuilleResultatsBatch_OneSheetPerBatchRow()
        {
            Dialogs.Answer(() => ribbon.Click("FeuilleInput"));
            Dialogs.Answer(() => ribbon.Click("FeuilleResultatsBatch"));
            ExcelWorkbook saved = Saved();
            // The "1-2" sheet holds IDs 1 and 2 in rows 2 and 3, and row 4 is empty.
            Assert.Equal(new object[] { 1.0, 2.0 }, new[] { 2, 3 }.Select(r => saved.Worksheets["Res.Base (1-2)"].Cells[r, 1].Value));
            Assert.Null(saved.Worksheets["Res.Base (1-2)"].Cells[4, 1].Value);
            // The High sheet computes ID 3: age 60 times 2.
            Assert.Equal(120.0, saved.Worksheets["Res.High (3)"].Cells["B2"].Value);
            // The Scenario cell keeps the value from the last Batch row.
            Assert.Equal("High", saved.Worksheets["Param"].Cells["D1"].Value);
        }

        [Fact]
        public void FeuilleResultatsBatch_WithoutBatch_SaysSo()
        {
            app.ActiveWorkbook.Names.Item("Batch").Delete();
            var titles = Dialogs.Answer(() => ribbon.Click("FeuilleResultatsBatch"), Dialogs.OK);
            Assert.Equal(new[] { "Create Results Sheets" }, titles);
            Assert.DoesNotContain(Saved().Worksheets, w => w.Name.StartsWith("Res."));
        }

        [Fact]
        public void ImprimerReleves_OnePdfPagePerIdMergedBesideTheWorkbook()
        {
            // A folder name in the command's format for a time twelve hours away, which cannot
            // match this run's folder.
            string otherHalfOfDay = "statement_" + System.DateTime.Now.AddHours(System.DateTime.Now.Hour < 12 ? 12 : -12).ToString("yyyyMMdd_HHmm");
            Directory.CreateDirectory(Path.Combine(dir, otherHalfOfDay));
            Dialogs.Answer(() => ribbon.Click("FeuilleInput"));
            Dialogs.Answer(() => ribbon.Click("ImprimerReleves"), Dialogs.OK, Dialogs.OK);
            // Exactly one merged PDF, named after the workbook, must appear in the workbook's
            // folder.
            string merged = Directory.GetFiles(dir, "model_*.pdf").Single();
            // One page for each of the three IDs.
            Assert.Equal(3, PdfReader.Open(merged, PdfDocumentOpenMode.Import).PageCount);
            Assert.Equal(Path.Combine(dir, otherHalfOfDay), Directory.GetDirectories(dir, "statement_*").Single());   // a run twelve hours before is kept
            ExcelWorksheet list = Saved().Worksheets["PDF_list"];
            // The PDF_list sheet lists the IDs that were printed, under a header.
            Assert.Equal(new object[] { "ID", 1.0, 2.0, 3.0 }, Enumerable.Range(1, 4).Select(r => list.Cells[r, 1].Value));
        }

        [Fact]
        public void ColorierOnglets_TabColourByPrefix()
        {
            ribbon.Click("ColorierOnglets");
            ExcelWorkbook saved = Saved();
            // RGB values with alpha masked off; Data and Param share a colour.
            Assert.Equal(new[] { 0xFFFF00, 0xFF00FF, 0x0000FF, 0xFFFF00 }, new[] { "Data", "Output", "Statement", "Param" }.Select(n => saved.Worksheets[n].TabColor.ToArgb() & 0xFFFFFF));
        }

        [Fact]
        public void ColorierLignes_EveryOtherRowOfTheBlock()
        {
            // Any cell inside the block selects the block to colour.
            app.Range["Data!B2"].Select();
            ribbon.Click("ColorierLignes");
            ExcelWorksheet data = Saved().Worksheets["Data"];
            // Rows 2 and 4 get one indexed colour and row 3 another; the header row doesn't get
            // the first colour.
            Assert.Equal(new[] { 36 + 7, 35 + 7, 36 + 7 }, new[] { 2, 3, 4 }.Select(r => data.Cells[r, 1].Style.Fill.BackgroundColor.Indexed));
            Assert.NotEqual(36 + 7, data.Cells[1, 1].Style.Fill.BackgroundColor.Indexed);
        }

        [Fact]
        public void CopierParametres_PastesValuesAndFormatsAtTheSelection()
        {
            // PivotDescr's two cells, F1:G1, land at Z5:AA5.
            app.Range["Output!Z5"].Select();
            ribbon.Click("CopierParametres");
            ExcelWorksheet output = Saved().Worksheets["Output"];
            Assert.Equal("Interest rate (a long label)", output.Cells["Z5"].Value);
            Assert.Equal(0.05, output.Cells["AA5"].Value);
            Assert.Equal("0.0000000000%", output.Cells["AA5"].Style.Numberformat.Format);
            // The long label forces an autofit of column Z, which is column 26.
            Assert.True(output.Column(26).Width > 20);
            Assert.True(output.Column(27).Width > 12);   // AA, the column after Z, autofitted too
        }
    }
}
