/*
 * Service contract for attribute values that mirrors the V2 repository's paged listing, lookup by
 * id, save with actor id and bulk delete.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Entities;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IProductAttributeValueV2Service
    {
        Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel);
        Task<ProductAttributeValue> FindAsync(Guid applicationId, Guid id);
        Task<ProductAttributeValue> SaveAsync(Guid applicationId, ProductAttributeValue model, Guid actorId);
        Task<List<ProductAttributeValue>> DeleteAsync(Guid[] deleteIds);
    }
}
