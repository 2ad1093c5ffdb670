/*
 * Declares read-only product attribute queries, each scoped by application id and driven by the
 * same query model. Callers get a paged view list, a single lookup by id, an unpaged list of
 * attribute-and-value models, and a second paged filter query.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IProductAttributeService
    {
        Task<Pagination<ProductAttributeViewModel>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel);
        Task<ProductAttributeViewModel> FindAsync(Guid applicationId, Guid id);
        /// <summary>
        /// Returns a plain sequence rather than a Pagination wrapper, so callers get no page
        /// metadata.
        /// </summary>
        Task<IEnumerable<ProductAttributeV2Model>> GetAllProductAttributeAndValue(Guid applicationId, ProductAttributeQueryModel queryModel);
        Task<Pagination<ProductAttributeViewModel>> GetProductAttributeByFilterV2(Guid applicationId, ProductAttributeQueryModel queryModel);
    }
}
