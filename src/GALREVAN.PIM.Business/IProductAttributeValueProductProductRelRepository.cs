/*
 * Batch contract for rows that link attribute values to product products. It saves a list, deletes
 * by id list, and queries by a query model, with no application id in any of these calls.
 */
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IProductAttributeValueProductProductRelRepository
    {
        Task<List<ProductAttributeValueProductProductRel>> SaveManyAsync(List<ProductAttributeValueProductProductRel> models);

        Task<List<Guid>> DeleteManyAsync(List<Guid> ids);

        Task<List<ProductAttributeValueProductProductRel>> GetAll(ProductAttributeValueProductProductRelQueryModel queryModel);
    }
}
