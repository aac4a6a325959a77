// Stand-in for the enumerations of Microsoft.Office.Interop.Excel that the add-ins use, with Excel's values.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2
    }

    public enum XlPageOrientation
    {
        xlPortrait = 1,
        xlLandscape = 2
    }

    public enum XlDirection
    {
        xlUp = -4162,
        xlToRight = -4161,
        xlToLeft = -4159,
        xlDown = -4121
    }

    /// <summary>
    /// Only two members here, unlike the interop's XlHAlign, which also has xlHAlignCenter (-4108)
    /// and others.
    /// </summary>
    public enum XlHAlign
    {
        xlHAlignLeft = -4131,
        xlHAlignRight = -4152
    }

    public enum XlVAlign
    {
        xlVAlignBottom = -4107
    }

    /// <summary>
    /// Only the four edges here, unlike the interop's XlBordersIndex, which also has diagonal and
    /// inside borders.
    /// </summary>
    public enum XlBordersIndex
    {
        xlEdgeLeft = 7,
        xlEdgeTop = 8,
        xlEdgeBottom = 9,
        xlEdgeRight = 10
    }

    public enum XlLineStyle
    {
        xlContinuous = 1
    }

    public enum XlBorderWeight
    {
        xlMedium = -4138
    }

    public enum XlPattern
    {
        xlPatternSolid = 1
    }

    public enum XlPasteType
    {
        xlPasteValues = -4163,
        xlPasteFormats = -4122,
        xlPasteValuesAndNumberFormats = 12
    }

    public enum XlPasteSpecialOperation
    {
        xlPasteSpecialOperationNone = -4142
    }

    public enum XlColorIndex
    {
        xlColorIndexNone = -4142
    }

    public enum XlPrintLocation
    {
        xlPrintNoComments = -4142
    }

    public enum XlOrder
    {
        xlDownThenOver = 1
    }

    public enum XlPrintErrors
    {
        xlPrintErrorsDisplayed = 0
    }

    public enum XlFixedFormatType
    {
        xlTypePDF = 0
    }

    public enum XlFixedFormatQuality
    {
        xlQualityStandard = 0
    }
}
