/*
 * Helper routines for the menus: reading id values from column A of the "Data" sheet, turning an
 * id list such as "1-5,9" into a set, and tidying names and column letters for Excel. SelectIDS
 * proposes the min-max span of column A and reports through its ref argument whether the user kept
 * it. DecomposeList expands the returned text, and CountIDs counts the Data rows whose id is in
 * that set.
 */
using ActuarialExcelAddin.Forms;

using Microsoft.Office.Interop.Excel;

using System;
using System.Windows.Forms;

using Utilities;

using Excel = Microsoft.Office.Interop.Excel;

namespace ActuarialExcelAddin.Menus
{
    public class MenuFunctionsUtilities
    {
        /// <summary>
        /// Returns the id list confirmed in the SelectID dialog, or "" on cancel, and id_type is
        /// left unchanged in that case. Otherwise id_type becomes All if the proposed text was kept
        /// exactly and Test for any edit.
        /// </summary>
        public static string SelectIDS(ref ID_Type id_type)
        {
            Excel.Application xlApp = Globals.ThisAddIn.Application;
            Excel.Worksheet xlDataSheet = xlApp.Worksheets["Data"];
            if (xlDataSheet != null)
            {
                Excel.Range Range = xlDataSheet.get_Range("A1", Type.Missing);
                Range = Range.get_Range(Range, Range.get_End(Excel.XlDirection.xlDown));
                // Min and Max skip text cells, so a header in A1 is ignored; ids 3 to 250 give the
                // proposal "3-250".
                double x = xlApp.WorksheetFunction.Min(Range);
                double y = xlApp.WorksheetFunction.Max(Range);
                string all_string = $"{x}-{y}";
                SelectID select_id_dialog = new SelectID() { DefaultValue = all_string };
                if (select_id_dialog.ShowDialog() == DialogResult.Cancel)
                    return "";
                if (select_id_dialog.DefaultValue.Equals(all_string))
                {
                    id_type = ID_Type.All;
                }
                else
                {
                    id_type = ID_Type.Test;
                }
                return (select_id_dialog.DefaultValue);
            }
            return "";
        }

