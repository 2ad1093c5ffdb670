/*
 * Service contract for product attributes. Save takes the attribute together with its value list
 * and returns a view model. The remaining members mirror the repository's listing, lookup, bulk
 * delete and code check.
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
    public interface IProductAttributeV2Service
    {
        Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel);
        Task<ProductAttributeViewModel> FindAsync(Guid applicationId, string type, Guid id);
        /// <summary>
        /// The value list is passed alongside the attribute in a single call, and the result is a
        /// view model rather than the entity.
        /// </summary>
        Task<ProductAttributeViewModel> SaveAsync(Guid applicationId, ProductAttribute model, List<ProductAttributeValue> details, Guid actorId);
        Task<List<ProductAttribute>> DeleteAsync(Guid applicationId, string type, Guid[] deleteIds);
        Task<bool> CheckCodeExist(Guid applicationId, string code, string type);
    }
}
