/*
 * Link row between a product template and a tax, with both ends as nullable Guids.
 */
using System;

namespace GALREVAN.PIM.Business.Models.ProductTemplate
{
    public class ProductSupplierTaxesRelModel
    {
        public Guid Id { get; set; }
        public Guid? ProductTemplateId { get; set; }
        public Guid? TaxId { get; set; }
    }
}
