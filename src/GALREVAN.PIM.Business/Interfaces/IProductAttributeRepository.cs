/*
 * Declares data access for product attributes: a paged listing of entities, lookup by id, and a
 * listing of ProductAttributeV2Model items. Both listings take the same query model.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business.Interfaces
{
    public interface IProductAttributeRepository
    {
        Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel);
        Task<ProductAttribute> FindAsync(Guid applicationId, Guid id);
        Task<IEnumerable<ProductAttributeV2Model>> GetAllProductAttributeAndValue(Guid applicationId, ProductAttributeQueryModel queryModel);
    }
}
