/*
 * Read shape of a unit of measure, with its category id and category name, nullable decimal factor
 * and rounding, type strings and metadata text.
 */
using System;

namespace GALREVAN.PIM.Business.Models
{
    public class UomUomViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Factor and Rounding are nullable decimals, so an unset value can be told apart from
        /// zero.
        /// </summary>
        public decimal? Factor { get; set; }
        public decimal? Rounding { get; set; }
        public bool Active { get; set; }
        public string UomType { get; set; }
        public string MeasureType { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string Metadata { get; set; }
    }
}
