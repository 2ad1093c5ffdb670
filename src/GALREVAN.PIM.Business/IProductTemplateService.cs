/*
 * Declares a product template service interface that has no members.
 */
namespace GALREVAN.PIM.Business
{
    public interface IProductTemplateService
    {
    }
}
