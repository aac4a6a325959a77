// Stand-in for Microsoft.Office.Interop.Excel's WorksheetFunction: VLookup, Match, Min and Max computed on the cells.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class WorksheetFunction
    {
        internal WorksheetFunction() { }

        /// <summary>
        /// The value in column Arg3 of the first row whose first cell is Arg1 (Arg4 true: the last row not above it); throws when there is none.
        /// </summary>
        public dynamic VLookup(object Arg1, object Arg2, object Arg3, object Arg4 = null)
        {
            var table = (XlRange)Arg2;
            int column = Convert.ToInt32(Arg3);
            var keys = Enumerable.Range(table.Row1, table.Row2 - table.Row1 + 1).Select(r => table.CellValue(r, table.Col1));
            int found = Find(Arg1, keys, Arg4 is bool approximate && approximate);
            if (found < 0 || column < 1 || column > table.Col2 - table.Col1 + 1)
                throw new COMException("Unable to get the VLookup property of the WorksheetFunction class");
            return table.CellValue(table.Row1 + found, table.Col1 + column - 1);
        }

        /// <summary>
        /// The 1-based position of Arg1 in a row or column (Arg3 0: exact; 1: the last not above it); throws when there is none.
        /// </summary>
        public double Match(object Arg1, object Arg2, object Arg3 = null)
        {
            int found = Find(Arg1, ((XlRange)Arg2).UsedValues(), Convert.ToInt32(Arg3 ?? 1) == 1);
            if (found < 0)
                throw new COMException("Unable to get the Match property of the WorksheetFunction class");
            return found + 1;
        }

        static int Find(object key, IEnumerable<object> values, bool approximate)
        {
            int i = 0, last = -1;
            foreach (object v in values)
            {
                int? cmp = Compare(v, key);
                if (cmp == 0)
                    return i;
                if (approximate && cmp < 0)
                    last = i;
                i++;
            }
            return approximate ? last : -1;
        }

        static int? Compare(object cell, object key)
        {
            if (cell is string s && key is string k)
                return string.Compare(s, k, StringComparison.OrdinalIgnoreCase);
            double? a = Number(cell), b = Number(key);
            return a.HasValue && b.HasValue && !(key is string) && !(cell is string) ? a.Value.CompareTo(b.Value) : (int?)null;
        }

        static double? Number(object v)
        {
            if (v is DateTime d) return d.ToOADate();
            if (v is bool || v == null) return null;
            return v is IConvertible c && !(v is string) ? Convert.ToDouble(c) : (double?)null;
        }

        public double Min(params object[] args) => Numbers(args).DefaultIfEmpty(0).Min();

        public double Max(params object[] args) => Numbers(args).DefaultIfEmpty(0).Max();

        /// <summary>
        /// The numbers and dates among the arguments and the cells of the ranges among them; Type.Missing is passed over.
        /// </summary>
        static IEnumerable<double> Numbers(object[] args)
        {
            foreach (object arg in args)
            {
                IEnumerable<object> values = arg is XlRange r ? r.UsedValues() : new[] { arg };
                foreach (object v in values)
                {
                    double? n = Number(v);
                    if (n.HasValue)
                        yield return n.Value;
                }
            }
        }
    }
}