        /// <summary>
        /// Counts rows from row 2 downward whose id is a key of ids, so an id repeated in column A
        /// counts each time; a non-integer cell makes Convert.ToInt32 throw.
        /// </summary>
        public static int CountIDs(System.Collections.Generic.Dictionary<int, bool> ids)
        {
            int nb_ids = 0;

            Excel.Application xlApp = Globals.ThisAddIn.Application;
            int row = 2;
            string id = Convert.ToString(xlApp.get_Range("Data!A" + Convert.ToString(row)).Value);

            while (id != null)
            {
                int realid = Convert.ToInt32(id);
                if (ids.ContainsKey(realid))
                {
                    nb_ids++;
                }
                row++;
                id = Convert.ToString(xlApp.get_Range("Data!A" + Convert.ToString(row)).Value);
            }
            return nb_ids;
        }
        /// <summary>
        /// Names.Item throws for an unknown name, so any exception is read as the name being
        /// absent.
        /// </summary>
        public static bool RangeNameExists(string name)
        {
            try
            {
                _ = Globals.ThisAddIn.Application.Names.Item(name);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the active workbook lacks the sheet or any other
        /// error occurs.
        /// </summary>
        public static Excel.Worksheet FindWorksheet(string name)
        {
            try
            {
                return ((Excel.Worksheet)Globals.ThisAddIn.Application.ActiveWorkbook.Worksheets[name]);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Grows start down to the end of its filled block, then to the right, giving the table
        /// rectangle; a blank cell stops either step early.
        /// </summary>
        public static Excel.Range SelectDownRight(Excel.Worksheet worksheet, string start)
        {
            Excel.Range Range = worksheet.Range[start];
            Range = worksheet.Range[Range, Range.End[Excel.XlDirection.xlDown]];
            Range = worksheet.Range[Range, Range.End[Excel.XlDirection.xlToRight]];
            return (Range);
        }

        /// <summary>
        /// Parses comma-separated ids and inclusive ranges into a set held as dictionary keys.
        /// Example: "7,5-3" gives 7,3,4,5, with the reversed range swapped; overlapping pieces just
        /// rewrite keys. An empty or non-numeric piece throws FormatException.
        /// </summary>
        public static System.Collections.Generic.Dictionary<int, bool> DecomposeList(string list)
        {
            System.Collections.Generic.Dictionary<int, bool> new_list = new System.Collections.Generic.Dictionary<int, bool>();
            string[] pieces = list.Split(',');
            //For each section of the list, get each id of it.
            foreach (string piece in pieces)
            {
                //If it is a range in the form xxxxx-xxxxx
                if (piece.Contains("-"))
                {
                    int Min = Convert.ToInt32(piece.Split('-')[0]); //The first operant
                    int Max = Convert.ToInt32(piece.Split('-')[1]); //The second operant
                    if (Min > Max)
                    {
                        int temporary = Min;
                        Min = Max;
                        Max = temporary;
                    }
                    for (int i = Min; i <= Max; i++)
                    {
                        new_list[i] = true;
                    }
                }
                //It is a single number xxxxx
                else
                {
                    new_list[Convert.ToInt32(piece)] = true;
                }
            }
            return new_list;
        }

        /// <summary>
        /// Keeps ASCII letters and digits, maps characters in the listed code-point ranges to the
        /// plain vowel shown, and drops everything else. Example: "Rate 2,5%" becomes "Rate25", or
        /// "Rate25_" when new_clean_string is set.
        /// </summary>
        public static string CleanString(string Nom)
        {
            string s = "";
            foreach (char ch in Nom)
            {
                if (ch >= '0' && ch <= '9')
                {
                    s = s + ch.ToString();
                }
                else if (ch >= 'a' && ch <= 'z')
                {
                    s = s + ch.ToString();
                }
                else if (ch >= 'A' && ch <= 'Z')
                {
                    s = s + ch.ToString();
                }
                else if (ch >= 0xe0 && ch <= 0xe4)
                {
                    s += "a";
                }
                else if (ch >= 0xe8 && ch <= 0xeb)
                {
                    s += "e";
                }
                else if (ch >= 0xec && ch <= 0xef)
                {
                    s += "i";
                }
                else if (ch >= 0xf2 && ch <= 0xf6)
                {
                    s += "o";
                }
                else if (ch >= 0xf9 && ch <= 0xfc)
                {
                    s += "u";
                }
                else if (ch >= 0xc0 && ch <= 0xc4)
                {
                    s += "A";
                }
                else if (ch >= 0xc8 && ch <= 0xcb)
                {
                    s += "E";
                }
                else if (ch >= 0xcc && ch <= 0xcf)
                {
                    s += "I";
                }
                else if (ch >= 0xd2 && ch <= 0xd6)
                {
                    s += "O";
                }

                else if (ch >= 0xd9 && ch <= 0xdc)
                {
                    s += "U";
                }
            }
            if (Utilities.Properties.Settings.Default.new_clean_string)
                s += "_";
            return s;
        }

        /// <summary>
        /// Converts a 1-based column number to Excel letters, recursing on (col-1)/26. Example: col
        /// 28 gives c3 = 1 and c2 = 1, so "A" + "B" = "AB"; col 52 gives "AZ"; col 26 stays "Z".
        /// </summary>
        public static string ColToLetter(int col)
        {
            char[] lett = new char[26] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };

            int c3 = Convert.ToInt32(Math.Floor((col - 1) / 26f));

            int c2 = col - c3 * 26 - 1;

            string letter = null;
            if (col > 26)
            {
                letter = ColToLetter(c3) + Convert.ToString(lett[c2]);
            }
            else
            {
                letter = Convert.ToString(lett[c2]);
            }
            return letter;
        }

        /// <summary>
        /// Adds txt as a hidden comment on A1, shown on hover; Excel's AddComment fails if A1
        /// already has a comment.
        /// </summary>
        public static void InsertComment(Excel.Worksheet toComment, string txt)
        {
            toComment.get_Range("A1").AddComment(txt);
            toComment.get_Range("A1").Comment.Visible = false;
        }
        /// <summary>
        /// Result of SelectIDS: All when the proposed full span was kept, Test for an edited list.
        /// </summary>
        public enum ID_Type
        {
            All,
            Test
        }
    }
}
