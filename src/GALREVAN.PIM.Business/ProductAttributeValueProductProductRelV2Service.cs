/*
 * Service class for the second link-row contract, with no members of its own.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Models;
using GALREVAN.PIM.Models;

namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueProductProductRelV2Service: IProductAttributeValueProductProductRelV2Service
    {
       
    }
}
