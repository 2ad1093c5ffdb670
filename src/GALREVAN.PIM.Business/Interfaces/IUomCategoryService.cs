/*
 * Declares the unit-of-measure category contract: paged listing, a lookup that may return null,
 * save and bulk delete, all scoped by application id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.Framework.Common.Responses;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;

namespace GALREVAN.PIM.Business.Interfaces
{
    public interface IUomCategoryService
    {
        /// <summary>
        /// Same text as the ArgumentException message thrown for an unknown id.
        /// </summary>
        public const string Message_UomCategoryNotFound = "UomCategory Not Found";

        Task<Pagination<UomCategory>> GetAllAsync(Guid applicationId, UomCategoryQueryModel queryModel);
        Task<UomCategory?> GetAsync(Guid applicationId, Guid id);
        Task<UomCategory> SaveAsync(Guid applicationId, UomCategory uomCategory, Guid actorId);
        Task<List<UomCategory>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds);
    }
}
