/*
 * Persistence contract for product attribute entities, scoped by application id and, for most
 * members, by a type string. It covers paged and unpaged listing, lookup by id or by code, saving
 * with the acting user's id, bulk deletion that returns the removed entities, and a code existence
 * check.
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
    public interface IProductAttributeV2Repository
    {
        Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel);
        Task<List<ProductAttribute>> ListAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel);
        Task<ProductAttribute> FindAsync(Guid applicationId, string type, Guid id);
        Task<ProductAttribute> FindAsync(Guid applicationId, string type, string code);
        Task<ProductAttribute> SaveAsync(Guid applicationId, ProductAttribute model, Guid actorId);
        Task<List<ProductAttribute>> DeleteAsync(Guid applicationId, string type, Guid[] deleteIds);
        /// <summary>
        /// The parameter order here is code then type, the reverse of FindAsync's type then code.
        /// </summary>
        Task<bool> CheckCodeExist(Guid applicationId, string code, string type);
    }
}
