/*
 * Entity classes for product templates and their variants (ProductProduct, linked by
 * ProductTmplId), price history per product, and product attributes with their values. Every link
 * is a plain Guid column and no navigation properties are declared, so any join has to be written
 * in query code. Five of the seven types derive from BaseEntity and so get the JSON metadata
 * column; the two Rel link types do not.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.PIM.Entities
{
    public class ProductTemplate : BaseEntity
    {
        /// <summary>
        /// Id is the primary key by EF Core naming convention, and EF Core generates a Guid on add
        /// when the value is left empty.
        /// </summary>
        public Guid Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DefaultCode { get; set; }
        public string HsCode { get; set; }
        /// <summary>
        /// ListPrice is a decimal here, while variant and history Cost values are doubles, so
        /// arithmetic that mixes them needs an explicit conversion.
        /// </summary>
        public decimal? ListPrice { get; set; }
        public Guid? UomId { get; set; }
        public Guid? UomPoId { get; set; }
        public Guid? CategoryId { get; set; }
        /// <summary>
        /// CategoryName is stored as its own column next to CategoryId and keeps whatever text was
        /// written; it is not looked up from the id.
        /// </summary>
        public string CategoryName { get; set; }
        public Guid? ProductTypeId { get; set; }
        public string ProductTypeName { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// IsDeleted is separate from Active. The context declares no query filter, so rows with
        /// IsDeleted set are still returned unless a query tests for it.
        /// </summary>
        public bool IsDeleted { get; set; }
    }

    public class ProductProduct : BaseEntity
    {
        public Guid Id { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// The column is nullable, so a variant row can exist without a template.
        /// </summary>
        public Guid? ProductTmplId { get; set; }
        public string DefaultCode { get; set; }
        public string VariantFullName { get; set; }
        public string Variants { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string MessageMainAttachmentPath { get; set; }
        public double? Cost { get; set; }
        public decimal? SalesCouterPrice { get; set; }
        public decimal? ResaleCouterPrice { get; set; }
        public bool IsDefault { get; set; }
        public bool Active { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class ProductPriceHistory : BaseEntity
    {
        public Guid Id { get; set; }
        public Guid? ProductId { get; set; }
        public double? Cost { get; set; }
        public DateTime? Datetime { get; set; }
    }

    public class ProductCategoryCompanyBranchRel
    {
        public Guid Id { get; set; }
        public Guid? ProductCategoryId { get; set; }
        public Guid? CompanyBranchId { get; set; }
    }

    public class ProductAttribute : BaseEntity
    {
        public Guid Id { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? Order { get; set; }
        public int? Sequence { get; set; }
        public string CreateVariant { get; set; }
        public bool IsActive { get; set; }
    }

    public class ProductAttributeValue : BaseEntity
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Unlike the other link ids in this file, AttributeId is not nullable, so every value row
        /// belongs to some attribute id (Guid.Empty if left unset).
        /// </summary>
        public Guid AttributeId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? Order { get; set; }
        public bool Active { get; set; }
    }

    public class ProductAttributeValueProductProductRel
    {
        public Guid Id { get; set; }
        public Guid? ProductAttributeValueId { get; set; }
        public Guid? ProductProductId { get; set; }
        /// <summary>
        /// ProductTmpId is non-nullable while the other two ids are nullable, so each relation row
        /// always carries a template id.
        /// </summary>
        public Guid ProductTmpId { get; set; }
    }
}
