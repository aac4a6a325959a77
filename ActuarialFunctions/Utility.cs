/*
 * Provides helpers for worksheet functions. Optional turns Excel-DNA arguments, which may be
 * missing, into typed values with defaults. Utility holds the numeric routines the annuity classes
 * rely on: interpolateLx reads a table value at a fractional age, VT turns a piecewise rate
 * schedule into a discount factor, and IsIndexed, FindTaux and FindIndex read the same
 * rate-and-duration layout. The remaining helpers build names and sheet references from Globals,
 * map a date to a year code, or format and bound values.
 */
using System;
using System.Windows.Forms;

namespace ActuarialFunctions
{
    /// <summary>
    /// Contains utilility functions
    /// </summary>

    static class Optional
    {
        internal static string Check(object arg, string defaultValue)
        {
            // A string passes through, a missing or null argument gives the default, and anything
            // else becomes its ToString text, e.g. the double 5 gives "5".
            if (arg is string) return (string)arg;
            if ((arg is ExcelDna.Integration.ExcelMissing) || (arg == null))
                return defaultValue;
            return arg.ToString();
        }

        internal static T Check<T>(object arg, T defaultValue)
        {
            // Only a value boxed as exactly T is returned, and anything else gives the default, so
            // a double passed where T is int yields defaultValue.
            if (arg is T) return (T)arg;
            if ((arg is ExcelDna.Integration.ExcelMissing))
                return defaultValue;
            return defaultValue;
        }

        internal static T[] Check<T>(object[] arg)
        {
            // Each element is cast to T, which throws InvalidCastException for any element not
            // boxed as T. A null array or a missing first element gives a one-element array
            // holding default(T), while an empty array throws when arg[0] is read.
            if ((arg != null) && !(arg[0] is ExcelDna.Integration.ExcelMissing))
                return Array.ConvertAll(arg, new Converter<object, T>(o => (T)o));
            if (arg == null || arg[0] is ExcelDna.Integration.ExcelMissing)
                return new T[1];
            throw new ArgumentException();
        }

        internal static T[] Check<T>(object[] arg, T[] defaultValue)
        {
            if ((arg != null) && !(arg[0] is ExcelDna.Integration.ExcelMissing))
                return Array.ConvertAll(arg, new Converter<object, T>(o => (T)o));
            // Unlike the overload above, a null array or a missing first element returns
            // defaultValue itself.
            if ((arg == null) || (arg[0] is ExcelDna.Integration.ExcelMissing))
                return defaultValue;
            throw new ArgumentException();
        }

        internal static DateTime Check(object arg, DateTime defaultValue)
        {
            // A double is read as an OLE Automation serial date, a string is parsed with the
            // current culture, and any other non-missing type throws ArgumentException.
            if (arg is double) return DateTime.FromOADate((double)arg);
            if (arg is string) return DateTime.Parse((string)arg);
            if ((arg is ExcelDna.Integration.ExcelMissing) || (arg == null))
                return defaultValue;
            throw new ArgumentException();
        }
    }

    static class Utility
    {

        /// <summary>
        /// To see a message while developing.
        /// </summary>
        /// <param name="message">Text of message to be displayed.</param>
        internal static void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        // Function = FRAC error!!! Implemented it in c#
        internal static double Frac(double num)
        {
            // Fractional part keeping the sign: 2.75 gives 0.75 and -2.75 gives -0.75; values
            // outside the int range throw OverflowException.
            if (num >= 0)
            {
                return (num - Convert.ToInt32(Math.Floor(num)));
            }
            else
            {
                return (-1 * (Math.Abs(num) - Convert.ToInt32(Math.Floor(Math.Abs(num)))));
            }
        }

        // Function = ENT function works differenlty with negative numbers than the INT function.
        // For example ENT(-6.5) = -7, but not in Excel
        internal static double Tronque(double N)
        {
            // Floors toward negative infinity through decimal, so -6.5 gives -7; NaN or values
            // beyond the decimal range throw OverflowException.
            return Convert.ToDouble(Math.Floor(Convert.ToDecimal(N)));
        }


