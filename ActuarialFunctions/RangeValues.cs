/*
 * Helpers that read a range, given as address text, from the Excel application hosting the
 * Excel-DNA add-in.
 */
using System;
using ExcelDna.Integration;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace ActuarialFunctions
{
    public partial class ActuarialFunctions
    {
        #region Helper functions

        static Array getRangeValues(string range, bool as_value2)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            // Value2 returns dates as plain doubles, while Value returns them as DateTime.
            return as_value2 ? (Array)xlapp.Range[range, Type.Missing].Value2 : (Array)xlapp.Range[range, Type.Missing].Value;
        }

        static T getRangeValue<T>(string range)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            // Convert.ChangeType turns the cell's Value into T, so a cell holding 3.0 read as int
            // gives 3.
            return (T)Convert.ChangeType(xlapp.Range[range, Type.Missing].Value, typeof(T));
        }
        #endregion
    }
}
