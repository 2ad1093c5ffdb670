/*
 * Paging request extended with a Name field for template queries.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductTemplateQueryModel : PaginationRequest
    {
        public string Name { get; set; }
    }
}
