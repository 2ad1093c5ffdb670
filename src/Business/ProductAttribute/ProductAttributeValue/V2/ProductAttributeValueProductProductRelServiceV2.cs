namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueProductProductRelServiceV2 : IProductAttributeValueProductProductRelServiceV2
    {
        public ProductAttributeValueProductProductRelServiceV2() { }
    }
}
