/*
 * Product view models: a base type with id, name and code, and a fuller view that adds template,
 * unit, price, cost, attribute values and image.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductProductBaseViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DefaultCode { get; set; }
    }
    public class ProductProductViewModel : ProductProductBaseViewModel
    {
        public Guid? ProductTmplId { get; set; }
        public Guid? UomId { get; set; }
        /// <summary>
        /// ListPrice is a non-nullable decimal, while Cost is a nullable double, so the two values
        /// differ in both type and nullability.
        /// </summary>
        public decimal ListPrice { get; set; }
        public double? Cost { get; set; }
        public List<ProductAttributeValueViewModel> ListAttributeValues { get; set; }
        public string VariantFullName { get; set; }
        /// <summary>
        /// FullName is read-only and computed on each read. When VariantFullName is null or empty
        /// it returns Name. Otherwise it appends the variant in parentheses, so "Shirt" with "Red,
        /// L" gives "Shirt (Red, L)".
        /// </summary>
        public string FullName { get
            {
                if (string.IsNullOrEmpty(VariantFullName))
                {
                    return Name;
                }
                else
                {
                    return $"{Name} ({VariantFullName})";
                }
            }
        }
        public string UomName { get; set; }
        public string ImgPath { get; set; }
    }
}
