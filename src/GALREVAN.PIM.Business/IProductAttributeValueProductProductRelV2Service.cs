/*
 * Declares a business-layer service interface that has no members.
 */
namespace GALREVAN.PIM.Business
{
    public interface IProductAttributeValueProductProductRelV2Service
    {
    }
}
