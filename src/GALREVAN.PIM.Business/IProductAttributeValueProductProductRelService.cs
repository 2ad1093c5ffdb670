/*
 * Service-level batch save and delete for attribute-value/product links, with no application scope
 * or actor id.
 */
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IProductAttributeValueProductProductRelService
    {
        Task<List<ProductAttributeValueProductProductRel>> SaveManyAsync(List<ProductAttributeValueProductProductRel> models);
        Task<List<Guid>> DeleteManyAsync(List<Guid> ids);
    }
}
