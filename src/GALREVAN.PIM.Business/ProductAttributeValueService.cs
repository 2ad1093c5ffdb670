/*
 * Empty class for product attribute value business logic.
 */
using System.Linq.Expressions;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;

namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueService 
    {
        
    }
}
