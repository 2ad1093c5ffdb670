/*
 * Partial update payload for a product variant, holding its code, cost and attachment path.
 */
namespace GALREVAN.PIM.Business.Models.ProductProduct
{
    public class ProductProductUpdateModel
    {
        public string DefaultCode { get; set; }
        public double? Cost { get; set; }
        public string MessageMainAttachmentPath { get; set; }
    }
}
