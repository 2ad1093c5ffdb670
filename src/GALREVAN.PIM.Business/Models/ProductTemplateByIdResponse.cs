/*
 * Groups a template model with the attribute selections of that template.
 */
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductTemplateByIdResponse
    {
        public ProductTemplateModel ProductTemplate { get; set; }
        public List<TemplateAttributeModel> Attributes { get; set; }
    }
}
