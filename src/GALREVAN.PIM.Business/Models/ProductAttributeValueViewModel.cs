/*
 * Flat row pairing a product id with an attribute label and a value label, all as plain strings.
 */
using System;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductAttributeValueViewModel
    {
        public Guid ProductProductId { get; set; }
        public string ProductAttribute { get; set; }
        public string ProductAttributeValue { get; set; }
    }
}
