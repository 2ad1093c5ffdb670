/*
 * Entities for unit-of-measure categories and the units in each, joined by UomUom.CategoryId. Both
 * derive from BaseEntity, so each gets the JSON metadata column configured in the context.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.PIM.Entities
{
    public class UomCategory : BaseEntity
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string MeasureType { get; set; }
    }

    public class UomUom : BaseEntity
    {
        public Guid Id { get; set; }
        public Guid? CategoryId { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string UomType { get; set; }
        public string MeasureType { get; set; }
        /// <summary>
        /// Factor and Rounding are nullable decimals, so a unit row may hold neither.
        /// </summary>
        public decimal? Factor { get; set; }
        public decimal? Rounding { get; set; }
        public bool Active { get; set; }
        public int? Order { get; set; }
        public bool? IsAutoGenerateLine { get; set; }
    }
}

namespace GALREVAN.PIM.Entities.Settings { }
