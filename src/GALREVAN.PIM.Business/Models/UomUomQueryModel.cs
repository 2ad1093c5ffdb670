/*
 * Paging request with optional filters for units of measure: name, type, measure type, category
 * and active flag.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Models
{
    public class UomUomQueryModel : PaginationRequest
    {
        public string Name { get; set; }
        public string UomType { get; set; }
        public string MeasureType { get; set; }
        public Guid? CategoryId { get; set; }
        /// <summary>
        /// Active is a nullable bool, so a request can leave this filter unset instead of sending
        /// true or false.
        /// </summary>
        public bool? Active { get; set; }
    }
}
