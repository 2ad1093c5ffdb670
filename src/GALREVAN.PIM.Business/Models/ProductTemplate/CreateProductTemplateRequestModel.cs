/*
 * Create request pairing one product template with its list of product variants.
 */
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models.ProductTemplate
{
    public class CreateProductTemplateRequestModel
    {
        public ProductTemplateModel ProductTemplate { get; set; }
        public List<ProductProductModel> ProductProducts { get; set; }
    }
}
