/*
 * Request bodies for creating and editing a template with its products, plus an id-and-name pair
 * for attribute values.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class CreateProductTemplateRequestModel
    {
        public ProductTemplateModel ProductTemplate { get; set; }
        public List<ProductProductModel> ProductProducts { get; set; }
    }
    public class EditProductTemplateRequestModel
    {
        public ProductTemplateModel ProductTemplate { get; set; }
        public List<ProductProductModel> ProductProducts { get; set; }
        /// <summary>
        /// On edit, a boolean flag and a list of attribute-value strings are sent along with the
        /// template and its products.
        /// </summary>
        public bool IsEditProduct { get; set; }
        public List<string> AllAttributeValues { get; set; }
    }
    public class ProductAttributeValueModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
