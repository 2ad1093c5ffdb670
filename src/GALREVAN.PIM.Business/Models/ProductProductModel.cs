/*
 * Input shape of a single product variant within a template request, with its attribute references
 * held as strings.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductProductModel
    {
        public Guid Id { get; set; }
        public string DefaultCode { get; set; }
        public Guid? ProductTmplId { get; set; }
        public bool Active { get; set; }
        public string Barcode { get; set; }
        /// <summary>
        /// Attribute references are plain strings, not Guids.
        /// </summary>
        public List<string> ProductAttributeRefs { get; set; }
    }
}
