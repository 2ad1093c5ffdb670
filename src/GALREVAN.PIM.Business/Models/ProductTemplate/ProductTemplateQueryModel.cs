/*
 * Paging request for product templates with an optional name filter.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business.Models.ProductTemplate
{
    public class ProductTemplateQueryModel : PaginationRequest
    {
        public string Name { get; set; }
    }
}
