/*
 * Models for product variants: a paged query with full-text, attribute, id, category and metadata
 * filters; an update shape for code, cost and attachment with FromDate and ToDate; and several
 * read shapes. ProductProductWithTemplateInfoViewModelV2 and ProductProductRequestModel inherit
 * the ProductProduct entity, so they carry all of its columns plus template or attribute extras.
 * The request form is what ProductTemplateRequestModel holds for each variant.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Metadata.Models.Query;
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Models
{
    /// <summary>
    /// IMetadataQueryModel is met through the MetaDataQueries list.
    /// </summary>
    public class ProductProductQueryModel : PaginationRequest, IMetadataQueryModel
    {
        public string FullTextSearch { get; set; }
        public List<string> ListAttributeValue { get; set; }
        public List<Guid> ListId { get; set; }
        public string Type { get; set; }
        public bool? Active { get; set; }
        public Guid? ProductTmplId { get; set; }
        public List<MetadataQuery> MetaDataQueries { get; set; }
        public List<Guid> ApplicationIds { get; set; }
        public Guid? CompanyBranchId { get; set; }
        public List<Guid> ProductCategoryIds { get; set; }
        /// <summary>
        /// UserId is a string, while every other id in this query is a Guid.
        /// </summary>
        public string UserId { get; set; }
        /// <summary>Property name of ProductProductViewModel and the text its value must contain</summary>
        public Dictionary<string, string> ClientInputs { get; set; }
    }

    public class ProductProductUpdateModel
    {
        public string DefaultCode { get; set; }
        /// <summary>
        /// Cost is a double, the same as the entity's Cost column.
        /// </summary>
        public double? Cost { get; set; }
        public string MessageMainAttachmentPath { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }

    public class ProductProductViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DefaultCode { get; set; }
        public string VariantFullName { get; set; }
        public Guid? ProductTmplId { get; set; }
        public string ProductTmplName { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryName { get; set; }
        public Guid? UomId { get; set; }
        public string UomName { get; set; }
        public decimal? ListPrice { get; set; }
        public double? Cost { get; set; }
        /// <summary>
        /// Unlike the request model's list, this one has no initializer and stays null unless
        /// filled.
        /// </summary>
        public List<Guid> ProductAttributeRefs { get; set; }
    }

    public class ProductProductResponseModelV2
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public string Type { get; set; }
        public string DefaultCode { get; set; }
        public string VariantFullName { get; set; }
        public Guid? ProductTmplId { get; set; }
        public string ProductTmplName { get; set; }
        public double? Cost { get; set; }
        /// <summary>
        /// ListPrice is a non-nullable decimal here, while the template's ListPrice is nullable, so
        /// a missing list price cannot be carried as null and shows as 0 unless something else is
        /// set.
        /// </summary>
        public decimal ListPrice { get; set; }
        public Guid? UomId { get; set; }
        public string UomName { get; set; }
        public string ImageUrl { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public List<MetadataValue> MetadataContentObjs { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryName { get; set; }
    }

    /// <summary>
    /// Because it inherits the entity, this view also exposes IsDeleted, cost fields and the
    /// BaseEntity members. It adds template columns that ProductProduct itself does not have.
    /// </summary>
    public class ProductProductWithTemplateInfoViewModelV2 : ProductProduct
    {
        public Guid? UomId { get; set; }
        public Guid? UomPoId { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string ProductTmplName { get; set; }
        public string ProductTmplDefaultCode { get; set; }
        public Guid? ProductTmplProductTypeId { get; set; }
        public string ProductTmplProductTypeName { get; set; }
        /// <summary>
        /// The attribute values are reduced to id and name pairs here.
        /// </summary>
        public List<ProductAttributeValuesViewModel> ProductAttributeValues { get; set; }
    }

    public class ProductProductRequestModel : ProductProduct
    {
        /// <summary>
        /// The list starts empty, so a variant request without attribute refs still has a list to
        /// iterate.
        /// </summary>
        public List<Guid> ProductAttributeRefs { get; set; } = new List<Guid>();
    }
}
