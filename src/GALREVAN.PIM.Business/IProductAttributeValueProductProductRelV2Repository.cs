/*
 * Second contract for attribute-value/product links. Query and save are scoped by application id,
 * and save also records the acting user.
 */
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IProductAttributeValueProductProductRelV2Repository
    {
        Task<List<ProductAttributeValueProductProductRel>> GetAllAsync(Guid applicationId, ProductAttributeValueProductProductRelQueryModel queryModel);

        Task<List<ProductAttributeValueProductProductRel>> SaveAsync(Guid applicationId, List<ProductAttributeValueProductProductRel> models, Guid actorId);

        /// <summary>
        /// Takes an id array and returns the deleted entities, with no application scope.
        /// </summary>
        Task<List<ProductAttributeValueProductProductRel>> DeleteAsync(Guid[] deleteIds);

    }

}
