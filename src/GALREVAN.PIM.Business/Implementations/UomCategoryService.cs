/*
 * Stores and reads unit-of-measure categories for one application through the EF Core context, and
 * caches single-record reads with the injected cache service. Listing scopes rows by application,
 * optionally filters them by name terms, and pages the result. SaveAsync and DeleteManyAsync write
 * through the context first and then drop the affected cache entries, so the next GetAsync reads
 * fresh data. The write methods load existing rows through GetAsync, so they work on the same
 * possibly cached objects that readers get.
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
    public class UomCategoryService : IUomCategoryService
    {
        /// <summary>
        /// Every cache key starts with this prefix; the per-record key appends the application id
        /// directly after it, then a hyphen and the record id.
        /// </summary>
        const string CachePrefix = "uom-category";

        private readonly PIMServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;

        public UomCategoryService(
        PIMServiceDbContext dataContext,
        ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        public virtual async Task<Pagination<UomCategory>> GetAllAsync(Guid applicationId, UomCategoryQueryModel queryModel)
        {
            IQueryable<UomCategory> query;
            ExpressionStarter<UomCategory> predicate;

            // These defaults are written back into the caller's query model, so an unset model
            // leaves with page size 20 and page 1.
            queryModel.PageSize ??= 20;
            queryModel.CurrentPage ??= 1;


            // Every listing is scoped to the application first; the text filter below can only
            // narrow it further.
            query = _dataContext.UomCategories
            .Where(x =>
                x.ApplicationId == applicationId
            );

            predicate = PredicateBuilder.New<UomCategory>();

            // A null or empty search list adds no filter. Terms are ORed and compared in lower
            // case: "kg" and "Lit" match names containing either "kg" or "lit".
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Count > 0)
            {
                foreach (var textSearch in queryModel.ListTextSearch)
                {
                    predicate.Or(p => p.Name.ToLower().Contains(textSearch.ToLower()));
                }
                query = query.Where(predicate);
            }
            // Sort is passed through as given and may be null; paging uses the defaults set above.
            return await query.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        public virtual async Task<UomCategory?> GetAsync(Guid applicationId, Guid id)
        {
            var cacheKey = BuildCacheKey(applicationId, id);
            // On a cache miss the factory runs the lookup; a missing row yields null, which
            // callers treat as not found.
            var result = await _cacheService.GetOrCreate(
                cacheKey,
                async () =>
                {
                    return _dataContext.UomCategories.FirstOrDefault(x => x.ApplicationId == applicationId && x.Id == id);
                });
            return result;
        }

        public virtual async Task<UomCategory> SaveAsync(Guid applicationId, UomCategory uomCategory, Guid actorId)
        {
            // An empty Id marks a new record; the service assigns the id, application and both
            // audit stamps and overrides any values the caller set for them.
            if (uomCategory.Id == Guid.Empty)
            {
                uomCategory.Id = Guid.NewGuid();
                uomCategory.ApplicationId = applicationId;
                uomCategory.CreatedOnDate = DateTime.Now;
                uomCategory.CreatedByUserId = actorId;
                uomCategory.LastModifiedOnDate = DateTime.Now;
                uomCategory.LastModifiedByUserId = actorId;
                await _dataContext.UomCategories.AddAsync(uomCategory);
            }
            else
            {
                // The existing row may come from the cache; Update below marks it modified on the
                // context either way.
                var dbUomCategory = await GetAsync(applicationId, uomCategory.Id);
                if (dbUomCategory is null)
                {
                    throw new ArgumentException("UomCategory Not Found");
                }

                // mapping value

                dbUomCategory.Name = uomCategory.Name;
                dbUomCategory.MeasureType = uomCategory.MeasureType;
                dbUomCategory.Metadata = uomCategory.Metadata;
                // Apart from Name, MeasureType and Metadata, nothing from the input is applied;
                // creation stamps and ApplicationId keep their stored values.
                dbUomCategory.LastModifiedOnDate = DateTime.Now;
                dbUomCategory.LastModifiedByUserId = actorId;

                _dataContext.UomCategories.Update(dbUomCategory);
                // The caller gets back the stored instance with its original creation fields, not
                // the object it passed in.
                uomCategory = dbUomCategory;
            }
            await _dataContext.SaveChangesAsync();
            // Invalidation runs only after the save succeeds; if SaveChangesAsync throws, the
            // cache is left as it was.
            InvalidCache(applicationId, uomCategory.Id);
            return uomCategory;
        }
        public virtual async Task<List<UomCategory>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds)
        {
            var listUomCategory = new List<UomCategory>();
            // Every id is resolved before anything is removed, so one unknown id throws and
            // nothing is deleted. An empty array removes nothing and returns an empty list.
            foreach (var id in deleteIds)
            {
                var uomCategory = await GetAsync(applicationId, id);
                if (uomCategory is null)
                {
                    throw new ArgumentException("UomCategory Not Found");
                }
                listUomCategory.Add(uomCategory);
            }
            _dataContext.UomCategories.RemoveRange(listUomCategory);
            await _dataContext.SaveChangesAsync();
            // Cache entries are cleared for each requested id only after the whole batch has
            // committed.
            foreach (var id in deleteIds)
            {
                InvalidCache(applicationId, id);
            }
            return listUomCategory;
        }
        #region Cache

        /// <summary>
        /// Removes both the record's own entry and the key made of the prefix followed by an
        /// asterisk.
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
