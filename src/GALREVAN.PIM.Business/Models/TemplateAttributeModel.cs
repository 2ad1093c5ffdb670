/*
 * Holds one template attribute: its id, the chosen value ids and the id-and-name options available
 * for selection.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class TemplateAttributeModel
    {
        public TemplateAttributeModel() { }
        public Guid Id { get; set; }
        public List<Guid> Values { get; set; }
        public List<ProductAttributeValueModel> AttributeValueSelects { get; set; }
    }
}
