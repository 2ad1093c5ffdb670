/*
 * Paging request with a list of attribute-value strings to filter products by.
 */
using GALREVAN.Framework.Common;
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductProductQueryModel : PaginationRequest
    {
        public List<string> ListAttributeValue { get; set; }
    }
}
