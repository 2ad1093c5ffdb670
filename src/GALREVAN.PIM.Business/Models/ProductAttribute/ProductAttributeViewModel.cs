/*
 * Display model for one product attribute, carrying its settings and the list of value entities
 * attached to it.
 */
using System;
using System.Collections.Generic;
using GALREVAN.PIM.Entities;

namespace GALREVAN.PIM.Business.Models.ProductAttribute
{
    public class ProductAttributeViewModel: BaseViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int? Sequence { get; set; }
        public string CreateVariant { get; set; }
        public string Type { get; set; }
        public bool Active { get; set; }
        public string Metadata { get; set; }

        /// <summary>
        /// Holds entity objects directly rather than view models, and is null until assigned.
        /// </summary>
        public List<ProductAttributeValue> ListProductAttributeValuesDetails { get; set; }
    }
}
