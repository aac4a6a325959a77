using ActuarialExcelAddin.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Utilities;
using System.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Net.NetworkInformation;
using System.Linq;
using System.Diagnostics;
using ActuarialExcelAddin.Resources;

namespace ActuarialExcelAddin.Menus
{
  /// <summary>
  /// Menu handlers for the add-in. Each one acts on the active workbook through
  /// Globals.ThisAddIn.Application and looks up its sheets and named ranges (Data, Input, Output,
  /// ID, Scenario) by name when it runs.
  /// </summary>
  internal class MenuFunctions
  {
    bool m_stopRequired = false;

    #region Private Methods

    /// <summary>
    /// Win32 call that asks Windows not to sleep while this thread works. With ES_CONTINUOUS the
    /// flags stay in force until the thread calls again with ES_CONTINUOUS alone.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

    /// <summary>
    /// The values are the Win32 flag bits. The enum is uint because ES_CONTINUOUS sets the top bit.
    /// </summary>
    public enum EXECUTION_STATE : uint
    {
      ES_AWAYMODE_REQUIRED = 0x00000040,
      ES_CONTINUOUS = 0x80000000,
      ES_DISPLAY_REQUIRED = 0x00000002,
      ES_SYSTEM_REQUIRED = 0x00000001
    }

    #endregion

    #region  Menu Functions
    // The Menu functions

    /// <summary>
    /// This sub puts in place the proper print parameters 
    /// </summary>
    /// <param name="toSheet"></param>
    /// <param name="orientation"></param>
    private void MiseEnPage(Excel.Worksheet toSheet, 
                            Excel.XlPageOrientation orientation, 
                            string zRightFooter = "", 
                            Forms.Progress progBar = null)
    {
      // Applies one fixed page layout to toSheet. When progBar is given it is advanced 14 times,
      // so a caller that shows it sizes its maximum for that. On return ScreenUpdating is always
      // false, whatever it was on entry, so callers turn it back on.
      var oApp      = Globals.ThisAddIn.Application;
      var oSheet    = toSheet;

      oApp.ScreenUpdating = true;

      Excel.PageSetup oPS = oSheet.PageSetup;

      // An empty print area prints the whole used range, and row 1 repeats on every printed page
      // as the title row.
      oPS.PrintArea     =  "";
      oPS.PrintTitleRows  =  "$1:$1";
      // DoEvents between the PageSetup assignments lets the progress form repaint while the
      // settings are applied.
      System.Windows.Forms.Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.PrintTitleColumns =  "";
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      // These are Excel header codes. &8 and &12 set font sizes, &Z&F print the folder and file
      // name, &D and &T the date and time, and &P and &N the page and page count. (char)10 puts
      // each part on its own line.
      oPS.LeftFooter =  "&8&Z&F&12" + (char)10 + "&D (&T)" + (char)10 + "Page &P / &N";
      oPS.CenterFooter =  "";

      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.RightFooter     = zRightFooter;
      // The margins are metric values given in inches: 0.7874 in is 2 cm (2 / 2.54), 0.9843 in is
      // 2.5 cm and 0.5118 in is 1.3 cm.
      oPS.LeftMargin    = oApp.InchesToPoints(0.787401574803150);
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.RightMargin   = oApp.InchesToPoints(0.787401574803150);
      oPS.TopMargin     = oApp.InchesToPoints(0.984251968503937);
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.BottomMargin  = oApp.InchesToPoints(0.984251968503937);
      oPS.HeaderMargin  = oApp.InchesToPoints(0.511811023622047);
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.FooterMargin    = oApp.InchesToPoints(0.511811023622047);
      oPS.PrintHeadings = false;
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.PrintGridlines  = false;
      oPS.PrintComments   = Excel.XlPrintLocation.xlPrintNoComments;
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.CenterHorizontally = false; 
      oPS.CenterVertically = false;
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.Orientation     = orientation;

      oPS.Draft = false;
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      // CreateResultSheet sets this back to 1 after calling here.
      oPS.FirstPageNumber =  0;
      oPS.Order         = Excel.XlOrder.xlDownThenOver;
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.BlackAndWhite   = false;
      // Zoom must be false for FitToPagesWide and FitToPagesTall to apply. FitToPagesTall = false
      // sets no height limit, so the sheet prints one page wide and runs on as many pages as
      // needed.
      oPS.Zoom          = false;
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.FitToPagesWide  = 1;
      oPS.FitToPagesTall  = false;
      Application.DoEvents();
      if (progBar != null) progBar.Increment();
      oPS.PrintErrors     = Excel.XlPrintErrors.xlPrintErrorsDisplayed;
      oApp.ScreenUpdating = false;
    }

    /// <summary>
    /// This function highlights every other line from the active row down to the end of the block, if it fits in 65536 rows
    /// </summary>
    public void ColorLine()
    {
      // Row numbers are kept as double. A whole double converts to text without a decimal, so i +
      // ":" + i still gives an address like "5:5".
      double i   = 0;
      double j   = 0;
      double l   = 0;
      var oApp = Globals.ThisAddIn.Application;

      i = oApp.Selection.row;
      oApp.Range[i + ":" + i, Type.Missing].Select();
      // Starting from the full active row, End(xlDown) extends the selection to the last row of
      // the contiguous block below it.
      oApp.Range[oApp.Selection, ((Excel.Range)oApp.Selection).End[Excel.XlDirection.xlDown]].Select();

      l = oApp.Selection.Rows.Count;
      // Coloring is skipped when the block reaches row 65536 or beyond, as when End(xlDown) ran to
      // the sheet bottom. For example, active row 5 with 10 rows selected gives 10 < 65532, so
      // rows 5 to 14 are colored.
      if (l < (65536 - (i - 1)))
      {
        // The whole block first gets 35, then rows i, i+2, i+4 and so on are recolored 36, so the
        // bands alternate starting with the active row.
        oApp.Selection.Interior.ColorIndex = 35;
        for (j = i; j <= i + l - 1; j = j + 2)
        {
          // This colors the entire sheet row, not only the block's columns.
          oApp.Rows[Convert.ToString(j) + ":" + Convert.ToString(j), Type.Missing].Interior.ColorIndex = 36;
        };
      };
    }

    /// <summary>
    /// This function runs CreateResultSheet once for each row of the 'Batch' range: the scenario of the row
    /// is put in the 'Scenario' variable (when there is one) and the IDs of the row are the preselected IDs.
    /// </summary>
    public void BatchClick()
    {
      var oApp = Globals.ThisAddIn.Application;
      // Batch rows hold a scenario in column A and an ID list in column B. Addresses like "A3" are
      // relative to the Batch range, not to the sheet.
      if (!MenuFunctionsUtilities.RangeNameExists("Batch"))
      {
        MessageBox.Show("'BATCH' range cannot be found. Processing will stop.", "Create Results Sheets");
        return;
      }
      Excel.Range oBatch = oApp.Range["Batch", Type.Missing];
      for (int iRow = 1; iRow <= oBatch.Rows.Count; iRow++)
      {
        if (MenuFunctionsUtilities.RangeNameExists("Scenario"))
        {
          // The scenario is written before the run so CreateResultSheet picks it up for the sheet
          // name and footer.
          oApp.Range["Scenario", Type.Missing].Value = oBatch.Range["A" + Convert.ToString(iRow), Type.Missing].Value;
        }
        // An empty B cell converts to "", which CreateResultSheet treats as no preselection, so it
        // asks the user to choose IDs for that row.
        CreateResultSheet(Convert.ToString(oBatch.Range["B" + Convert.ToString(iRow), Type.Missing].Value));
      }
    }

