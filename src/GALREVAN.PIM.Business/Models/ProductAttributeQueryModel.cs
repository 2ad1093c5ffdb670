/*
 * Paging request extended with a Name field for attribute queries.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductAttributeQueryModel : PaginationRequest
    {
        public string Name { get; set; }
    }
}
