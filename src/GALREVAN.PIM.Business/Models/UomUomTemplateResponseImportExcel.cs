/*
 * Result shapes for an Excel import of units: a summary with row counts, and one record per row
 * holding the parsed unit fields and the error messages for that row.
 */
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class UomUomTemplateResponseImportExcel
    {
        public int TotalRows { get; set; }
        public int TotalValidRows { get; set; }
        public int TotalInvalidRows { get; set; }
        public List<UomUomImportExcelRow> Rows { get; set; } = new List<UomUomImportExcelRow>();
    }

    public class UomUomImportExcelRow
    {
        public int RowIndex { get; set; }
        public string Name { get; set; }
        public string CategoryName { get; set; }
        public string UomType { get; set; }
        public decimal? Factor { get; set; }
        public decimal? Rounding { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// This starts as an empty list, so messages can be added without a null check.
        /// </summary>
        public List<string> Errors { get; set; } = new List<string>();
    }
}
