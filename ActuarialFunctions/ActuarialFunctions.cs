/*
 * Excel worksheet functions for actuarial work, loaded through Excel-DNA. They cover date
 * arithmetic, lookups of statistics stored in named worksheet ranges, survival vectors built from
 * mortality tables, annuity, insurance and discount values, earnings averages, and small vector
 * and string helpers. Table values are read by calling Excel's own VLOOKUP and MATCH on the
 * running Application object, so those functions only work inside a live Excel session. LX turns a
 * mortality table into an Lx vector and caches it in the static LXParamsDic that AutoOpen creates.
 * TPX, TQX, GetLx, LifeIns, JS, JL and CERTAIN consume such vectors, VT supplies the discount
 * factor for every present-value routine, and several functions are aliases that forward their
 * arguments unchanged under a second worksheet name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using ExcelDna.IntelliSense;
using System.Windows.Forms;
using ExcelDna.Documentation;
using System.Reflection;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace ActuarialFunctions
{
    public partial class ActuarialFunctions : IExcelAddIn
    {
        #region Helper functions

        /// <summary>
        /// Returns the 1-based position of key within range using Excel's MATCH with match type 0,
        /// which requires an exact match. When the key is absent, WorksheetFunction.Match throws a
        /// COM exception instead of returning an error value, so callers such as YearlyStat wrap it
        /// in try/catch and fall back to "n/a". The range string is resolved by Application.Range,
        /// so it may carry a workbook and sheet prefix.
        /// </summary>
        static int worksheetColumn(int key, string range)
        {
            // The running Excel instance is fetched on every call because these helpers are static
            // and cannot reach the per-instance xlapp field set in AutoOpen.
            Application xlapp = (Application)ExcelDnaUtil.Application;
            // MATCH hands back a double, which is cast to int so it can be used directly as a
            // VLOOKUP column index.
            return (int)xlapp.WorksheetFunction.Match(key, xlapp.Range[range, Type.Missing], 0);
        }

        /// <summary>
        /// Exact-match VLOOKUP (when range_lookup is false) of a numeric key against the first
        /// column of range, returning the cell in column_index, counted from 1 at the range's left
        /// edge. A missing key or a column index wider than the range makes
        /// WorksheetFunction.VLookup throw. Unless the caller catches that, the handler registered
        /// in AutoOpen turns it into #VALUE! in the calling cell.
        /// </summary>
        static double lookup(double key, string range, int column_index, bool range_lookup)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            // The looked-up value is converted to double on return, so this overload is only
            // suitable for numeric columns; text columns go through the lookupAsString variants.
            return xlapp.WorksheetFunction.VLookup(key, xlapp.Range[range, Type.Missing], column_index, range_lookup);
        }

        /// <summary>
        /// Same lookup with the key typed as int. Excel compares the key numerically, so an int key
        /// and the equal double key find the same row.
        /// </summary>
        static double lookup_withIntKey(int key, string range, int column_index, bool range_lookup)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            return xlapp.WorksheetFunction.VLookup(key, xlapp.Range[range, Type.Missing], column_index, range_lookup);
        }

        /// <summary>
        /// Text-key variant used for the row labels of the statistic ranges ("Start", "End", "Info
        /// Type", and so on). Excel's exact text match ignores letter case.
        /// </summary>
        static double lookup_withStringKey(string key, string range, int column_index, bool range_lookup)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            return xlapp.WorksheetFunction.VLookup(key, xlapp.Range[range, Type.Missing], column_index, range_lookup);
        }

        /// <summary>
        /// Returns the looked-up cell through Convert.ToBoolean. A boolean cell passes through
        /// unchanged and a numeric cell gives true for any nonzero value. A text cell must read
        /// "True" or "False", case-insensitively, or the conversion throws.
        /// </summary>
        static bool lookupAsBool(double key, string range, int column_index, bool range_lookup)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            return Convert.ToBoolean(xlapp.WorksheetFunction.VLookup(key, xlapp.Range[range, Type.Missing], column_index, range_lookup));
        }

        static bool lookupAsBool_withIntKey(int key, string range, int column_index, bool range_lookup)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            return Convert.ToBoolean(xlapp.WorksheetFunction.VLookup(key, xlapp.Range[range, Type.Missing], column_index, range_lookup));
        }

        /// <summary>
        /// Concatenating with "" turns whatever object VLookup returns into its string form. A
        /// numeric cell therefore becomes its .NET text representation under the current culture
        /// rather than the cell's displayed format.
        /// </summary>
        static string lookupAsString(double key, string range, int column_index, bool range_lookup)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            return "" + xlapp.WorksheetFunction.VLookup(key, xlapp.Range[range, Type.Missing], column_index, range_lookup);
        }

        static string lookupAsString_withIntKey(int key, string range, int column_index, bool range_lookup)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            return "" + xlapp.WorksheetFunction.VLookup(key, xlapp.Range[range, Type.Missing], column_index, range_lookup);
        }

        static string lookupAsString_withStringKey(string key, string range, int column_index, bool range_lookup)
        {
            Application xlapp = (Application)ExcelDnaUtil.Application;
            return "" + xlapp.WorksheetFunction.VLookup(key, xlapp.Range[range, Type.Missing], column_index, range_lookup);
        }

        /// <summary>
        /// Builds a new array one element longer, with 0 at index 0 and input element k at index k
        /// + 1; the input array itself is left as it was. For example {5, 7} becomes {0, 5, 7}. LX
        /// uses it so that the survivor count for age a ends up at index a + 1, which is the offset
        /// TPX reads with.
        /// </summary>
        internal static double[] insertZeroAtIndex0(double[] array)
        {
            // Elements of a new double array start at 0, so index 0 needs no explicit assignment.
            double[] result = new double[array.Length + 1];
            Array.Copy(array, 0, result, 1, array.Length); // shift every element one position to the right
            return result;
        }
        #endregion

        /// <summary>
        /// Per-instance copy of the Excel Application captured in AutoOpen; the static worksheet
        /// functions below fetch their own reference instead of reading this field.
        /// </summary>
        Application xlapp;

        /// <summary>
        /// Cache of Lx vectors built by LX, keyed by the string from LXParams.hash(). It is created
        /// in AutoOpen, so LX must not run before the add-in has opened. Cache hits return the
        /// stored array itself, so every caller with the same parameters shares one instance.
        /// </summary>
        static Dictionary<String, double[]> LXParamsDic;

        /// <summary>
        /// Called by Excel-DNA when the add-in loads. It registers the error handler, starts
        /// IntelliSense, creates the Lx cache and captures the Application, in that order.
        /// </summary>
        public void AutoOpen()
        {
            // Any exception that escapes a worksheet function is turned into #VALUE! in the
            // calling cell. The exception object is ignored, so the cause is not reported to the
            // user.
            ExcelIntegration.RegisterUnhandledExceptionHandler(ex =>
            {
                return ExcelError.ExcelErrorValue;
            });

            // Starts the Excel-DNA IntelliSense server so the ExcelArgument names and descriptions
            // appear as tooltips while typing formulas; AutoClose uninstalls it.
            IntelliSenseServer.Install();
            // A fresh dictionary on every open means cached Lx vectors last only for one load of
            // the add-in. Edits made to mortality or scale ranges after a vector was cached are
            // not seen by LX until the add-in is reopened.
            ActuarialFunctions.LXParamsDic = new Dictionary<String, double[]>();

            xlapp = (Application)ExcelDnaUtil.Application;
        }

        /// <summary>
        /// Called by Excel-DNA when the add-in unloads; it undoes the IntelliSense installation
        /// made in AutoOpen.
        /// </summary>
        public void AutoClose()
        {
            IntelliSenseServer.Uninstall();
        }

        #region Actuarial:Date functions

        /// <summary>
        /// Moves a date by a possibly fractional, possibly negative number of years. The whole
        /// years go through DateTime.AddYears, and the remaining fraction is turned into days at
        /// 365.25 per year. For example, Jan 15 plus 1.5 years is first Jan 15 of the next year;
        /// then 0.5 × 365.25 = 182.625 rounds to 183 days, landing on Jul 17. When the target year
        /// has no Feb 29, AddYears moves a Feb 29 start to Feb 28.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "AddDate",
            Description = "Date calculation",
            HelpTopic = "https://docs.example/assets/help_on_functions/adddate.html",
            Category = "Actuarial - Date",
            Summary = "Calculates a date that is «t-Years» away from «Date»",
            Returns = "the date that is «t-Years» away from «Date»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static System.DateTime AddDate(
            [ExcelArgument(Name = "Date", Description = "The date at time=0")] System.DateTime Dt,
            [ExcelArgument(Name="t-Years", Description="Number of years added/subtracted to «Date»")] double Add1
         )
        {
            System.DateTime AD = Dt;
            // The whole part is truncated toward zero: floor(|Add1|) keeps the magnitude and
            // Math.Sign restores the direction. Thus -2.5 first moves back 2 years, and the -0.5
            // left over is handled as days.
            AD = AD.AddYears((int)Math.Floor(Math.Abs(Add1)) * Math.Sign(Add1)); //  number of years added to start date
            // Whatever Utility.Frac leaves of Add1 is applied below as days.
            Add1 = Utility.Frac(Add1);
            // Convert.ToInt32 rounds to the nearest whole day, with ties going to the even
            // integer, so the day count can differ by one from a plain truncation.
            AD = AD.AddDays(Convert.ToInt32(Add1 * 365.25));
            return AD;
        }

        /// <summary>
        /// Converts the incoming cell value to an integer serial date with Convert.ToInt32. A date
        /// cell reaches the function as its serial number, and the time part is rounded to the
        /// nearest day, so a time after noon moves the serial to the next day. Text that parses as
        /// an integer is also accepted, while a date written as text fails conversion and returns
        /// 0. A null argument converts to 0 as well.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "CleanDate",
            Description = "Date, either in string or Excel format, is returned in Excel format",
            HelpTopic = "https://docs.example/assets/help_on_functions/cleandate.html",
            Category = "Actuarial - Date",
            Summary = "Returns the date in the Excel format",
            Returns = "a date in the Excel format",
            Remarks = "remarks on usage and / or possible errors"
         )]
        public static int CleanDate(
            [ExcelArgument(Name = "Date", Description = "Date")] Object Date_in = null,
            [ExcelArgument(Name = "Format", Description = "either: YMD, YDM, MYD, MDY, YMD, YDM")] string Format = "YMD"
         )
        {
            try
            {
                // Debug.WriteLine is compiled only into DEBUG builds, so these traces cost nothing
                // in a release build.
                System.Diagnostics.Debug.WriteLine(string.Format("{0} {1}", "Date_in: ", Date_in));
                int Date_out = Convert.ToInt32(Date_in);
                System.Diagnostics.Debug.WriteLine(string.Format("{0} {1}", "Date_out: ", Date_out));
                return Date_out;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("{0} {1}", "Rejected: ", e));
                // Every conversion failure, whatever its kind, collapses to 0, so a 0 result
                // cannot be told apart from a genuine serial of 0.
                return 0;
            }
        }

        /// <summary>
        /// Finds the first date meeting up to three conditions. Condition 1 is Date1 plus Min1
        /// years and condition 2 is Date2 plus Min2 years. Condition 3 is the date when the years
        /// elapsed since Date1 and since Date2 add up to Min12. Candidates for conditions that are
        /// not used stay equal to condition 1's date, so they never change the minimum or maximum
        /// taken at the end. Meet All picks the latest candidate and otherwise the earliest, and
        /// the result is then optionally moved to the first of a month.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "EligDate",
            Description = "Eligibity Date calculation",
            HelpTopic = "https://docs.example/assets/help_on_functions/eligdate.html",
            Category = "Actuarial - Date",
            Summary = "Returns the date which satisfies the eligibility criteria",
            Returns = "the date which satisfies the eligibility criteria",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static System.DateTime EligDate(
            [ExcelArgument(Name="Date 1", Description="First date used (e.g. date of birth)")] System.DateTime Date1,
            [ExcelArgument(Name="Min 1", Description="Condition 1: Minimum duration after «Date 1», expressed in year(s)")] double Min1,
            [ExcelArgument(Name="Date 2", Description="Second date used (e.g. a date of employment / membership).")] System.DateTime Date2,
            [ExcelArgument(Name="Min 2", Description="Condition 2: Minimum duration after «Date 2», expressed in year(s).")] double Min2 = 0,
            [ExcelArgument(Name="Min 1-2", Description="Condition on 1 and 2: The sum of points (e.g. age + service), expressed in year(s), calculated according to « Date 1 » and « Date 2 »")] double Min12 = 0,
            [ExcelArgument(Name="Meet All", Description="If FALSE, returns the first date which meets one of the conditions (Min 1, Min 2 or Min 1-2).  If TRUE, returns the first date which meets all the conditions (default is FALSE)")] bool Last = false,
            [ExcelArgument(Name="Next Month", Description="If TRUE, returns the date for the first day of the month which follows or coincides with the first date at which the conditions are met.  Otherwise, returns the exact date (nearest day) (default value is TRUE)")] Object Nextt_Opt = null
         )
        {
            #region Initialization
            // An omitted Next Month argument counts as TRUE, so by default the result is rounded
            // up to a month start.
            bool Nextt = Optional.Check(Nextt_Opt, true);
            // Condition 1 is always evaluated; Min1 = 0 makes it Date1 itself.
            System.DateTime z = AddDate(Date1, Min1); // 1)  The date at which the condition is satisfied
            System.DateTime z2 = z;
            System.DateTime z12 = z;
            #endregion

            #region Main calculation

            Application xlapp = (Application)ExcelDnaUtil.Application;
            // Date2 is used only when it is later than DateTime.MinValue. A default DateTime for
            // Date2 therefore disables conditions 2 and 3, leaving the result equal to condition
            // 1.
            if (Date2 > System.DateTime.MinValue) // One is calculated only if « Date2 » is entered
            {
                // With Min2 at 0 or below, z2 keeps the value of z and condition 2 has no effect.
                if (Min2 > 0) z2 = AddDate(Date2, Min2);//2) The date at which the condition is satisfied

                if (Min12 > 0)
                {
                    // The dates are passed to Excel's MIN as COM date variants and come back as
                    // serial numbers, which FromOADate turns back into DateTime. The many
                    // Type.Missing arguments fill the remaining optional parameters of the
                    // 30-argument WorksheetFunction signature.
                    System.DateTime min_date = DateTime.FromOADate(xlapp.WorksheetFunction.Min(Date1, Date2, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing)); // date1 au plus tard
                    System.DateTime max_date = DateTime.FromOADate(xlapp.WorksheetFunction.Max(Date1, Date2, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing)); // date2 au plus tard

                    // From the later of the two dates onward, both durations grow together, so the
                    // points equal the gap between the dates plus twice the time elapsed since the
                    // later date. Setting that sum to Min12 gives (Min12 - gap) / 2 years after
                    // the later date. For example, Date2 30 years after Date1 with Min12 = 80
                    // gives 25 years after Date2, when age is 55 and service is 25. A gap larger
                    // than Min12 yields a date before the later date.
                    z12 = AddDate(max_date, (Min12 - zDur(min_date, max_date, false)) / 2);//3) The date at which the condition is satisfied
                }
            }

            // Meet All takes the latest date, when every condition holds; otherwise the earliest
            // date, when any condition holds, is chosen.
            if (Last)
            {
                z = DateTime.FromOADate(xlapp.WorksheetFunction.Max(z, z2, z12, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing));
            }
            else
            {
                z = DateTime.FromOADate(xlapp.WorksheetFunction.Min(z, z2, z12, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing));
            }

            #endregion
            // A date already on the 1st is kept. Any other date goes through FirstDayOfMonth with
            // its default Next Month, giving the 1st of the following month, so the 15th of a
            // month becomes the 1st of the next one.
            if (Nextt && z.Day != 1)
            {
                z = FirstDayOfMonth(z);
            }

            return z;
        }

        /// <summary>
        /// Second worksheet name for EligDate; all arguments are forwarded unchanged.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "DateAdmis",
            Description = "Eligibity Date calculation",
            HelpTopic = "https://docs.example/assets/help_on_functions/eligdate.html",
            Category = "Actuarial - Date",
            Summary = "Returns the date which satisfies the eligibility criteria",
            Returns = "the date which satisfies the eligibility criteria",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static System.DateTime DateAdmis(
            [ExcelArgument(Name = "Date 1", Description = "First date used (e.g. date of birth)")] System.DateTime Date1,
            [ExcelArgument(Name = "Min 1", Description = "Condition 1: Minimum duration after «Date 1», expressed in year(s)")] double Min1,
            [ExcelArgument(Name = "Date 2", Description = "Second date used (e.g. a date of employment / membership).")] System.DateTime Date2,
            [ExcelArgument(Name = "Min 2", Description = "Condition 2: Minimum duration after «Date 2», expressed in year(s).")] double Min2 = 0,
            [ExcelArgument(Name = "Min 1-2", Description = "Condition on 1 and 2: The sum of points (e.g. age + service), expressed in year(s), calculated according to « Date 1 » and « Date 2 »")] double Min12 = 0,
            [ExcelArgument(Name = "Meet All", Description = "If FALSE, returns the first date which meets one of the conditions (Min 1, Min 2 or Min 1-2).  If TRUE, returns the first date which meets all the conditions (default is FALSE)")] bool Last = false,
            [ExcelArgument(Name = "Next Month", Description = "If TRUE, returns the date for the first day of the month which follows or coincides with the first date at which the conditions are met.  Otherwise, returns the exact date (nearest day) (default value is TRUE)")] Object Nextt_Opt = null
         )
        {
            return EligDate(Date1, Min1, Date2, Min2, Min12, Last, Nextt_Opt);
        }

        /// <summary>
        /// Same three eligibility conditions as EligDate for when only the calculation date and the
        /// durations already accrued at it are known. Each condition date is Date1 plus the years
        /// still missing, floored at 0. For example, age 50, service 10 and Min12 = 80 give (80 -
        /// 50 - 10) / 2 = 10 years after Date1. A condition that is already met maps to Date1
        /// itself.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "EligDate2",
            Description = "Eligibity Date calculation",
            HelpTopic = "https://docs.example/assets/help_on_functions/eligdate2.html",
            Category = "Actuarial - Date",
            Summary = "Returns the date which satisfies the eligibility criteria",
            Returns = "the date which satisfies the eligibility criteria",
            Remarks = "This function is used when the only date known is the calculation date"
        )]
        public static System.DateTime EligDate2(
            [ExcelArgument(Name="Date", Description="Date of calculation at which the periods «Dur 1» and «Dur 2» are calculated")] System.DateTime Date1,
            [ExcelArgument(Name="Dur 1", Description="Duration (in years) accrued at «Date».  «Dur 1» may represent an age, a period of service, …")] double Dur1,
            [ExcelArgument(Name="Min 1", Description="Condition 1: Minimum duration after « Date0 » which relates to « Dur 1 »")] double Min1,
            [ExcelArgument(Name="Dur 2", Description="Duration (in years) accrued at «Date».  «Dur 2» may represent an age, a period of service, …")] double Dur2 = 0,
            [ExcelArgument(Name="Min 2", Description="Condition 2: Minimum duration after «Date» which relates to «Dur 2»")] double Min2 = 0,
            [ExcelArgument(Name="Min 1-2", Description="Condition 1 and 2: The sum of points (e.g. age + service), expressed in year(s), calculated according to «Date», «Dur 1»  and «Dur 2»")] double Min12 = 0,
            [ExcelArgument(Name="Meet All", Description="If FALSE, returns the first date which meets one of the conditions (Min 1, Min 2 or Min 1-2).  If TRUE, returns the first date which meets all the conditions (default is FALSE)")] bool Last = false,
            [ExcelArgument(Name="Next Month", Description="If TRUE, returns the date for the first day of the month which follows or coincides with the first date at which the conditions are satisfied.  Otherwise, returns the exact date (nearest day) (default value is TRUE)")] Object Nextt_Opt = null
         )
        {
            #region Initialization
            bool Nextt = Optional.Check(Nextt_Opt, true);
            System.DateTime z = default(System.DateTime); // 1)  The date at which the condition is satisfied
            System.DateTime z2 = default(System.DateTime); //2) The date at which the condition is satisfied
            System.DateTime z12 = default(System.DateTime); //3) The date at which the condition is satisfied
            #endregion
            #region Main calculation

            // Math.Max(0, ...) keeps a condition that is already satisfied at Date1 rather than
            // dating it in the past.
            z = AddDate(Date1, Math.Max(0, Min1 - Dur1));
            // Unused conditions start equal to condition 1 so they do not shift the minimum or
            // maximum below.
            z2 = z;
            z12 = z;

            // Min2 at 0 or below leaves condition 2 equal to condition 1, whatever Dur2 is.
            if (Min2 > 0)
            {
                z2 = AddDate(Date1, Math.Max(0, Min2 - Dur2));
            }

            if (Min12 > 0)
            {
                // Both durations grow by one per calendar year, so the missing points are covered
                // at twice the speed, hence the division by 2.
                z12 = AddDate(Date1, Math.Max(0, (Min12 - Dur1 - Dur2) / 2));
            }

            // The latest and earliest dates are picked in .NET here, without calling Excel's MAX
            // and MIN as EligDate does.
            if (Last)
            {
                System.DateTime max_date = z;
                if (z2 > max_date) max_date = z2;
                if (z12 > max_date) max_date = z12;
                z = max_date;
            }
            else
            {
                System.DateTime min_date = z;
                if (z2 < min_date) min_date = z2;
                if (z12 < min_date) min_date = z12;
                z = min_date;
            }
            #endregion

            if (Nextt && z.Day != 1)
            {
                z = FirstDayOfMonth(z);
            }

            return z;
        }

        /// <summary>
        /// Returns the 1st of Dt's month, or of the next month when Next Month is TRUE, the
        /// default. With Working Day it then steps forward past Saturday and Sunday. For example,
        /// the 20th of a month becomes the 1st of the next month, and if that 1st is a Saturday the
        /// working-day result is the 3rd.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FirstDayOfMonth",
            Description = "First Day of the Month",
            HelpTopic = "https://docs.example/assets/help_on_functions/firstdayofmonth.html",
            Category = "Actuarial - Date",
            Summary = "Returns the date which is the first day of the current month or of the next month",
            Returns = "the date which is the first day of the current month or of the next month",
            Remarks = "remarks on usage and / or possible errors"
         )]
        public static System.DateTime FirstDayOfMonth(
            [ExcelArgument(Name = "Date", Description = "Date")] System.DateTime Dt,
            [ExcelArgument(Name = "Next Month", Description = "TRUE if we want 1st of the following month.  FALSE if we want 1st of the current month.  (default value is TRUE)")] Object Prochain_Opt = null,
            [ExcelArgument(Name = "Working Day", Description = "TRUE if we want the first working day of the month (i.e. from Monday to Friday).  FALSE if we want 1st of the month, whether it is a working day or not. (default value is FALSE)")] Object Ouvrable_Opt = null
        )
        {
            #region Initialization
            bool Prochain = Optional.Check(Prochain_Opt, true); //  (default value is TRUE)
            bool Ouvrable = Optional.Check(Ouvrable_Opt, false); //(default value is FALSE)
            #endregion
            #region Calculate the first day of current month
            // A date that is already the 1st is left as is, so its time of day survives; any other
            // day is rebuilt at midnight on the 1st.
            if (Dt.Day > 1)
            {
                Dt = new System.DateTime(Dt.Year, Dt.Month, 1);
            }
            #endregion
            #region Calculate the first day of next month
            if (Prochain)
            {
                // Adding a month to a 1st always lands on the 1st of the next month, including the
                // step from December into January of the next year.
                Dt = Dt.AddMonths(1);
            }
            #endregion

            if (Ouvrable)
            {
                // At most two steps are ever taken: Saturday goes to Sunday and then to Monday.
                while (Dt.DayOfWeek == DayOfWeek.Sunday || Dt.DayOfWeek == DayOfWeek.Saturday)
                {
                    Dt = Dt.AddDays(1);
                }
            }
            return Dt;
        }

        /// <summary>
        /// Formats a date as day, month name and year in French, or as "Month day, year" in
        /// English. Only the first letter of Language counts, case-insensitively: "f" selects
        /// French and any other letter selects English. Month names come from Globals.gFrench and
        /// Globals.gEnglish, indexed by month - 1.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FmtDate",
            Description = "Format a Date",
            HelpTopic = "https://docs.example/assets/help_on_functions/fmtdate.html",
            Category = "Actuarial - Date",
            Summary = "Returns a string of characters representing the «Date» either in French or English",
            Returns = "a string of characters representing the Date either in French or English",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static string FmtDate(
            [ExcelArgument(Name = "Date", Description = "Date")] System.DateTime D,
            [ExcelArgument(Name = "Language", Description= "Language.  Must be either «F» for French or «E» for English (default value is F)")] string L = "F"
        )
        {
            #region Initialization
            int mois = 0;
            int jour = 0;
            int annee = 0;
            // The empty-string guard is needed because Substring(0, 1) on "" would throw; an empty
            // argument therefore means French.
            L = L.Equals("") ? "f" : L;
            L = L.Substring(0, 1).ToLower();
            #endregion
            #region Decompose date
            annee = D.Year;
            mois = D.Month;
            jour = D.Day;
            #endregion
            #region Calculate string
            if (L == "f")
            {
                // The day is not zero-padded, so the 5th prints as "5 " followed by the month name
                // and the year.
                return jour + " " + Globals.gFrench[mois - 1] + " " + annee;
            }
            else
            {
                return Globals.gEnglish[mois - 1] + " " + jour + ", " + annee;
            }
            #endregion
        }

        /// <summary>
        /// Returns the month name of a date in French or English, choosing the language from the
        /// first letter of Language as FmtDate does.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FmtMonth",
            Description = "Format the Month of a Date",
            HelpTopic = "https://docs.example/assets/help_on_functions/fmtmonth.html",
            Category = "Actuarial - Date",
            Summary = "Returns a string of character representing the month of «Date» either in French or English",
            Returns = "a string of character representing the month of «Date» either in French or English",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static string FmtMonth(
            [ExcelArgument(Name = "Date", Description = "Date")] System.DateTime D,
            [ExcelArgument(Name = "Language", Description = "Language.  Must be either «F» for French or «E» for English (default value is F)")] string L = "F"
        )
        {
            #region Initialization
            int mois = 0;
            L = L.Equals("") ? "f" : L;
            L = L.Substring(0, 1).ToLower();
            #endregion
            #region Get the month
            mois = D.Month;
            #endregion
            #region Calculate string
            if (L == "f")
            {
                // Joins the first character of the stored French name to the rest of it, which
                // reproduces the stored name unchanged.
                return Globals.gFrench[mois - 1].Substring(0, 1) + Globals.gFrench[mois - 1].Substring(1, Globals.gFrench[mois - 1].Length - 1);
            }
            else
            {
                return Globals.gEnglish[mois - 1];
            }
            #endregion
        }

        /// <summary>
        /// Maps months 1–3, 4–6, 7–9 and 10–12 to quarter labels, in French when the first letter
        /// of Language is "f" and in English otherwise. DateTime.Month is always between 1 and 12,
        /// so one case always matches and the result is never null.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FmtQuarter",
            Description = "Format the Quarter of a Date",
            HelpTopic = "https://docs.example/assets/help_on_functions/fmtquarter.html",
            Category = "Actuarial - Date",
            Summary = "Retrieves the Quarter of «Date»",
            Returns = "the Quarter of «Date» as a string of characters",
            Remarks = "remarks on usage and / or possible errors"
         )]
        public static string FmtQuarter(
            [ExcelArgument(Name = "Date", Description = "Date")] System.DateTime D,
            [ExcelArgument(Name = "Language", Description = "Language.  Must be either «F» for French or «E» for English (default value is F)")] string L = "F"
        )
        {
            #region Initialization
            string Str = null;
            int mois = 0;
            L = L.Equals("") ? "f" : L;
            L = L.Substring(0, 1).ToLower();
            #endregion
            #region Get the quarter
            mois = D.Month;
            #endregion
            #region Calculate string
            if (L == "f")
            {
                switch (mois)
                {
                    case 1:
                    case 2:
                    case 3:
                        Str = "1er trimestre";
                        break;
                    case 4:
                    case 5:
                    case 6:
                        Str = "2e trimestre";
                        break;
                    case 7:
                    case 8:
                    case 9:
                        Str = "3e trimestre";
                        break;
                    case 10:
                    case 11:
                    case 12:
                        Str = "4e trimestre";
                        break;
                }
            }
            else
            {
                switch (mois)
                {
                    case 1:
                    case 2:
                    case 3:
                        Str = "1st Quarter";
                        break;
                    case 4:
                    case 5:
                    case 6:
                        Str = "2nd Quarter";
                        break;
                    case 7:
                    case 8:
                    case 9:
                        Str = "3rd Quarter";
                        break;
                    case 10:
                    case 11:
                    case 12:
                        Str = "4th Quarter";
                        break;
                }
            }
            #endregion
            return Str;
        }

        /// <summary>
        /// Gets the last day of Dt's month by moving to the 1st of the following month with
        /// FirstDayOfMonth and its default Next Month, then stepping back one day. With Working Day
        /// it keeps stepping back over Saturday and Sunday. For example, any day of February in a
        /// leap year gives the 29th, and a month ending on a Sunday gives the preceding Friday.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "LastDayOfMonth",
            Description = "Date function",
            HelpTopic = "https://docs.example/assets/help_on_functions/lastdayofmonth.html",
            Category = "Actuarial - Date",
            Summary = "Returns the date which corresponds to the last day of the month for a given « Date »",
            Returns = "The date which corresponds to the last day of the month for a given « Date »",
            Remarks = "remarks on usage and / or possible errors"
          )]
        public static System.DateTime LastDayOfMonth(
            [ExcelArgument(Name = "Date", Description = "A date")] System.DateTime Dt,
            [ExcelArgument(Name = "Working Day", Description = "Whether we want the last working day of the month (i.e. from Monday to Friday) or not (default is FALSE)")] bool Ouvrable = false
        )
        {
            #region Main calucation
            Dt = FirstDayOfMonth(Dt); // go to the first day of the month
            // Subtracting a whole day keeps the time of day that FirstDayOfMonth produced.
            Dt = Dt.Subtract(new System.TimeSpan(1, 0, 0, 0)); // go back 1 day
            if (Ouvrable)
            {
                while (Dt.DayOfWeek == DayOfWeek.Sunday || Dt.DayOfWeek == DayOfWeek.Saturday)
                {
                    Dt = Dt.Subtract(new System.TimeSpan(1, 0, 0, 0));
                }
            }
            #endregion
            return Dt;
        }

        /// <summary>
        /// Converts an English or French month name or abbreviation to 1–12 by comparing its
        /// lower-cased first three letters. The first four letters are also used for "juin" and
        /// "juil", because both start with "jui". For example, "Septembre" gives "sep" and 9, and
        /// "juillet" gives "juil" and 7. Text shorter than three characters or not recognised
        /// returns 1, the same as January.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "MonthNum",
            Description = "Conversion of a month from string to number",
            HelpTopic = "https://docs.example/assets/help_on_functions/monthnum.html",
            Category = "Actuarial - Date",
            Summary = "Returns 1 to 12 for the months of «Jan» to «Dec»",
            Returns = "Returns 1 to 12 for the months of «Jan» to «Dec»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static int MonthNum(
            [ExcelArgument(Name = "Month string", Description = "Value of assets at the beginning of the period")]  string S
        )
        {
            #region Local variable declaration
            // ToLower follows the current culture, so accented capitals such as those in French
            // abbreviations are lowered before comparison.
            string lst = S.ToLower();
            string smon = "";
            string smon2 = "";
            #endregion
            #region Check for month or short month string formats.  Longer strings with day are not permitted.
            // Strings shorter than 3 characters leave smon empty, which matches no month and ends
            // in the final else that returns 1.
            if (lst.Length >= 3) { smon = lst.Substring(0, 3); }
            if (lst.Length >= 4) { smon2 = lst.Substring(0, 4); }
            #endregion
            #region Convert the month to a number
            if (smon.Equals("jan"))
            {
                return 1;
            }
            else if (smon.Equals("feb") || smon.Equals("fev") || smon.Equals("fév"))
            {
                return 2;
            }
            else if (smon.Equals("mar"))
            {
                return 3;
            }
            else if (smon.Equals("apr") || smon.Equals("avr"))
            {
                return 4;
            }
            else if (smon.Equals("may") || smon.Equals("mai"))
            {
                return 5;
            }
            else if ((smon.Equals("jun")) || (smon2.Equals("juin")))
            {
                return 6;
            }
            else if ((smon.Equals("jul") || (smon2.Equals("juil"))))
            {
                return 7;
            }
            else if ((smon.Equals("aug")) || smon.Equals("aou") || smon.Equals("aoû"))
            {
                return 8;
            }
            else if (smon.Equals("sep"))
            {
                return 9;
            }
            else if (smon.Equals("oct"))
            {
                return 10;
            }
            else if (smon.Equals("nov"))
            {
                return 11;
            }
            else if ((smon.Equals("dec")) || smon.Equals("déc"))
            {
                return 12;
            }
            else
            {
                return 1;
            }
            #endregion
        }

        /// <summary>
        /// Takes an Excel serial number, converts it with DateTime.FromOADate and maps its month to
        /// quarter 1–4. The time fraction of the serial does not matter because only the month is
        /// read. A serial outside the range FromOADate accepts makes it throw, which shows as
        /// #VALUE!.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "Quarter",
            Description = "Date function",
            HelpTopic = "https://docs.example/assets/help_on_functions/quarter.html",
            Category = "Actuarial - Date",
            Summary = "Returns the quarter of a date (1, 2, 3 or 4)",
            Returns = "The quarter of a date (1, 2, 3 or 4)",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static int Quarter(
            [ExcelArgument(Name = "Date", Description = "Date for which we need the quarter")] double Dt
        )
        {
            #region Local variable declaration
            int trimestre = 0;
            #endregion

            #region Calculate the quarter of the date
            DateTime DateVar = DateTime.FromOADate(Dt);

            switch (DateVar.Month)
            {
                case 1:
                case 2:
                case 3:
                    trimestre = 1;
                    break;
                case 4:
                case 5:
                case 6:
                    trimestre = 2;
                    break;
                case 7:
                case 8:
                case 9:
                    trimestre = 3;
                    break;
                case 10:
                case 11:
                case 12:
                    trimestre = 4;
                    break;
            }
            #endregion
            return trimestre;
        }


        /// <summary>
        /// Years between two dates: whole years come from the last anniversary of Date1 on or
        /// before Date2, plus the remaining days divided by 365. For example, Mar 10 of year Y to
        /// Jan 5 of Y+3 gives 2 whole years from the anniversary Mar 10 of Y+2, plus 301 days / 365
        /// = 0.8247, so 2.8247. When Date2 precedes Date1 the raw result is negative, and it is
        /// returned only when Negative Allowed is TRUE, otherwise 0.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "zDur",
            Description = "Time elapsed between two dates",
            HelpTopic = "https://docs.example/assets/help_on_functions/zdur.html",
            Category = "Actuarial - Date",
            Summary = "Returns the time elapsed (in years) between Date 1 and Date 2",
            Returns = "the time elapsed (in years) between «Date 1» and «Date 2»",
            Remarks = "Will return 0 if «Date 2» is before «Date 1» and NegAllowed is FALSE"
        )]
        public static double zDur(
            [ExcelArgument(Name = "Date 1", Description = "Date")] System.DateTime Date1,
            [ExcelArgument(Name = "Date 2", Description = "Date")] System.DateTime Date2,
            [ExcelArgument(Name = "Negative Allowed", Description = "TRUE if we want to allow negative results.  FALSE otherwise. (default value is FALSE)")] bool AccepteNegatif = false
        )
        {
            double result;
            double dur;

            #region Calculate duration
            int an1 = Date1.Year;  //Year of 1st date
            int mois1 = Date1.Month; // Month for 1st date
            int jour1 = Date1.Day;   // Day for 1st date

            int an2 = Date2.Year; //  Year for 2nd date
            int mois2 = Date2.Month; //  Month for 2nd date
            int jour2 = Date2.Day; //  Day for 2nd date

            // Month and day are packed as 100 × month + day so one comparison orders them, for
            // example Mar 5 = 305 against Feb 28 = 228. If Date2's month-day comes earlier in the
            // year, the anniversary in Date2's year has not yet been reached.
            if (100 * mois2 + jour2 < 100 * mois1 + jour1) //  Alignment of Months and days
            {
                dur = an2 - 1 - an1;
                // Without the DaysInMonth clamp, a Feb 29 Date1 would make the DateTime
                // constructor throw in a non-leap target year.
                Date1 = new System.DateTime(an2 - 1, mois1, Math.Min(jour1, System.DateTime.DaysInMonth(an2 - 1, mois1))); // February 29 in a year of 365 days: the 28
            }
            else
            {
                dur = an2 - an1;
                Date1 = new System.DateTime(an2, mois1, Math.Min(jour1, System.DateTime.DaysInMonth(an2, mois1)));
            }

            // Date1 has been rebuilt at midnight, while Date2 keeps its time part, and
            // TimeSpan.Days counts only whole days, so a partial day is dropped.
            System.TimeSpan nbj = Date2.Subtract(Date1); // Calculate the number of days remaining after conversions years to decimals

            // The division uses float arithmetic (365f), so the fractional year carries only
            // single-precision accuracy before it is added to the double total.
            dur += nbj.Days / 365f; // Add years and remainaing days
            #endregion

            #region Check if nagative duration is allowed.  If not, returns 0.
            if (AccepteNegatif)
            {
                result = dur;
            }
            else
            {
                result = Math.Max(0, dur);
            }

            return result;
            #endregion
        }
        #endregion

        #region Actuarial:Canada functions

        #region AEA
        /// <summary>
        /// Returns the add-in's version as a fixed string.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "version_aea",
            Description = "Actuarial Excel Addin version (string function).  Takes mo parameter.",
            HelpTopic = "https://docs.example/assets/help_on_functions/versionaea.html",
            Category = "Actuarial - String",
            Summary = "Return the Actuarial Excel Addin version (string)",
            Returns = "the Actuarial Excel Addin version",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static String version_aea()
        {
            return "4.5.7";
        }
        #endregion
        #region Annuities

        /// <summary>
        /// Looks up dated assumptions in the ProxyStat range, keyed by the date packed as year ×
        /// 10000 + month × 100 + day; month 3, day 15 of year Y gives Y × 10000 + 315. The match is
        /// exact, so only dates listed in the table's first column return a value, and any other
        /// date makes the lookup fail. The column read is Code + 1. Codes 11 and 13 are read as
        /// text and code 12 as a boolean; every other code is read as a number.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "AnnProxy",
            Description = "CIA -  Pension Plan Financial Reporting - Guidance for Assumptions for Hypothetical Wind-Up and Solvency Valuations Update",
            HelpTopic = "https://docs.example/assets/help_on_functions/annproxy.html",
            Category = "Actuarial - Canada",
            Summary = "CIA Guidance for Assumptions for Hypothetical Wind-Up and Solvency Valuations Update",
            Returns = "the recommended assumptions at a given date",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static Object AnnProxy(
            [ExcelArgument(Name = "Dt", Description = "Date of the assumptions")] System.DateTime Dt,
            [ExcelArgument(Name = "Code", Description = "1: V39062 for Unindexed pensions, 2: Interest rate adjustment for unindexed pension SHORT duration, 3: Interest rate adjustment for unindexed pension MID duration, 4: Interest rate adjustment for unindexed pension LONG duration, 6: SHORT duration (years), 7: MID duration (years), 8: LONG duration (years), 9: V39057 for Fully indexed pensions, 10: Interest rate adjustment for fully indexed pension, 11: Mortality Table, 12: Projection (True/False), 13: Proj. scale, 14: Proj. base year, 15: Proj. valuation year, 16: 1 or 2 D projection, 17: CIA document #, 18: CIA document date")] int Code_Opt = 1
        )
        {
            #region Parameter verification and initialization
            // A code of 0 falls back to code 1.
            int Code = Code_Opt == 0 ? 1 : Code_Opt;
            Object valeur0 = 0;
            double key = Dt.Year * 10000 + Dt.Month * 100 + Dt.Day;
            // The literal begins with a closing quote, so the prefix in Globals.CstStatWS has to
            // supply the opening part of the quoted workbook and sheet reference.
            string range = Globals.CstStatWS + "ProxyStat'!ProxyStat";
            #endregion

            #region Main calculation
            switch (Code)
            {
                case 11: // Mortality table
                    valeur0 = lookupAsString(key, range, Code + 1, false);
                    break;
                case 12: // Projection TRUE / FALSE
                    valeur0 = lookupAsBool(key, range, Code + 1, false);
                    break;
                case 13: // Projection scale
                    valeur0 = lookupAsString(key, range, Code + 1, false);
                    break;
                default:
                    valeur0 = lookup(key, range, Code + 1, false);
                    break;
            }
            #endregion
            return valeur0;
        }

        /// <summary>
        /// Value of an annuity certain: payment indices i run from the first to the last payment,
        /// and each payment at time i / Freq is discounted with VT, multiplied by the indexation
        /// factor and by a survival weight. The total is divided by Freq so each payment is worth 1
        /// / Freq. For example, with Freq 12, no deferral, Duration 1 and Due, i runs 0…11 for
        /// payments at 0, 1/12, …, 11/12; payments in arrears run 1…12 instead. With
        /// CertainReduced, each payment is weighted by tPx + tQx × Reversion, so the full amount is
        /// paid while the annuitant lives and the Reversion share after death.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "CERTAIN",
            Description = "Annuity Certain calculation",
            HelpTopic = "https://docs.example/assets/help_on_functions/certain.html",
            Category = "Actuarial",
            Summary = "Calculates the value at time = 0 of an annuity certain paying $1 per year during «Dur» year(s)",
            Returns = "the value at time = 0 of an annuity certain paying $1 per year during «Dur» year(s)",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double CERTAIN(
            [ExcelArgument(Name = "Interest", Description = "Interest rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] double[] Interet,
            [ExcelArgument(Name = "Duration", Description = "Duration of payment of the pension expressed in year(s)")] double zDur,
            [ExcelArgument(Name = "Deferred", Description = "Deferment period, expressed in years, for the first instalment payment")] Object Differe_Opt = null,
            [ExcelArgument(Name = "Freq", Description = "Number of instalment(s) in a year (default value is 12)")] Object Freq_Opt = null,
            [ExcelArgument(Name = "Due", Description = "TRUE when first instalment made at « Deferred ».  FALSE when first instalment is made at « Deferred » + 1 / « Freq »")] Object Due_Opt = null,
            [ExcelArgument(Name="Indexation", Description="Rate of indexation of the pension (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] Object[] Indexation_Opt = null,
            [ExcelArgument(Name="FirstDurIndex", Description="Period after which indexation starts (default value is 1 year).  Afterward, the annuity is indexed yearly")] Object FirstDurIndex_Opt = null,
            [ExcelArgument(Name="CertainReduced", Description="Indicates if the annuity is reduced after the death of the annuitant. FALSE, if the annuity is not reduced and TRUE otherwise, in which case, it is reduced according to « Reversion ».")] Object CertainReduced_Opt = null,
            [ExcelArgument(Name="Age", Description="Age of the annuitant at time 0. Relevant only when the variable « CertainReduced » is TRUE.")] Object Age_Opt = null,
            [ExcelArgument(Name="Reversion", Description="Reduced annuity after the death of annuitant, e.g. 0,6 or 60% if continuation of 60% of the annuity. Relevant only when the variable « CertainReduced » is TRUE")] Object Reversion_Opt = null,
            [ExcelArgument(Name="Lx", Description="Vector of Lx associated to the annuitant and calculated with the function Lx.  Relevant only when the variable « CertainReduced » is TRUE.")] Object[] Lx_Opt = null
        )
        {
            #region Initialization
            bool Due = Optional.Check(Due_Opt, true);
            double Differe = Optional.Check(Differe_Opt, 0D);
            double Freq = Optional.Check(Freq_Opt, Globals.CstFreq);
            double[] Indexation = new double[1];
            Indexation[0] = 0;
            // Only a non-empty Indexation argument replaces the default single-element vector {0}.
            if (!(Indexation_Opt[0] is ExcelEmpty))
            {
                Indexation = Optional.Check<double>(Indexation_Opt);
            }
            double FirstDurIndex = Optional.Check(FirstDurIndex_Opt, 0D);
            bool CertainReduced = Optional.Check(CertainReduced_Opt, false); // Annuity certain reduced
            double Age = Optional.Check(Age_Opt, 0D);
            double Reversion = Optional.Check(Reversion_Opt, 0D);
            double[] Lx = Optional.Check<double>(Lx_Opt);
            double result = 0;
            double tPx = 0;
            double indexationvalue = 0;
            double first_date_index = 0;
            bool is_indexation_a_vector = false;
            double valeur0 = 0;
            double end_date_index = 0;
            #endregion

            #region Check variables
            // Annuity-due payments start at the deferral point and stop one period before the end
            // of the term, while payments in arrears are both shifted one period later. The
            // indices are doubles, so a deferral that is not a whole number of periods gives
            // fractional payment times stepping by 1 / Freq.
            if (Due)
            {
                first_date_index = Differe * Freq;
                end_date_index = (Differe + zDur) * Freq - 1;
            }
            else
            {
                first_date_index = 1 + Differe * Freq;
                end_date_index = (Differe + zDur) * Freq;
            }
            #endregion
            #region Main calculation
            indexationvalue = 1;
            // When Utility.IsIndexed reports false, indexationvalue stays 1 for every payment and
            // the indexation argument has no effect.
            is_indexation_a_vector = Utility.IsIndexed(Indexation);
            for (double i = first_date_index; i <= end_date_index; i++)
            {
                if (is_indexation_a_vector)
                {
                    // The factor depends on the payment time in years and on FirstDurIndex,
                    // through Utility.FindIndex.
                    indexationvalue = Utility.FindIndex(FirstDurIndex, i / Freq, Indexation);
                }
                if (!CertainReduced)
                {
                    tPx = 1;
                }
                else
                {
                    // tPx + tQx × Reversion blends full payment while alive with the reversion
                    // share after death; both probabilities are read from the Lx vector at Age for
                    // the payment's time.
                    tPx = TPX(Age, Lx, i / Freq) +  TQX(Age, Lx, i / Freq) * Reversion;
                }
                // VT accepts a schedule of rates, so the discount can change over the term.
                result += tPx * VT(Interet, i / Freq) * indexationvalue;
            }
            #endregion
            // Each period's payment is 1 / Freq of the annual amount, hence the final division.
            valeur0 = result / Freq;

            return valeur0;
        }
        #endregion
        #region Actuarial Assumptions

        /// <summary>
        /// Returns commuted-value assumptions from the CIAStat range, keyed by year × 100 + month,
        /// so the day is ignored; month 7 of year Y gives Y × 100 + 7. Years before 1988 give -99.
        /// Codes 20 and up, 11–12 and 13–17 read fixed column offsets, while codes 1–10 depend on
        /// the standard year, which is given or taken from Utility.CIAStandard. At the end, the
        /// numeric sentinel -99 becomes an empty string, except for the text codes 13 and 15.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "CIA",
            Description = "CIA - Standards of Practice - Pension Commuted Values (Section 3500)",
            HelpTopic = "https://docs.example/assets/help_on_functions/cia.html",
            Category = "Actuarial - Canada",
            Summary = "Returns the interest and mortality assumptions prescribed by the Canadian Institute of Actuaries (CIA) for the calculation of commuted value of pension",
            Returns = "the interest and mortality assumptions prescribed by the Canadian Institute of Actuaries (CIA) for the calculation of commuted value of pension",
            Remarks = "Only year and month are relevant.  The day of the month does not influence the result."
        )]
        public static Object CIA(
            [ExcelArgument(Name = "Date", Description = "Date for which we look for the information (from January 1, 1988).")] System.DateTime Date0,
            [ExcelArgument(Name="Code", Description="1: Select interest rate (rounded), unindexed pension\n2: Ultimate interest rate (rounded), unindexed pension\n3: Select interest rate (rounded), indexed pension\n4: Ultimate interest rate (rounded), indexed pension\n5: Select period (i.e. 15 or 10 years)\n6: Mortality table (i.e. GAM83, UP94ICA, UP94G, CPM2014G, ...)\n7: Select interest rate (not rounded), unindexed pension\n8: Ultimate interest rate (not rounded), unindexed pension, 9: Select interest rate (not rounded), indexed pension\n10: Ultimate interest rate (not rounded), indexed pension\n11: Select indexation rate for the additional pension benefit (QC SPPA, 60.1)\n12: Ultimate indexation rate for the additional pension benefit (QC SPPA, 60.1)")] int Code_Opt = 1,
            [ExcelArgument(Name="Standard", Description="Year of coming into force of the standards which we want to use (e.g. 1988, 1993 or 2005) independently of «Date».  If the parameter «Standard» is not used, the function chooses the standards effective at the given «Date».")] int Standard = 0
        )
        {
            #region Initialization
            // -99 is the sentinel for "no value"; the final check turns it into "" before it
            // reaches the sheet.
            Object valeur = -99;
            int Code = Code_Opt == 0 ? 1 : Code_Opt;
            double Key = 0;
            double dt = 0;
            string rangetab = Globals.CstStatWS + "CIAStat'!CIAStat";
            dt = Date0.Year;
            Key = dt * 100 + Date0.Month;
            #endregion

            #region Main calculation
            if (dt < 1988)
            { // Pas de valeur retournée avant le 1er janvier 1988. Pas de règle établie avant cette date.
                valeur = -99;
            }
            else if (Code >= 20)
            {
                // Code 20 reads column 44; each higher code shifts one column to the right.
                valeur = lookup(Key, rangetab, Code + 24, false);
            }
            else if (Code == 11 || Code == 12) // Benefit indexation in Quebec SPPA, C.67, s.60.1
            {
                // Codes 11 and 12 read columns 31 and 32, and a -99 stored in the table becomes an
                // empty string.
                valeur = lookup(Key, rangetab, Code + 20, false);
                if (Convert.ToInt32(valeur) == -99)
                {
                    valeur = "";
                }
            }
            else if (Code >= 13 && Code <= 17)
            {
                // Codes 13–17 read columns 38–42; 13 and 15 are text, 14 is a boolean, and 16 and
                // 17 are numbers.
                if (Code == 13)
                {
                    valeur = lookupAsString(Key, rangetab, Code + 25, false);
                }
                else if (Code == 14)
                {
                    valeur = lookupAsBool(Key, rangetab, Code + 25, false);
                }
                else if (Code == 15)
                {
                    valeur = lookupAsString(Key, rangetab, Code + 25, false);
                }
                else
                {
                    valeur = lookup(Key, rangetab, Code + 25, false);
                }
            }
            else
            {
                // With no Standard given, the standard in force at Date0 is chosen by
                // Utility.CIAStandard. A Standard that matches none of the four cases leaves
                // valeur at -99, which ends up as "".
                if (Standard == 0)
                {
                    Standard = Utility.CIAStandard(Date0);
                }

                switch (Standard)
                {
                    case 1988:

                        // Under the 1988 standard, codes 1 and 3 come from columns 10 and 11,
                        // codes 2 and 4 are fixed rates, code 5 is 15 years and code 6 is a fixed
                        // table name. Codes 7–10 keep -99 and return "".
                        switch (Code)
                        {
                            case 1:
                                valeur = lookup(Key, rangetab, 10, false);
                                break;
                            case 2:
                                valeur = 0.06;
                                break;
                            case 3:
                                valeur = lookup(Key, rangetab, 11, false);
                                break;
                            case 4:
                                valeur = 0.03;
                                break;
                            case 5:
                                valeur = 15;
                                break;
                            case 6:
                                valeur = "GAM83";
                                break;
                        }
                        break;

                    case 1993:
                        // Asking for the 1993 standard with a year before 1992 yields the sentinel
                        // and therefore an empty result.
                        if (dt < 1992)
                        {
                            { // No value returned prior to January 1, 1992.  No rule established before this date.
                                valeur = -99;
                            }
                        }
                        else
                        {
                            // Same layout as 1988 with columns 13 and 14 and a different fixed
                            // ultimate rate for code 4.
                            switch (Code)
                            {
                                case 1:
                                    valeur = lookup(Key, rangetab, 13, false);
                                    break;
                                case 2:
                                    valeur = 0.06;
                                    break;
                                case 3:
                                    valeur = lookup(Key, rangetab, 14, false);
                                    break;
                                case 4:
                                    valeur = 0.0325;
                                    break;
                                case 5:
                                    valeur = 15;
                                    break;
                                case 6:
                                    valeur = "GAM83";
                                    break;
                            }
                        }
                        break;

                    case 2005:
                        if (dt < 1992)
                        {
                            { // No value returned before January 1, 1992.  No rule established prior to this date.
                                valeur = -99;
                            }
                        }
                        else
                        {
                            // Under the 2005 standard, codes 1–4 read columns 16–19, the select
                            // period is 10 years and code 6 is a fixed table name.
                            switch (Code)
                            {
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                    valeur = lookup(Key, rangetab, Code + 15, false);
                                    break;
                                case 5:
                                    valeur = 10;
                                    break;
                                case 6:
                                    valeur = "UP94CIA";
                                    break;
                            }
                        }
                        break;

                    case 2009:  // SPPA-C.146 2(3) amendment
                        if (dt < 1992)
                        {
                            { // No value returned prior to January 1, 1992.  No rule established before this date.
                                valeur = -99;
                            }
                        }
                        else if (Code >= 20)
                        {
                            valeur = lookup(Key, rangetab, Code + 24, false);
                        }
                        else
                        {
                            // Under the 2009 standard, codes 1–4 read columns 21–24 and codes 7–10
                            // read columns 26–29, while code 6 gives the sentinel and so an empty
                            // result.
                            switch (Code)
                            {
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                    valeur = lookup(Key, rangetab, Code + 20, false);
                                    break;
                                case 5:
                                    valeur = 10;
                                    break;
                                case 6:
                                    valeur = -99;
                                    break;
                                case 7:
                                case 8:
                                case 9:
                                case 10:
                                    valeur = lookup(Key, rangetab, Code + 19, false);
                                    break;
                                case 11:
                                case 12:
                                    valeur = lookup(Key, rangetab, Code + 20, false);
                                    break;
                                case 13:
                                    valeur = lookupAsString(Key, rangetab, Code + 25, false);
                                    break;
                                case 14:
                                    valeur = lookupAsBool(Key, rangetab, Code + 25, false);
                                    break;
                                case 15:
                                    valeur = lookupAsString(Key, rangetab, Code + 25, false);
                                    break;
                                case 16:
                                    valeur = lookup(Key, rangetab, Code + 25, false);
                                    break;
                                case 17:
                                    valeur = lookup(Key, rangetab, Code + 25, false);
                                    break;
                            }
                        }
                        break;
                }
            }

            // Strings are tested before Convert.ToInt32 so text results such as a table name never
            // reach the conversion. A rate like 0.06 converts to 0, not -99, and is kept. Codes 13
            // and 15 keep a -99 as is, except before 1988 where it is blanked.
            if (((Code != 13 && Code != 15) || dt < 1988) && !(valeur is string) && Convert.ToInt32(valeur) == -99)
            {
                valeur = "";
            }
            #endregion
            return valeur;
        }

        /// <summary>
        /// Second worksheet name for CIA; all arguments are forwarded unchanged.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "ICA",
            Description = "ICA - Standards of Practice - Pension Commuted Values (Section 3500)",
            HelpTopic = "https://docs.example/assets/help_on_functions/cia.html",
            Category = "Actuarial - Canada",
            Summary = "Returns the interest rates and other parameters prescribed by the Canadian Institute of Actuaries (CIA) for the calculation of commuted value of pension",
            Returns = "the interest rates and other parameters prescribed by the Canadian Institute of Actuaries (CIA) for the calculation of commuted value of pension",
            Remarks = "Only year and month are relevant.  The day of the month does not influence the result."
        )]
        public static Object ICA(
            [ExcelArgument(Name = "Date", Description = "Date for which we look for the information (from January 1, 1988).")] System.DateTime Date0,
            [ExcelArgument(Name = "Code", Description = "1: Select interest rate (rounded), unindexed pension\n2: Ultimate interest rate (rounded), unindexed pension\n3: Select interest rate (rounded), indexed pension\n4: Ultimate interest rate (rounded), indexed pension\n5: Select period (i.e. 15 or 10 years)\n6: Mortality table (i.e. GAM83, UP94ICA, UP94G, CPM2014G, ...)\n7: Select interest rate (not rounded), unindexed pension\n8: Ultimate interest rate (not rounded), unindexed pension, 9: Select interest rate (not rounded), indexed pension\n10: Ultimate interest rate (not rounded), indexed pension\n11: Select indexation rate for the additional pension benefit (QC SPPA, 60.1)\n12: Ultimate indexation rate for the additional pension benefit (QC SPPA, 60.1)")] int Code_Opt = 1,
            [ExcelArgument(Name = "Standard", Description= "Year of coming into force of the standards which we want to use (e.g. 1988, 1993 or 2005) independently of «Date».  If the parameter «Standard» is not used, the function chooses the standards effective at the given «Date».")] int Standard = 0
        )
        {
            return CIA(Date0, Code_Opt, Standard);
        }
        #endregion
        #region Canada Pension Plan
        /// <summary>
        /// Returns a CPP statistic by exact-match lookup of the year in the CPPStat range, reading
        /// column Code + 1, so code 1 reads column 2. Years before 1966 return 0 without touching
        /// the sheet. Code arrives as an object so an omitted argument becomes 1, and a fractional
        /// code is rounded by Convert.ToInt32.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "CPP",
            Description = "Canada Pension Plan statistics»",
            HelpTopic = "https://docs.example/assets/help_on_functions/cpp.html",
            Category = "Actuarial - Canada",
            Summary = "Returns the statistics for Canada Pension Plan for «Year»",
            Returns = "Code = 1: YMPE; 2: Maximum retirement pension at age 65; 3: Basic exemption for the purposes of calculating the contribution; 4: Contribution rate for employee; 5: Maximum contribution; 6: Enhanced YMPE (2024+); 7: Additional contr. rate for employee (2019+); 8: Additional contr. rate for employee (2024+); 9: Indexation Rate on Jan.1st",
            Remarks = "Default value of Code is 1: YMPE"
        )]
        public static double CPP(
            [ExcelArgument(Name = "Year", Description = "Year for which we need a statistics (from 1966)")] int An,
            [ExcelArgument(Name = "Code", Description = "1: YMPE; 2: Maximum retirement pension at age 65; 3: Basic exemption for the purposes of calculating the contribution; 4: Contribution rate for employee; 5: Maximum contribution; 6: Enhanced YMPE (2024+); 7: Additional contr. rate for employee (2019+); 8: Additional contr. rate for employee (2024+); 9: Indexation Rate on Jan.1st")] Object Code_Opt
        )
        {
            #region Initialization
            double valeur0 = 0;
            string rangetab = Globals.CstStatWS + "CPPStat'!CPPStat";
            int code = Convert.ToInt32(Optional.Check(Code_Opt, 1D));
            #endregion
            #region Main calculation
            if (An < 1966)
            {
                valeur0 = 0;
            }
            else
            {
                valeur0 = lookup(An, rangetab, code + 1, false);
            }
            #endregion
            return valeur0;
        }
        #endregion
        #region Quebec Pension Plan
        /// <summary>
        /// Same year-and-code lookup as CPP, against the QPPStat range, with the same 1966 floor.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "QPP",
            Description = "Quebec Pension Plan statistics»",
            HelpTopic = "https://docs.example/assets/help_on_functions/qpp.html",
            Category = "Actuarial - Canada",
            Summary = "Returns the statistics for Quebec Pension Plan for «Year»",
            Returns = "Code = 1: YMPE; 2: Maximum retirement pension at age 65; 3: Basic exemption for the purposes of calculating the contribution; 4: Contribution rate for employee; 5: Maximum contribution; 6: Enhanced YMPE (2024+); 7: Additional contr. rate for employee (2019+); 8: Additional contr. rate for employee (2024+); 9: Indexation Rate on Jan.1st",
            Remarks = "Default value of Code is 1: YMPE"
        )]
        public static double QPP(
            [ExcelArgument(Name = "Year", Description = "Year for which we need a statistics (from 1966)")] int An,
            [ExcelArgument(Name = "Code", Description = "1: YMPE; 2: Maximum retirement pension at age 65; 3: Basic exemption for the purposes of calculating the contribution; 4: Contribution rate for employee; 5: Maximum contribution; 6: Enhanced YMPE (2024+); 7: Additional contr. rate for employee (2019+); 8: Additional contr. rate for employee (2024+); 9: Indexation Rate on Jan.1st")] Object Code_Opt
        )
        {
            #region Initialization
            string rangetab = Globals.CstStatWS + "QPPStat'!QPPStat";
            int code = Convert.ToInt32(Optional.Check(Code_Opt, 1D));
            #endregion

            #region Main calculation
            if (An < 1966)
            {
                return 0;
            }
            else
            {
                return lookup(An, rangetab, code + 1, false);
            }
            #endregion
        }

        /// <summary>
        /// Second worksheet name for QPP. The conditional mixes 1D with an int, so its type is
        /// double and QPP always receives a boxed double code; 0 is mapped to 1.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "RRQ",
            Description = "Quebec Pension Plan statistics»",
            HelpTopic = "https://docs.example/assets/help_on_functions/qpp.html",
            Category = "Actuarial - Canada",
            Summary = "Returns the statistics for Quebec Pension Plan for «Year»",
            Returns = "Code = 1: YMPE; 2: Maximum retirement pension at age 65; 3: Basic exemption for the purposes of calculating the contribution; 4: Contribution rate for employee; 5: Maximum contribution; 6: Enhanced YMPE (2024+); 7: Additional contr. rate for employee (2019+); 8: Additional contr. rate for employee (2024+); 9: Indexation Rate on Jan.1st",
            Remarks = "Default value of Code is 1: YMPE"
        )]
        public static double RRQ(
            [ExcelArgument(Name = "Year", Description = "Year for which we need a statistics (from 1966)")] int An,
            [ExcelArgument(Name = "Code", Description = "1: YMPE; 2: Maximum retirement pension at age 65; 3: Basic exemption for the purposes of calculating the contribution; 4: Contribution rate for employee / employer; 5: Maximum contribution")] int Code_Opt = 1
        )
        {
            return QPP(An, Code_Opt == 0 ? 1D : Code_Opt);
        }
        #endregion
        #region Old Age Security
        /// <summary>
        /// Returns an OAS statistic by exact-match lookup of the year in the OASStat range, column
        /// Code + 1; years before 1952 give 0 and code 0 falls back to 1.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "OAS",
            Description = "Canadian Old Age Security statistics",
            HelpTopic = "https://docs.example/assets/help_on_functions/oas.html",
            Category = "Actuarial - Canada",
            Summary = "Returns statistics on the OAS pension during the «Year»",
            Returns = "Code = 1: Max. pension 1st Quarter, 2: Max. pension 2nd Quarter, 3: Max. pension 3rd Quarter, 4: Max. pension 4th Quarter, 5: Minimum annual income recovery threshold",
            Remarks = "Default value of Code is 1: Max. pension 1st Quarter"
        )]
        public static double OAS(
            [ExcelArgument(Name = "Year", Description = "Year for which we need a statistics (from 1952)")] int Year0,
            [ExcelArgument(Name="Code", Description="Code 1: Max. pension 1st Quarter, 2: Max. pension 2nd Quarter, 3: Max. pension 3rd Quarter, 4: Max. pension 4th Quarter, 5:  Minimum annual income recovery threshold")] int Code_Opt = 1
        )
        {
            #region Initialization
            string rangetab = Globals.CstStatWS + "OASStat'!OASStat";
            int CODETABLE = Code_Opt == 0 ? 1 : Code_Opt;
            #endregion
            #region Main calculation
            if (Year0 < 1952)
            {
                return 0;
            }
            else
            {
                return lookup(Year0, rangetab, CODETABLE + 1, false);
            }
            #endregion
        }

        /// <summary>
        /// Second worksheet name for OAS; arguments are forwarded unchanged.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "PSV",
            Description = "Canadian Old Age Security statistics",
            HelpTopic = "https://docs.example/assets/help_on_functions/oas.html",
            Category = "Actuarial - Canada",
            Summary = "Returns statistics on the OAS pension during the «Year»",
            Returns = "Code = 1: Max. pension 1st Quarter, 2: Max. pension 2nd Quarter, 3: Max. pension 3rd Quarter, 4: Max. pension 4th Quarter, 5: Minimum annual income recovery threshold",
            Remarks = "Default value of Code is 1: Max. pension 1st Quarter"
        )]
        public static double PSV(
            [ExcelArgument(Name = "Year", Description = "Year for which we need a statistics (from 1952)")] int Year0,
            [ExcelArgument(Name = "Code", Description = "Code 1: Max. pension 1st Quarter, 2: Max. pension 2nd Quarter, 3: Max. pension 3rd Quarter, 4: Max. pension 4th Quarter, 5:  Minimum annual income recovery threshold")] int Code_Opt = 1
        )
        {
            return OAS(Year0, Code_Opt);
        }

        /// <summary>
        /// Reads AWE index figures for Canada or a region from a range whose name is built from the
        /// region code. Code 1 is the month's index (month 13 reads the annual column) and code 2
        /// its ratio to the same column a year earlier. Code 3 is the average over the 12 months
        /// ending at Month, code 4 that 12-month total against the window a year earlier, and code
        /// 5 reads column 15 directly. Augmentation turns the ratios of codes 2 and 4 into
        /// increases by subtracting 1. Any other code throws, which shows as #VALUE!.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "AWE",
            Description = "Average Weekly Earnings (Statistics Canada)",
            HelpTopic = "https://docs.example/assets/help_on_functions/awe.html",
            Category = "Actuarial - Canada",
            Summary = "Returns of the index of the Average Weekly Earnings in Canada",
            Returns = "Code = 1: Index of the month; 2: Ratio of the month index over prior year index; 3: Average of the 12-month indices; 4:Ratio of the 12-month average indices over prior year 12-month ...",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double AWE(
            [ExcelArgument(Name = "Year", Description = "Year of the index (starting in 1983 for Canada and 1991 for provinces)")] int An,
            [ExcelArgument(Name="Month", Description="month of the index (1 to 12, or 13 if average of the year needed)")] int Mois = 13,
            [ExcelArgument(Name="code", Description="Code = 1: Index of the month; 2: Ratio of the month index over prior year index; 3: Average of the 12-month indices; 4:Ratio of the 12-month average indices over prior year 12-month ...")] int Code_Opt = 1,
            [ExcelArgument(Name="increase", Description="true = increase of year/year-1, false = ratio of year/year-1.  relevant with code 2 and 4.")] bool Augmentation = false,
            [ExcelArgument(Name="province", Description="CA, AL, BC, MA, NB, NF, NS, ON, PEI, QC, SA (default value is CA - Canada)")] string Region = ""
        )
        {
            #region Initialization
            int CODETABLE = Code_Opt == 0 ? 1 : Code_Opt;
            Mois = Mois == 0 ? 13 : Mois; // Default value of month is 13 : average of the year
            Double valeur0 = 0;
            int compteur = 0;
            double sommeindices = 0;
            double indice_an_1 = 0;
            string tableindice = null;
            string nomProvince = null;
            #endregion
            #region Return 0 until 1983.  No standard set up prior to that date. For provinces, 1991
            // Any non-empty Region, including "CA", is subject to the 1991 floor; only an empty
            // Region gets the 1983 one. The non-short-circuit | evaluates both sides, which has no
            // side effect here.
            if (An < 1983 | (An < 1991 && !string.IsNullOrEmpty(Region)))
            {
                valeur0 = 0;
            }
            else
            {
                #region Get range name according to the region selected
                Region = Region.ToUpper();
                nomProvince = Region;

                // "CA" and "CAN" map to the national range with no suffix, and four codes are
                // renamed to the suffixes used by the range names. Every other code is used as
                // typed after upper-casing, so "qc" reads AWEQCStat.
                switch (Region)
                {
                    case "CAN":
                        nomProvince = "";
                        break;
                    case "CA":
                        nomProvince = "";
                        break;
                    case "BC":
                        nomProvince = "CB";
                        break;
                    case "NS":
                        nomProvince = "NE";
                        break;
                    case "PEI":
                        nomProvince = "IPE";
                        break;
                    case "NF":
                        nomProvince = "TN";
                        break;
                }
                tableindice = Globals.CstStatWS + "AWE" + nomProvince + "Stat'!AWE" + nomProvince + "Stat";
                #endregion
                #region Calculation
                switch (CODETABLE)
                {
                    case 1:
                        // The year sits in the range's first column and month m in column m + 1,
                        // so month 13 reads column 14.
                        valeur0 = lookup(An, tableindice, Mois + 1, false);
                        break;
                    case 2:
                        // Both years are read from the same column, so with month 13 this is the
                        // ratio of the annual figures.
                        sommeindices = lookup(An, tableindice, Mois + 1, false) / lookup(An - 1, tableindice, Mois + 1, false);
                        if (Augmentation)
                        {
                            valeur0 = sommeindices - 1;
                        }
                        else
                        {
                            valeur0 = sommeindices;
                        }
                        break;
                    case 5:
                        valeur0 = lookup(An, tableindice, 15, false);
                        break;
                    case 3:
                        Mois = Math.Min(Mois, 12); // Month 13: the year's 12 months, without their average
                        // Walks back from Month to January of the year, counting the months taken;
                        // for Month 4 that gives April down to January, 4 values.
                        while (Mois > 0)
                        {
                            sommeindices += lookup(An, tableindice, Mois + 1, false);
                            Mois = Mois - 1;
                            compteur = compteur + 1;
                        }
                        An = An - 1; // Go back one year
                        Mois = 12; //  Start with the last month
                        // The rest of the 12-month window comes from the previous year, counting
                        // down from December; for Month 4 that is December down to May, 8 more
                        // values. When Month was 12 or 13, the first loop already collected 12
                        // values and this one does nothing.
                        while (compteur < 12)
                        {
                            sommeindices += lookup(An, tableindice, Mois + 1, false);
                            Mois = Mois - 1;
                            compteur = compteur + 1;
                        }
                        valeur0 = sommeindices / 12;
                        break;
                    case 4:
                        Mois = Math.Min(Mois, 12); // Month 13: the year's 12 months, without their average
                        while (Mois > 0)
                        {
                            sommeindices += lookup(An, tableindice, Mois + 1, false);
                            indice_an_1 += lookup(An - 1, tableindice, Mois + 1, false);
                            Mois = Mois - 1;
                            compteur = compteur + 1;
                        }
                        // After this decrement, An - 1 in the loop below refers to two years
                        // before the requested year, which is where the earlier window's remaining
                        // months lie.
                        An = An - 1; // Go back one year
                        Mois = 12; //  Start with the last month
                        while (compteur < 12)
                        {
                            sommeindices += lookup(An, tableindice, Mois + 1, false);
                            indice_an_1 += lookup(An - 1, tableindice, Mois + 1, false);
                            Mois = Mois - 1;
                            compteur = compteur + 1;
                        }
                        if (Augmentation)
                        {
                            // Ratio of the two 12-month totals, which equals the ratio of their
                            // averages.
                            valeur0 = sommeindices / indice_an_1 - 1;
                        }
                        else
                        {
                            valeur0 = sommeindices / indice_an_1;
                        }
                        break;
                    default:
                        throw new Exception();
                }
                #endregion
            }
            #endregion

            return valeur0;
        }

        /// <summary>
        /// Second worksheet name for AWE; arguments are forwarded unchanged.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "SIM",
            Description = "Average Weekly Earnings (Statistics Canada)",
            HelpTopic = "https://docs.example/assets/help_on_functions/awe.html",
            Category = "Actuarial - Canada",
            Summary = "Returns of the index of the Average Weekly Earnings in Canada",
            Returns = "Code = 1: Index of the month; 2: Ratio of the month index over prior year index; 3: Average of the 12-month indices; 4:Ratio of the 12-month average indices over prior year 12-month ...",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double SIM(
            [ExcelArgument(Name = "Year", Description = "Year of the index (starting in 1983 for Canada and 1991 for provinces)")] int An,
            [ExcelArgument(Name = "Month", Description = "month of the index (1 to 12, or 13 if average of the year needed)")] int Mois = 13,
            [ExcelArgument(Name = "code", Description = "Code = 1: Index of the month; 2: Ratio of the month index over prior year index; 3: Average of the 12-month indices; 4:Ratio of the 12-month average indices over prior year 12-month ...")] int Code_opt = 1,
            [ExcelArgument(Name = "increase", Description = "true = increase of year/year-1, false = ratio of year/year-1.  relevant with code 2 and 4.")] bool Augmentation = false,
            [ExcelArgument(Name = "province", Description = "CA, AL, BC, MA, NB, NF, NS, ON, PEI, QC, SA (default value is CA - Canada)")] string Region = ""
        )
        {
            return AWE(An, Mois, Code_opt, Augmentation, Region);
        }
        #endregion
        #region Consumer Price Index

        /// <summary>
        /// Reads CPI figures for Canada or a region, with the same region-to-range mapping and the
        /// same codes 1–4 as AWE, but without code 5. Years before 1914, or before 1979 when a
        /// Region is given, return 0. For years before 1961 only the annual column is read,
        /// whatever Month is.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "CPI",
            Description = "Canadian Consumer Price Index",
            HelpTopic = "https://docs.example/assets/help_on_functions/cpi.html",
            Category = "Actuarial - Canada",
            Summary = "Returns statistics on the CPI for the «Year & Month» in Canada or Province",
            Returns = "Code = 1: Month index; 2: Ratio of month index year/year-1; 3: Average 12-month index; 4: Ratio of 12-month average index year/year-1 (default value is 1)",
            Remarks = "When Month = 13, returns average 12-month index for the year"
        )]
        public static double CPI(
            [ExcelArgument(Name = "Year", Description = "Year")] int An,
            [ExcelArgument(Name = "Month", Description = "Month")] int Mois_Opt = 13,
            [ExcelArgument(Name = "Code", Description = "1: Month index; 2: Ratio of month index year/year-1; 3: Average 12-month index; 4: Ratio of 12-month average index year/year-1 (default value is 1)")] int Code_Opt = 1,
            [ExcelArgument(Name = "Increase", Description = "True or False")] bool Augmentation = false,
            [ExcelArgument(Name="Province", Description="CA, AL, BC, MA, NB, NF, NS, ON, PEI, QC, SA (default value is CA - Canada)")] string Region = ""
            )
        {
            #region Initialization
            double valeur0 = 0;
            int i = Code_Opt == 0 ? 1 : Code_Opt; // Default value of code is 1 : month index
            int mois = Mois_Opt == 0 ? 13 : Mois_Opt; // Default value of code is 13 : average 12-month index);
            int compteur = 0;
            double somme_indices = 0;
            double somme_indices_an_1 = 0;
            string table_indices = null;
            string nomProvince = null;
            #endregion

            #region Return 0 until 1914.  No standard set up prior to that date.  For provinces, 1979.  For index of the month, 1961.
            if (An < 1914 | (An < 1979 && !string.IsNullOrEmpty(Region)))
            {
                valeur0 = 0;
            }
            else
            {
                if (An < 1961)
                {
                    // Forcing month 13 makes code 1 read the annual column and makes codes 3 and 4
                    // collect the whole year in their first loop.
                    mois = 13;
                }
                #region Get range name according to the region selected
                Region = Region.ToUpper();
                nomProvince = Region;

                switch (Region)
                {
                    case "CAN":
                        nomProvince = "";
                        break;
                    case "CA":
                        nomProvince = "";
                        break;
                    case "BC":
                        nomProvince = "CB";
                        break;
                    case "NS":
                        nomProvince = "NE";
                        break;
                    case "PEI":
                        nomProvince = "IPE";
                        break;
                    case "NF":
                        nomProvince = "TN";
                        break;
                }
                table_indices = Globals.CstStatWS + "CPI" + nomProvince + "Stat'!CPI" + nomProvince + "Stat";
                #endregion
                #region Calculation
                switch (i)
                {
                    case 1:
                        // Column mois + 1: month m reads column m + 1 and month 13 the annual
                        // column 14.
                        valeur0 = lookup(An, table_indices, mois + 1, false);
                        break;
                    case 2:
                        somme_indices = lookup(An, table_indices, mois + 1, false) / lookup(An - 1, table_indices, mois + 1, false);
                        if (Augmentation)
                        {
                            valeur0 = somme_indices - 1;
                        }
                        else
                        {
                            valeur0 = somme_indices;
                        }
                        break;
                    case 3:
                        mois = Math.Min(mois, 12); // Month 13: the year's 12 months, without their average
                        // Months of the requested year from mois down to January, counted so the
                        // next loop knows how many are still needed.
                        while (mois > 0)
                        {
                            somme_indices += lookup(An, table_indices, mois + 1, false);
                            mois = mois - 1;
                            compteur = compteur + 1;
                        }
                        An = An - 1; // On revient au même mois de l'année d'avant
                        mois = 12;  //  On recommence au 12 du mois -  En travaillant à l'envers puisqu'on a déjà fait jusqu'à Decembre
                        // Completes the 12-month window with months of the previous year, from
                        // December backwards.
                        while (compteur < 12)
                        {
                            somme_indices += lookup(An, table_indices, mois + 1, false);
                            mois = mois - 1;
                            compteur = compteur + 1;
                        }
                        valeur0 = somme_indices / 12;
                        break;
                    case 4:
                        mois = Math.Min(mois, 12); // Month 13: the year's 12 months, without their average
                        while (mois > 0)
                        {
                            // The second sum tracks the same months one year earlier, giving the
                            // comparison window for code 4.
                            somme_indices += lookup(An, table_indices, mois + 1, false);
                            somme_indices_an_1 += lookup(An - 1, table_indices, mois + 1, false);
                            mois = mois - 1;
                            compteur = compteur + 1;
                        }
                        An = An - 1; // on revient au même mois de l'année d'avant
                        mois = 12;  //  On recommence au 12 du mois -  En travaillant à l'envers puisqu'on a déjà fait jusqu'à Decembre
                        while (compteur < 12)
                        {
                            // After An was decremented, An - 1 here is two years before the
                            // requested year.
                            somme_indices += lookup(An, table_indices, mois + 1, false);
                            somme_indices_an_1 += lookup(An - 1, table_indices, mois + 1, false);
                            mois = mois - 1;
                            compteur = compteur + 1;
                        }
                        if (Augmentation)
                        {
                            valeur0 = somme_indices / somme_indices_an_1 - 1;
                        }
                        else
                        {
                            valeur0 = somme_indices / somme_indices_an_1;
                        }
                        break;
                    default:
                        throw new Exception();
                }
                #endregion
            }
            #endregion
            return valeur0;
        }

        [ExcelFunctionDoc
        (
            Name = "IPC",
            Description = "Canadian Consumer Price Index",
            HelpTopic = "https://docs.example/assets/help_on_functions/cpi.html",
            Category = "Actuarial - Canada",
            Summary = "Returns statistics on the CPI for the «Year & Month» in Canada or Province",
            Returns = "Code = 1: Month index; 2: Ratio of month index year/year-1; 3: Average 12-month index; 4: Ratio of 12-month average index year/year-1 (default value is 1)",
            Remarks = "When Month = 13, returns average 12-month index for the year"
        )]
        public static double IPC(
            [ExcelArgument(Name = "Year", Description = "Year")] int An,
            [ExcelArgument(Name = "Month", Description = "Month")] int Mois_Opt = 13,
            [ExcelArgument(Name = "Code", Description = "1: Month index; 2: Ratio of month index year/year-1; 3: Average 12-month index; 4: Ratio of 12-month average index year/year-1 (default value is 1)")] int Code_Opt = 1,
            [ExcelArgument(Name = "Increase", Description = "True or False")] bool Augmentation = false,
            [ExcelArgument(Name = "Province", Description = "CA, AL, BC, MA, NB, NF, NS, ON, PEI, QC, SA (default value is CA - Canada)")] string Region = ""
        )
        {
            return CPI(An, Mois_Opt, Code_Opt, Augmentation, Region);
        }
        #endregion
        #region Income tax
        /// <summary>
        /// Returns a yearly limit from the RPPLimits range, column Code + 1. Years before 1990 and
        /// codes outside 1–6 return 0 without reading the sheet, while code 0 is first mapped to 1.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "TaxStat",
            Description = "Returns statistics on certain limits of the Canadian Income Tax Act for year «Year» since 1990",
            HelpTopic = "https://docs.example/assets/help_on_functions/taxstat.html",
            Category = "Actuarial - Canada",
            Summary = "Returns statistics on certain limits of the Canadian Income Tax Act for year «Year»",
            Returns = "Code = 1: DB pension; 2: DC contribution; 3: RRSP contributionx; 4: DPSP contribution, 5: Pension Adjustment (PA), 6: deduction in the PA calculation for the year (that is $1,000 before 1997 and $600 since 1997)",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double TaxStat(
            [ExcelArgument(Name = "Year", Description = "Year for which we need a statistic (from 1990)")] int Year,
            [ExcelArgument(Name="Code", Description="1: DB pension; 2: DC contribution; 3: RRSP contributionx; 4: DPSP contribution, 5: Pension Adjustment (PA), 6: deduction in the PA calculation for the year (that is $1,000 before 1997 and $600 since 1997)")] int Code_Opt = 1
        )
        {
            #region Initialization
            int CODETABLE = Code_Opt == 0 ? 1 : Code_Opt;
            // No quote is appended here, so the prefix in Globals.CstImpotWS must by itself form a
            // complete reference prefix for the range name.
            string rangetab = Globals.CstImpotWS + "RPPLimits";
            double result = 0;
            #endregion
            #region Main calculation
            if (Year < 1990 || CODETABLE < 1 || CODETABLE > 6)
            {
                result = 0;
            }
            else
            {
                result = lookup(Year, rangetab, CODETABLE + 1, false);
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Second worksheet name for TaxStat; arguments are forwarded unchanged.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "ImpotStat",
            Description = "Returns statistics on certain limits of the Canadian Income Tax Act for year «Year» since 1990",
            HelpTopic = "https://docs.example/assets/help_on_functions/taxstat.html",
            Category = "Actuarial - Canada",
            Summary = "Returns statistics on certain limits of the Canadian Income Tax Act for year «Year»",
            Returns = "Code = 1: DB pension; 2: DC contribution; 3: RRSP contributionx; 4: DPSP contribution, 5: Pension Adjustment (PA), 6: deduction in the PA calculation for the year (that is $1,000 before 1997 and $600 since 1997)",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double ImpotStat(
            [ExcelArgument(Name="Year", Description="Year for which we need a statistic (from 1990)")] int Year,
            [ExcelArgument(Name="Code", Description="1: DB pension; 2: DC contribution; 3: RRSP contributionx; 4: DPSP contribution, 5: Pension Adjustment (PA), 6: deduction in the PA calculation for the year (that is $1,000 before 1997 and $600 since 1997)")] int Code_Opt = 1
        )
        {
            return TaxStat(Year, Code_Opt);
        }

        /// <summary>
        /// Counts the eligible retiring allowance as 2000 per year of employment up to the cutoff
        /// plus 1500 per year before 1990, limited to the years before plan entry when the member
        /// joined before 1990. Every date is first moved to a Jan 1, and years are rounded with
        /// Math.Round, where halves go to the even number. For example, hired mid-1980 with no plan
        /// gives 16 rounded years to the cutoff (32000) plus 10 pre-1990 years (15000), 47000 in
        /// all. Joining the plan in 1985 instead limits the second part to 5 years, giving 39500.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "RetAllowance",
            Description = "Canada - Returns the maximum amount of retiring allowance that can be transferred to a RRSP or RPP free of tax following a cessation of employment as per paragraph 60.j.1 of the Canadian Income Tax Act.",
            HelpTopic = "https://docs.example/assets/help_on_functions/retallowance.html",
            Category = "Actuarial - Canada",
            Summary = "Calculates the maximum amount of retiring allowance",
            Returns = "The maximum amount of retiring allowance",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double RetAllowance(
            [ExcelArgument(Name="Date of Hire", Description="Date of employment")] System.DateTime DtEmploi,
            [ExcelArgument(Name="Date of Termination", Description="Date of termination of employment")] System.DateTime DtCess,
            [ExcelArgument(Name="Date Joined Plan", Description="Date of membership in the pension plan of the employer")] System.DateTime DtAdh
        )
        {
            #region Local variable declaration
            double TotCessPreOctobre2011 = 0;
            double result = 0;
            double postoct1990 = 0;
            #endregion
            #region Normalize data

            // Only the year of hire counts: the whole hire year is included, whatever the hire
            // month.
            DtEmploi = new System.DateTime(DtEmploi.Year, 1, 1);
            System.DateTime dec1995 = new System.DateTime(1995, 12, 31);
            System.DateTime jan1YearTerm = new System.DateTime(DtCess.Year, 1, 1);
            // The end point is the earlier of Dec 31 1995 and Jan 1 of the termination year. A
            // termination in 1993 therefore counts to Jan 1 1993, excluding that year, while any
            // termination after 1995 stops at the 1995 cutoff.
            DtCess = ((dec1995 < jan1YearTerm) ? dec1995 : jan1YearTerm);

            #endregion
            #region Calculate the number of years before the limit of 76,666

            // A default DateTime for Date Joined Plan means no membership, so every year before
            // 1990 earns the additional 1500.
            if (DtAdh == default(DateTime))
            {
                // From a Jan 1 hire to Dec 31 1995, zDur gives whole years plus 364/365, which
                // rounds up to the next whole year, so 1995 is counted.
                TotCessPreOctobre2011 = 2000 * Math.Round(zDur(DtEmploi, DtCess, false), 0);//  qte d'années * période
                // zDur returns 0 for hires from 1990 on, because its negative results are floored,
                // so this part adds nothing for them.
                TotCessPreOctobre2011 += 1500 * Math.Round(zDur(DtEmploi, new System.DateTime(1990, 1, 1), false), 0);// 1500 pour les années post 1990
                result = TotCessPreOctobre2011;
            }
            else
            {
                DtAdh = new System.DateTime(DtAdh.Year, 1, 1);
                TotCessPreOctobre2011 = 2000 * Math.Round(zDur(DtEmploi, DtCess, false), 0);//  qte d'années * période
                System.DateTime jan1990 = new System.DateTime(1990, 1, 1);
                // When the member joined before 1990, only the years from hire to joining earn the
                // 1500; otherwise all years from hire to 1990 do.
                postoct1990 = 1500 * ((jan1990 > DtAdh)  ? Math.Round(zDur(DtEmploi, DtAdh, false)) :  Math.Round(zDur(DtEmploi, jan1990, false)));// 1500 pour les années post 1990
                result = TotCessPreOctobre2011 + postoct1990;
            }
            #endregion
            return result;
        }
        #endregion
        #endregion

        #region Actuarial:Miscellaneous
        /// <summary>
        /// Turns "Last&lt;Sep&gt;First" into "First Last", trimming both parts, and takes the first
        /// occurrence of Sep as the split point. An empty Separator means a comma. When a
        /// one-character Sep is absent, IndexOf gives -1, so the first part is the whole string and
        /// the failed Substring for the last name is caught, leaving a trailing space after the
        /// whole string.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "InvName",
            Description = "Last Name, First Name function",
            HelpTopic = "https://docs.example/assets/help_on_functions/invname.html",
            Category = "Actuarial - String",
            Summary = "Returns a string of character with first name first followed by last name",
            Returns = "first name first followed by last name",
            Remarks = "remarks on usage and / or possible errors"
        )]
        static public string InvName(
            [ExcelArgument(Name = "Name", Description = "Character string  of type «Last name, First name»")] string Str,
            [ExcelArgument(Name="Separator", Description="A single character that separates the Last name from the First name in Name (default is comma)")] string Sep = ","
        )
        {
            #region Initialization and formatting
            Sep = Sep.Equals("") ? "," : Sep;
            // IndexOf(Sep) + Sep.Length skips the separator itself, so "Last, First" yields
            // "First" after trimming.
            String Nom_Prenom = Str.Substring(Str.IndexOf(Sep) + Sep.Length).Trim();
            string Nom;
            try
            {

                Nom = Str.Substring(0, Str.IndexOf(Sep)).Trim();
            }
            catch
            {
                Nom = "";
            }
            string Result = Nom_Prenom + " " + Nom;

            #endregion
            return Result;
        }
              
        /// <summary>
        /// Builds a text label such as "_10-14" for the bracket holding Number. Bracket 1 is
        /// everything below Minimum, each following bracket spans Spread values, and bracket
        /// NbSpread is open-ended. For example, with Minimum 0, Spread 5 and NbSpread 10, Number 12
        /// falls in bracket 1 + floor(17 / 5) = 4, whose bounds are 10 and 14. Number 100 hits the
        /// cap of 10, giving lower bound 40 and dots for the upper end, and Number -3 gives dots
        /// for the lower end and -1 as the upper bound.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "Grid",
            Description = "Range builder",
            HelpTopic = "https://docs.example/assets/help_on_functions/grid.html",
            Category = "Actuarial - String",
            Summary = "Returns a character string indicating the range to which « Number » belongs",
            Returns = "A range, formatted as a character string",
            Remarks = "remarks on usage and / or possible errors"
        )]
        static public string Grid(
            [ExcelArgument(Name = "Number", Description = "Figure for which we want to obtain « Grid »")] double Number,
            [ExcelArgument(Name = "Minimum", Description = "Starting number of the second bracket (default is 0)")] int Minimum = 0,
            [ExcelArgument(Name = "Spread", Description = "Spread within each bracket (default is 5)")] Object Spread_Opt = null,
            [ExcelArgument(Name = "NbSpread", Description = "Number of brackets considered (default is 10)")] Object NbSpread_Opt = null
        )
        {
            #region Initialization
            int Spread = Convert.ToInt32(Optional.Check(Spread_Opt, 5D));
            int NbSpread = Convert.ToInt32(Optional.Check(NbSpread_Opt, 10D));
            int Numbrackets = 0;
            int minn = 0;
            int maxx = 0;
            string S1 = null;
            string S2 = null;
            int longmax = 0;
            #endregion

            #region Determine the maximum length of the number to be printed
            // The widest bound ever printed is the lower bound of the top bracket, Minimum +
            // (NbSpread - 2) × Spread, which is 40 in the example and therefore 2 characters wide.
            longmax = findLen(Minimum + (NbSpread - 2) * Spread);
            #endregion

            #region Determine which bracket is associated to Number
            if (Number < Minimum)
            {
                Numbrackets = 1;
            }
            else
            {
                // Adding Spread before dividing shifts numbers at or above Minimum into bracket 2
                // onward; Math.Min folds everything beyond the last bound into the open top
                // bracket.
                Numbrackets = Math.Min(NbSpread, 1 + (int)Math.Floor((Spread + Number - Minimum) / Spread));
            }

            // Calculate the low and high boundaries of the Number's bracket
            maxx = Minimum + (Numbrackets - 1) * Spread - 1;  // max number of the Number's bracket
            // Each bracket covers Spread consecutive integers ending at maxx, so bracket 4 with
            // Spread 5 and Minimum 0 spans 10–14.
            minn = maxx - Spread + 1;   // min number of the Number's bracket
            #endregion

            #region Determine whether the high bracket is bucketted
            if (Numbrackets == 1)
            {
                S1 = new string('.', longmax);
                S2 = Utility.FillGrid(Convert.ToString(Minimum - 1), " ", longmax);
            }
            else if (Numbrackets == NbSpread)
            {
                S1 = Utility.FillGrid(Convert.ToString(minn), " ", longmax);
                S2 = new string('.', longmax);
            }
            else
            {
                S1 = Utility.FillGrid(Convert.ToString(minn), "_", longmax);
                S2 = Utility.FillGrid(Convert.ToString(maxx), " ", longmax);
            }
            #endregion
            return "_" + S1 + "-" + S2;
        }

        /// <summary>
        /// Counts the digits of the integer part by dividing by 10 until the value drops below 10;
        /// for example 40 gives 2 and 100 gives 3. Values below 10, including negatives, give 1.
        /// </summary>
        static private int findLen(double number)
        {
            #region  Locate in which bucket Bucketno possibly belongs
            int maxlen = 1; // number of characters of largest number

            while (number >= 10)
            {
                number = number / 10;
                maxlen += 1;
            }
            #endregion
            return maxlen;
        }

        /// <summary>
        /// Formats a number with the fr-CA or en-CA culture, choosing "N" or, when a currency sign
        /// is given, "C" with Dec decimals. The content of Currency sign is not inserted: a
        /// non-empty value only selects the currency format, whose symbol and placement come from
        /// the culture. A negative Dec rounds to tens, hundreds and so on: 12345.6 with Dec -2 is
        /// floored to 12345, divided to 123.45, rounded to 123 (halves go to even), and printed as
        /// 12300 with the culture's group separator.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FmtNum",
            Description = "Format a Number into a string of characters",
            HelpTopic = "https://docs.example/assets/help_on_functions/fmtnum.html",
            Category = "Actuarial - String",
            Summary = "Format a number into a string of characters",
            Returns = "a number as a string of characters",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static string FmtNum(
            [ExcelArgument(Name = "Number", Description = "Number that is being formatted")] double Num,
            [ExcelArgument(Name = "Decimal", Description = "Number of decimal wanted (default value is 0)")] int Dec = 0,
            [ExcelArgument(Name = "Language", Description = "Language.  Must be either «F» for French or «E» for English (default value is F)")] string Langue = "f",
            [ExcelArgument(Name = "Currency sign", Description = "Currency sign (default value is none)")] string DSign = ""
         )
        {

            #region Localization of the regional setting
            // A Language of "f", null or empty gives French; otherwise only its lower-cased first
            // letter counts, and anything other than "f" gives English.
            Langue = (Langue == "f" || string.IsNullOrEmpty(Langue)) ? "f" : Langue.Substring(0, 1).ToLower();
            string result_format;
            System.Globalization.CultureInfo ci;
            if (Langue == "f")
            {
                ci = System.Globalization.CultureInfo.CreateSpecificCulture("fr-CA");
            }
            else
            {
                ci = System.Globalization.CultureInfo.CreateSpecificCulture("en-CA");
            }
            #endregion

            #region Format currency sign if necessary
            if (string.IsNullOrEmpty(DSign))
            {
                result_format = "N"; // no currency sign
            }
            else
            {
                result_format = "C"; // currency sign
            }
            #endregion

            #region Manage negative decimals using Math.Round
            if (Dec < 0)
            {
                // The value is floored to an integer before rounding, and Convert.ToInt32 throws
                // for magnitudes beyond the Int32 range.
                Num = Convert.ToInt32(Math.Floor(Num));
                Num = Math.Round(Num / Math.Pow(10, -Dec)) * Math.Pow(10, -Dec);
                Dec = 0;
            }
            #endregion

            #region  Return the formatted string
            result_format += Dec.ToString(); // add # of decimals
            return Num.ToString(result_format, ci);
            #endregion
        }


        /// <summary>
        /// Period return computed as net income over average assets: 2 × (I - E) / (A + B - (I -
        /// E)). For example, A 100, B 110, I 8 and expenses 2 give a net of 6, so 12 / 204 =
        /// 0.0588. Expenses are always subtracted, whatever their sign, and when A + B equals the
        /// net income the division is by zero.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FundReturn",
            Description = "Performance of assets during a period",
            HelpTopic = "https://docs.example/assets/help_on_functions/fundreturn.html",
            Category = "Actuarial - Numbers",
            Summary = "Calculates the performance of assets during a period",
            Returns = "the performance of assets during a period",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double FundReturn(
            [ExcelArgument(Name = "Starting value", Description = "Value of assets at the beginning of the period")] double A,
            [ExcelArgument(Name = "Ending value", Description = "Value of assets at the end of the period")] double B,
            [ExcelArgument(Name = "Investment incomes", Description = "Investment incomes during the period")] double I,
            [ExcelArgument(Name = "Expenses", Description = "Expenses during the period")] double Depenses = 0
        )
        {
            #region Checking the variables
            if (Depenses < 0)
            {
                Depenses = -Depenses;
            }
            #endregion

            return 2 * (I - Depenses) / (A + B - (I - Depenses));
        }

        /// <summary>
        /// Average of the best or last NbYears of earnings at a future age, mixing projected
        /// salaries with a history listed most recent first. The history and its service fractions
        /// are aligned and annualised; without any history, past years are deduced from the current
        /// salary. One salary per year from Age to AgeFut is then placed in front of the history.
        /// When Best Earnings is TRUE, its default, salaries are sorted highest first, and
        /// otherwise the most recent come first. The average then takes service from the top of the
        /// list until NbYears years are used.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FutureAverageEarnings",
            Description = "Average Earnings calculation - With salary projection",
            HelpTopic = "https://docs.example/assets/help_on_functions/futureaverageearnings.html",
            Category = "Actuarial - Numbers",
            Summary = "Calculates the average of the best years of earnings at «AgeFut»",
            Returns = "the average of the best years of earnings at «AgeFut»",
            Remarks = "Best earnings may not be consecutives"
        )]
        public static double FutureAverageEarnings(
            [ExcelArgument(Name = "Salary", Description = "Current Salary (from «Age» to «Age»+1)")] double SalCourant,
            [ExcelArgument(Name = "Increase", Description = "Rate of annual salary increase (can be a vector)")] double[] TxSal,
            [ExcelArgument(Name = "Age", Description = "Age at time 0")] double Age,
            [ExcelArgument(Name = "Age Fut", Description = "Future age at which we calculate the average earnings")] double AgeFut,
            [ExcelArgument(Name = "Nb Years", Description = "Number of years considered for the average.  Must be an integer.")] double NbYears,
            [ExcelArgument(Name = "Earnings History", Description = "Vector of historical earnings before «Age».  From most recent to oldest.")] Object[] Salaires_Opt = null,
            [ExcelArgument(Name = "Service History", Description = "Vector of historical service associated with «Earnings History».")] Object[] Part_Opt = null,
            [ExcelArgument(Name = "Best Earnings", Description = "True/False if Best/Last earnings used (default is False.")] Object BestEarnings_Opt = null,
            [ExcelArgument(Name = "Out Of", Description = "Number of years of earnings history considered (e.g. best 5 years out of last 10 years)")] int OutOf_Opt = 0
        )
        {
            #region Initialization
            double result = 0;
            double[] Salaires = Optional.Check<double>(Salaires_Opt);
            double[] Part = Optional.Check(Part_Opt, new double[] { 1 });
            // An omitted Best Earnings counts as TRUE.
            bool BestEarnings = Optional.Check(BestEarnings_Opt, true);
            int OutOf = OutOf_Opt;
            double firstRate = 0;
            int i = 0;
            double remainingYears = 0;
            double portion = 0;
            double totalService = 0;
            double totalEarnings = 0;
            int nbYearsRounded = (int)Math.Ceiling(NbYears);
            #endregion

            #region Align the service history with the earnings history
            int nbSalaries = Salaires.Length;
            // A history consisting of a single 0 is treated as no history at all.
            bool noHistory = nbSalaries == 1 && Salaires[0] == 0;
            int nbPart = Part.Length;
            if (nbPart != nbSalaries)
            {
                // Resizing truncates extra service entries or pads with zeros; the zero padding is
                // replaced by full years just below.
                Array.Resize(ref Part, nbSalaries);
            }
            if (nbPart < nbSalaries)
            {
                for (i = nbPart; i < nbSalaries; i++)
                {
                    Part[i] = 1;
                }
            }
            #endregion

            #region Build or normalize the earnings history
            // Past salaries are discounted back from the current salary at the first rate of the
            // increase vector. For example, 50000 at 3% over 3 years gives 48544, 47130 and 45757,
            // each with a full year of service.
            if (nbYearsRounded > 0 && noHistory)
            {
                // No history given: past salaries are deduced from the current salary
                firstRate = Utility.GetFirstTaux(TxSal);
                Array.Resize(ref Salaires, nbYearsRounded);
                Array.Resize(ref Part, nbYearsRounded);
                for (i = 0; i < nbYearsRounded; i++)
                {
                    Part[i] = 1;
                    Salaires[i] = SalCourant / Math.Pow(1 + firstRate, i + 1);
                }
            }
            else if (!noHistory)
            {
                for (i = 0; i < nbSalaries; i++)
                {
                    // Service is clamped to 0–1 and salaries made positive. A year with no salary
                    // or no service is zeroed on both sides, so it can only add nothing to the
                    // average.
                    Part[i] = Math.Max(0, Math.Min(1, Part[i]));
                    Salaires[i] = Math.Abs(Salaires[i]);
                    if (Salaires[i] == 0 || Part[i] == 0)
                    {
                        Salaires[i] = 0;
                        Part[i] = 0;
                    }
                    if (Part[i] > 0 && Part[i] != 1)
                    {
                        // Part-time earnings are turned into a full-year rate: 20000 for half a
                        // year becomes 40000, and the 0.5 service later limits its weight.
                        Salaires[i] /= Part[i]; // annualized salary
                    }
                }
            }
            #endregion

            #region Add the projected salaries from «Age» to «AgeFut»
            // Each pass places one projected year in front, so the last projected year ends up
            // first, ahead of the history. For example, Age 60 and AgeFut 62.5 give salaries S, S
            // × (1 + g) and S × (1 + g)² with service 1, 1 and 0.5, stored with the 0.5 year
            // first. The partial year keeps its annual salary rate; only its service is reduced.
            remainingYears = AgeFut - Age;
            i = 0;
            while (remainingYears > 0)
            {
                Part = Part.Prepend(Math.Min(1, remainingYears)).ToArray();
                // Dividing by VT of the salary increase rate grows the salary, so year i gets S ×
                // (1 + g)^i for a single rate.
                Salaires = Salaires.Prepend(SalCourant / VT(TxSal, i)).ToArray();
                remainingYears--;
                i++;
            }
            #endregion

            #region Keep only the considered years and sort them if needed
            // Out Of trims the list to its first OutOf entries, which are the most recent years
            // including the projected ones. It does so only when Out Of exceeds the rounded number
            // of years, is shorter than the list, and best earnings are requested.
            if (OutOf > 0 && OutOf > nbYearsRounded && OutOf < Salaires.Length && BestEarnings)
            {
                Array.Resize(ref Salaires, OutOf);
                Array.Resize(ref Part, OutOf);
            }

            if (BestEarnings)
            {
                // Array.Sort with Part as the items array keeps each service fraction attached to
                // its salary; reversing both gives descending order.
                Array.Sort(Salaires, Part);
                Array.Reverse(Salaires);
                Array.Reverse(Part);
            }
            #endregion

            #region Calculate the average
            // Takes whole or partial service from each entry until NbYears is used, so a 0.5
            // service year contributes half a year at its annualised salary.
            for (i = 0; NbYears > 0 && i < Salaires.Length; i++)
            {
                portion = Math.Min(NbYears, Part[i]);
                NbYears -= portion;
                totalEarnings += portion * Salaires[i];
                totalService += portion;
            }
            result = totalEarnings / totalService;
            #endregion

            return result;
        }

        /// <summary>
        /// Second worksheet name for FutureAverageEarnings. It forwards an omitted Best Earnings,
        /// which therefore defaults to TRUE, and an Out Of of 0, which disables the trimming.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "AverageSal",
            Description = "Average Earnings calculation - With Projection",
            HelpTopic = "https://docs.example/assets/help_on_functions/futureaverageearnings.html",
            Category = "Actuarial - Numbers",
            Summary = "Calculates the average of the best years of earnings at «AgeFut»",
            Returns = "the average of the best years of earnings at «AgeFut»",
            Remarks = "Best earnings may not be consecutives"
        )]
        public static double AverageSal(
            [ExcelArgument(Name = "Salary", Description = "Current Salary (from «Age» to «Age»+1)")] double SalCourant,
            [ExcelArgument(Name = "Increase", Description = "Rate of annual salary increase (may be a vector)")] double[] TxSal,
            [ExcelArgument(Name = "Age", Description = "Age at time 0")] double Age,
            [ExcelArgument(Name = "AgeFut", Description = "Future age at which we calculate the average earnings")] double AgeFut,
            [ExcelArgument(Name = "NbYears", Description = "Number of years considered for the average.  Must be an integer.")] double NbYears,
            [ExcelArgument(Name = "SalHist", Description = "Vector of historical earnings before «Age».  From oldest to most recent.")] Object[] Salaires_Opt = null,
            [ExcelArgument(Name = "PartHist", Description = "Vector of historical participation associated with «SalHist».")] Object[] Part_Opt = null
        )
        {
            return FutureAverageEarnings(SalCourant, TxSal, Age, AgeFut, NbYears, Salaires_Opt, Part_Opt, null, 0);
        }

        /// <summary>
        /// Chooses between the two historical-average routines: with Consecutive omitted or FALSE,
        /// BestAverageEarnings ranks years freely, while with TRUE, BestConsecutiveAverageEarnings
        /// takes the best run of adjacent years and ignores Best Earnings.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "AverageEarnings",
            Description = "Average Earnings calculation - No projection",
            HelpTopic = "https://docs.example/assets/help_on_functions/averageearnings.html",
            Category = "Actuarial - Numbers",
            Summary = "Calculates the average of the best years of earnings",
            Returns = "the average of the best years of earnings",
            Remarks = "best earnings may not be consecutive"
        )]
        public static double AverageEarnings(
            [ExcelArgument(Name = "Nb Years", Description = "Number of years considered for the average")] double NbYears,
            [ExcelArgument(Name = "Earnings History", Description = "Annual earnings history (a vector)")] double[] EarningsHistory,
            [ExcelArgument(Name = "Service History", Description = "Annual service history (a vector, each element between 0 and 1)")] Object[] ServiceHistory_Opt = null,
            [ExcelArgument(Name = "Best Earnings", Description = "True/False if Best/Last earnings used (default is False.")] Object BestEarnings_Opt = null,
            [ExcelArgument(Name = "Out Of", Description = "Number of years of earnings history considered (e.g. best 5 years out of last 10 years)")] int OutOf_Opt = 0,
            [ExcelArgument(Name = "Consecutive", Description = "Earnings must be consecutive (default is false)")] Object Consecutive_Opt = null
        )
        {
            if (!Optional.Check(Consecutive_Opt, false))
            {
                return BestAverageEarnings(NbYears, OutOf_Opt, EarningsHistory, ServiceHistory_Opt, BestEarnings_Opt);
            }
            return BestConsecutiveAverageEarnings(NbYears, OutOf_Opt, EarningsHistory, ServiceHistory_Opt);
        }

        /// <summary>
        /// Average of the best or last NbYears of a historical earnings vector, weighted by service
        /// fractions. Out Of first limits the history to its first entries. When the total service
        /// is no more than NbYears, the plain ratio of total earnings to total service is returned.
        /// Otherwise earnings are annualised, optionally sorted descending, and service is taken
        /// from the top until NbYears is reached. For example, earnings {60000, 30000, 55000,
        /// 50000} with service {1, 0.5, 1, 1} and NbYears 2 take 60000 × 1 + 60000 × 0.5 + 55000 ×
        /// 0.5 = 117500, an average of 58750.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "BestAverageEarnings",
            Description = "Average Earnings calculation - No projection",
            HelpTopic = "https://docs.example/assets/help_on_functions/bestaverageearnings.html",
            Category = "Actuarial - Numbers",
            Summary = "Calculates the average of the best years of earnings",
            Returns = "the average of the best years of earnings",
            Remarks = "best earnings may not be consecutive"
        )]
        public static double BestAverageEarnings(
            [ExcelArgument(Name = "Nb Years", Description = "Number of years considered for the average")] double NbYears,
            [ExcelArgument(Name = "Out Of", Description = "Number of years of earnings history considered (e.g. best 5 years out of last 10 years)")] int OutOf,
            [ExcelArgument(Name = "Earnings History", Description = "Annual earnings history (a vector)")] double[] EarningsHistory,
            [ExcelArgument(Name = "Service History", Description = "Annual service history (a vector, each element between 0 and 1)")] Object[] ServiceHistory_Opt = null,
            [ExcelArgument(Name = "Best Earnings", Description = "True/False if Best/Last earnings used (default is False.")] Object BestEarnings_Opt = null
        )
        {
            if (NbYears <= 0)
            {
                return 0;
            }

            #region Initialization
            bool BestEarnings = Optional.Check(BestEarnings_Opt, true);
            double[] Service = Optional.Check(ServiceHistory_Opt, new double[] { 1 });
            // An Out Of smaller than NbYears is raised to NbYears rounded up, so the window always
            // holds enough years; 0 means no limit.
            if (OutOf < NbYears && OutOf != 0)
            {
                OutOf = (int)Math.Ceiling(NbYears);
            }
            if (OutOf != 0 && EarningsHistory.Length > OutOf)
            {
                // Trimming keeps the first OutOf entries, so the history is expected in the order
                // the window should start from.
                Array.Resize(ref EarningsHistory, OutOf);
            }
            #endregion

            #region Align the service history with the earnings history
            // The service vector is cut or padded with full years so every earnings entry has a
            // fraction; an omitted service history becomes all 1s.
            if (Service.Length > EarningsHistory.Length)
            {
                Array.Resize(ref Service, EarningsHistory.Length);
            }
            else if (Service.Length < EarningsHistory.Length)
            {
                int oldLength = Service.Length;
                Array.Resize(ref Service, EarningsHistory.Length);
                for (int i = oldLength; i < EarningsHistory.Length; i++)
                {
                    Service[i] = 1;
                }
            }
            #endregion

            #region Normalize earnings and service
            double totalService = 0;
            double totalEarnings = 0;
            for (int i = 0; i < EarningsHistory.Length; i++)
            {
                // A year with no earnings or no service is zeroed on both sides, so it neither
                // counts as service nor adds earnings. The earnings array is overwritten in place
                // here, which changes the caller's array whenever Array.Resize did not already
                // make a copy.
                if (EarningsHistory[i] == 0 || Service[i] == 0)
                {
                    Service[i] = 0;
                    EarningsHistory[i] = 0;
                }
                else
                {
                    EarningsHistory[i] = Math.Abs(EarningsHistory[i]);
                    Service[i] = Math.Min(1, Math.Max(0, Service[i]));
                    totalService += Service[i];
                    // Totals are taken from the raw earnings before annualising, so the
                    // early-return ratio below divides actual pay by actual service. For example,
                    // 40000 earned over 0.5 years gives 80000.
                    totalEarnings += EarningsHistory[i];
                    EarningsHistory[i] = EarningsHistory[i] / Service[i]; // annualized earnings
                }
            }

            if (totalService == 0)
            {
                return 0;
            }
            if (totalService <= NbYears)
            {
                return totalEarnings / totalService;
            }
            #endregion

            #region Calculate the average
            if (BestEarnings)
            {
                // Array.Sort keeps each service fraction paired with its earnings; reversing both
                // yields highest first. With Best Earnings FALSE the input order is kept, so the
                // first entries count.
                Array.Sort(EarningsHistory, Service);
                Array.Reverse(EarningsHistory);
                Array.Reverse(Service);
            }

            double sum = 0;
            double years = 0;
            double portion = 0;
            for (int i = 0; years < NbYears && i < EarningsHistory.Length; i++)
            {
                // Zeroed years are skipped so they do not use up any of the NbYears.
                if (EarningsHistory[i] > 0)
                {
                    portion = Math.Min(Service[i], NbYears - years);
                    sum += EarningsHistory[i] * portion;
                    years += portion;
                }
            }
            #endregion

            if (years > 0)
            {
                return sum / years;
            }
            return 0;
        }

        /// <summary>
        /// Highest average over NbYears of consecutive service. The same trimming, alignment and
        /// annualising as BestAverageEarnings is applied first. A window then slides one entry at a
        /// time, collecting adjacent entries until their service reaches NbYears; within each
        /// window the best-paid service fills the NbYears, and the highest window average is kept.
        /// For example, annual earnings {50, 60, 70, 40} with full service and NbYears 2 give
        /// windows averaging 55, 65 and 55, so 65.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "BestConsecutiveAverageEarnings",
            Description = "Average Earnings calculation - No projection",
            HelpTopic = "https://docs.example/assets/help_on_functions/bestconsecutiveaverageearnings.html",
            Category = "Actuarial - Numbers",
            Summary = "Calculates the average of the best consecutive years of earnings",
            Returns = "the average of the best consecutive years of earnings",
            Remarks = "best average must be with consecutive earnings"
        )]
        public static double BestConsecutiveAverageEarnings(
            [ExcelArgument(Name = "NbYears", Description = "Number of years considered for the average")] double NbYears,
            [ExcelArgument(Name = "OutOf", Description = "Number of years of earnings history considered (e.g. best 5 years out of last 10 years)")] int OutOf,
            [ExcelArgument(Name = "EarningsHistory", Description = "Annual earnings history (a vector)")] double[] EarningsHistory,
            [ExcelArgument(Name = "ServiceHistory", Description = "Annual service history (a vector, each element between 0 and 1)")] Object[] ServiceHistory_Opt = null
        )
        {
            double result = 0;
            if (NbYears <= 0)
            {
                return 0;
            }

            #region Initialization
            double[] Service = Optional.Check(ServiceHistory_Opt, new double[] { 1 });
            if (OutOf < NbYears && OutOf != 0)
            {
                OutOf = (int)Math.Ceiling(NbYears);
            }
            if (OutOf != 0 && EarningsHistory.Length > OutOf)
            {
                Array.Resize(ref EarningsHistory, OutOf);
            }
            #endregion

            #region Align the service history with the earnings history
            if (Service.Length > EarningsHistory.Length)
            {
                Array.Resize(ref Service, EarningsHistory.Length);
            }
            else if (Service.Length < EarningsHistory.Length)
            {
                int oldLength = Service.Length;
                Array.Resize(ref Service, EarningsHistory.Length);
                for (int i = oldLength; i < EarningsHistory.Length; i++)
                {
                    Service[i] = 1;
                }
            }
            #endregion

            #region Normalize earnings and service
            double totalService = 0;
            double totalEarnings = 0;
            for (int i = 0; i < EarningsHistory.Length; i++)
            {
                if (EarningsHistory[i] == 0 || Service[i] == 0)
                {
                    Service[i] = 0;
                    EarningsHistory[i] = 0;
                }
                else
                {
                    EarningsHistory[i] = Math.Abs(EarningsHistory[i]);
                    Service[i] = Math.Min(1, Math.Max(0, Service[i]));
                    totalService += Service[i];
                    totalEarnings += EarningsHistory[i];
                    EarningsHistory[i] = EarningsHistory[i] / Service[i]; // annualized earnings
                }
            }

            if (totalService == 0)
            {
                return 0;
            }
            if (totalService <= NbYears)
            {
                return totalEarnings / totalService;
            }
            #endregion

            #region Slide a window of «NbYears» of service over the history and keep the best average
            int start = 0;
            // remainingService is the service from the window start to the end of the history.
            // Looping only while it is at least NbYears guarantees the inner collection loop finds
            // enough entries.
            double remainingService = totalService;
            while (remainingService >= NbYears)
            {
                List<double> periodService = new List<double>();
                List<double> periodEarnings = new List<double>();
                double accumulated = 0;
                int j = start;
                // Zeroed years carry no service, so a window grows past them until it holds
                // NbYears of real service.
                while (accumulated < NbYears)
                {
                    double service = Service[j];
                    periodService.Add(service);
                    periodEarnings.Add(EarningsHistory[j]);
                    accumulated += service;
                    j++;
                }

                double[] serviceArray = periodService.ToArray();
                double[] earningsArray = periodEarnings.ToArray();
                // When the last entry of a window overshoots NbYears, sorting within the window
                // lets the surplus come from its lowest-paid entry.
                Array.Sort(earningsArray, serviceArray);
                Array.Reverse(earningsArray);
                Array.Reverse(serviceArray);

                accumulated = 0;
                double sum = 0;
                j = 0;
                while (accumulated < NbYears)
                {
                    double portion = Math.Min(serviceArray[j], NbYears - accumulated);
                    sum += earningsArray[j] * portion;
                    accumulated += portion;
                    j++;
                }

                // Dividing by NbYears is correct because the loop above always gathers exactly
                // NbYears of service portions.
                double average = sum / NbYears;
                if (average > result)
                {
                    result = average;
                }
                // Moving the start one entry forward removes that entry's service from what
                // remains.
                remainingService -= Service[start];
                start++;
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Present value of salaries from Age1 to Age2, with each year's salary paid at mid-year.
        /// Year i (1…whole years) earns Sal grown i - 1 times and is discounted i - 0.5 years; a
        /// final partial year is weighted by its fraction and discounted to its own midpoint. For
        /// example, Age1 40, Age2 42.5 with no increase and no interest gives 1 + 1 + 0.5 = 2.5
        /// times Sal.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "PVSal",
            Description = "Calculates the present value at age «Age1» of the future salaries paid between «Age1» and «Age2»",
            HelpTopic = "https://docs.example/assets/help_on_functions/pvsal.html",
            Category = "Actuarial - Numbers",
            Summary = "Calculates the present value at age «Age1» of the future salaries paid between «Age1» and «Age2»»",
            Returns = "The present value at age «Age1» of the future salaries paid between «Age1» and «Age2»»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double PVSal(
            [ExcelArgument(Name = "Sal", Description = "Salary payable salary from «Age1» to «Age1 + 1»)")] double Sal,
            [ExcelArgument(Name = "Age1", Description = "Age at time 0)")] double Ag1,
            [ExcelArgument(Name = "Age2", Description = "Last age considered.  The last salary is paid from «Age2 - 1» to «Age2»")] double Ag2,
            [ExcelArgument(Name = "Sal increases", Description = "Salary increase rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] double[] TxSal,
            [ExcelArgument(Name = "Interest", Description = "Interest rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] double[] TxInt
        )
        {
            #region Variable declaration
            double result = 0;
            int i = 0;
            int An = (int)(Ag2 - Ag1);
            double FracAn = Utility.Frac(Ag2 - Ag1);
            #endregion
            #region Calculate sum
            for (i = 1; i <= An; i++)
            {
                // Dividing by VT of the increase rate grows the salary, so with a single rate g
                // year i's salary is Sal × (1 + g)^(i - 1).
                result += VT(TxInt, i - 0.5) / VT(TxSal, i - 1); // salary paid in the middle of the year
            }
            // The fraction of the last year, FracAn, weights the salary of year An + 1, discounted
            // to An + FracAn / 2, which is the middle of that partial year.
            result += FracAn * VT(TxInt, An + FracAn / 2) / VT(TxSal, An);
            #endregion
            return Sal * result;
        }

        #region Actuarial:Life
        /// <summary>
        /// Returns the survivor count at Age from an Lx vector through Utility.interpolateLx.
        /// </summary>
        [ExcelFunctionDoc
          (
              Name = "GetLx",
              Description = "Lx value at age x",
              HelpTopic = "https://docs.example/assets/help_on_functions/getlx.html",
              Category = "Actuarial",
              Summary = "Return the Lx value at age x",
              Returns = "Lx value at age x",
              Remarks = "remarks on usage and / or possible errors"
          )]
        public static double GetLx(
            [ExcelArgument(Name = "Age", Description = "Age at which we want the Lx value")] double Age,
            [ExcelArgument(Name = "Lx", Description = "Vector of Lx produced by the LX function")] double[] Lx
        )
        {
            return Utility.interpolateLx(Lx, Age);
        }

        /// <summary>
        /// Value of 1 a year paid while both lives survive, possibly deferred, guaranteed, limited
        /// or indexed. The number of payments is the smaller of Frequency × years paid and the
        /// count that keeps the older life under age 121, plus one when payments are due. For
        /// example, monthly payments, ages 65 and 62 and no limit give min(1440, 12 × 56 + 1) = 673
        /// payments. The sum from JS_fdClass is divided by the frequency, and during a deferral
        /// each life's survival to the end of the deferral is applied when its qx-pre flag is TRUE.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "JL",
            Description = "Joint lifetime annuity function on 2 lives with payments ceasing on first death",
            HelpTopic = "https://docs.example/assets/help_on_functions/jl.html",
            Category = "Actuarial",
            Summary = "Returns the value at « Age1/Age2 » of the $1 of annual lifetime annuity payable while both annuitants are alive",
            Returns = "The value at « Age1/Age2 » of the $1 of annual lifetime annuity ceasing on first death",
            Remarks = "remarks on usage and / or possible errors",
            IsThreadSafe = true
        )]
        static public double JL(
            [ExcelArgument(Name = "interest", Description = "Interest rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] double[] interet,
            [ExcelArgument(Name = "age1", Description = "Age of the first annuitant")] double age1,
            [ExcelArgument(Name = "lx1", Description = "Vector of Lx related to the first annuitant and calculated with the Lx function")] double[] lx1,
            [ExcelArgument(Name="age2", Description="Age of the secondary annuitant.  Relevant only if « Reversion » > 0")] double age2,
            [ExcelArgument(Name = "lx2", Description = "Vector of Lx related to the co-annuitant and calculated with the Lx function.")] double[] lx2,
            [ExcelArgument(Name="deferred", Description="Deferment period (in years), expressed in year(s), for the payment of the first of annuity instalment")] double differe = 0,
            [ExcelArgument(Name = "guarantee", Description = "Certain period of the annuity expressed in year(s) and starting after deferment period")] double garantie = 0,
            [ExcelArgument(Name = "years paid", Description = "Period of payment of annuity, expressed in year(s), and starting after the deferment period « Deferred  » (default value is payable during whole lifetime)")] Object annpaye_Opt = null,
            [ExcelArgument(Name = "indexation", Description = "Indexation rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] Object[] indexation_Opt = null,
            [ExcelArgument(Name = "first age index", Description = "Age of the first annuitant at which the indexation starts (default is Age1 + 1 + deferred)")] Object first_age_index_Opt = null,
            [ExcelArgument(Name = "fraction first indexation", Description = "Fraction, between 0 and 1, applied to first indexation (default is 1)")] Object fraction_first_index_Opt = null,
            [ExcelArgument(Name = "frequency", Description = "Frequency of annual instalment(s) (default is 12)")] Object freq_Opt = null,
            [ExcelArgument(Name = "due", Description = "TRUE if annuity payments are made at the beginning of each period « Frequency », FALSE otherwise (default is TRUE)")] Object due_Opt = null,
            [ExcelArgument(Name = "qx-pre1", Description = "TRUE if there is a mortality discount on first annuitant during the deferment period « Deferred ».  FALSE otherwise (default is TRUE)")] Object qxpre1_Opt = null,
            [ExcelArgument(Name = "qx-pre2", Description = "TRUE if there is a mortality discount on second annuitant during the deferment period « Deferred ».  FALSE otherwise (default is TRUE)")] Object qxpre2_Opt = null,
            [ExcelArgument(Name="continuation_rate", Description="Rate of pension continuation after first death (default is 0)")] Object continuation_rate_Opt = null
         )
        {
            #region Initialization
            // Without Years Paid the term defaults to 120 years, which the age cap below then
            // shortens.
            double annpaye = Optional.Check(annpaye_Opt, 120D); // 120 years
            double first_age_index = Optional.Check(first_age_index_Opt, -1D); // -1 exprime un argument vide
            double freq = Optional.Check(freq_Opt, Globals.CstFreq); // Indexation/year
            bool due = Optional.Check(due_Opt, true);
            bool qxpre1 = Optional.Check(qxpre1_Opt, true);
            bool qxpre2 = Optional.Check(qxpre2_Opt, true);
            double continuation_rate = Optional.Check(continuation_rate_Opt, 0D);
            double fraction_first_index = Optional.Check(fraction_first_index_Opt, 1D);
            // A new double[1] holds {0}, meaning no indexation unless a vector is supplied.
            double[] indexation = new double[1];
            if (!(indexation_Opt[0] is ExcelEmpty))
            {
                indexation = Optional.Check<double>(indexation_Opt);
            }
            #endregion

            #region Check if payment period not too long
            // The older life governs the cap because payments end on the first death.
            double max_yearly_payment = freq * (121 - Math.Max(age1, age2));

            if (due)
            {
                max_yearly_payment += 1;
            }

            annpaye = Math.Min(freq * annpaye, max_yearly_payment);

            #endregion

            #region Calculate the annuity
            int k = (int)annpaye;
            // No payment fits (for example an age of 121 or more with payments in arrears), so the
            // value is 0 and the helper class is never built.
            if (k <= 0)
            {
                return 0;
            }

            JS_fdClass myJLClass = new JS_fdClass(interet, age1, lx1, age2, lx2, differe, garantie, annpaye, indexation, first_age_index, fraction_first_index, freq, due, qxpre1, qxpre2, continuation_rate, k);
            double valeur0 = myJLClass.getSum() / freq;
            #endregion

            #region Check if qx discounted during deferment
            // Each life's survival from its age to its age plus the deferral, lx(age + d) /
            // lx(age), multiplies the value. A life whose lx at the start is already 0 is skipped
            // to avoid dividing by zero.
            if (differe > 0)
            {
                if (qxpre1)
                {
                    double lx1_t0 = Utility.interpolateLx(lx1, age1);
                    if (lx1_t0 > 0)
                    {
                        double lx1_tfuture = Utility.interpolateLx(lx1, age1 + differe);
                        valeur0 *= lx1_tfuture / lx1_t0;
                    }
                }
                if (qxpre2)
                {
                    double lx2_t0 = Utility.interpolateLx(lx2, age2);
                    if (lx2_t0 > 0)
                    {
                        double lx2_tfuture = Utility.interpolateLx(lx2, age2 + differe);
                        valeur0 *= lx2_tfuture / lx2_t0;
                    }
                }
            }
            #endregion

            return valeur0;
        }

        /// <summary>
        /// Value at Age1 of 1 a year for life on one life, or on two lives with a reversion share
        /// to the second. The payment count is capped so the governing life stays under age 121:
        /// the younger life when Reversion is positive, otherwise the first life. For example,
        /// monthly, age 65 and no second life gives 12 × 56 + 1 = 673 payments when due. The
        /// JSClass sum is divided by the frequency, and a deferral with qx-pre TRUE multiplies by
        /// the first life's survival over that deferral.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "JS",
            Description = "Lifetime annuity function on 1 or 2 lives",
            HelpTopic = "https://docs.example/assets/help_on_functions/js.html",
            Category = "Actuarial",
            Summary = "Returns the value at « Age1 » of the $1 of annual lifetime annuity",
            Returns = "The value at « Age1 » of the $1 of annual lifetime annuity",
            Remarks = "remarks on usage and / or possible errors",
            IsThreadSafe = true
        )]
        static public double JS(
            [ExcelArgument(Name = "age1", Description = "Age of the first annuitant")] double age1,
            [ExcelArgument(Name = "lx1", Description = "Vector of Lx related to the first annuitant and calculated with the Lx function")] double[] lx1,
            [ExcelArgument(Name = "interest", Description = "Interest rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] double[] interet,
            [ExcelArgument(Name = "age2", Description = "Age of the secondary annuitant.  Relevant only if « Reversion » > 0")] double age2 = 0,
            [ExcelArgument(Name = "lx2", Description = "Vector of Lx related to the co-annuitant and calculated with the Lx function.  Relevant only if « Reversion » > 0")] Object[] lx2_Opt = null,
            [ExcelArgument(Name = "reversion", Description = "Reversion of the annuity to the secondary annuitant after the death of the first annuitant, e.g. 0.6 or 60% if continuation of 60% of the annuity.  No reduction during the « Guarantee »")] double reversion = 0,
            [ExcelArgument(Name = "guarantee", Description = "Certain period of the annuity expressed in year(s) and starting after deferment period")] double garantie = 0,
            [ExcelArgument(Name = "deferred", Description = "Deferment period, expressed in year(s), for the payment of the first of annuity instalment")] double differe = 0,
            [ExcelArgument(Name = "years paid", Description = "Period of payment of annuity, expressed in year(s), and starting after the deferment period « Deferred  » (default value is payable during whole lifetime)")] Object annpaye_Opt = null,
            [ExcelArgument(Name = "indexation", Description = "Indexation rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] Object[] indexation_Opt = null,
            [ExcelArgument(Name = "first age index", Description = "Age of the first annuitant at which the indexation starts (default is Age1 + 1 + deferred)")] Object first_age_index_Opt = null,
            [ExcelArgument(Name = "frequency", Description = "Frequency of annual instalment(s) (default is 12)")] Object freq_Opt = null,
            [ExcelArgument(Name = "due", Description = "TRUE if annuity payments are made at the beginning of each period « Frequency », FALSE otherwise (default is TRUE)")] Object due_Opt = null,
            [ExcelArgument(Name="qx-pre", Description="TRUE if there is a mortality discount during the deferment period « Deferred ».  FALSE otherwise (default is TRUE)")] Object qxpre_Opt = null,
            [ExcelArgument(Name ="certain reduced", Description="Indicates if the annuity certain is reduced after the death of the first annuitant.  FALSE, if the annuity is not reduced and TRUE otherwise, in which case it is reduced according to « Reversion » (default is FALSE)")] bool certain_reduced = false,
            [ExcelArgument(Name="percentage married", Description="Probability that the first annuitant has a spouse at retirement (default is 100%)")] Object pcmar_Opt = null,
            [ExcelArgument(Name="fraction first indexation", Description="Fraction, between 0 and 1, applied to first indexation (default is 1)")] Object fraction_first_index_Opt = null
         )
        {
            #region Initialization
            double[] lx2 = Optional.Check<double>(lx2_Opt);
            double annpaye = Optional.Check(annpaye_Opt, 120D); // 120 years
            double first_age_index = Optional.Check(first_age_index_Opt, -1D); // =age1+d*1; -1 exprime un argument vide
            double freq = Optional.Check(freq_Opt, Globals.CstFreq); // Indexation/year
            bool due = Optional.Check(due_Opt, true);
            bool qxpre = Optional.Check(qxpre_Opt, true);
            double pcmar = Optional.Check(pcmar_Opt, 1D);
            double fraction_first_index = Optional.Check(fraction_first_index_Opt, 1D);
            double[] indexation = new double[1];
            indexation[0] = 0;
            if (!(indexation_Opt[0] is ExcelEmpty))
            {
                indexation = Optional.Check<double>(indexation_Opt);
            }
            #endregion
            #region Check if payment period is not too long
            double max_yearly_payment;
            // With a reversion, payments can last until the younger life reaches the age limit, so
            // that life sets the cap.
            if (reversion > 0)
            {
                max_yearly_payment = freq * (121 - Math.Min(age1, age2));
            }
            else
            {
                max_yearly_payment = freq * (121 - age1);
            }
            if (due)
            {
                max_yearly_payment += 1;
            }
            annpaye = Math.Min(freq * annpaye, max_yearly_payment);
            #endregion

            #region Check if indexation vector or scalar
            int k = (int)annpaye;
            if (k <= 0)
            {
                return 0;
            }

            JSClass myJSClass = new JSClass(age1, lx1, interet, age2, lx2, reversion, garantie, differe, annpaye, indexation, first_age_index, freq, due, qxpre, certain_reduced, pcmar, fraction_first_index, k);
            double valeur0 = myJSClass.getSum() / freq;
            #endregion
            #region Check if qx discounted during deferment
            // Only the first annuitant's survival over the deferral is applied here, and only when
            // its lx at Age1 is positive.
            if (qxpre && differe > 0)
            {
                double lx1_t0 = Utility.interpolateLx(lx1, age1);
                if (lx1_t0 > 0)
                {
                    double lx1_tfuture = Utility.interpolateLx(lx1, age1 + differe);
                    valeur0 = valeur0 * lx1_tfuture / lx1_t0;
                }
            }
            #endregion

            return valeur0;
        }

        /// <summary>
        /// Builds the survivor vector from a mortality table. Steps, in order: read qx (blending
        /// the two sex tables for a fractional Sex), apply an optional projection scale, multiply
        /// by 1 + Load, shift ages by AgeMove, then chain lx from a radix of 1,000,000. The result
        /// is padded with a leading 0, so lx at age a sits at index a + 1. Results are cached by
        /// parameter hash, and a cache hit returns the stored array itself.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "LX",
            Description = "Returns a vector of Lx for age = 0 to 120 years.  The function « Lx » cannot be used by itself.  Is used as a parameter to the actuarial functions: JS, tPx, tQx, LifeIns, ...",
            HelpTopic = "https://docs.example/assets/help_on_functions/lx.html",
            Category = "Actuarial",
            Summary = "Returns a vector of Lx for age = 0 to 120 years",
            Returns = "A vector of Lx for age = 0 to 120 years.",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] LX(
            [ExcelArgument(Name = "Sex", Description = "1 for a man, 2 for a woman.  In between for unisex rates mortality rates (linear interpolation)")] double Sexe,
            [ExcelArgument(Name = "Qx Table", Description = "Mortality table used (default is « UP94ICA »)")] Object NomQx_Opt = null,
            [ExcelArgument(Name = "Age Move", Description = "When positive, qx is made older by « AgeMove » year(s).  When negative, qx is made younger by « AgeMove » year(s) (must be an integer)")] int AgeMove = 0,
            [ExcelArgument(Name = "Load", Description = "qx rates are increased by multiplying them by (1 + « Load »).  Thus, if « Load » is negative, qx rates will be reduced (default is 0)")] double Load = 0,
            [ExcelArgument(Name = "Projection", Description = "Indicates if a projection scale is applied to qx rates (default is FALSE)")] bool Projection = false,
            [ExcelArgument(Name = "Projection Scale", Description = "Projection scale used (default is « ECH_AA »)")] Object ProjectionScale_Opt = null,
            [ExcelArgument(Name = "Projection Base Year", Description = "Basic year of the mortality table (default is 1994)")] Object ProjectionBaseYear_Opt = null,
            [ExcelArgument(Name = "Year of valuation", Description = "Year of valuation.  Used to calculate the number of years of projection")] int AnEval = 0,
            [ExcelArgument(Name = "Age at valuation", Description = "Age at the valuation date.  Used only for dynamic projection of mortality rates (when set to 0, no dynamic projection is done)")] int AgeEval = 0
        )
        {
            #region Initialization
            string NomQx = Optional.Check(NomQx_Opt, Globals.CstNomQx);
            string ProjectionScale = Optional.Check(ProjectionScale_Opt, "ECH_AA");
            int ProjectionBaseYear = Convert.ToInt32(Optional.Check(ProjectionBaseYear_Opt, 1994D));
            LXParams lxParams = new LXParams(Sexe, NomQx, AgeMove, Load, Projection, ProjectionScale, ProjectionBaseYear, AnEval, AgeEval);
            // Equal parameters give equal keys, so repeat calls skip every sheet read; a caller
            // that wrote into the returned array would change it for every later hit.
            string key = lxParams.hash();

            // Return the vector already calculated with the same parameters
            if (LXParamsDic.ContainsKey(key))
            {
                double[] cachedLx;
                LXParamsDic.TryGetValue(key, out cachedLx);
                return cachedLx;
            }

            Array qx = null;
            Array qx1 = null;
            Array qx2 = null;
            Array qxProjected = null;
            Array scale = null;
            Array scale1 = null;
            Array scale2 = null;
            int age = 0;
            int year = 0;
            int nbYearsProjection = 0;
            int firstScaleIndex = 0;
            int lastScaleIndex = 0;
            string tableName = null;
            double[] lx = new double[122];
            double weight1 = 0;
            double weight2 = 0;
            int scaleStart = 0;
            int scaleEnd = 0;
            string scaleTab = null;
            double factor = 0;
            bool is2D = false;
            string worksheet;
            #endregion

            #region Read the qx of the mortality table
            tableName = Utility.zzNomQx(Sexe, NomQx);
            // Table names starting with "my_" are read from the user worksheet prefix, all others
            // from the standard one.
            if (NomQx.StartsWith("my_"))
            {
                worksheet = Globals.CstMy_QxWS;
            }
            else
            {
                worksheet = Globals.CstQxWS;
            }

            // Sex 1 or 2 reads a single column; values strictly between 1 and 2 blend both tables.
            // Any other Sex leaves qx unset, so the reads further down fail and the cell shows
            // #VALUE!.
            if (Sexe == 1 || Sexe == 2)
            {
                qx = getRangeValues(worksheet + tableName, false);
            }
            else if (Sexe > 1 && Sexe < 2)
            {
                // Unisex rates: linear interpolation between male and female rates
                weight1 = 1 - Utility.Frac(Sexe);
                // The weights sum to 1: Sex 1.3 gives 0.7 of table "…1" and 0.3 of table "…2".
                weight2 = 1 - weight1;
                qx = getRangeValues(worksheet + tableName + "1", false);
                qx1 = getRangeValues(worksheet + tableName + "1", false);
                qx2 = getRangeValues(worksheet + tableName + "2", false);
                for (age = 1; age <= Globals.CstLenQx; age++)
                {
                    // Values are read as a 1-based two-dimensional array, row = age index and
                    // column 1, the layout in which the range values are returned.
                    qx.SetValue(weight1 * (double)qx1.GetValue(age, 1) + weight2 * (double)qx2.GetValue(age, 1), age, 1);
                }
            }
            // qxProjected refers to the same array as qx, so every later adjustment overwrites the
            // table values in place. Each formula reads a row before writing that same row, so no
            // adjustment sees an already changed value.
            qxProjected = qx;
            #endregion

            #region Apply the projection scale
            if (Projection)
            {
                if (ProjectionScale.StartsWith("my_"))
                {
                    worksheet = Globals.CstMy_QxWS;
                }
                else
                {
                    worksheet = Globals.CstQxWS;
                }
                ProjectionScale = ProjectionScale.ToUpper();
                // The first and last years covered by the scale come from two named cells; equal
                // values mean a one-column scale and differing values a two-dimensional scale with
                // one column per calendar year.
                scaleStart = getRangeValue<int>(worksheet + ProjectionScale + "Start");
                scaleEnd = getRangeValue<int>(worksheet + ProjectionScale + "End");
                scaleTab = Utility.FindScaleTab(ProjectionScale, scaleStart, scaleEnd);
                if (scaleStart == scaleEnd)
                {
                    scaleEnd = Convert.ToInt32(scaleStart == 1);
                    is2D = false;
                }
                else
                {
                    is2D = true;
                }

                if (Sexe == 1)
                {
                    scale = getRangeValues(scaleTab + ProjectionScale + "1", false);
                }
                if (Sexe == 2)
                {
                    scale = getRangeValues(scaleTab + ProjectionScale + "2", false);
                }
                if (Sexe > 1 && Sexe < 2)
                {
                    scale = getRangeValues(scaleTab + ProjectionScale + "1", false);
                    scale1 = getRangeValues(scaleTab + ProjectionScale + "1", false);
                    scale2 = getRangeValues(scaleTab + ProjectionScale + "2", false);
                    // A blended Sex needs the scale blended with the same weights, column by
                    // column for a two-dimensional scale.
                    if (!is2D)
                    {
                        for (age = 1; age <= Globals.CstLenQx; age++)
                        {
                            scale.SetValue(weight1 * (double)scale1.GetValue(age, 1) + weight2 * (double)scale2.GetValue(age, 1), age, 1);
                        }
                    }
                    else
                    {
                        for (age = 1; age <= Globals.CstLenQx; age++)
                        {
                            for (year = 1; year <= scaleEnd - scaleStart + 1; year++)
                            {
                                scale.SetValue(weight1 * (double)scale1.GetValue(age, year) + weight2 * (double)scale2.GetValue(age, year), age, year);
                            }
                        }
                    }
                }

                if (!is2D)
                {
                    if (AgeEval == 0)
                    {
                        // Static projection
                        for (age = 1; age <= Globals.CstLenQx; age++)
                        {
                            // One-column scale, static: every age is improved by (1 -
                            // scale)^(valuation year - base year). For example, qx 0.01, scale
                            // 0.015 and 10 years give 0.01 × 0.985^10 = 0.00860.
                            qxProjected.SetValue((double)qx.GetValue(age, 1) * Math.Pow(1 - (double)scale.GetValue(age, 1), AnEval - ProjectionBaseYear), age, 1);
                        }
                    }
                    else
                    {
                        // Dynamic projection
                        for (age = 1; age <= Globals.CstLenQx; age++)
                        {
                            // One-column scale, dynamic: the exponent grows by one for every row
                            // above AgeEval + 1, so each age is projected to the calendar year in
                            // which it is reached.
                            qxProjected.SetValue((double)qx.GetValue(age, 1) * Math.Pow(1 - (double)scale.GetValue(age, 1), AnEval - ProjectionBaseYear + age - AgeEval - 1), age, 1);
                        }
                    }
                }
                else if (AgeEval == 0)
                {
                    nbYearsProjection = AnEval - ProjectionBaseYear;
                    // Scale column k holds calendar year scaleStart + k - 1, so this index points
                    // at the year after the base year.
                    firstScaleIndex = ProjectionBaseYear - scaleStart + 2;
                    // Years after the last year of the scale, or after the valuation year, reuse
                    // the last column that applies.
                    lastScaleIndex = Math.Min(scaleEnd - scaleStart + 1, AnEval - scaleStart + 1);
                    for (age = 1; age <= Globals.CstLenQx; age++)
                    {
                        factor = 1;
                        for (year = 0; year <= nbYearsProjection - 1; year++)
                        {
                            // Multiplies one improvement factor per projected year, with the
                            // column clamped to the scale's range. For example, base year B and
                            // valuation year B + 3 multiply the factors for years B + 1, B + 2 and
                            // B + 3.
                            factor *= 1 - (double)scale.GetValue(age, Math.Max(1, Math.Min(firstScaleIndex + year, lastScaleIndex)));
                        }
                        qxProjected.SetValue((double)qx.GetValue(age, 1) * factor, age, 1);
                    }
                }
                else
                {
                    firstScaleIndex = ProjectionBaseYear - scaleStart + 2;
                    for (age = 1; age <= Globals.CstLenQx; age++)
                    {
                        factor = 1;
                        // Dynamic two-dimensional projection: the number of projected years and
                        // the last column both move with the row, so each age is projected up to
                        // the year it is reached.
                        nbYearsProjection = AnEval - ProjectionBaseYear + age - AgeEval - 1;
                        lastScaleIndex = Math.Min(scaleEnd - scaleStart + 1, AnEval + age - AgeEval - scaleStart);
                        for (year = 0; year <= nbYearsProjection - 1; year++)
                        {
                            factor *= 1 - (double)scale.GetValue(age, Math.Max(1, Math.Min(firstScaleIndex + year, lastScaleIndex)));
                        }
                        qxProjected.SetValue((double)qx.GetValue(age, 1) * factor, age, 1);
                    }
                }
            }
            #endregion

            #region Apply the load
            if (Load != 0)
            {
                // Load is floored at -1 so 1 + Load is never negative, and each loaded rate is
                // clamped to 0–1; for example, qx 0.4 with Load 1.8 gives 1.12, clamped to 1.
                Load = Math.Max(-1, Load);
                for (age = 1; age <= Globals.CstLenQx; age++)
                {
                    double loadedQx = Utility.Clamp<double>((double)qxProjected.GetValue(age, 1) * (1 + Load), 0D, 1D);
                    qxProjected.SetValue(loadedQx, age, 1);
                }
            }
            #endregion

            #region Apply the age move
            if (AgeMove > 0)
            {
                // A positive move copies the rate from AgeMove rows higher. Walking upward is
                // correct because the rows read have not been overwritten yet; the source row is
                // clamped to the table length, so the top ages reuse the last rate.
                for (age = 1; age <= Globals.CstLenQx; age++)
                {
                    double movedQx = Utility.Clamp<double>((double)qxProjected.GetValue(Math.Max(1, Math.Min(age + AgeMove, Globals.CstLenQx)), 1), 0D, 1D);
                    qxProjected.SetValue(movedQx, age, 1);
                }
            }
            if (AgeMove < 0)
            {
                // A negative move copies from lower rows, so the loop runs downward for the same
                // reason; the source is clamped at row 1.
                for (age = Globals.CstLenQx; age >= 1; age--)
                {
                    double movedQx = Utility.Clamp<double>((double)qxProjected.GetValue(Math.Max(1, Math.Min(age + AgeMove, Globals.CstLenQx)), 1), 0D, 1D);
                    qxProjected.SetValue(movedQx, age, 1);
                }
            }
            #endregion

            #region Calculate the Lx
            // Radix of 1,000,000 at the first position; each qx row turns the previous survivor
            // count into the next one.
            lx[0] = 1000000;
            for (age = 1; age <= Globals.CstLenQx; age++)
            {
                lx[age] = lx[age - 1] * (1 - (double)qxProjected.GetValue(age, 1));
            }
            // The leading 0 makes the vector one longer than the 122 counts, and it is the layout
            // TPX and the other readers index into.
            lx = insertZeroAtIndex0(lx);
            LXParamsDic.Add(key, lx);
            #endregion

            return lx;
        }

        /// <summary>
        /// Second worksheet name for LX; all arguments are forwarded unchanged.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "LX_aea",
            Description = "Returns a vector of Lx for age = 0 to 120 years.  The function « Lx » cannot be used by itself.  Is used as a parameter to the actuarial functions: JS, tPx, tQx, LifeIns, ...",
            HelpTopic = "https://docs.example/assets/help_on_functions/lx.html",
            Category = "Actuarial",
            Summary = "Returns a vector of Lx for age = 0 to 120 years",
            Returns = "A vector of Lx for age = 0 to 120 years.",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] LX_aea(
            [ExcelArgument(Name = "Sex", Description = "1 for a man, 2 for a woman.  In between for unisex rates mortality rates (linear interpolation)")] double Sexe,
            [ExcelArgument(Name = "Qx Table", Description = "Mortality table used (default is « UP94ICA »)")] Object NomQx_Opt = null,
            [ExcelArgument(Name = "Age Move", Description = "When positive, qx is made older by « AgeMove » year(s).  When negative, qx is made younger by « AgeMove » year(s) (must be an integer)")] int AgeMove = 0,
            [ExcelArgument(Name = "Load", Description = "qx rates are increased by multiplying them by (1 + « Load »).  Thus, if « Load » is negative, qx rates will be reduced (default is 0)")] double Load = 0,
            [ExcelArgument(Name = "Projection", Description = "Indicates if a projection scale is applied to qx rates (default is FALSE)")] bool Projection = false,
            [ExcelArgument(Name = "Projection Scale", Description = "Projection scale used (default is « ECH_AA »)")] Object ProjectionScale_Opt = null,
            [ExcelArgument(Name = "Projection Base Year", Description = "Basic year of the mortality table (default is 1994)")] Object ProjectionBaseYear_Opt = null,
            [ExcelArgument(Name = "Year of valuation", Description = "Year of valuation.  Used to calculate the number of years of projection")] int AnEval = 0,
            [ExcelArgument(Name = "Age at valuation", Description = "Age at the valuation date.  Used only for dynamic projection of mortality rates (when set to 0, no dynamic projection is done)")] int AgeEval = 0
        )
        {
            return LX(Sexe, NomQx_Opt, AgeMove, Load, Projection, ProjectionScale_Opt, ProjectionBaseYear_Opt, AnEval, AgeEval);
        }

        /// <summary>
        /// Life expectancy at a possibly fractional age. The curtate expectation, in which each
        /// death in year i + 1 counts i complete years, is computed at the integer age and the next
        /// age; the two are blended by the fraction of the age, and half a year is added. For
        /// example, age 65.25 gives 0.75 × e(65) + 0.25 × e(66) + 0.5. A zero survivor count at the
        /// integer age returns 0.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "LifeExpectancy",
            Description = "Life expectancy at age",
            HelpTopic = "https://docs.example/assets/help_on_functions/lifeexpectancy.html",
            Category = "Actuarial",
            Summary = "Calculates a remaining life expectancy in years at «Age»",
            Returns = "the life expectancy in years at «Age»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        static public double LifeExpectancy(
            [ExcelArgument(Name = "Age", Description = "Age of the person")] double Age,
            [ExcelArgument(Name ="Lx", Description="Vector of Lx produced by the LX function")] double[] Lx
        )
        {
            #region Initialization and data normalization
            int age_truncated = Convert.ToInt32(Math.Floor(Age));
            if (GetLx(age_truncated, Lx) == 0)
            {
                return 0; // si lx à 0, on est décédé à notr Age
            }

            double fraction_age_in_period = Age - age_truncated;
            double result = 0;
            double first_10 = 0;
            #endregion
            #region calculate sums
            for (int i = 1; i <= Lx.Length - age_truncated; i++)
            {
                // result collects i × deaths between ages a + i and a + i + 1; first_10 collects
                // the same sum shifted one year, for the next integer age.
                result += i * (GetLx(age_truncated + i, Lx) - GetLx(age_truncated + i + 1, Lx));
                first_10 += i * (GetLx(age_truncated + i + 1, Lx) - GetLx(age_truncated + i + 2, Lx));
            }
            #endregion
            #region Weight sums
            // Dividing by the survivor count at the integer age turns the death-weighted sum into
            // an expectation, then weighted by 1 - fraction.
            result = (1 - fraction_age_in_period) * result / GetLx(age_truncated, Lx);
            // The next-age term is divided only when its survivor count is positive; otherwise it
            // stays as summed, which is 0 once every count beyond is 0.
            if (GetLx(age_truncated + 1, Lx) > 0)
            {
                first_10 = fraction_age_in_period * first_10 / GetLx(age_truncated + 1, Lx);
            }
            result += first_10;
            // Adding 0.5 assumes deaths occur on average halfway through the year.
            result += 0.5;
            #endregion

            return result;
        }

        /// <summary>
        /// Transfer factor from the TransferMax range, column 2, by integer age. Age is first
        /// clamped to 49–96. A fractional age interpolates linearly toward the next age's factor
        /// only when that factor is larger; otherwise the integer age's factor is used. For
        /// example, 60.25 with factors 9.0 and 9.4 gives 0.25 × 9.4 + 0.75 × 9.0 = 9.1.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "MaxTransfer",
            Description = "Canada - Returns the factor for the maximum transfer from a registered DB pension plan to a RRSP as per paragraph 8517 of the Income Tax Regulation",
            HelpTopic = "https://docs.example/assets/help_on_functions/maxtransfer.html",
            Category = "Actuarial - Canada",
            Summary = "Canada - Returns the factor for the maximum transfer from a registered DB pension plan",
            Returns = "Canada - The factor for the maximum transfer from a registered DB pension plan",
            Remarks = "remarks on usage and / or possible errors"
        )]
        static public double MaxTransfer(
            [ExcelArgument(Name ="Age", Description ="Age at the date of the transfer")] double Age
        )
        {
            #region Local variable declaration
            double result = 0;
            string str = Globals.CstImpotWS + "TransferMax";
            double p1 = 0;
            double p2 = 0;
            #endregion
            #region Data normalization
            if (Age < 49)
            {
                Age = 49;
            }
            else if (Age > 96)
            {
                Age = 96;
            }
            #endregion
            #region Main calculation
            int Age_int = Convert.ToInt32(Math.Floor(Age));
            p1 = lookup(Age_int, str, 2, false);
            // Whole ages, including the clamped 49 and 96, need a single lookup.
            if (Age_int != Age)
            {
                p2 = lookup(Age_int + 1, str, 2, false);
            }
            if (p2 > p1 && Age_int != Age)
            {
                result = Utility.Frac(Age) * p2 + (1 - Utility.Frac(Age)) * p1;
            }
            else
            {
                result = p1;
            }
            #endregion
            return result;
        }
        #endregion
        #region Actuarial:Vector

        /// <summary>
        /// Adds the constant to every element into a new array; the input is left unchanged.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "ScalAdd",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/scaladd.html",
            Category = "Actuarial - Vector",
            Summary = "Add a constant to each element of a vector",
            Returns = "A vector with each element incremented by «constant»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] ScalAdd(
            [ExcelArgument(Name = "Vector", Description = "Vector")] double[] V1,
            [ExcelArgument(Name = "Constant", Description = "Constant to be added to each element of the «Vector»")] double scal
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vector
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[i] = scal + V1[i];
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Divides every element by the divider into a new array; a divider of 0 gives infinities
        /// or NaN, following IEEE arithmetic, without an exception.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "ScalDiv",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/scaldiv.html",
            Category = "Actuarial - Vector",
            Summary = "Divide each element of a vector «Vector» by the value «Divider»",
            Returns = "A vector with each element divided by «Divider»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] ScalDiv(
            [ExcelArgument(Name = "Vector", Description = "Vector")] double[] V1,
            [ExcelArgument(Name = "Divider", Description = "Divider")] double scal
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vector
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[i] = V1[i] / scal;
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Multiplies every element by the multiplier into a new array.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "ScalMul",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/scalmul.html",
            Category = "Actuarial - Vector",
            Summary = "Multiply each element of a vector «Vector» by the value «Multiplier»",
            Returns = "A vector with each element multiplied by «Multiplier»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] ScalMul(
            [ExcelArgument(Name = "Vector", Description = "Vector")] double[] V1,
            [ExcelArgument(Name = "Multiplier", Description = "Multiplier")] double scal
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vector
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[i] = scal * V1[i];
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Subtracts the constant from every element into a new array.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "ScalSub",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/scalsub.html",
            Category = "Actuarial - Vector",
            Summary = "Subtract a «Constant» from each element of a vector «Vector»",
            Returns = "A vector with each element reduced by «Constant»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] ScalSub(
            [ExcelArgument(Name = "Vector", Description = "Vector")] double[] V1,
            [ExcelArgument(Name = "Constant", Description = "Constant")] double scal
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vector
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[i] = V1[i] - scal;
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Element-by-element sum with the length of Vector 1. A shorter Vector 2 makes the index
        /// go out of range, and extra elements of a longer Vector 2 are ignored.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "VecAdd",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/vecadd.html",
            Category = "Actuarial - Vector",
            Summary = "Add the corresponding elements of two vectors having the same length",
            Returns = "A vector»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] VecAdd(
            [ExcelArgument(Name = "Vector 1", Description = "Vector")] double[] V1,
            [ExcelArgument(Name = "Vector 2", Description = "Vector")] double[] V2
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vector
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[i] = V1[i] + V2[i];
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Element-by-element quotient with the length of Vector 1. A zero in Vector 2 gives an
        /// infinity or NaN, and Vector 2 must be at least as long as Vector 1.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "VecDiv",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/vecdiv.html",
            Category = "Actuarial - Vector",
            Summary = "Divide each element of «Vector 1» by the corresponding elements «Vector 2».  Both vectors must have the same length",
            Returns = "A vector»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] VecDiv(
            [ExcelArgument(Name = "Vector 1", Description = "Vector")] double[] V1,
            [ExcelArgument(Name = "Vector 2", Description = "Vector")] double[] V2
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vectors
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[i] = V1[i] / V2[i];
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Reverses the order of the elements into a new array: {1, 2, 3} becomes {3, 2, 1}.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "VecInv",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/vecinv.html",
            Category = "Actuarial - Vector",
            Summary = "Inverse all the elements of a vector.  First becomes last, ...",
            Returns = "A vector with all the elements inverted»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] VecInv(
            [ExcelArgument(Name = "Vector", Description = "Vector")] double[] V1
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vectors
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[V1.Length - i - 1] = V1[i];
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Element-by-element product with the length of Vector 1; Vector 2 must be at least as
        /// long.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "VecMul",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/vecmul.html",
            Category = "Actuarial - Vector",
            Summary = "Multiply each element of «Vector 1» by the corresponding elements «Vector 2».  Both vectors must have the same length",
            Returns = "A vector»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] VecMul(
            [ExcelArgument(Name = "Vector 1", Description = "Vector")] double[] V1,
            [ExcelArgument(Name = "Vector 2", Description = "Vector")] double[] V2
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vector
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[i] = V1[i] * V2[i];
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Product of all elements, starting from 1, so an empty vector gives 1 and any 0 element
        /// gives 0.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "VecProduct",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/vecproduct.html",
            Category = "Actuarial - Vector",
            Summary = "Calculate the product of each element of a single vector",
            Returns = "A scalar equal to the product of each element of a single vector",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double VecProduct(
            [ExcelArgument(Name = "Vector", Description = "Vector")] double[] V1
        )
        {
            #region Variable declaration
            double result = 1D;
            #endregion
            #region Calculate product
            foreach (double v1 in V1)
            {
                result *= v1;
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Sum of all elements, starting from 0, so an empty vector gives 0.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "VecSum",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/vecsum.html",
            Category = "Actuarial - Vector",
            Summary = "Calculate the sum of each element of a single vector",
            Returns = "A scalar equal to the sum of each element of a single vector",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double VecSum(
            [ExcelArgument(Name = "Vector", Description = "Vector")] double[] V1
        )
        {
            #region Variable declaration
            int i = 0;
            double result = 0D;
            #endregion
            #region Calculate sum
            for (i = 0; i <= V1.Length - 1; i++)
            {
                result += V1[i];
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Element-by-element difference, Vector 1 minus Vector 2, with the length of Vector 1.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "VecSub",
            Description = "Vector function",
            HelpTopic = "https://docs.example/assets/help_on_functions/vecsub.html",
            Category = "Actuarial - Vector",
            Summary = "Subtract each element of «Vector 2» from the corresponding elements of «Vector 1».  Both vectors must have the same length",
            Returns = "A vector»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double[] VecSub(
            [ExcelArgument(Name = "Vector 1", Description = "Vector")] double[] V1,
            [ExcelArgument(Name = "Vector 2", Description = "Vector")] double[] V2
        )
        {
            #region Variable declaration
            double[] result = null;
            #endregion
            #region Calculate vector
            result = new double[V1.Length];
            for (int i = 0; i <= V1.Length - 1; i++)
            {
                result[i] = V1[i] - V2[i];
            }
            #endregion
            return result;
        }
        #endregion
        #region Actuarial:Interest
        /// <summary>
        /// Contributions from Age1 to Age2 accumulated with interest to Age2. Year i's salary is
        /// Sal grown i times. Without a YMPE, rate 1 applies to the whole salary; with one, rate 1
        /// applies up to the grown YMPE and rate 2 to the excess. Each year's contribution earns
        /// interest from i + (1 - IndexFirstYear) to Age2, so with the default 0.5 it is credited
        /// at mid-year. For example, ages 40 to 42, 5% of 50000 and 4% interest give 2500 ×
        /// 1.04^1.5 + 2500 × 1.04^0.5 ≈ 2651.5 + 2549.5 = 5201. The starting balance is accumulated
        /// over the whole period.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "SumContrib",
            Description = "Where Age1 ≤ Age2, returns the value at Age2 of the contributions made from Age1 to Age2 accumulated with interest until Age2 according to the given contribution formula and the initial contributions",
            HelpTopic = "https://docs.example/assets/help_on_functions/sumcontrib.html",
            Category = "Actuarial - Numbers",
            Summary = "Returns the value at Age2 of the contributions made from Age1 to Age2 accumulated with interest",
            Returns = "The value at Age2 of the contributions made from Age1 to Age2 accumulated with interest",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double SumContrib(
            [ExcelArgument(Name = "Age1", Description = "Age at time 0")] double Ag1,
            [ExcelArgument(Name = "Age2", Description = "Age at which we want to accumulate the contributions with interest")] double Ag2,
            [ExcelArgument(Name ="Contribution rate 1", Description="Rate of contributions on the salary.  If « Contribution rate 2 » is > 0, then « Contribution rate 1 » is only applied on the portion of the salary lower than the « YMPE »")] double Tx1,
            [ExcelArgument(Name ="Salary", Description="Salary during the first year, payable from « Age1 » to « Age1 + 1 »")] double Sal,
            [ExcelArgument(Name = "Salary increases", Description = "Salary increase rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] double[] TxSal,
            [ExcelArgument(Name = "Interest", Description = "Interest rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] double[] TxInt,
            [ExcelArgument(Name="Contribution rate 2", Description="Rate of contributions on the portion of salary in excess of the « YMPE ».")] Double Tx2 = 0,
            [ExcelArgument(Name = "YMPE", Description = "« YMPE » during the first year, from « Age1 » to « Age1 + 1 »")] double MAGA = 0,
            [ExcelArgument(Name = "YMPE increases", Description = "YMPE increase rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] object[] TxMAGA_Opt = null,
            [ExcelArgument(Name = "Starting contributions", Description = "Contributions accumulated with interests at « Age1 »")] double CotIni = 0,
            [ExcelArgument(Name="InterestFirstYear", Description="Interest on new contribution (from 0 to 1), default 0.5 for half-year")] object IndexFirstYear_Opt = null)
        {
            #region Normalize variables
            double IndexFirstYear = Optional.Check(IndexFirstYear_Opt, 0.5);
            // Without a YMPE increase vector the YMPE stays constant.
            double[] TxMAGA = Optional.Check(TxMAGA_Opt, new double[] { 0 });
            #endregion
            #region Variable declaration
            double result = 0;
            double C;
            double C2 = 0;
            int i;
            int An;
            double FracAn;
            #endregion
            #region Calculate sum
            An = (int)(Ag2 - Ag1);
            FracAn = Utility.Frac(Ag2 - Ag1);
            for (i = 0; i <= An - 1; i++)
            {
                if (MAGA == 0)
                {
                    // Dividing by VT grows the amount, so with a single increase rate g the year-i
                    // salary is Sal × (1 + g)^i.
                    C = Tx1 * Sal / VT(TxSal, i);
                }
                else
                {
                    double MAGAac = MAGA / VT(TxMAGA, i); // MAGA accessoire
                    double Sala = Sal / VT(TxSal, i); // Salaire accessoire
                    C = Tx1 * Math.Min(Sala, MAGAac); // contribution Accessoire
                    C2 = Tx2 * Math.Max(0, Sala - MAGAac);
                }
                // Dividing by VT accumulates: the contribution earns interest for Age2 - Age1 - i
                // minus the part of year i that precedes the payment.
                result += (C + C2) / VT(TxInt, Ag2 - Ag1 - i - (1 - IndexFirstYear));
            }
            // The final partial year pays FracAn of a year's contribution on that year's salary;
            // with whole ages FracAn is 0 and this adds nothing.
            if (MAGA == 0)
            {
                C = FracAn * Tx1 * Sal / VT(TxSal, An);
            }
            else
            {
                double MAGAac = MAGA / VT(TxMAGA, An); // MAGA accessoire
                double Sala = Sal / VT(TxSal, An); // Salaire accessoire
                C = FracAn * Tx1 * Math.Min(Sala, MAGAac); // contribution Accessoire
                C2 = FracAn * Tx2 * Math.Max(0, Sala - MAGAac);
            }
            result += (C + C2) / VT(TxInt, FracAn * IndexFirstYear);
            #endregion
            // CotIni is accumulated with interest over the full span from Age1 to Age2.
            return result + CotIni / VT(TxInt, Ag2 - Ag1);
        }

        /// <summary>
        /// Discount factor for Dur years. A single rate gives 1 / (1 + r)^Dur. A schedule {r1, d1,
        /// r2, d2, …, rN} applies r1 for up to d1 years, then r2 for up to d2 years, and so on,
        /// with the last rate for whatever time remains. For example, {0.05, 10, 0.04} and Dur 15
        /// give 1 / (1.05^10 × 1.04^5). Dur 0 gives 1.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "VT",
            Description = "Commuted Value",
            HelpTopic = "https://docs.example/assets/help_on_functions/vt.html",
            Category = "Actuarial",
            Summary = "Returns the discounted value at time = 0 of $1 payable at time «Duration» according to the rate of interest («Interest»)",
            Returns = "the discounted value at time = 0 of $1 payable at time «Duration»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        static public double VT(
            [ExcelArgument(Name="Interest", Description= "Rate of interest.  May be a vector (rate1, dur1, rate2, dur2, ..., rateN.")] double[] Interest,
            [ExcelArgument(Name="Duration", Description="Time, expressed in year(s), used to discount with interest.")] double Dur
        )
        {
            #region Local variable declaration
            double result = 0;
            int NbPeriod = 0;  // nb periods de l'échelle de taux d'intérêt
            int i = 0;
            double zAcc = 0;  // accumulation
            #endregion
            #region Main calculation
            // Vectors of one or two elements are treated as a single rate, Interest[0], applied
            // for the whole duration.
            if (Interest.Length > 2)
            {
                NbPeriod = Interest.Length;
            }
            #region Calculate accumulation during varying interest rate
            zAcc = 1;
            for (i = 1; i <= NbPeriod - 2; i += 2)
            {
                // Each segment uses the smaller of the remaining time and its length; once Dur
                // reaches 0 the remaining segments contribute a factor of 1.
                zAcc = zAcc / Math.Pow(1 + Interest[i - 1], Math.Min(Dur, Interest[i]));
                Dur = Math.Max(0, Dur - Interest[i]);
            }
            #endregion
            if (NbPeriod > 0)
            {
                result = zAcc / Math.Pow(1 + Interest[NbPeriod - 1], Dur);
            }
            else
            {
                result = zAcc / Math.Pow(1 + Interest[0], Dur);
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Removes the first Duration years from a rate schedule by shrinking its duration entries
        /// in order, and returns the same array it received, modified. For example, {0.05, 10,
        /// 0.04} with Duration 3 becomes {0.05, 7, 0.04}, and with Duration 12 becomes {0.05, 0,
        /// 0.04}. A zero-length segment is then skipped by VT; what exceeds the listed durations
        /// cannot be removed from the final rate.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "TruncVector",
            Description = "Commuted Value",
            HelpTopic = "https://docs.example/assets/help_on_functions/truncvector.html",
            Category = "Actuarial",
            Summary = "Shorten a Vector of rates (e.g. interest, indexation, salary, ...) by removing the first Duration (in years) rates",
            Returns = "a Vector of rates",
            Remarks = "remarks on usage and / or possible errors"
        )]
        static public double[] TruncVector(
            [ExcelArgument(Name = "Vector", Description = "Vector of rates (i.e. rate1, dur1, rate2, dur2, ..., rateN.")] double[] Vector,
            [ExcelArgument(Name = "Duration", Description = "Duration, expressed in year(s), to be removed from Vector")] double Duration
        )
        {
            #region Local variable declaration
            int i;
            double zAcc;  // Accumulation
            #endregion
            int nbPeriod = Vector.Length;

            // Single rates, non-positive durations and even-length vectors are returned untouched.
            if (nbPeriod <= 1 || Duration <= 0 || nbPeriod % 2 == 0)  // nbPeriod must be odd.  It an error if it is even
            {
                return Vector; // we cannot do better
            }
            for (i = 1; i <= nbPeriod - 2; i += 2)
            {
                zAcc = Math.Min(Vector[i], Duration);
                Vector[i] -= zAcc;
                Duration -= zAcc;
                if (Duration <= 0) break;
            }
            return Vector;
        }

        #endregion
        #region Actuarial:Statistics

        /// <summary>
        /// Keeps ASCII digits and letters, replaces characters whose codes fall in the listed
        /// ranges with the plain letter assigned to each range, and drops everything else,
        /// including spaces and punctuation. For example, "A-b 1" becomes "Ab1".
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "CleanString",
            Description = "String function",
            HelpTopic = "https://docs.example/assets/help_on_functions/cleanstring.html",
            Category = "Actuarial - String",
            Summary = "Removes all the non-alphabets and non-numbers characters, removes accents",
            Returns = "the string with only alphabets and numbers",
            Remarks = "remarks on usage and / or possible errors"
        )]
        static public string CleanString(
            [ExcelArgument(Name = "String", Description = "String of characters")] string Nom
        )
        {

            string result = "";

            foreach (char Car in Nom)
            {
                // Comparing a char with integers compares its UTF-16 code value, so each range
                // below is a span of character codes.
                if ((Car >= '0' && Car <= '9') || (Car >= 'A' && Car <= 'Z') || (Car >= 'a' && Car <= 'z'))
                {
                    result += Car.ToString();
                }
                else if (Car >= 224 && Car <= 228)
                {
                    result += 'a';
                }
                else if (Car >= 232 && Car <= 235)
                {
                    result += 'e';
                }
                else if (Car >= 236 && Car <= 239)
                {
                    result += 'i';
                }
                else if (Car >= 242 && Car <= 246)
                {
                    result += 'o';
                }
                else if (Car >= 249 && Car <= 252)
                {
                    result += 'u';
                }
                else if (Car >= 192 && Car <= 196)
                {
                    result += 'A';
                }
                else if (Car >= 200 && Car <= 203)
                {
                    result += 'E';
                }
                else if (Car >= 204 && Car <= 207)
                {
                    result += 'I';
                }
                else if (Car >= 210 && Car <= 214)
                {
                    result += 'O';
                }
                else if (Car >= 217 && Car <= 220)
                {
                    result += 'U';
                }
            }
            return result;
        }
        #endregion

        #region Utility functions

        /// <summary>
        /// Reads a user-maintained yearly statistic. Code must be 0–6, and StatNo 0 just returns
        /// the label for Code. Otherwise MATCH finds StatNo in row 1 of the yearly sheet, giving
        /// the column, and the yearlyStat range is read in that column. Code 0 checks Year against
        /// the Start and End rows and returns the value for Year, typed by the Info Type row; codes
        /// 1–6 return the matching descriptive row.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "YearlyStat",
            Description = "Returns Yearly statistics maintained in the my_aea.xlsm workbook",
            HelpTopic = "https://docs.example/assets/help_on_functions/yearlystat.html",
            Category = "Actuarial - Statistics",
            Summary = "Returns Yearly statistics maintained in the my_aea.xlsm workbook",
            Returns = "Yearly statistics maintained in the my_aea.xlsm workbook",
            Remarks = "none"
        )]
        public static Object YearlyStat(
           [ExcelArgument(Name = "Year", Description = "Year for which we look for the statistics")] int Year = 0,
            [ExcelArgument(Name = "StatNo", Description = "StatNos where to find the statistics")] int StatNo = 0,
            [ExcelArgument(Name = "Code", Description = "0: The statistics itself, 1: Name, 2: Info type (integer, real number, boolean, text), 3: Description, 4: Source, 5: Year start, 6: Year end")] int Code = 0
        )
        {
            string nothing = "n/a";
            int column = 1;
            string statRange;
            string tmpStr;
            double tmpStart;
            double tmpEnd;

            if (Code < 0 || Code > 6)
            {
                return nothing;
            }

            if (StatNo == 0)
            {
                return StatCodeToString(Code, nothing);
            }

            try
            {
                // The position found in the whole row 1 is reused as a column index within
                // yearlyStat, so the two line up only when that range starts in column A.
                column = worksheetColumn(StatNo, Globals.CstMy_StatWS + "yearly'!1:1");
            }
            catch
            {
                return nothing;
            }

            statRange = Globals.CstMy_StatWS + "yearly'!yearlyStat";
            if (Code == 0)
            {
                tmpStr = lookupAsString_withStringKey("Info Type", statRange, column, false);
                tmpStart = lookup_withStringKey("Start", statRange, column, false);
                tmpEnd = lookup_withStringKey("End", statRange, column, false);
                // Years outside the statistic's Start–End span return "n/a" without a lookup.
                if (Year < tmpStart || Year > tmpEnd)
                {
                    return nothing;
                }

                return StatInfo(tmpStr, Year, statRange, column, nothing);
            }
            else
            {
                return StatDetails(Code, statRange, column, nothing);
            }
        }

        /// <summary>
        /// Same flow as YearlyStat on the monthly sheet, keyed by year × 100 + month, so month 7 of
        /// year Y is Y × 100 + 7; the day is ignored.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "MonthlyStat",
            Description = "Returns Monthly statistics maintained in the my_aea.xlsm workbook",
            HelpTopic = "https://docs.example/assets/help_on_functions/monthlystat.html",
            Category = "Actuarial - Statistics",
            Summary = "Returns Monthly statistics maintained in the my_aea.xlsm workbook",
            Returns = "Monthly statistics maintained in the my_aea.xlsm workbook",
            Remarks = "none"
        )]
        public static Object MonthlyStat(
            [ExcelArgument(Name = "Date", Description = "Date for which we look for the statistics")] System.DateTime Date_,
            [ExcelArgument(Name = "Stat No", Description = "Statistic number (assigned by the user)")] int StatNo = 0,
            [ExcelArgument(Name = "Code", Description = "0: The statistics itself, 1: Name, 2: Info type (integer, real number, boolean, text), 3: Description, 4: Source, 5: Year start, 6: Year end")] int Code = 0
        )
        {
            string nothing = "n/a";
            int column = 1;
            string statRange;
            string tmpStr;
            double tmpStart;
            double tmpEnd;

            if (Code < 0 || Code > 6)
            {
                return nothing;
            }

            if (StatNo == 0)
            {
                return StatCodeToString(Code, nothing);
            }

            try
            {
                column = worksheetColumn(StatNo, Globals.CstMy_StatWS + "monthly'!1:1");
            }
            catch
            {
                return nothing;
            }

            statRange = Globals.CstMy_StatWS + "monthly'!monthlyStat";
            if (Code == 0)
            {
                tmpStr = lookupAsString_withStringKey("Info Type", statRange, column, false);
                tmpStart = lookup_withStringKey("Start", statRange, column, false);
                tmpEnd = lookup_withStringKey("End", statRange, column, false);
                int Year = Date_.Year;
                int Month = Date_.Month;
                double YearMonth = Year * 100 + Month;
                // Start and End on the monthly sheet are compared in the same year × 100 + month
                // form.
                if (YearMonth < tmpStart || YearMonth > tmpEnd)
                {
                    return nothing;
                }

                return StatInfo(tmpStr, YearMonth, statRange, column, nothing);
            }
            else
            {
                return StatDetails(Code, statRange, column, nothing);
            }
        }

        /// <summary>
        /// Same flow as YearlyStat on the daily sheet, keyed by the Excel serial date itself; the
        /// exact-match lookup only finds serials listed in the range.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "DailyStat",
            Description = "Returns Daily statistics maintained in the my_aea.xlsm workbook",
            HelpTopic = "https://docs.example/assets/help_on_functions/dailystat.html",
            Category = "Actuarial - Statistics",
            Summary = "Returns Daily statistics maintained in the my_aea.xlsm workbook",
            Returns = "Daily statistics maintained in the my_aea.xlsm workbook",
            Remarks = "none"
        )]
        public static Object DailyStat(
            [ExcelArgument(Name = "Date", Description = "Date for which we look for the statistics")] double Date_,
            [ExcelArgument(Name = "Stat No", Description = "Statistic number (assigned by the user)")] int StatNo = 0,
            [ExcelArgument(Name = "Code", Description = "0: The statistics itself, 1: Name, 2: Info type (integer, real number, boolean, text), 3: Description, 4: Source, 5: Year start, 6: Year end")] int Code = 0
        )
        {
            string nothing = "n/a";
            int column = 1;
            string statRange;
            string tmpStr;
            double tmpStart;
            double tmpEnd;

            if (Code < 0 || Code > 6)
            {
                return nothing;
            }

            if (StatNo == 0)
            {
                return StatCodeToString(Code, nothing);
            }

            try
            {
                column = worksheetColumn(StatNo, Globals.CstMy_StatWS + "daily'!1:1");
            }
            catch
            {
                return nothing;
            }

            statRange = Globals.CstMy_StatWS + "daily'!dailyStat";
            if (Code == 0)
            {
                tmpStr = lookupAsString_withStringKey("Info Type", statRange, column, false);
                tmpStart = lookup_withStringKey("Start", statRange, column, false);
                tmpEnd = lookup_withStringKey("End", statRange, column, false);
                if (Date_ < tmpStart || Date_ > tmpEnd)
                {
                    return nothing;
                }

                return StatInfo(tmpStr, Date_, statRange, column, nothing);
            }
            else
            {
                return StatDetails(Code, statRange, column, nothing);
            }
        }

        /// <summary>
        /// Labels for the codes when no statistic number is given; any other code returns the
        /// placeholder text.
        /// </summary>
        private static string StatCodeToString(int Code, string nothing)
        {
            #region Return the label associated to the code
            switch (Code)
            {
                case 0:
                    return "Statistics";
                case 1:
                    return "Name";
                case 2:
                    return "Type";
                case 3:
                    return "Description";
                case 4:
                    return "Statistics source";
                case 5:
                    return "Start";
                case 6:
                    return "End";
                default:
                    return nothing;
            }
            #endregion
        }

        /// <summary>
        /// Picks the lookup by the Info Type text, which must be exactly "integer", "real number",
        /// "text" or "boolean", lower case. Any other type, and any failed lookup, gives the
        /// placeholder.
        /// </summary>
        private static Object StatInfo(string statType, double Key, string statRange, int column, string nothing)
        {
            #region Return the statistic according to its type
            try
            {
                switch (statType)
                {
                    case "integer":
                    case "real number":
                        return lookup(Key, statRange, column, false);
                    case "text":
                        return lookupAsString(Key, statRange, column, false);
                    case "boolean":
                        return lookupAsBool(Key, statRange, column, false);
                    default:
                        return nothing;
                }
            }
            catch
            {
                return nothing;
            }
            #endregion
        }

        /// <summary>
        /// Returns one descriptive row for the statistic's column. Unlike StatInfo, lookup failures
        /// here are not caught and surface as #VALUE!.
        /// </summary>
        private static Object StatDetails(int Code, string statRange, int column, string nothing)
        {
            #region Return the description of the statistic
            switch (Code)
            {
                case 1:
                    return lookupAsString_withStringKey("Name", statRange, column, false);
                case 2:
                    return lookupAsString_withStringKey("Info Type", statRange, column, false);
                case 3:
                    return lookupAsString_withStringKey("Description", statRange, column, false);
                case 4:
                    return lookupAsString_withStringKey("Source", statRange, column, false);
                case 5:
                    return lookup_withStringKey("Start", statRange, column, false);
                case 6:
                    return lookup_withStringKey("End", statRange, column, false);
                default:
                    return nothing;
            }
            #endregion
        }

        /// <summary>
        /// Returns the trimmed text after the first separator. When a one-character separator is
        /// absent, IndexOf gives -1 and the whole trimmed string is returned.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FindFirstName",
            Description = "Last name, First name",
            HelpTopic = "https://docs.example/assets/help_on_functions/findfirstname.html",
            Category = "Actuarial - String",
            Summary = "Retrieves the First name from a « Last name, First name » string",
            Returns = "the First name from a « Last name, First name » string",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static string FindFirstName(
            [ExcelArgument(Name = "Name", Description ="«Last name, First name» character string")] string Str,
            [ExcelArgument(Name = "Separator", Description="The separator between the «First name» and «Last name» (default value is comma «,»)")] string Sep = ","
        )
        {
            #region Initialization and formatting
            Sep = Sep.Equals("") ? "," : Sep;
            String Nom_Prenom = "";
            Nom_Prenom = Str.Substring(Str.IndexOf(Sep) + Sep.Length).Trim();
            #endregion

            return Nom_Prenom;
        }

        /// <summary>
        /// Returns the trimmed text before the first separator. When the separator is absent,
        /// Substring fails and the whole string, untrimmed, is returned.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "FindLastName",
            Description = "Last name, First name",
            HelpTopic = "https://docs.example/assets/help_on_functions/findlastname.html",
            Category = "Actuarial - String",
            Summary = "Retrieves the Last name from a « Last name, First name » string",
            Returns = "the Last name from a « Last name, First name » string",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static string FindLastName(
            [ExcelArgument(Name = "Name", Description = "«Last name, First name» character string")] string Str,
            [ExcelArgument(Name = "Separator", Description = "The separator between the «First name» and «Last name» (default value is comma «,»)")] string Sep = ","
        )
        {
            #region Initialization and formatting
            Sep = Sep.Equals("") ? "," : Sep;
            string Nom;
            try
            {

                Nom = Str.Substring(0, Str.IndexOf(Sep)).Trim();
            }
            catch
            {
                Nom = Str;
            }
            #endregion

            return Nom;
        }

        /// <summary>
        /// Reverses the string one UTF-16 unit at a time, so "abc" becomes "cba", and an empty
        /// string gives "".
        /// </summary>
        [ExcelFunctionDoc
       (
            Name = "InvString",
            Description = "String function",
            HelpTopic = "https://docs.example/assets/help_on_functions/invstring.html",
            Category = "Actuarial - String",
            Summary = "Returns a string of character having the same length as String0 but with all characters inverted (the first character becomes the last, …)",
            Returns = "Inverted string",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static string InvString(
            [ExcelArgument(Name = "String", Description = "Any character string")] string Str
        )
        {
            #region Local variable declaration
            int i = 0;
            string Car = null;
            string result = "";
            #endregion
            #region Invert the string
            for (i = Str.Length - 1; i >= 0; i += -1)
            {
                Car = Str.Substring(i, 1);
                result += Car;
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Value at Age of insurance paying a weighted amount on death within the yearly intervals
        /// from AgeIns to AgeIns + Duration. Each interval ending at or before Age is skipped.
        /// Every other interval takes its deaths, lx(start) - lx(end), times that year's weight,
        /// discounted from Age to the middle of the interval. The sum is divided by lx(Age) when
        /// Qx-Pre is TRUE, so survival up to AgeIns is included, and otherwise by lx(max(Age,
        /// AgeIns)). For example, Age 60, AgeIns 60 and Duration 2 give (d60 × v^0.5 + d61 × v^1.5)
        /// / l60.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "LifeIns",
            Description = "Life Insurance function",
            HelpTopic = "https://docs.example/assets/help_on_functions/lifeins.html",
            Category = "Actuarial",
            Summary = "Returns the value at « Age » of the $1 of payable on the death on and after « Age » but before « AgeIns + Dur »",
            Returns = "The value at « Age » of the $1 of payable on the death on and after « Age » but before « AgeIns + Dur »",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double LifeIns(
            [ExcelArgument(Name = "Age", Description = "Age at which the life insurance value is calculated")] double Age,
            [ExcelArgument(Name ="AgeIns", Description="Age at which the insurance coverage starts")] double AgeIns,
            [ExcelArgument(Name = "Lx", Description = "Vector of Lx related to the person covered by the life insurance (must use LX function)")] double[] Lx,
            [ExcelArgument(Name = "Interest", Description = "Interest rate (may be a vector rate1,dur1,rate2,dur2, ... rateN)")] double[] Interest,
            [ExcelArgument(Name ="Duration", Description ="Duration of the insurance coverage in years starting at AgeIns (default is lifetime)")] double zzDur = 0,
            [ExcelArgument(Name ="Qx-Pre", Description="TRUE if there is a mortality discount during the period  from « Age » to « AgeIns ».  FALSE otherwise (default is TRUE)")] Object QxPre_Opt = null,
            [ExcelArgument(Name ="Weight", Description="Vector of weights applied on life insurance volume after « AgeIns ».  Default is 1)")] Object[] Weight_Opt = null
          )
        {
            #region Variable declaration and initialization
            double result = 0;
            double dur_partiel;
            double temp = 0;
            int i = 0;
            double ND = 0;
            double burial = 1;
            double lx_vie_actuelle = 0;
            double[] Weight = Optional.Check(Weight_Opt, new double[] { 1 });
            bool QxPre = Optional.Check(QxPre_Opt, true);
            #endregion
            #region Main calculation
            // Duration 0 means coverage up to age 120, and a longer duration is cut back to end
            // there.
            if (zzDur == 0)
            {
                zzDur = 120 - AgeIns;
            }
            else
            {
                zzDur = Math.Min(zzDur, 120 - AgeIns);
            }
            ND = Weight.Length; // Number of durations associated to weight
            temp = AgeIns;
            for (temp = AgeIns; temp < AgeIns + zzDur; temp++)
            {
                if (i < ND)
                {
                    // Weight i applies to the i-th year after AgeIns; beyond the end of the weight
                    // vector the last weight keeps applying.
                    burial = Weight[i]; // Amount assured
                }

                // An interval that straddles Age is not skipped: it is counted in full with its
                // discount time measured from Age.
                if (temp + 1 <= Age)
                {
                    i++;    //next year
                }
                else
                {
                    // The last interval may be shorter than a year when AgeIns + Duration is not a
                    // whole number of years past the start.
                    dur_partiel = Math.Min(1, AgeIns + zzDur - temp);
                    lx_vie_actuelle = GetLx(temp, Lx) - GetLx(temp + dur_partiel, Lx);
                    result = result + lx_vie_actuelle * burial * VT(Interest, temp + dur_partiel / 2 - Age); // deaths are assumed in the middle of the period
                    i++; // next year
                }
            }

            if (QxPre)
            {
                result = result / GetLx(Age, Lx);
            }
            else
            {
                result = result / GetLx(Math.Max(Age, AgeIns), Lx);
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Probability of surviving Duration years from Age, as the ratio of interpolated survivor
        /// counts at the end and start. The vector is read with the offset LX produces, so lx at
        /// age a is at index a + 1 and indices are capped at 122. For example, Age 65.4 over 1 year
        /// divides 0.4 × Lx[67] + 0.6 × Lx[66] into the same blend one year later. Ages past 121,
        /// or a zero count at either end, return 0.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "TPX",
            Description = "Survival probability",
            HelpTopic = "https://docs.example/assets/help_on_functions/tpx.html",
            Category = "Actuarial",
            Summary = "Calculates a survival probability between «Age» and «Age+NbYears»",
            Returns = "the survival probability between «Age» and «Age+NbYears»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        public static double TPX(
            [ExcelArgument(Name = "Age", Description = "Age of the person at time 0")] double Age,
            [ExcelArgument(Name = "Lx", Description = "Vector of Lx produced by the LX function")] double[] Lx,
            [ExcelArgument(Name = "Nb Years", Description = "Period in year(s) considered since «Age» (default value is 1)")] Object zDur_Opt = null
        )
        {
            #region Initialization and data normalization
            int totalyears = 121;
            double tmpDuration = Optional.Check(zDur_Opt, 1D);
            // If the start or the end of the period lies beyond age 121, the probability is 0
            // without reading the vector.
            if (Age > totalyears || Age + tmpDuration > totalyears)
            {
                return 0; // I've died already!
            }
            double age_beginningperiod = 0;
            double age_endperiod = 0;
            int totalyears_beginningperiod = 0;
            int totalyears_endperiod = 0;
            #endregion
            #region Main calculation

            totalyears_beginningperiod = Convert.ToInt32(Math.Floor(Age));
            age_beginningperiod = Age - totalyears_beginningperiod;

            totalyears_endperiod = Convert.ToInt32(Math.Floor(Age + tmpDuration));
            age_endperiod = Age + tmpDuration - totalyears_endperiod;

            // Linear interpolation between the counts at the integer age and the next age; the
            // trailing × 1 leaves the value unchanged.
            double beginning_of_period = age_beginningperiod * Lx[Math.Min(totalyears_beginningperiod + 2, totalyears + 1)] +
                                                 (1 - age_beginningperiod) * Lx[Math.Min(totalyears_beginningperiod + 1, totalyears + 1)] * 1;
            if (beginning_of_period == 0)
            {
                return 0; // I've died already!
            }

            double end_of_period = age_endperiod * Lx[Math.Min(totalyears_endperiod + 2, totalyears + 1)] +
                                         (1 - age_endperiod) * Lx[Math.Min(totalyears_endperiod + 1, totalyears + 1)] * 1;
            if (end_of_period == 0)
            {
                return 0;//I've died already!
            }

            return end_of_period / beginning_of_period; // result
            #endregion
        }

        /// <summary>
        /// Probability of dying within Duration years of Age, computed as 1 - TPX; wherever TPX
        /// returns 0 (past age 121 or a zero count), this returns 1.
        /// </summary>
        [ExcelFunctionDoc
        (
           Name = "TQX",
           Description = "Mortality probability",
           HelpTopic = "https://docs.example/assets/help_on_functions/tqx.html",
           Category = "Actuarial",
           Summary = "Calculates a mortality probability between «Age» and «Age+NbYears»",
           Returns = "a mortality probability between «Age» and «Age+NbYears»",
           Remarks = "remarks on usage and / or possible errors"
        )]
        public static double TQX(
            [ExcelArgument(Name = "Age", Description = "Age of the person at time 0")] double Age,
            [ExcelArgument(Name = "Lx", Description = "Vector of Lx produced by the LX function")] double[] Lx,
            [ExcelArgument(Name = "Nb Years", Description = "Period in year(s) considered since «Age» (default value is 1)")] Object zDur_Opt = null
        )
        {
            double tmpDuration = Optional.Check(zDur_Opt, 1D);
            return 1 - TPX(Age: Age, Lx: Lx, zDur_Opt: tmpDuration);
        }
        #endregion

        #region Actuarial:Markets

        /// <summary>
        /// End-of-month market quote from the Quotes range, keyed by year × 100 + month and read
        /// from column Code + 1. Keys before 191901 return 0 without a lookup, except 190001, which
        /// is still looked up. An omitted Code counts as 1, and the long key is widened to double
        /// for the lookup.
        /// </summary>
        [ExcelFunctionDoc
        (
            Name = "MarketQuote",
            Description = "Market quotes: stock markets, bond markets.  End of month value returned",
            HelpTopic = "https://docs.example/assets/help_on_functions/marketquote.html",
            Category = "Actuarial - Markets",
            Summary = "Return a market quote",
            Returns = "A market quote»",
            Remarks = "remarks on usage and / or possible errors"
        )]
        static public double MarketQuote(
            [ExcelArgument(Name = "Date", Description = "Date of the needed market quote (end of month value)")] System.DateTime Dt,
            [ExcelArgument(Name = "Code", Description = "Code of the quote needed")] Object Code_Opt = null
        )
        {
            #region Initialization
            double result = 0;
            string rangetab = Globals.CstStatWSBourse + "Quotes'!Quotes";
            int code = Convert.ToInt32(Optional.Check(Code_Opt, 1D));
            long key = 100 * Dt.Year + Dt.Month;
            #endregion
            #region Return 0 until 1919 as no statistics exist prior to this year
            if (key < 191901 && key != 190001)
            {
                result = 0;
            }
            else
            {
                result = lookup(key, rangetab, code + 1, false);
            }
            #endregion
            return result;
        }

        #endregion

        #endregion
    }
}