        /// <summary>
        /// Returns Taux[0] whatever the element count; an empty array throws
        /// IndexOutOfRangeException when the finally block reads it.
        /// </summary>
        internal static double GetFirstTaux(double[] Taux)
        {
            double GetFirstTaux = 0;
            int cpt = 0;
            try
            {
                foreach (var T in Taux) cpt++;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cpt > 0)
                    GetFirstTaux = Taux[0];
                else
                    GetFirstTaux = Taux[0];
            }
            return GetFirstTaux;
        }

        /// <summary>
        /// Extension method bounding val to [min, max]; 5.Clamp(0, 3) gives 3.
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }

        internal static bool IsIndexed(double[] Indexation)
        {
            int i = 0;

            try
            {
                // Only even positions are read, which are the rates in the rate, duration, ...,
                // rate layout, so {0, 5, 0.02} counts as indexed.
                for (i = 0; i < Indexation.Length; i = i + 2)
                {
                    if (Indexation[i] != 0) return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        /// <summary>
        /// Multiplies 1 + rate for kk = First, First + 1, ... up to Last, and gives 1 when Last is
        /// below First. Example at a flat 2 percent with First 1 and Last 3: 1.02^3 = 1.061208.
        /// </summary>
        internal static double FindIndex(double First, double Last, double[] Indexation)
        {
            double FindIndex = 0;
            double factor = 0;

            double kk = 0;

            factor = 1;

            if (Last >= First)
            {
                for (kk = First; kk <= Last; kk++)
                {
                    factor = factor * (1 + FindTaux(kk, Indexation));
                }
            }

            FindIndex = factor;
            return FindIndex;
        }

        internal static double FindTaux(double Dur, double[] Taux)
        {
            double FindTaux = 0;
            int cpt;
            int T;
            double CumDur;
            double LastCumDur = 0;

            cpt = Taux.Length;

            if (cpt > 0)
            {
                FindTaux = Taux[0];
                CumDur = 0;
                // Keeps the rate of the segment whose range (LastCumDur, CumDur] holds Dur.
                // Example {0.03, 5, 0.04, 10, 0.05}: Dur 3 gives 0.03, Dur 7 gives 0.04, Dur above
                // 15 gives the last element 0.05, and Dur 0 or below keeps Taux[0].
                for (T = 2; T <= cpt; T = T + 2)
                {
                    CumDur = CumDur + Taux[T - 1];
                    if ((Dur <= CumDur) & (Dur > LastCumDur))
                    {
                        FindTaux = Taux[T - 2];
                    }
                    LastCumDur = CumDur;
                }
                if (Dur > CumDur)
                {
                    FindTaux = Taux[cpt - 1];
                }
            }
            else
            {
                // An empty array reaches this line and throws IndexOutOfRangeException.
                FindTaux = Taux[0];
            }
            return FindTaux;
        }

        internal static int CIAStandard(DateTime Dt)
        {
            int CIAStandard = 0;
            double Year = 0;
            double Month = 0;

            Year = Dt.Year;
            Month = Dt.Month;

            // Branches are tested in ascending order, so each later test only sees later years,
            // and the boundary years are split by month; for instance, the <= 2008 branch only
            // sees years after 2005.
            if (Year < 1993)
            {
                CIAStandard = 1988;
            }
            else if (Year == 1993)
            {
                if (Month < 9)
                    CIAStandard = 1988;
                else
                    CIAStandard = 1993;
            }
            else if (Year < 2005)
            {
                CIAStandard = 1993;
            }
            else if (Year == 2005)
            {
                if (Month < 2)
                    CIAStandard = 1993;
                else
                    CIAStandard = 2005;
            }
            else if (Year <= 2008)
            {
                CIAStandard = 2005;
            }
            else if (Year == 2009)
            {
                if (Month < 4)
                    CIAStandard = 2005;
                else
                    CIAStandard = 2009;
            }
            else
            {
                CIAStandard = 2009;
            }
            return CIAStandard;
        }

        internal static string FillGrid(string St, string Filler, int Lon)
        {
            string FillGrid = null;
            FillGrid = St;

            // Prepends Filler until the length reaches Lon: ("7", "0", 3) gives "007", while a
            // two-character filler can overshoot, ("7", "ab", 4) giving "abab7".
            for (; FillGrid.Length < Lon; FillGrid = Filler + FillGrid) { }

            return FillGrid;
        }

        internal static T MAX<T>(T a, T b) where T : IComparable
        {
            // On a tie both MAX and MIN return a.
            return a.CompareTo(b) < 0 ? b : a;
        }

        internal static T MIN<T>(T a, T b) where T : IComparable
        {
            return a.CompareTo(b) > 0 ? b : a;
        }

        internal static double interpolateLx(double[] lx1, double age)
        {
            // Position k + 1 holds age k, so age 65.25 gives 0.75 * lx1[66] + 0.25 * lx1[67]. Ages
            // just under 121 need at least 123 entries, and age 121 or more, or an array of fewer
            // than two values, gives 0.
            if (age >= 121 || lx1.Length <= 1) return (0);

            int entier = (int)Math.Floor(age);
            double ageFraction = age - entier;

            return (1 - ageFraction) * lx1[entier + 1] + ageFraction * lx1[entier + 2];
        }

        internal static string zzNomQx(double Sexe, string NomQx = "")
        {

            // Pour eviter le message expert dans PterParamQx
            string zzNomQx = NomQx;
            // An empty name falls back to Globals.CstNomQx, and Sexe 1 or 2 adds that digit after
            // "Q", e.g. ("T", 2) gives "TQ2"; any other Sexe adds no digit.
            if (NomQx.Length == 0)
                zzNomQx = Globals.CstNomQx;

            zzNomQx = zzNomQx + "Q";

            if (Sexe == 1)
                zzNomQx = zzNomQx + "1";
            else if (Sexe == 2)
                zzNomQx = zzNomQx + "2";

            return zzNomQx;
        }

        internal static string FindScaleTab(string ScaleName, int Starting = 0, int Ending = 0)
        {
            string FindScaleTab = "";

            // Equal bounds, including both defaulted to 0, give the fixed Qx sheet prefix.
            // Otherwise ScaleName becomes the sheet name, closed by character codes 39 and 33, an
            // apostrophe and an exclamation mark. A "MY_" prefix selects the alternate workbook in
            // both cases.
            if (Starting == Ending)
            {
                if (ScaleName.StartsWith("MY_"))
                {
                    FindScaleTab = (Globals.CstMy_QxWS);
                }
                else
                {
                    FindScaleTab = (Globals.CstQxWS);
                }
                return FindScaleTab;
            }
            else
            {
                if (ScaleName.StartsWith("MY_"))
                {
                    FindScaleTab = (Globals.CstMy_ScaleWS + ScaleName + Convert.ToChar(39) + Convert.ToChar(33));
                }
                else
                {
                    FindScaleTab = (Globals.CstScaleWS + ScaleName + Convert.ToChar(39) + Convert.ToChar(33));
                }
                return FindScaleTab;
            }
        }

        internal static double VT(double[] d_interet, double d_zDur)
        {
            double v = 0;
            double zVT = 1;
            double zDur;

            zDur = d_zDur;

            if (d_interet.Length > 2)
            {

                // Each rate, duration pair discounts over min(remaining, duration) at its rate,
                // and the time left over uses the last element. Example {0.03, 5, 0.04} at t 7: 1
                // / (1.03^5 * 1.04^2).
                for (int i = 0; i < d_interet.Length - 2; i += 2)
                {
                    var zp = Utility.MIN(zDur, d_interet[i + 1]);
                    zVT = zVT / (Math.Pow(1 + d_interet[i], zp));
                    zDur = Utility.MAX(0, zDur - d_interet[i + 1]);
                }

                v = zVT / (Math.Pow(1 + d_interet[d_interet.Length - 1], zDur));
            }
            else
            {
                // With two or fewer elements, position 0 is a flat rate. In either branch a
                // negative time gives a factor above 1, e.g. -1 at a 2 percent first rate gives
                // 1.02.
                v = zVT / (Math.Pow(1 + d_interet[0], zDur));
            }

            return v;
        }
    }
}
