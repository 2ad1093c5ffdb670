/*
 * Paging request for product attributes, narrowed by an optional name filter.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Models.ProductAttribute
{
    public class ProductAttributeQueryModel : PaginationRequest
    {
        public string Name { get; set; }
    }
}
