/*
 * Flat transfer shape of a product template. It carries identity, descriptions, category and type
 * with their display names, prices, sale and purchase flags, units, delays and time spans, warning
 * texts, policy strings and attachment data, plus the attribute values and variant name used by
 * the product views. Most optional fields are nullable, so absent input can be told apart from
 * zero or false.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.PIM.Business.Models
{
    public class ProductTemplateModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DescriptionPurchase { get; set; }
        public string DescriptionSale { get; set; }
        public bool Rental { get; set; }
        /// <summary>
        /// CategId and CategoryId are both separate nullable Guids, and nothing in this class ties
        /// them together.
        /// </summary>
        public Guid? CategId { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryName { get; set; }
        public Guid? ProductTypeId { get; set; }
        public string ProductTypeName { get; set; }
        /// <summary>
        /// ListPrice is a nullable decimal here, while ProductProductViewModel uses a non-nullable
        /// one.
        /// </summary>
        public decimal? ListPrice { get; set; }
        public bool SaleOk { get; set; }
        public bool PurchaseOk { get; set; }
        public Guid? UomId { get; set; }
        public Guid? UomPoId { get; set; }
        public Guid? CompanyId { get; set; }
        public bool Active { get; set; }
        public int? Color { get; set; }
        public string DefaultCode { get; set; }
        public string ProductThick { get; set; }
        public string ProductClass { get; set; }
        public Guid? MessageMainAttachmentId { get; set; }
        public string MessageMainAttachmentPath { get; set; }
        public Guid? ResponsibleId { get; set; }
        /// <summary>
        /// The delays are nullable floats, while the time fields below are nullable ints.
        /// </summary>
        public float? SaleDelay { get; set; }
        public string Tracking { get; set; }
        public string DescriptionPicking { get; set; }
        public string DescriptionPickingout { get; set; }
        public string DescriptionPickingin { get; set; }
        public float? ProduceDelay { get; set; }
        public string ServiceType { get; set; }
        public string SaleLineWarn { get; set; }
        public string SaleLineWarnMsg { get; set; }
        public string ExpensePolicy { get; set; }
        public string InvoicePolicy { get; set; }
        public string PurchaseMethod { get; set; }
        public string PurchaseLineWarn { get; set; }
        public string PurchaseLineWarnMsg { get; set; }
        public bool ServiceToPurchase { get; set; }
        public int? LifeTime { get; set; }
        public int? UseTime { get; set; }
        public int? RemovalTime { get; set; }
        public int? AlertTime { get; set; }
        public bool LandedCostOk { get; set; }
        public string SplitMethod { get; set; }
        public Guid? EmailTemplateId { get; set; }
        public string QuotationOnlyDescription { get; set; }
        public string HsCode { get; set; }
        public string PurchaseRequisition { get; set; }
        public int? IsSynchronized { get; set; }
        public Guid? TaxId { get; set; }
        public string Barcode { get; set; }
        public double? Cost { get; set; }
        /// <summary>
        /// This is the same value view model list type that ProductProductViewModel uses.
        /// </summary>
        public List<ProductAttributeValueViewModel> ListAttributeValues { get; set; }
        public string VariantFullName { get; set; }
    }
}
