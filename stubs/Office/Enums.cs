// Stand-in for the enumerations of Microsoft.Office.Interop.Excel that the add-ins use, with Excel's values.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2
    }
}
