/*
 * Paging request extended with a Name field for attribute-value queries.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductAttributeValueQueryModel : PaginationRequest
    {
        public string Name { get; set; }
    }
}
