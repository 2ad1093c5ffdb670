/*
 * Persistence contract for product product entities, mostly scoped by application id and a type
 * string. It lists paged or unpaged results, saves with or without an application id, finds by
 * scoped or bare id, tests code existence, and bulk deletes.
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
    public interface IProductProductV2Repository
    {
        Task<Pagination<ProductProduct>> GetAllAsync(Guid applicationId, string type, ProductProductQueryModel queryModel);

        /// <summary>
        /// The order here is entity, application id, actor id, unlike the applicationId-first order
        /// of the other members.
        /// </summary>
        Task<ProductProduct> SaveAsync(ProductProduct productProduct, Guid appId, Guid actorId);

        /// <summary>
        /// Sử dụng khi thêm ProductProduct từ ProductTemplate
        /// </summary>
        Task<ProductProduct> SaveAsync(ProductProduct productProduct, Guid actorId);

        Task<ProductProduct> FindAsync(Guid applicationId, string type, Guid id);
        
        /// <summary>
        /// Looks up by id alone, without an application or type filter.
        /// </summary>
        Task<ProductProduct> FindAsync(Guid id);

        /// <summary>
        /// Returns a bool, so this only reports whether the code exists for that type and
        /// application.
        /// </summary>
        Task<bool> FindByCodeAsync(string code, string type, Guid appId);

        Task<bool> DeleteManyAsync(Guid applicationId, string type, List<Guid> id);

        Task<List<ProductProduct>> ListAllAsync(Guid applicationId, string type, ProductProductQueryModel queryModel);
    }
}
