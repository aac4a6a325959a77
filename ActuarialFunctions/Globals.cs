/*
 * Holds shared constants: Excel external-reference prefixes in the quoted '[workbook]Sheet'! form
 * for reaching other workbooks, French and English month names indexed 0 to 11, default payment
 * settings, and the table name that Utility.zzNomQx uses when none is given.
 */
namespace ActuarialFunctions
{
    /// <summary>
    /// Contains global variables and constants
    /// </summary>
    public class Globals
    {
        public const int CstLenQx = 120;

        public const string CstStatWS = "'[Belvevel Stat.xlsm]";
        public static string CstScaleWS = "'[Belvevel Qx.xlsm]";
        public static string CstImpotWS = CstStatWS + "RPPLimits'!";
        public static string CstStatWSBourse = "'[Belvevel Stocks.xlsm]";
        /// <summary>
        /// Static initializers run in declaration order, so CstScaleWS must stay above this line,
        /// since a null operand in string concatenation would leave only the sheet part.
        /// Reassigning CstScaleWS later does not update this already-built value.
        /// </summary>
        public static string CstQxWS = CstScaleWS + "Qx'!";

        public static string CstMy_StatWS = "'[my_garmerex.xlsm]";
        public static string CstMy_ScaleWS = "'[my_garmerex.xlsm]";
        public static string CstMy_QxWS = CstMy_ScaleWS + "Qx'!";

        public static readonly string[] gFrench =
        { "janvier", "février", "mars", "avril", "mai", "juin", "juillet", "août", "septembre", "octobre",
            "novembre", "décembre"};

        public static readonly string[] gEnglish =
        { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October",
            "November", "December"};

        public const double CstFreq = 12.0;
        public const bool CstIsDue = true;
        public const bool CstIsQxPre = true;
        public const string CstNomQx = "UP94ICA";
    }

}
