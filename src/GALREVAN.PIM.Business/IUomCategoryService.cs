/*
 * Declares the business contract for unit of measure categories, returning response models rather
 * than entities. Listing, lookups by id and code, and deletion each have an overload with a bool
 * flag for details, next to one without it. Creation takes a request model. An update takes the
 * current UomCategory entity together with the request model, so the caller must already hold that
 * entity.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IUomCategoryService
    {
        Task<Pagination<UomCategoryResponseModel>> GetAllAsync(Guid applicationId, UomCategoryQueryModel uomCategoryQueryModel);
        Task<Pagination<UomCategoryResponseModel>> GetAllAsync(Guid applicationId, UomCategoryQueryModel uomCategoryQueryModel, bool getDetails);
        Task<UomCategoryResponseModel> FindAsync(Guid applicationId, Guid uomCategoryId);
        Task<UomCategoryResponseModel> FindAsync(Guid applicationId, Guid uomCategoryId, bool getDetails);
        Task<UomCategoryResponseModel> FindByCodeAsync(Guid applicationId, string code);
        Task<UomCategoryResponseModel> FindByCodeAsync(Guid applicationId, string code, bool getDetails);
        /// <summary>
        /// Unlike the repository's CheckCodeExist, takes no category id to leave out.
        /// </summary>
        Task<bool> CheckCodeExistAsync(Guid applicationId, string code);
        Task<UomCategoryResponseModel> SaveAsync(Guid applicationId, UomCategoryRequestModel model, Guid actorId);
        Task<UomCategoryResponseModel> UpdateAsync(Guid applicationId, UomCategory uomCategory, UomCategoryRequestModel model, Guid actorId);
        Task<List<UomCategoryResponseModel>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds);
        Task<List<UomCategoryResponseModel>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds, bool deleteDetails);
    }
}
