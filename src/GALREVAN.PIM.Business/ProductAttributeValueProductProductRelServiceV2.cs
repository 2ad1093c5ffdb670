/*
 * Declares a service type whose only member is an empty constructor.
 */
namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueProductProductRelServiceV2 : IProductAttributeValueProductProductRelV2Service
    {
        public ProductAttributeValueProductProductRelServiceV2() { }
    }
}
