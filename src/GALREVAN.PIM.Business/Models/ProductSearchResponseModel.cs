/*
 * Declares a response type that has no members.
 */
namespace GALREVAN.PIM.Business.Models
{
    public class ProductSearchResponseModel
    {
    }
}
