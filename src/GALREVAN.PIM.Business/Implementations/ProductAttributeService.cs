/*
 * Lists, reads, saves and deletes product attributes and their attribute values using the database
 * context, with single attributes cached under prefixed keys. A read by id goes through the cache
 * and loads the attribute together with its values. Saving or deleting writes to the context first
 * and then clears the cache entries. The value rows are always replaced or removed together with
 * their attribute, so an attribute and its value list change as one unit.
 */
using AutoMapper;
using LinqKit;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Common.Responses;
using GALREVAN.Framework.DB;
using GALREVAN.Framework.Services;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business.Implementations
{
    public class ProductAttributeService : IProductAttributeService
    {
        /// <summary>
        /// The prefix is the same string that ProductAttributeValueService declares, so both
        /// services build keys in the same key space.
        /// </summary>
        private const string CachePrefix = "uom-attribute";
        private readonly PIMServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;
        public ProductAttributeService(PIMServiceDbContext dataContext
            , ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        /// <summary>
        /// Removes each listed attribute that exists, together with all of its value rows, and
        /// commits every removal in one SaveChangesAsync call. Ids with no matching attribute are
        /// skipped without error. The method returns true whenever the save does not throw.
        /// </summary>
        public async Task<bool> DeleteAsync(Guid[] deleteIds)
        {
            foreach (var id in deleteIds)
            {
                ProductAttribute product = _dataContext.ProductAttribute.FirstOrDefault(x => x.Id == id);
                if (product != null)
                {
                    // The value rows are queued for removal before their attribute, so both
                    // deletions are part of the same save.
                    var relations = _dataContext.ProductAttributeValue.Where(w => w.AttributeId == id);
                    _dataContext.ProductAttributeValue.RemoveRange(relations);
                    _dataContext.ProductAttribute.Remove(product);
                }
            }
            await _dataContext.SaveChangesAsync();
            // Cache entries are cleared only after the save succeeds, and they are cleared for
            // every id passed in, including ids that matched nothing.
            foreach (var id in deleteIds)
            {
                InvalidCache(id);
            }
            return true;
        }

        /// <summary>
        /// Returns one page of an application's attributes, filtered by name and sorted. Missing
        /// paging values default to page 1 with 20 rows.
        /// </summary>
        public virtual async Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            var query = _dataContext.ProductAttribute.Where(x => x.ApplicationId == applicationId);
            ExpressionStarter<ProductAttribute> predicate = PredicateBuilder.New<ProductAttribute>();
            // Each search term is OR-ed into one predicate as a case-insensitive substring match
            // on Name. For example, ["red", "Blue"] matches "Dark Red" and "blue" but not "Green".
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Count > 0)
            {
                foreach (string ts in queryModel.ListTextSearch)
                {
                    predicate.Or(p => p.Name.ToLower().Contains(ts.ToLower()));
                }
                query = query.Where(predicate);
            }
            string sortBy = string.Empty;
            // With no sort given, the query is ordered newest first and an empty sortBy is passed
            // on, so the paging helper keeps that order. Otherwise the formatted sort string is
            // used.
            if (String.IsNullOrWhiteSpace(queryModel.Sort))
            {
                query = query.OrderByDescending(x => x.CreatedOnDate);
            }
            else
            {
                sortBy = queryModel.Sort;
            }
            // The paged result is mapped onto a new Pagination object of the same entity type
            // before it is returned.
            return AutoMapperUtils.AutoMap<ProductAttribute, ProductAttribute>(await query.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sortBy));
        }

        /// <summary>
        /// Returns the cached view of one attribute. On a cache miss it builds the view from the
        /// attribute row and its values, ordered oldest first.
        /// </summary>
        public async Task<ProductAttributeViewModel> GetByIdAsync(Guid id)
        {
            var cacheKey = BuildCacheKey(id);
            var result = await _cacheService.GetOrCreate(cacheKey, async () =>
            {
                var model = _dataContext.ProductAttribute.Find(id);
                // The ignore-null mapper copies only the non-null source fields into the view
                // model.
                IMapper mapper = AutoMapperUtils.GetIgnoreNullMapper<ProductAttribute, ProductAttributeViewModel>();
                var data = mapper.Map<ProductAttribute, ProductAttributeViewModel>(model);
                var details = _dataContext.ProductAttributeValue.AsNoTracking().Where(w => w.AttributeId == id).OrderBy(o => o.CreatedOnDate).ToList();
                // The value list is assigned only when rows exist, so an attribute without values
                // keeps whatever the mapper left in that property.
                if (details != null && details.Count > 0)
                {
                    data.ListProductAttributeValuesDetails = details;
                }
                return await Task.Run(() => data);
            });
            return result;
        }

        /// <summary>
        /// Creates or updates an attribute, and replaces its whole value list with the given
        /// details, all in one SaveChangesAsync call. It returns the model object that was passed
        /// in, not the tracked entity it was merged into.
        /// </summary>
        public async Task<ProductAttribute> SaveAsync(ProductAttribute model, List<ProductAttributeValue> details, Guid actorId, Guid appId)
        {
            var item = _dataContext.ProductAttribute.Find(model.Id);
            // If no row has model.Id, the call counts as a create: the id is reset to Guid.Empty
            // and the application and both audit stamps are set here.
            if (item == null)
            {
                model.Id = Guid.Empty;
                model.ApplicationId = appId;
                model.CreatedOnDate = DateTime.Now;
                model.CreatedByUserId = actorId;
                model.LastModifiedOnDate = DateTime.Now;
                model.LastModifiedByUserId = actorId;
                await _dataContext.ProductAttribute.AddAsync(model);
            }
            else
            {
                // Only the non-null fields of model overwrite the stored row, so a field sent as
                // null keeps its current value.
                item = AutoMapperUtils.GetIgnoreNullMapper<ProductAttribute, ProductAttribute>().Map(model, item);
                item.LastModifiedOnDate = DateTime.Now;
                item.LastModifiedByUserId = actorId;
                _dataContext.ProductAttribute.Update(item);
                // All existing values are queued for removal, so an update with null or empty
                // details leaves the attribute with no values.
                var items = _dataContext.ProductAttributeValue.Where(w => w.AttributeId == model.Id);
                _dataContext.ProductAttributeValue.RemoveRange(items);
            }

            if (details != null && details.Count > 0)
            {
                // Every detail gets a new Id and is linked to model.Id as read at this point,
                // after the add or update above. The Select changes the caller's own detail
                // objects.
                details = details.Select(x =>
                {
                    x.Id = Guid.NewGuid();
                    x.AttributeId = model.Id;
                    x.ApplicationId = appId;
                    x.CreatedByUserId = actorId;
                    x.CreatedOnDate = DateTime.Now;
                    x.LastModifiedByUserId = actorId;
                    x.LastModifiedOnDate = DateTime.Now;
                    return x;
                }).ToList();
                await _dataContext.ProductAttributeValue.AddRangeAsync(details);
            }
            await _dataContext.SaveChangesAsync();
            // delete cache
            InvalidCache(model.Id);
            return model;
        }

        private void InvalidCache(Guid id)
        {
            // delete cache
            var cacheKey = BuildCacheKey(id);
            // The master key is the prefix followed by "*". Both keys are passed to Remove.
            var cacheMasterKey = BuildCacheMasterKey();

            _cacheService.Remove(cacheKey);
            _cacheService.Remove(cacheMasterKey);
        }
        private string BuildCacheKey(Guid id)
        {
            return $"{CachePrefix}{id}";
        }

        private string BuildCacheMasterKey()
        {
            return $"{CachePrefix}*";
        }
    }
}
