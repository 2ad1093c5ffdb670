/*
 * Paging request extended with a Name field for unit category queries.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Models
{
    public class UomCategoryQueryModel : PaginationRequest
    {
        public string Name { get; set; }
    }
}
