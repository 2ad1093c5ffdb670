/*
 * Minimal id and name pair for an attribute value, used by TemplateAttributeModel for selection
 * lists.
 */
using System;

namespace GALREVAN.PIM.Business.Models.ProductTemplate
{
    public class ProductAttributeValueModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