    /// <summary>
    /// This function shows the registration form and checks the licence key
    /// </summary>
    public void RegistrationProcess()
    {
      // Admin rights are checked before the form is shown, so a user without them never reaches
      // it.
      if (!LicenceKeyExtractor.hasAdminRights())
      {
        MessageBox.Show("You need to run Excel as an Administrator to perform this action.", "Admin Privileges needed");
        return;
      }

      var reg = Registration.Instance;

      var result = reg.ShowRegistrationForm();

      // Any result other than Cancel leads to the key check.
      if (result != DialogResult.Cancel)
      {
        if (Registration.HasValidLicenseKey())
        {
          MessageBox.Show(Mess.PleaseRestart, "Restart Excel", MessageBoxButtons.OK);
          return;
        }
        else
        {
          MessageBox.Show($"Key is invalid, has expired or date on computer has been tampered with", "Invalid key", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }
      }
      else
      {
        return;
      }
    }

    // Creates the statement Results of the calculation
    // Puts in an 'output tab the results of all calculations

    /// <summary>
    /// This function runs each selected ID through the model by putting it in the 'ID' variable.
    /// After each run it copies the computed row of the Output sheet into a new results sheet.
    /// Once all IDs are processed the header is bolded and the sheet is adjusted
    /// to have a more printable/digital friendly format.
    /// </summary>
    /// <param name="Preselected_IDs">
    /// This is the IDs of the current row that is being referenced by the scenario menu
    /// </param>
    public void CreateResultSheet(string Preselected_IDs = "")
    {
      //  Variables
      long j                                       = 0;
      long i                                       = 0;
      string zScenario                             = null;
      string zSName                                = null;
      Forms.Progress oRunForm                      = null;

      var oApp              = Globals.ThisAddIn.Application;
      var oBook             = oApp.ActiveWorkbook;
      // Use our custom wrapper logger.
      var oLogger           = Globals.ThisAddIn.Logger;

      //---------------------------------------------------------------
      //  END: Variables
      //---------------------------------------------------------------
      try
      {
        // Keeps the machine and display awake for the whole run. The finally block resets this
        // with ES_CONTINUOUS alone.
        SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS | 
                                EXECUTION_STATE.ES_AWAYMODE_REQUIRED | 
                                EXECUTION_STATE.ES_DISPLAY_REQUIRED);

        oApp.ScreenUpdating          = false;
        oApp.StatusBar               = "Processing...";
        Excel.Worksheet oOutSheet    = MenuFunctionsUtilities.FindWorksheet("Output");
        if (oOutSheet is null) 
        {
          MessageBox.Show("'OUTPUT' sheet cannot be found. Processing will stop.", "Create Result Sheet");
          oApp.ScreenUpdating        = true;
          return;
        }
        // This is the same index ColorTab gives the OUTPUT sheet, so the two stay in step.
        oApp.ActiveWorkbook.Sheets["Output"].Tab.ColorIndex = 26;

        Excel.Worksheet oTestSheet   = MenuFunctionsUtilities.FindWorksheet("Input");
        if (oTestSheet is null) 
        {
          MessageBox.Show("'INPUT' sheet cannot be found. Processing will stop.", "Create Results Sheet");
          oApp.ScreenUpdating        = true;
          return;
        }

        if (!MenuFunctionsUtilities.RangeNameExists("ID"))
        {
          MessageBox.Show("'ID' Variable cannot be found. Processing will stop.", "Create Results Sheet");
          oApp.ScreenUpdating        = true;
          return;
        }
        // Here we are making sure that the 'Data' sheet is added during the scenario 'run'
        Excel.Worksheet oDataSheet = MenuFunctionsUtilities.FindWorksheet("Data");
        if (oDataSheet is null)
        {
          MessageBox.Show("'DATA' sheet cannot be found. Processing will stop.", "Create Results Sheet");
          oApp.ScreenUpdating        = true;
          return;
        }

        // Automatic calculation is needed because each ID written to the 'ID' name must recompute
        // the Output sheet before its row 2 is read.
        oApp.Calculation             = Excel.XlCalculation.xlCalculationAutomatic;

        // The 'Data' name is redefined on each run from the current extent of the Data sheet, so
        // rows added or removed since the last run are counted.
        if (MenuFunctionsUtilities.RangeNameExists("Data"))
        {
          oApp.ActiveWorkbook.Names.Item("Data", Type.Missing, Type.Missing).Delete();
        }

        // handle the case of an Input range with only 2 rows (a header and one row)
        Excel.Range iRng            = MenuFunctionsUtilities.SelectDownRight(oApp.Sheets["Data"], "A1");

        // create named range
        oApp.ActiveWorkbook.Names.Add("Data", iRng, Type.Missing, 
                                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, 
                                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing);

        // if exists a data range indicating the scenarios
        if (MenuFunctionsUtilities.RangeNameExists("Scenario"))
        {
          zScenario       = MenuFunctionsUtilities.CleanString(Convert.ToString(oApp.Range["Scenario", Type.Missing].Value));
        }
        else
        {
          zScenario       = "";
        }
        // Store latest Scenario run
        string zIDString  = null;

        bool IsAll = false;

        // An empty string means an interactive run; BatchClick passes the row's IDs instead. A
        // null argument throws here and ends the run in the catch block.
        if (Preselected_IDs.Equals("")) //inform of preselected_ids
        {
          //  Select the ID list 
          MenuFunctionsUtilities.ID_Type ID_Decision = MenuFunctionsUtilities.ID_Type.All;
          zIDString       = MenuFunctionsUtilities.SelectIDS(ref ID_Decision);
          //Keep track if we are doing "All" IDs, so we reset later
          if (ID_Decision == MenuFunctionsUtilities.ID_Type.All)
          {
            IsAll         = true;
          }
          //  if no selection, then return
          if (zIDString.Equals(""))
          {
            oApp.ScreenUpdating = true;
            return;
          }
        }
        else //use preselected ids
        {
          zIDString       = Preselected_IDs;
        }
        Dictionary<int, bool> zIDsToRun = MenuFunctionsUtilities.DecomposeList(zIDString);
        int zRows = MenuFunctionsUtilities.CountIDs(zIDsToRun);

        //---------------------------------------------------------------
        //  Create a new sheet, "Res.(Scenario)(ID)"
        //--------------------------------------------------------------- 
        Cursor.Current = Cursors.WaitCursor;
        oRunForm = new Forms.Progress();
        // The maximum is the number of IDs to run, and the bar advances once per matching Data
        // row.
        oRunForm.SetMaximum(zRows);
        oRunForm.Reset();
        //get excel form to be Parent to the Progress form
        var zExcelHandle = new NativeWindow();
        // this uses the unmanaged version of hwnd
        zExcelHandle.AssignHandle((IntPtr)oApp.Hwnd);

        oApp.ScreenUpdating = false;
        oRunForm.Show();
        //  Create new worksheet
        if (!IsAll)
        {
          // For example, scenario "Base" with IDs "12" gives "Res.Base (12)", and an All run gives
          // "Res.Base(All)". Excel limits sheet names to 31 characters, so a long ID list makes
          // the rename below throw and ends the run in the catch block.
          zSName = "Res." + zScenario + " (" + zIDString + ")";
        }
        else
        {
          zSName = "Res." + zScenario + "(All)";
        }
        // Can't Add worksheet with Name already used
        // Delete if exists
        if (MenuFunctionsUtilities.FindWorksheet(zSName) != null)
        {
          oApp.StatusBar = "Processing ... deleting sheet." + zSName;
          oApp.DisplayAlerts = false;
          oApp.ActiveWorkbook.Worksheets[zSName].Delete();
          oApp.DisplayAlerts = true;
        }

        //we are assuming that the Results sheet will always be in the first reference tab
        // this allowed for a much more streamlined fixedFormat pdf converter
        oApp.Sheets.Add();
        oApp.ActiveSheet.Tab.ColorIndex = 4;
        oApp.ActiveSheet.Name = zSName;
        
        //---------------------------------------------------------------
        //  END: Create a new sheet, "Res.(Scenario)(ID)"
        //--------------------------------------------------------------- 

        //---------------------------------------------------------------
        //  Prepare the new sheet
        //--------------------------------------------------------------- 
        //Puts the Outputs sheet into view
        oApp.Sheets["Output"].Select();
        //Selects Cell A1
        oApp.Range["A1", Type.Missing].Select();
        // The header runs from A1 to the last cell before the first blank in row 1, so a blank
        // header cell cuts off the columns after it.
        oApp.Range[(Excel.Range)oApp.Selection, ((Excel.Range)oApp.Selection).End[Excel.XlDirection.xlToRight]].Select();
        // Verify how many IDs to process
        Convert.ToString(oApp.Selection.Count);
        // Copy cell A1:K? (row A1:A1)
        // Using selection changed for variable i (the max of range selected) 

        oApp.Selection.Copy();

        Excel.Worksheet oSSheet = (Excel.Worksheet)oApp.Worksheets[zSName];
        // Only values and number formats are pasted, so the results sheet holds no formulas linked
        // to Output.
        oSSheet.Range["A1", Type.Missing].PasteSpecial(Excel.XlPasteType.xlPasteValuesAndNumberFormats, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
        Excel.Range oFRng = oSSheet.Range["A1", Type.Missing];
        oFRng = oFRng.Range[oFRng, oFRng.End[Excel.XlDirection.xlToRight]];
        oFRng.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
        oFRng.WrapText            = true;
        oFRng.Font.FontStyle      = "Bold";
        oFRng.Font.ColorIndex     = 5;
        oFRng.Borders[Excel.XlBordersIndex.xlEdgeBottom].LineStyle = Excel.XlLineStyle.xlContinuous;
        oFRng.Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = Excel.XlBorderWeight.xlMedium;
        oFRng.VerticalAlignment = Excel.XlVAlign.xlVAlignBottom;
        oFRng.Interior.ColorIndex = 6;
        oFRng.Interior.Pattern = Excel.XlPattern.xlPatternSolid;

        //---------------------------------------------------------------
        //  END: Prepare the new sheet
        //--------------------------------------------------------------- 

        //---------------------------------------------------------------
        //  Process the workload
        //--------------------------------------------------------------- 

        //counts the number of rows in the data range
        i   = oApp.Range["Data", Type.Missing].Rows.Count;


        //
        j               = 2;
        // j is the next free row on the results sheet, starting just under the header.
        int iCounter    = 1;

        // CCell stops on the first empty header cell of Output. With headers in A to K it lands on
        // L, column 12.
        Excel.Range CCell = oOutSheet.Range["A1", Type.Missing];
        // Holds the ID of the previously processed row so each run can be compared with the one
        // before.
        string First_RowId = "";
        while (CCell.Value != null)
        {
          CCell = CCell.Offset[0, 1];
        }

        //=====================================
        //MESSAGES UPDATE TO User
        Stopwatch stopWatch = Stopwatch.StartNew();

        //----
        for (int iRow = 2; iRow <= i; iRow++)
        {
          // Cancel is checked once per Data row. The finally block still runs after this return.
          if (oRunForm.continueProcess == false)
          {
            oApp.StatusBar = false;
            oApp.ScreenUpdating = true;
            oApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
            m_stopRequired = false;
            if (oRunForm != null)
              oRunForm.Hide();
            return;
          }
          else if (zIDsToRun.ContainsKey(Convert.ToInt32(oApp.Range["Data!A" + Convert.ToString(iRow), Type.Missing].Value))) 
          {
            oRunForm.SetText("Processing row " + iCounter + " on " + zRows);
            oRunForm.Increment();
            iCounter++;
            //  Put actual value in ID

            oApp.Range["ID", Type.Missing].Value = Convert.ToInt32(oApp.Range["Data!A" + Convert.ToString(iRow), Type.Missing].Value);
            oApp.ScreenUpdating = false;

            //Check if there is a repeat
            if (Convert.ToString(oOutSheet.Range["A2", Type.Missing].Value).Equals(First_RowId))
            {
              MessageBox.Show("Same ID twice");
            }
            //  Copy row just computed
            //  Need 2 lines as Excel 97 does not handle fn offset combined w/ R1C1

            Excel.Range oSourceRange = oOutSheet.Range[oOutSheet.Range["A2", Type.Missing].Address + ":" + oOutSheet.Range["A2", Type.Missing].Offset[0, CCell.Column].Address, Type.Missing];
            //Each row is copied and prepared for insertion at the end of the created results
            oSourceRange.Copy();

            //  Paste the row just computed in row (j)
            string sPasteCell = "A" + Convert.ToString(j);
            // Both ranges cover the same number of cells, so the value array copies across one to
            // one.
            oSSheet.Range[oSSheet.Range[sPasteCell], oSSheet.Range[sPasteCell].Offset[0, CCell.Column]].Value = oSourceRange.Value;
            j++;
            
            //Save the current row Id for Compare
            First_RowId = Convert.ToString(oApp.Range["Data!A" + Convert.ToString(iRow), Type.Missing].Value);
            // The left number is the Data row and the right one is the count of IDs, so the two
            // are not on the same scale.
            oApp.StatusBar = Convert.ToString(iRow) + "/" + Convert.ToString(zRows);
          }
        }
        //---------------------------------------------------------------
        //  END: Process the whole workload
        //--------------------------------------------------------------- 

        //---------------------------------------------------------------
        //  Prepare the output sheet
        //--------------------------------------------------------------- 

        oApp.StatusBar = "En traitement...Autofit " + zSName;
        //Puts the new worksheet into view
        oApp.Sheets[zSName].Select();
        // Selects cell A1:?

        oApp.Range["A1", Type.Missing].Select();

        // Selecting from A1 right, then down, makes the named block cover the header and every
        // pasted row, as long as column A and row 1 have no gaps. The name is built from the sheet
        // name, so a rerun redefines the same name.
        oApp.Range[oApp.Selection,
                      ((Excel.Range)oApp.Selection).End[Excel.XlDirection.xlToRight]].Select();

        oApp.Range[oApp.Selection,
                     ((Excel.Range)oApp.Selection).End[Excel.XlDirection.xlDown]].Select();
        //  Do the naming...
        oApp.ActiveWorkbook.Names.Add(MenuFunctionsUtilities.CleanString(zSName), oApp.Selection);
        oApp.Cells.EntireColumn.AutoFit();
        oApp.Range["A2", Type.Missing].Select();
        // With A2 selected, FreezePanes keeps row 1 in view while scrolling.
        oApp.ActiveWindow.FreezePanes = true;
        oApp.Rows["1:1", Type.Missing].Select();
        oApp.Selection.AutoFilter();
        // MiseEnPage leaves ScreenUpdating false; it is turned back on at the end of this method.
        // The page settings written after this call override the ones it set.
        MiseEnPage((Excel.Worksheet)oApp.Sheets[zSName],
                   Excel.XlPageOrientation.xlLandscape);
        // Finish with worksheet "Res.Z_Scenario"

        //Only run if there is an Scenario Available
        string zIDString2 = "";

        if (MenuFunctionsUtilities.RangeNameExists("Scenario"))
        {
          zIDString2 = oApp.Range["Scenario", Type.Missing].Value;
        }

        //No longer pasting, but setting the right footer
        oApp.ActiveSheet.PageSetup.RightFooter = "&\"Arial,Bold\"&28" + zIDString2;
        oApp.ActiveSheet.PageSetup.HeaderMargin = oApp.InchesToPoints(0.25);
        oApp.ActiveSheet.PageSetup.BottomMargin = oApp.InchesToPoints(0.75);
        oApp.ActiveSheet.PageSetup.FooterMargin = oApp.InchesToPoints(0.25);
        oApp.ActiveSheet.PageSetup.FirstPageNumber = 1;

        stopWatch.Stop();

        //Add page to know how long it took to process
        TimeSpan ts = stopWatch.Elapsed;
        // For example, 125.3 s gives Minutes 2 and Seconds 5.3, written as "Time: 2:05.30".
        var Minutes = ((Convert.ToInt32(System.Math.Floor(ts.TotalSeconds / 60))));
        var Seconds = ts.TotalSeconds - (Minutes * 60);

        //Adds the comment to cell A1
        oBook.Activate();
        MenuFunctionsUtilities.InsertComment(oSSheet, "Time: " + (Minutes) + ":" + Seconds.ToString("00.00"));
        oSSheet.Activate();
        oSSheet.Range["A1"].Activate();

        //---------------------------------------------------------------
        //  END: Prepare the output sheet
        //--------------------------------------------------------------- 

        oApp.StatusBar = false;
        oApp.ScreenUpdating = true;

        // Only interactive runs play the sound, so a batch stays quiet between rows.
        if (Preselected_IDs.Equals(""))
        {
          System.Media.SystemSounds.Asterisk.Play();
        }
        return;
      }
      catch (Exception e)
      {
        // Use our custom wrapper to log exceptions
        oLogger.WriteLog("Error in create menu:" + e.Message);
        return;
      }
      finally
      {
        // This runs on every exit, including the early returns and the cancel path. It restores
        // the screen, the sleep state, automatic calculation and the cursor.
        oApp.StatusBar = "";
        oApp.ScreenUpdating = true;
        if (oRunForm != null)
        {
          oRunForm.Finish();
          oRunForm.Hide();
        }
        SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS);
        oApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Colors all specified tabs in the workbook based on predefined colors.
    /// </summary>
    public void ColorTab()
    {
      //variables
      var iX = 0;
      string zSName = null;
      var oApp = Globals.ThisAddIn.Application;

      // Names are uppercased so the prefixes match in any case. The first matching branch wins,
      // OUTPUT must match exactly, and sheets that match none keep their tab color. Index 26 for
      // OUTPUT and 4 for RES. match the colors CreateResultSheet gives its sheets.
      for (iX = 1; iX <= oApp.ActiveWorkbook.Worksheets.Count; iX++)
      {
        zSName = Convert.ToString(oApp.ActiveWorkbook.Worksheets[iX].Name).ToUpper();
        if (zSName.StartsWith("DATA") || zSName.StartsWith("INPUT") || zSName.StartsWith("PRM") || zSName.StartsWith("PARAM") || zSName.StartsWith("HYP"))
        {
          oApp.Sheets[iX].Tab.ColorIndex = 6;
        }
        else if (zSName.StartsWith("CALC") || zSName.StartsWith("FACT") || zSName.StartsWith("STATEMENT"))
        {
          oApp.Sheets[iX].Tab.ColorIndex = 5;
        }
        else if ((zSName == "OUTPUT"))
        {
          oApp.Sheets[iX].Tab.ColorIndex = 26;
        }
        else if (zSName.StartsWith("RES."))
        {
          oApp.Sheets[iX].Tab.ColorIndex = 4;
        }
        else if (zSName.StartsWith("TABL."))
        {
          oApp.Sheets[iX].Tab.ColorIndex = 3;
        }
      }

    }

    /// <summary>
    /// This function creates a INPUT sheet in excel for a sample.  This appears to be a copy from the Data sheet but 
    /// will not change as the data sheet is filtered.  It first checks the sheet name of the active sheet and then proceeds with 
    /// its processing.
    /// </summary>
    public void CreateInputSheet()
    {
      Forms.Progress pForm = new Forms.Progress();
      var oApp = Globals.ThisAddIn.Application;
      var oLogger = Globals.ThisAddIn.Logger;
      try
      {
        bool Tag_DATA = false;
        bool Tag_Input = false;
        Excel.Worksheet SourceSheet = new Excel.Worksheet();
        Excel.Worksheet DestinationSheet = new Excel.Worksheet();
        // Screen updating stays on here, so the formatting is visible as it happens.
        oApp.ScreenUpdating = true;
        oApp.StatusBar = Mess.EnTraitement;

        SourceSheet = MenuFunctionsUtilities.FindWorksheet("Data");
        if (SourceSheet != null)
        {
          Tag_DATA = true;
        }
        DestinationSheet = MenuFunctionsUtilities.FindWorksheet("Input");
        if (DestinationSheet != null)
        {
          Tag_Input = true;
        }
        // Only Data is required; a missing Input sheet is simply created below.
        if (!Tag_DATA)
        {
          MessageBox.Show(Mess.FeuilleDataNonPresente, "Data Sheet Missing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          oApp.ScreenUpdating = true;
          oApp.StatusBar = "";
          return;
        }

        //'  Create a new sheet,"Input
        //''Add a new sheet
        pForm = new Forms.Progress();
        NativeWindow excelHandle = new NativeWindow();
        excelHandle.AssignHandle((System.IntPtr)oApp.Hwnd);
        pForm.Show(excelHandle);
        pForm.SetText("Formattage");
        // The 15 steps leave room for the 14 increments made inside MiseEnPage.
        pForm.SetMaximum(15);
        MiseEnPage(SourceSheet, 
                   Excel.XlPageOrientation.xlLandscape, 
                   "", 
                   pForm);
        SourceSheet.Tab.ColorIndex = (Excel.XlColorIndex)6;
        // Deleting Input turns any formulas elsewhere that referred to it into #REF! errors.
        // Turning DisplayAlerts off suppresses the confirmation prompt.
        if (Tag_Input)
        {
          //Delete the existing Input sheet
          oApp.Sheets["Input"].Select();
          oApp.DisplayAlerts = false;
          DestinationSheet.Delete();
          oApp.DisplayAlerts = true;
        }

        // Process sheet
        pForm.Reset();
        pForm.SetText("Ajout de la page");

        // The new sheet becomes the active sheet, which is why ActiveSheet is taken as the
        // destination.
        oApp.Sheets.Add();

        DestinationSheet = (Excel.Worksheet)oApp.ActiveSheet;
        DestinationSheet.Name = "Input";
        DestinationSheet.Tab.ColorIndex = (Excel.XlColorIndex)6;
        // Data must be the active sheet here, because the unqualified oApp.Range calls in the
        // formatting loop resolve against the active sheet.
        SourceSheet.Select();

        // create named range "Data"
        if (MenuFunctionsUtilities.RangeNameExists("Data"))
        {
          oApp.ActiveWorkbook.Names.Item("Data", Type.Missing, Type.Missing).Delete();
        }
        Excel.Range iRng = SourceSheet.Range["A1", Type.Missing];
        iRng = SourceSheet.Range[iRng, iRng.End[Excel.XlDirection.xlToRight]];

        iRng.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
        iRng.VerticalAlignment = Excel.XlVAlign.xlVAlignBottom;
        iRng.WrapText = true;
        iRng.Font.FontStyle = "Bold";
        iRng.Font.ColorIndex = 5;
        iRng.Borders[Excel.XlBordersIndex.xlEdgeBottom].LineStyle = Excel.XlLineStyle.xlContinuous;
        iRng.Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = Excel.XlBorderWeight.xlMedium;
        iRng.Interior.ColorIndex = 6;
        iRng.Interior.Pattern = Excel.XlPattern.xlPatternSolid;

        // There is one count per header cell, so FirstColSize is the number of Data columns. It
        // also sets how many rows the Input sheet gets.
        int FirstColSize = iRng.Cells.Count;
        Excel.Range iFirstRow = MenuFunctionsUtilities.SelectDownRight(SourceSheet, "A1");
        // The bar advances once per column in each of the three column loops, plus 14 more times
        // inside the final MiseEnPage.
        pForm.SetMaximum(3 * (FirstColSize - 1) + 15);
        pForm.Reset();

        oApp.ActiveWorkbook.Names.Add("Data", 
                                      iFirstRow, 
                                      Type.Missing, 
                                      Type.Missing, 
                                      Type.Missing, 
                                      Type.Missing, 
                                      Type.Missing, 
                                      Type.Missing, 
                                      Type.Missing, 
                                      Type.Missing, 
                                      Type.Missing);
                                            //As the format is for all entries in this work a loop uses the formatting structure
        
        //Main Formatting Section
        int zCol = 0;
        // Number formats are chosen from the header name by exact names or prefixes, and the first
        // matching branch wins. For example, "DTHIRE" gets a date format, "SALARY" a currency
        // format, and anything unmatched gets "#,##0".
        for (zCol = 1; zCol <= FirstColSize; zCol++)
        {
          if (pForm.continueProcess == false)
          {
            oApp.StatusBar = "";
            oApp.ScreenUpdating = true;
            if (pForm != null)
              pForm.Hide();
            oApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
            return;
          }
          else
          {

            pForm.SetText("Formattage de colonnes #" + Convert.ToString(zCol));
            pForm.Increment();
            System.Windows.Forms.Application.DoEvents();
            var CurrCell = MenuFunctionsUtilities.ColToLetter(zCol) + "1";
            Excel.Range ColNameCell = iFirstRow.Range[CurrCell];
            string ColName = MenuFunctionsUtilities.CleanString(Convert.ToString(ColNameCell.Value).ToUpper());
            Excel.Range iRange = oApp.Range[MenuFunctionsUtilities.ColToLetter(zCol) + "1", Type.Missing];
            // The formatted range spans rows 1 to FirstColSize + 1 of the column. With 10 columns
            // that is rows 1 to 11.
            Excel.Range iRRange = iRange.Offset[FirstColSize, Type.Missing];
            iRRange = oApp.Range[iRange, iRRange];
            ColName = MenuFunctionsUtilities.CleanString(iRange.Value).ToUpper();

            // Format all datatypes in sheet
            if (ColName == "AGE" || TakeIsEqual(ColName.Take(4), "SERV") || TakeIsEqual(ColName.Take(4), "PART") || TakeIsEqual(ColName.Take(2), "CS"))
            {
              iRRange.NumberFormat = "#,##0.00";
            }
            else if (TakeIsEqual(ColName.Take(2), "DT") || TakeIsEqual(ColName.Take(4), "DATE"))
            {
              iRRange.NumberFormat = "yyyy mmm dd;@";
            }
            else if (ColName == "NOQPP" || ColName == "NOARC" || ColName == "NOCRA" || ColName == "ID")
            {
              iRRange.NumberFormat = "#";
            }
            else if (ColName == "NAS" || ColName == "SIN")
            {
              iRRange.NumberFormat = "000-000-000";
            }
            else if (TakeIsEqual(ColName.Take(3), "SAL") || TakeIsEqual(ColName.Take(3), "EAR"))
            {
              iRRange.NumberFormat = "$* #,##0.00";
            }
            else
            {
              iRRange.NumberFormat = "#,##0";
            }
          }
        }

        //FirstColSize is used as the limit rows for the 'Input' page
        Excel.Range iROutSheet;
        var oOutSheet = DestinationSheet;
        int varCol = 1;
        int varRow = 1;
        int i = 0;
        string CellStr;
        iROutSheet = oOutSheet.Range["A1", Type.Missing];
        // Cell A(1+i) gets =Data!R[-i]C[i], which points to row 1 and column 1+i of Data. With i =
        // 2, A3 shows Data!C1, so column A lists the Data headers downward.
        for (i = 0; i <= FirstColSize - 1; i++)
        {
          // HERE we are just transposing the data.
          var CurrCell = oOutSheet.Range[MenuFunctionsUtilities.ColToLetter(varCol) + Convert.ToString(varRow + i), Type.Missing];
          CurrCell.FormulaR1C1 = "=Data!R[" + (-i) + "]C[" + i + "]";
          pForm.SetText("Transposition #" + Convert.ToString(i));
          pForm.Increment();
          System.Windows.Forms.Application.DoEvents();
        }

        /* Puts the first ID in B1 and names it 'Id' */
        iROutSheet = oOutSheet.Range["B1", Type.Missing];
        oApp.ActiveWorkbook.Names.Add("Id", iROutSheet, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        iROutSheet.FormulaR1C1 = "=Data!R[1]C[-1]";
        iROutSheet.Copy(Type.Missing);
        iROutSheet.PasteSpecial(Excel.XlPasteType.xlPasteValues, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
        
        /* Here we look over the values we did not get */
        iROutSheet = oOutSheet.Range["B2", Type.Missing];
        // In row k, ROW() is k, so Bk returns column k of the Data row whose first cell equals Id,
        // and each row lines up with its header in column A. FALSE requires an exact match, which
        // gives #N/A when Id is not in the first column of Data.
        iROutSheet.FormulaR1C1 = "=VLOOKUP(Id,Data,ROW(),FALSE)";
        CellStr = "B2:B" + Convert.ToString(FirstColSize);
        var defaultout = oOutSheet.Range[CellStr, Type.Missing];

        iROutSheet.AutoFill(defaultout);
        iROutSheet = MenuFunctionsUtilities.SelectDownRight(DestinationSheet, "A1");
        //makes the 'INPUT' sheet highlight the 
        iROutSheet.NumberFormat = "#,##0";
        iROutSheet.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;

        iROutSheet.EntireColumn.AutoFit();
        iROutSheet = oOutSheet.Range["A1", Type.Missing];
        iROutSheet = iROutSheet.Range[iROutSheet, iROutSheet.End[Excel.XlDirection.xlDown]];
        //setting the highlight and border for the excel sheet
        iROutSheet.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
        iROutSheet.Borders[Excel.XlBordersIndex.xlEdgeLeft].LineStyle = Excel.XlLineStyle.xlContinuous;
        iROutSheet.Borders[Excel.XlBordersIndex.xlEdgeLeft].Weight = Excel.XlBorderWeight.xlMedium;
        iROutSheet.Borders[Excel.XlBordersIndex.xlEdgeTop].LineStyle = Excel.XlLineStyle.xlContinuous;
        iROutSheet.Borders[Excel.XlBordersIndex.xlEdgeTop].Weight = Excel.XlBorderWeight.xlMedium;
        iROutSheet.Borders[Excel.XlBordersIndex.xlEdgeBottom].LineStyle = Excel.XlLineStyle.xlContinuous;
        iROutSheet.Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = Excel.XlBorderWeight.xlMedium;
        iROutSheet.Borders[Excel.XlBordersIndex.xlEdgeRight].LineStyle = Excel.XlLineStyle.xlContinuous;
        iROutSheet.Borders[Excel.XlBordersIndex.xlEdgeRight].Weight = Excel.XlBorderWeight.xlMedium;
        iROutSheet.Interior.ColorIndex = 6;
        iROutSheet.Interior.Pattern = Excel.XlPattern.xlPatternSolid;
        iROutSheet.Font.Name = "Calibri Light";
        iROutSheet.Font.FontStyle = "Bold";
        iROutSheet.Font.Size = 12;
        iROutSheet.Font.ColorIndex = 5;
        // Each header becomes a workbook name for its value cell in column B, so model formulas
        // can use the variable names. Excel names ignore case, so a header "ID" in A1 redefines Id
        // on the same B1 cell. A header Excel does not accept as a name throws and ends the run in
        // the catch block.
        for (varCol = 1; varCol <= FirstColSize; varCol++)
        {
          Excel.Range iRCell = iROutSheet.Range["A" + Convert.ToString(varCol), Type.Missing];
          string zName = MenuFunctionsUtilities.CleanString(Convert.ToString(iRCell.Value).ToUpper());
          //This one is if the naming convention does not match the database
          var iROut = oOutSheet.Range["B" + Convert.ToString(varCol), Type.Missing];
          //Adding an additional reference for the Input sheet variable names, this is the second run of loop.
          oApp.ActiveWorkbook.Names.Add(zName, iROut, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
          pForm.SetText("Formattage #" + Convert.ToString(varCol));
          pForm.Increment();
          System.Windows.Forms.Application.DoEvents();
          iROut = iROutSheet.Range["B" + Convert.ToString(varCol), Type.Missing];
          //Link into the highlighted range parts of the 'INPUT' sheet

          string ColName = zName.ToUpper();
          if (TakeIsEqual(ColName.Take(2), "DT") || TakeIsEqual(ColName.Take(4), "DATE"))
          {
            iROut.NumberFormat = "yyyy mmm dd;@";
          }
          else if (ColName == "AGE" || TakeIsEqual(ColName.Take(4), "SERV") || TakeIsEqual(ColName.Take(4), "PART") || TakeIsEqual(ColName.Take(2), "CS"))
          {
            iROut.NumberFormat = "#,##0.00";
          }
          else if (ColName == "NOQPP" || ColName == "NOARC" || ColName == "NOCRA" || ColName == "ID")
          {
            iROut.NumberFormat = "#";
          }
          else if (ColName == "NAS" || ColName == "SIN")
          {
            iROut.NumberFormat = "000-000-000";
          }
          else if (TakeIsEqual(ColName.Take(3), "SAL") || TakeIsEqual(ColName.Take(3), "EAR"))
          {
            iROut.NumberFormat = "$* #,##0.00";
          }
          //Make different numbers different Formats IE. A currency versus Number of days and send back to 'INPUT'
          oApp.StatusBar = Mess.EnTraitement + " " + Convert.ToString(varCol) + "/" + Convert.ToString(FirstColSize);
        }
        // Input is laid out in portrait, while Data was laid out in landscape above.
        MiseEnPage(DestinationSheet, Excel.XlPageOrientation.xlPortrait, "", pForm);
        DestinationSheet.Activate();
        oApp.StatusBar = "";
        oApp.ScreenUpdating = true;
        return;
      }
      catch (Exception e)
      {
        // Use our custom wrapper to log exceptions
        oLogger.WriteLog("Error in create input: " + e.Message);
        return;
      }
      finally
      {
        // This runs on every exit, including the cancel return, and disposes the progress form.
        oApp.StatusBar = "";
        oApp.ScreenUpdating = true;
        if (pForm != null)
        {
          pForm.Hide();
          pForm.Dispose();
        }
      }
    }

    /// <summary>
    /// Compares the first characters of a name with a prefix, ordinal and case-sensitive; callers
    /// pass uppercased names.
    /// </summary>
    public bool TakeIsEqual(IEnumerable<char> source, string toCompare)
    {
      return (new String(source.ToArray()).Equals(toCompare));
    }

    /// <summary>
    /// Pastes the 'PivotDescr' range at the selection and autofits the columns around the active cell.
    /// </summary>
    public void PrintPivotDescr()
    {
      // Does nothing when 'PivotDescr' is not defined. Otherwise values, then formats, are pasted
      // onto the current selection.
      if (MenuFunctionsUtilities.RangeNameExists("PivotDescr"))
      {
        var oApp = Globals.ThisAddIn.Application;
        oApp.Range["PivotDescr", Type.Missing].Copy(Type.Missing);
        ((Excel.Range)oApp.Selection).PasteSpecial(Excel.XlPasteType.xlPasteValues, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
        ((Excel.Range)oApp.Selection).PasteSpecial(Excel.XlPasteType.xlPasteFormats, Excel.XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
        ((Excel.Range)oApp.Selection).HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
        // Autofits the active cell's column and the column to its right.
        oApp.Columns[FindCol(0) + ":" + FindCol(0), Type.Missing].EntireColumn.AutoFit();
        oApp.Columns[FindCol(1) + ":" + FindCol(1), Type.Missing].EntireColumn.AutoFit();
      }
    }

    /// <summary>
    /// Returns the column letter of the active cell, shifted by Shift columns. For example, "$C$5"
    /// becomes "C", which is column 3, and Shift 1 gives "D".
    /// </summary>
    public string FindCol(int Shift = 0)
    {
      var oApp = Globals.ThisAddIn.Application;
      string zAddress = null;
      int iPos = 0;
      int iCol = 0;

      zAddress = oApp.ActiveCell.Address;
      iPos = zAddress.IndexOf("$");
      zAddress = zAddress.Substring(iPos + 1);
      iPos = zAddress.IndexOf("$");
      zAddress = zAddress.Substring(0, iPos);
      iCol = oApp.Range[zAddress + "1", Type.Missing].Column;
      return MenuFunctionsUtilities.ColToLetter(iCol + Shift);
    }

    /// <summary>
    /// This function is called when the print statements button is clicked.  A few parameters are then checked prior to 
    /// processing where it will print the 'PDF's of all the selected ID fields into a created subfolder.  It then merges
    /// the 'PDF's into a single file next to the workbook and opens it.
    /// </summary>
    public void PrintStatements()
    {
      var oApp = Globals.ThisAddIn.Application;
      Forms.Progress pForm = null;
      try
      {
        long i;
        long j;
        string zType = null;
        bool useLimit = false;
        oApp.ScreenUpdating = false;
        oApp.StatusBar = "Processing...";

        if (MenuFunctionsUtilities.FindWorksheet("Input") is null)
        {
          MessageBox.Show("'INPUT' is missing. Processing will stop.", "Print");
          oApp.ScreenUpdating = true;
          return;
        }

        if (!MenuFunctionsUtilities.RangeNameExists("ID"))
        {
          MessageBox.Show("'ID' variable is missing. Processing will stop.", "Print");
          oApp.ScreenUpdating = true;
          return;
        }

        if (MenuFunctionsUtilities.FindWorksheet("Data") is null)
        {
          MessageBox.Show("'DATA' is missing. Processing will stop.", "Print");
          oApp.ScreenUpdating = true;
          return;
        }

        // Select the ID list 
        MenuFunctionsUtilities.ID_Type ID_Decision = MenuFunctionsUtilities.ID_Type.All;
        string zIDString = MenuFunctionsUtilities.SelectIDS(ref ID_Decision);

        if (zIDString.Equals(""))
        {
          oApp.StatusBar = false;
          oApp.ScreenUpdating = true;
          return;
        }

        Excel.Workbook oActivebook = oApp.ActiveWorkbook;
        Dictionary<string, List<string>> iResultsDict = new Dictionary<string, List<string>>();

        //avoids empty IDs
        Dictionary<int, bool> zIDsToRun = MenuFunctionsUtilities.DecomposeList(zIDString);

        if (useLimit)
        {
          oApp.Calculation = Excel.XlCalculation.xlCalculationManual;
        }

        // Relative folder and file names below resolve in the workbook's folder. This changes the
        // current directory of the whole Excel process. An unsaved workbook has an empty Path,
        // which makes this call throw.
        Directory.SetCurrentDirectory(oApp.ActiveWorkbook.Path);

        string zFolderName = "statement_";

        //Uses the folder name such as _statement_folder to create the folder for PrintStatements menu.
        if (MenuFunctionsUtilities.RangeNameExists("_statement_folder"))
        {
          string srcFolder = Convert.ToString(oApp.Range["_statement_folder", Type.Missing].Value);

          // The folder is stamped to the minute, so two runs within the same minute use the same
          // folder and the second deletes the first's output.
          zFolderName = "statement_" + srcFolder + "_" + (DateTime.Now.ToString("yyyyMMdd_HHmm"));
        }
        else
        {
          //Ability to add the time and date to the call
          zFolderName = "statement_" + DateTime.Now.ToString("yyyyMMdd_HHmm");
        }

        if (Directory.Exists(zFolderName))
        {
          //Check if a folder exists, if so delete the results
          Directory.Delete(zFolderName, true);
        }

        //delete the print list sheet if it exists.
        Excel.Worksheet PDF_Sheet = MenuFunctionsUtilities.FindWorksheet("PDF_list");
        if (PDF_Sheet != null)
        {
          oApp.DisplayAlerts = false;
          PDF_Sheet.Delete();
          oApp.DisplayAlerts = true;
        }
        //This creates the new worksheet that will have all Statements and Statement File names exported to excel.
        PDF_Sheet = (Excel.Worksheet)oActivebook.Worksheets.Add();
        PDF_Sheet.Name = "PDF_list";
        PDF_Sheet.Range["A1"].Value = "ID";
        PDF_Sheet.Range["B1"].Value = "Statement Type";
        Directory.CreateDirectory(zFolderName);

        //get data for each sample required 
        int results_saved = 0;

        // The count includes the header, so Data rows are 2 to i and the bar maximum is i - 1.
        i = oApp.Range["Data", Type.Missing].Rows.Count;

        //This one lets the user see the progress of READING the File
        pForm = new Forms.Progress();
        pForm.SetMaximum(Convert.ToInt32(i - 1));
        pForm.Reset();
        //get excel form to be Parent to the Progress form
        var excelHandle = new NativeWindow();
        excelHandle.AssignHandle((System.IntPtr)oApp.Hwnd);
        pForm.Show();

        DateTime CurrentDate = DateTime.Now;

        //method to set year to pick up parameters
        int year;
        // The statement year defaults to the previous calendar year unless '_statement_year' is
        // defined.
        year = CurrentDate.Year - 1;
        string zYear = Convert.ToString(year);

        //method to set year to pick up parameters
        if (MenuFunctionsUtilities.RangeNameExists("_statement_year"))
        {
          zYear = Convert.ToString(oApp.Range["_statement_year", Type.Missing].Value);
        }

        string zTran = "";
        if (MenuFunctionsUtilities.RangeNameExists("_statement_no"))
        {
          zTran = Convert.ToString(oApp.Range["_statement_no", Type.Missing].Value);
        }

        for (j = 2; j <= i; j++)
        {
          oApp.StatusBar = "Processing ... " + Convert.ToString(results_saved) + " out of " + Convert.ToString(zIDsToRun.Count - 1);

          int curr_id = (Convert.ToInt32(oApp.Range["Data!A" + Convert.ToString(j), Type.Missing].Value));
          //  Select the ID involved
          if (zIDsToRun.ContainsKey(curr_id))
          {
            results_saved += 1;
            // The ID is written and the workbook recalculated before the type is read, so the type
            // and statement sheets reflect this ID.
            string zResult = (Convert.ToString(oApp.Range["Data!A" + Convert.ToString(j), Type.Missing].Value));
            //  Put actual value in ID
            oApp.Range["ID", Type.Missing].Value = zResult;
            //  Iterate computations
            oApp.Calculate();
            //  Identify the file to print

            if (MenuFunctionsUtilities.RangeNameExists("RelvType"))
            {
              // 'RelvType' takes priority over '_statement_type'. A failed read here stops the
              // whole print, while a failed '_statement_type' read falls back to "".
              try
              {
                zType = oApp.Range["RelvType", Type.Missing].Value;
              }
              catch (Exception)
              {
                MessageBox.Show("Range RelvType is invalid");
                oApp.StatusBar = false;
                oApp.ScreenUpdating = true;
                throw;
              }
            }
            else if (MenuFunctionsUtilities.RangeNameExists("_statement_type"))
            {
              try
              {
                zType = oApp.Range["_statement_type", Type.Missing].Value;
              }
              catch
              {
                zType = "";
              }
            }
            else
            {
              zType = "";
            }

            string zTranNo = "";

            if (MenuFunctionsUtilities.RangeNameExists("_statement_no"))
            {
              zTranNo = (Convert.ToString(oApp.Range["_statement_no", Type.Missing].Value));
            }

            PDF_Sheet.Range["A1"].Offset[results_saved, 0].Value = zResult;
            PDF_Sheet.Range["A1"].Offset[results_saved, 1].Value = zType;

            // The statement sheet is "Statement" plus the type, so an empty type uses the sheet
            // named "Statement". An ID with no such sheet is listed in PDF_list but gets no PDF.
            Excel.Worksheet zSheetOutput = MenuFunctionsUtilities.FindWorksheet("Statement" + zType);
            
            if (zSheetOutput != null)
            {
              // The Data row number j at the front keeps file names distinct. When '_statement_no'
              // is defined the name has no row number, so unless that value changes with the ID,
              // successive exports share a name and replace each other.
              string zExportFile = zFolderName + "\\" + j.ToString() + "statement_" + zTranNo + zYear + "." + DateTime.Now.ToString("yyyyMMdd");

              if (MenuFunctionsUtilities.RangeNameExists("_statement_no"))
              {
                zExportFile = zFolderName + "\\statement_" + zTranNo + "_" + zYear + "_" + DateTime.Now.ToString("yyyyMMdd");
              }
              // Print areas are respected (IgnorePrintAreas is false), document properties are
              // included, and the file is not opened after export.
              zSheetOutput.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, zExportFile, Excel.XlFixedFormatQuality.xlQualityStandard, true, false, Type.Missing, Type.Missing, false);
              //Now set the progress
              pForm.SetText(j.ToString() + " statements completed out of " + (i - 1).ToString() + " (" + ((double)j / (i - 1) * 100).ToString("N0") + "%)");
              pForm.Increment();
            }
          }
        }
        oApp.StatusBar = "";
        pForm.Finish();
        pForm.Hide();
        //Get a list of the files in the created 
        DirectoryInfo oDirectoryInfo = new DirectoryInfo(zFolderName);
        // Sorting by creation time puts the pages in export order, which follows the Data rows.
        FileInfo[] files =
              oDirectoryInfo
                  .GetFiles()
                  .OrderBy(p => p.CreationTime)
                  .ToArray();

        //Create a new PDF document
        PdfDocument outPdfDocument = new PdfDocument();

        //Iterate through each file and place them in the pdf.
        foreach (var file in files)
        {
          //get the current PDF document in the directory as represented in the for statement.
          PdfDocument oPdfDocument = PdfReader.Open(zFolderName + "\\" + file.Name, PdfDocumentOpenMode.Import);

          for (int idx = 0; idx < oPdfDocument.PageCount; idx++)
          {
            PdfPage oPage = oPdfDocument.Pages[idx];
            outPdfDocument.AddPage(oPage);
          }

          // These files are deleted only after their pages were copied, so their pages stay in the
          // merged PDF.
          if (file.Name.Contains("null"))
          {
            File.Delete(file.FullName);
          }
        }

        //choose the name of the workbook to be saved
        string savedName = oApp.ActiveWorkbook.Name;
        // The merged file is named after the workbook plus a stamp to the second. For example,
        // "Model" becomes "Model_" plus yyyyMMdd_HHmmss and ".pdf", saved in the workbook's
        // folder.
        savedName = Path.GetFileNameWithoutExtension(savedName);
        savedName = savedName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".pdf";

        // delete the file if it exists.
        if (!MenuFunctionsUtilities.RangeNameExists("_statement_no"))
        {
          // Without '_statement_no' only the merged file is kept and the per-ID folder is removed.
          // With it, the folder of single statements stays next to the merged file.
          if (File.Exists(savedName))
          {
            File.Delete(savedName);
          }
          Directory.Delete(zFolderName, true);
        }

        //Save the document...
        outPdfDocument.Save(savedName);

        //Show the result (requires a PDF-Viewer to be registered)
        Process.Start(savedName);
      }
      catch (System.UnauthorizedAccessException)
      {
        // Reached when a file or folder cannot be written or deleted, as when a viewer holds an
        // earlier export open. The run then ends without a merged file.
        MessageBox.Show("Please close the pdf and export again");
      }
      catch (Exception e)
      {
        MessageBox.Show("Print failed" + e.Message);
        // The error is rethrown after the message, so it reaches the caller.
        throw;
      }
      finally
      {
        if (pForm != null)
        {
          pForm.Finish();
          pForm.Hide();
        }
        oApp.StatusBar = "";
        oApp.DisplayAlerts = true;
        oApp.ScreenUpdating = true;
      }
      // These lines run only when the try block completes or the access error is caught. False
      // hands the status bar back to Excel, whereas the empty string set in finally shows a blank
      // message.
      oApp.StatusBar = false;
      oApp.ScreenUpdating = true;
    }

    /// <summary>
    /// This function creates the update form and refreshes it.
    /// </summary>
    internal void UpdateData()
    {
      ActuarialExcelAddin.Forms.Update_Form pform = new ActuarialExcelAddin.Forms.Update_Form();
      pform.Refresh();
    }

    /// <summary>
    /// This function opens the add-in's download page on the update server.
    /// </summary>
    internal void UpdateSoftware()
    {
      // Process.Start on a link or document path opens it with the shell's default handler.
      System.Diagnostics.Process.Start(Utilities.Constants.SOFTWAREURL);
    }

    /// <summary>
    /// This function will open the settings form when the corresponding button is clicked in the menu or ribbon tool.
    /// </summary>
    internal void Settings()
    {
      ActuarialExcelAddin.Forms.SettingsForm pform = new ActuarialExcelAddin.Forms.SettingsForm();
      // The form is modal, so the caller waits until it is closed.
      pform.ShowDialog();
    }

    /// <summary>
    /// This function opens the user's manual found at the documentation path.
    /// </summary>
    internal void OpenDoc()
    {
      System.Diagnostics.Process.Start(Utilities.Constants.DocPath);
    }

    internal void CloseFiles()
    {
      // Close without arguments lets Excel ask to save any workbook with unsaved changes.
      foreach (Excel.Workbook wb in Globals.ThisAddIn.Workbooks)
      {
        if (wb != null) wb.Close();
      }
      System.Windows.Forms.MessageBox.Show("Addin is now deactivated.", "Deactivated", MessageBoxButtons.OK);
    }

    internal bool OpenFiles()
    {
      try
      {
        Excel.Application xlApp = Globals.ThisAddIn.Application;

        // The workbooks are opened one after another. If a later Open throws, those already opened
        // stay open, Globals.ThisAddIn.Workbooks keeps its previous list, and false is returned.
        // AddToMru false keeps them off the recent files list.
        Excel.Workbook BinQX         = xlApp.Workbooks.Open(Constants.AUBINQXPATH, ReadOnly: false, AddToMru: false);
        Excel.Workbook BinStatistics = xlApp.Workbooks.Open(Constants.AUBINSTATPATH, ReadOnly: false, AddToMru: false);
        Excel.Workbook BinStocks     = xlApp.Workbooks.Open(Constants.AUBINSTOCKSPATH, ReadOnly: false, AddToMru: false);

        List<Excel.Workbook> workbooks = new List<Excel.Workbook>() { BinQX, BinStatistics, BinStocks };


        // Hiding the window keeps each workbook open but out of sight. The indices follow the list
        // order above.
        workbooks[0].Windows[1].Visible = false; // Hide BinQX
        workbooks[1].Windows[1].Visible = false; // Hide BinStatistics
        workbooks[2].Windows[1].Visible = false; // Hide BinStocks

        Globals.ThisAddIn.Workbooks = workbooks;
        MessageBox.Show("Addin is now activated.", "Reactivated", MessageBoxButtons.OK);
        return true;
      }
      catch (Exception ex)
      {
        MessageBox.Show("Error opening file: " + ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Only a Success reply counts as connected. No reply within 1000 ms, or any other status,
    /// returns false. The buffer sent is 32 bytes.
    /// </summary>
    public static bool CheckForInternetConnection()
    {
      Ping myPing = new Ping();
      String host = "8.8.8.8";
      byte[] buffer = new byte[32];
      int timeout = 1000;
      PingOptions pingOptions = new PingOptions();
      PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
      return (reply.Status == IPStatus.Success);
    }
    #endregion
  }
}
