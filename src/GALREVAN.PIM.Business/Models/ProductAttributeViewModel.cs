/*
 * Read shape of an attribute, returned by ProductAttributeService.GetByIdAsync. It carries the
 * attribute's fields and, where rows exist, its value entities.
 */
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductAttributeViewModel : BaseViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int? Sequence { get; set; }
        public string CreateVariant { get; set; }
        public string Type { get; set; }
        public bool Active { get; set; }
        public string Metadata { get; set; }
        /// <summary>
        /// The list holds entity objects, not view models. It is filled only when the attribute has
        /// at least one value row.
        /// </summary>
        public List<ProductAttributeValue> ListProductAttributeValuesDetails { get; set; }
    }
}
