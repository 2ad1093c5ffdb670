/*
 * Persistence contract for product templates. Paged listing takes a list of application ids, while
 * unpaged listing, scoped lookup, scoped save and the code check take a single one. Overloads
 * without an application id exist for lookup by id and for save.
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
    public interface IProductTemplateV2Repository
    {
        /// <summary>
        /// Accepts several application ids, so one page can combine templates from more than one
        /// application.
        /// </summary>
        Task<Pagination<ProductTemplate>> GetAllAsync(List<Guid> applicationId, string type, ProductTemplateV2QueryModel queryModel);
        public Task<IEnumerable<ProductTemplate>> ListAllAsync(Guid applicationId, string type, ProductTemplateV2QueryModel queryModel);

        Task<ProductTemplate> FindAsync(Guid applicationId, string type, Guid id);
        Task<ProductTemplate> FindAsync(Guid id);

        Task<ProductTemplate> SaveAsync(Guid applicationId, string type, ProductTemplate productTemplate, Guid actorId);
        Task<ProductTemplate> SaveAsync(string type, ProductTemplate productTemplate, Guid actorId);

        Task<bool> CheckCodeExistAsync(Guid applicationId, string type, string code);
    }
}
