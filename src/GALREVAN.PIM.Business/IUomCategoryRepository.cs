/*
 * Declares data access for unit of measure categories within an application: paged listing, lookup
 * by id or code, saving, deleting many, and a code existence check whose category id is optional.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IUomCategoryRepository
    {
        Task<Pagination<UomCategory>> GetAllAsync(Guid applicationId, UomCategoryQueryModel queryModel);
        Task<UomCategory> FindAsync(Guid applicationId, Guid id);
        Task<UomCategory> FindByCodeAsync(Guid applicationId, string code);
        Task<UomCategory> SaveAsync(Guid applicationId, UomCategory uomCategory, Guid actorId);
        Task<List<UomCategory>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds);
        Task<bool> CheckCodeExist(Guid applicationId, string code, Guid? categoryId = null);
    }
}
