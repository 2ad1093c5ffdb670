/*
 * Query filters and view shapes for product attributes and their values. Most query models extend
 * PaginationRequest and add optional filter fields that default to null. ProductAttributeV2Model
 * carries whole ProductAttributeValue entities, while ProductAttributeV2SelectedModel holds only
 * the chosen value ids for one attribute, the form that ProductTemplateV2ResponseModel uses.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Models
{
    public class ProductAttributeQueryModel : PaginationRequest
    {
        public Guid? ProductAttributeId { get; set; }
        /// <summary>
        /// This is a List, while the value query model's ListId is an IEnumerable, so the two
        /// cannot be assigned to each other without conversion.
        /// </summary>
        public List<Guid> ListId { get; set; }
        public string Type { get; set; }
        public bool? IsActive { get; set; }
    }

    public class ProductAttributeViewModel
    {
        public Guid Id { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? Order { get; set; }
        public int? Sequence { get; set; }
        public string CreateVariant { get; set; }
        public bool IsActive { get; set; }
        public string MetadataContent { get; set; }
        /// <summary>
        /// MetadataContent is a string that sits next to the parsed MetadataContentObjs list;
        /// nothing in this file ties the two together.
        /// </summary>
        public List<MetadataValue> MetadataContentObjs { get; set; }
        /// <summary>
        /// Entity objects are exposed directly, so every ProductAttributeValue column, including
        /// the BaseEntity members, is part of this view.
        /// </summary>
        public List<ProductAttributeValue> ListProductAttributeValuesDetails { get; set; }
    }

    public class ProductAttributeV2Model
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public List<ProductAttributeValue> ProductAttributeValues { get; set; }
    }

    public class ProductAttributeV2SelectedModel
    {
        public Guid Id { get; set; }
        public List<Guid> ProductAttributeValues { get; set; }
    }

    public class ProductAttributeValueQueryModel : PaginationRequest
    {
        public List<Guid> AttributeIds { get; set; }
        public IEnumerable<Guid> ListId { get; set; }
        public bool? IsActive { get; set; }
    }

    public class ProductAttributeValuesViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Unlike the other query models here, this one has no paging base. Its three id lists match
    /// the relation entity's ProductProductId, ProductTmpId and ProductAttributeValueId columns.
    /// </summary>
    public class ProductAttributeValueProductProductRelQueryModel
    {
        public List<Guid> ProductProductIds { get; set; }
        public List<Guid> ProductTemplateIds { get; set; }
        public List<Guid> ProductAttributeValueIds { get; set; }
    }
}
