/*
 * Paging request for product attribute values, adding a name filter.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Implementations
{
    public class ProductAttributeValueQueryModel : PaginationRequest
    {
        public string Name { get; set; }
    }

}
