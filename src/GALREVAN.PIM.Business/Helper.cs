/*
 * Static helpers that normalise list sort strings, parse loosely formatted date strings and read
 * NPOI spreadsheet cells as text, all returning a fallback value instead of failing on bad input.
 */
using System;
using GALREVAN.Metadata.Models;
using GALREVAN.PIM.Models;
using NPOI.SS.UserModel;

namespace GALREVAN.PIM.Business
{
    public static class Helper
    {
        /// <summary>
        /// Expects a direction sign followed by a property name, and upper-cases the name's first
        /// letter so that "-createdDate" becomes "-CreatedDate"; null or empty input is returned
        /// unchanged.
        /// </summary>
        public static string FormatSortInput(string sort)
        {
            if (!string.IsNullOrEmpty(sort))
            {
                // A leading space is turned back into '+', because URL query decoding turns '+'
                // into a space: " name" becomes "+name", then "+Name".
                sort = sort.IndexOf(" ") == 0 ? sort.Replace(" ", "+") : sort;
                string flag = sort[1].ToString().ToUpper();
                sort = sort.Remove(1, 1);
                sort = sort.Insert(1, flag);
            }
            return sort;
        }
        /// <summary>
        /// Returns null rather than throwing on null, empty or unparseable input.
        /// </summary>
        public static DateTime? TryParseDateTime(string? dateTimeStr)
        {
            try
            {
                var culture = new System.Globalization.CultureInfo("vi-vn");
                // With this pattern, "05/03/2020" reads as 5 March, day first.
                culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                // The fallback below parses only the first 10 characters with the current culture;
                // an input shorter than 10 characters that fails this parse ends in the catch and
                // yields null.
                if (DateTime.TryParse(dateTimeStr, culture.DateTimeFormat, System.Globalization.DateTimeStyles.None, out DateTime dt))
                {
                    return dt;
                }
                //2018-11-19T10:47:27.391Z
                else if (!string.IsNullOrEmpty(dateTimeStr) && DateTime.TryParse(dateTimeStr.Substring(0, 10), out DateTime dt2))
                {
                    return dt2;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Formula cells are read by the type of their cached result, so no formula is evaluated
        /// here.
        /// </summary>
        public static string ConvertCellValueToString(ICell cell)
        {
            if (cell == null)
            {
                return string.Empty;
            }
            switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
            {
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    // Date cells are numeric in the sheet, so they come out as their numeric
                    // value, not as a formatted date.
                    return cell.NumericCellValue.ToString();
                case CellType.Boolean:
                    return cell.BooleanCellValue.ToString();
                case CellType.Blank:
                    return string.Empty;
                // Error and any other cell types give an empty string, as blanks do.
                default:
                    return string.Empty;
            }
        }

    }
}
