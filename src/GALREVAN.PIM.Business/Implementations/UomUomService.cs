/*
 * Manages units of measure for one application: a paged list of view models that carry the
 * category name, cached single-record reads, saves and bulk deletes. Writes go through the EF Core
 * context and are followed by removal of the record's cache entries. GetAsync serves both outside
 * callers and the write methods, which load existing rows through it before changing or removing
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common.Responses;
using GALREVAN.Framework.DB;
using GALREVAN.Framework.Services;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using LinqKit;

namespace GALREVAN.PIM.Business.Implementations
{
    public class UomUomService : IUomUomService
    {
        /// <summary>
        /// Cache keys are built from this prefix, followed directly by the application id, a hyphen
        /// and the record id.
        /// </summary>
        const string CachePrefix = "uom-category";

        private readonly PIMServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;

        public UomUomService(
        PIMServiceDbContext dataContext,
        ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }
        public virtual async Task<Pagination<UomUomViewModel>> GetAllAsync(Guid applicationId, UomUomQueryModel queryModel)
        {
            // Each optional filter (category, status, active) is skipped when null and otherwise
            // must match exactly, ANDed with the application scope. For example, a set CategoryId
            // with a null StatusId filters by category only.
            var query = _dataContext.UomUoms
            .Where(x =>
                x.ApplicationId == applicationId
                && (queryModel.CategoryId == null || x.CategoryId == queryModel.CategoryId)
                && (queryModel.StatusId == null || x.StatusId == queryModel.StatusId)
                && (queryModel.Active == null || x.Active == queryModel.Active)
            );
            // Search terms are ORed against the lower-cased name; Expand inlines the built
            // predicate into the query expression before it is applied.
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Count > 0)
            {
                    var predicate = PredicateBuilder.New<UomUom>();

                    foreach (var textSearch in queryModel.ListTextSearch)
                    {
                        predicate.Or(p => p.Name!.ToLower().Contains(textSearch.ToLower()));
                    }
                    query = query.Where(predicate.Expand());
            }
            // The projection runs inside the query, so only these columns are read; CategoryName
            // is taken from the Category navigation in the same query.
            var returnQuery = query.Select(x => new UomUomViewModel
                        {
                            Id = x.Id,
                            TwentyfourId = x.TwentyfourId,
                            Name = x.Name,
                            StatusId = x.StatusId,
                            Active = x.Active,
                            CategoryId = x.CategoryId,
                            MeasureType = x.MeasureType,
                            CategoryName = x.Category.Name
                        });

            // Defaults are applied here without changing queryModel: page 1, 20 rows, and sorting
            // by "Name" when no sort is given.
            var pagination = await returnQuery.GetPagedAsync(queryModel.CurrentPage ?? 1, queryModel.PageSize ?? 20, queryModel.Sort == null ? "Name" : queryModel.Sort);

            return pagination;
        }

        public virtual async Task<UomUom?> GetAsync(Guid applicationId, Guid id)
        {
            var cacheKey = BuildCacheKey(applicationId, id);
            // On a cache miss the factory runs the lookup; a null result means the unit was not
            // found for this application.
            var result = await _cacheService.GetOrCreate(
                cacheKey,
                async () =>
                {
                    return _dataContext.UomUoms.FirstOrDefault(x => x.ApplicationId == applicationId && x.Id == id);
                });
            return result;
        }

        public virtual async Task<UomUom> SaveAsync(Guid applicationId, UomUom uomUom, Guid actorId)
        {
            // New records get a fresh id, the application and the audit stamps from this service,
            // whatever the caller set.
            if (uomUom.Id == Guid.Empty)
            {
                uomUom.Id = Guid.NewGuid();
                uomUom.ApplicationId = applicationId;
                uomUom.CreatedOnDate = DateTime.Now;
                uomUom.CreatedByUserId = actorId;
                uomUom.LastModifiedOnDate = DateTime.Now;
                uomUom.LastModifiedByUserId = actorId;
                await _dataContext.UomUoms.AddAsync(uomUom);
            }
            else
            {
                // The existing row may come from the cache; Update below marks it modified on the
                // context either way.
                var dbUomUom = await GetAsync(applicationId, uomUom.Id);
                if (dbUomUom is null)
                {
                    throw new ArgumentException("UomUom Not Found");
                }

                // mapping value

                dbUomUom.Name = uomUom.Name;
                dbUomUom.MeasureType = uomUom.MeasureType;
                dbUomUom.Metadata = uomUom.Metadata;
                // Only Name, MeasureType and Metadata come from the input; CategoryId, StatusId,
                // Active and TwentyfourId keep their stored values on update.
                dbUomUom.LastModifiedOnDate = DateTime.Now;
                dbUomUom.LastModifiedByUserId = actorId;

                _dataContext.UomUoms.Update(dbUomUom);
                // The caller receives the stored instance, with its original creation fields,
                // rather than the object it passed in.
                uomUom = dbUomUom;
            }
            await _dataContext.SaveChangesAsync();
            // Cleared only after the commit, so a failed save leaves the cache unchanged.
            InvalidCache(applicationId, uomUom.Id);
            return uomUom;
        }
        public virtual async Task<List<UomUom>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds)
        {
            var listUomUom = new List<UomUom>();
            // All ids are resolved first, and any unknown id throws before removal, so nothing in
            // the batch is deleted. An empty array returns an empty list.
            foreach (var id in deleteIds)
            {
                var uomUom = await GetAsync(applicationId, id);
                if (uomUom is null)
                {
                    throw new ArgumentException("UomUom Not Found");
                }
                listUomUom.Add(uomUom);
            }
            _dataContext.UomUoms.RemoveRange(listUomUom);
            await _dataContext.SaveChangesAsync();
            foreach (var id in deleteIds)
            {
                InvalidCache(applicationId, id);
            }
            return listUomUom;
        }
        #region Cache

        /// <summary>
        /// Drops the per-record entry and the key made of the prefix followed by an asterisk.
        /// </summary>
        private void InvalidCache(Guid applicationId, Guid id)
        {
            var cacheKey = BuildCacheKey(applicationId, id);
            var cacheMasterKey = BuildCacheMasterKey();
            _cacheService.Remove(cacheKey);
            _cacheService.Remove(cacheMasterKey);
        }
        private string BuildCacheKey(Guid applicationId, Guid id)
        {
            return $"{CachePrefix}{applicationId}-{id}";
        }
        private string BuildCacheMasterKey()
        {
            return $"{CachePrefix}*";
        }

        #endregion
    }
}
