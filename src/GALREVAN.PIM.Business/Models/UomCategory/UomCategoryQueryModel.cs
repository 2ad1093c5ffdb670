/*
 * Paging request for Uom categories, filtered by an optional name.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Models.UomCategory
{
    public class UomCategoryQueryModel : PaginationRequest
    {
        public string Name { get; set; }
    }
}
