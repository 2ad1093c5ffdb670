/*
 * Edit request carrying a template, its variants, a flag named IsEditProduct and a flat list of
 * attribute value strings.
 */
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models.ProductTemplate
{
    public class EditProductTemplateRequestModel
    {
        public ProductTemplateModel ProductTemplate { get; set; }
        public List<ProductProductModel> ProductProducts { get; set; }
        public bool IsEditProduct { get; set; }
        public List<string> AllAttributeValues { get; set; }
    }
}
