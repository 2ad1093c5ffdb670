/*
 * Declares an empty product template service that implements IProductTemplateService.
 */
namespace GALREVAN.PIM.Business
{
    public class ProductTemplateService : IProductTemplateService
    {
    }
}
