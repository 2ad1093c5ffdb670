/*
 * Reads and writes product attributes and their value rows through the PIM database context,
 * scoping most lookups by application id. Saving replaces an attribute's value rows wholesale:
 * existing rows are marked for removal, and the supplied details are added back with their audit
 * fields filled. All of this commits in one SaveChangesAsync call, after which two cache keys
 * built from a fixed prefix are cleared. Deleting skips any attribute whose id text appears in a
 * product template's metadata content. The listing methods either page a filtered query in the
 * database or join attributes to values and group the joined rows in memory by attribute id.
 */
using AutoMapper;

using LinqKit;

using Microsoft.EntityFrameworkCore;

using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Framework.Entities.Metadata;

using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;

namespace GALREVAN.PIM.Business.Implementations;
public class ProductAttributeRepository : IProductAttributeRepository
{
    /// <summary>
    /// Prefix shared by the per-attribute cache key and the master key that SaveAsync clears.
    /// </summary>
    private const string CachePrefix = "uom-attribute";
    private readonly PIMServiceDbContext _dataContext;
    private readonly ICacheService _cacheService;

    public ProductAttributeRepository(PIMServiceDbContext dataContext, ICacheService cacheService)
    {
        _dataContext = dataContext;
        _cacheService = cacheService;
    }

    public virtual async Task<List<ProductAttribute>> DeleteAsync(Guid[] deleteIds)
    {
        var listProductAttribute = new List<ProductAttribute>();

        // This first pass only collects deletable attributes. Ids with no row and attributes
        // referenced by a template are skipped silently, so the returned list shows which ids were
        // actually removed.
        foreach (var id in deleteIds)
        {
            var exist = await _dataContext.ProductAttribute.FirstOrDefaultAsync(x => x.Id == id);
            if (exist != null)
            {
                // The reference check is a plain substring match of the id's string form against
                // each template's metadata text, run as one query per id.
                var templateUsingAttribute = await _dataContext.ProductTemplates.Where(x => x.MetadataContent.Contains(id.ToString())).FirstOrDefaultAsync();
                if (templateUsingAttribute == null)
                {
                    listProductAttribute.Add(exist);
                }
            }
        }

        // Value rows are removed along with their attribute, so both go out in the single
        // SaveChangesAsync below. When nothing was collected, the save still runs.
        foreach (var e in listProductAttribute)
        {
            var attributeValues = _dataContext.ProductAttributeValue.Where(w => w.AttributeId == e.Id);
            _dataContext.ProductAttributeValue.RemoveRange(attributeValues);

            _dataContext.ProductAttribute.Remove(e);
        }
        await _dataContext.SaveChangesAsync();

        return listProductAttribute;
    }

    public virtual async Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel)
    {
        var query = _dataContext.ProductAttribute.Where(x => x.ApplicationId == applicationId);

        // Missing paging values default to page 1 with 20 rows. These defaults are written back
        // into the caller's query model.
        queryModel.PageSize ??= 20;
        queryModel.CurrentPage ??= 1;
        queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);

        if (queryModel.IsActive.HasValue)
            query = query.Where(x => x.IsActive == queryModel.IsActive);

        if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
        {
            // Each search term adds two OR branches. For example, terms "ab" and "x" match any
            // attribute whose lower-cased Name or Code contains "ab" or "x". The combined
            // predicate is then ANDed with the earlier filters.
            var predicate = PredicateBuilder.New<ProductAttribute>();
            foreach (string ts in queryModel.ListTextSearch)
            {
                predicate.Or(p => p.Name.ToLower().Contains(ts.ToLower()));
                predicate.Or(p => p.Code.ToLower().Contains(ts.ToLower()));
            }
            query = query.Where(predicate);
        }

        string sortField = string.Empty;
        // With no sort left after formatting, newest-created first is applied here and an empty
        // sort field goes to the paging helper. Otherwise the formatted sort string is handed to
        // the helper.
        if (string.IsNullOrWhiteSpace(queryModel.Sort))
        {
            query = query.OrderByDescending(x => x.CreatedOnDate);
        }
        else
        {
            sortField = queryModel.Sort;
        }

        if (!string.IsNullOrWhiteSpace(queryModel.Type))
        {
            query = query.Where(x => x.Type.Equals(queryModel.Type));
        }


        // Paging runs after every filter, including the Type filter that is added after the
        // ordering step.
        var entities = await query.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sortField);

        // Maps the paged entities to the same type before returning them.
        return AutoMapperUtils.AutoMap<ProductAttribute, ProductAttribute>(entities);
    }
    public virtual async Task<ProductAttributeViewModel> FindAsync(Guid id)
    {
        var entity = await _dataContext.ProductAttribute.FindAsync(id);

        var mapper = AutoMapperUtils.GetIgnoreNullMapper<ProductAttribute, ProductAttributeViewModel>();

        var result = mapper.Map<ProductAttribute, ProductAttributeViewModel>(entity);

        // Values are read untracked and sorted by their Order. The list on the view model is
        // assigned only when at least one row exists; otherwise it keeps whatever the mapper
        // produced.
        var details = await _dataContext.ProductAttributeValue
                                .AsNoTracking()
                                .Where(w => w.AttributeId == id)
                                .OrderBy(o => o.Order)
                                .ToListAsync();

        if (details != null && details.Count > 0)
        {
            result.ListProductAttributeValuesDetails = details;
        }

        return result;
    }
    /// <summary>
    /// Unlike the single-argument overload, this returns the entity itself rather than a view
    /// model, and yields null when the id belongs to another application.
    /// </summary>
    public async Task<ProductAttribute> FindAsync(Guid applicationId, Guid id)
    {
        return await _dataContext.ProductAttribute.Where(x => x.ApplicationId == applicationId && x.Id == id).FirstOrDefaultAsync();
    }

    public virtual async Task<ProductAttribute> SaveAsync(ProductAttribute model, List<ProductAttributeValue> details, Guid actorId, Guid appId)
    {

        // Looking up the incoming model's id by primary key decides between insert and update.
        var entity = await _dataContext.ProductAttribute.FindAsync(model.Id);
        if (entity == null)
        {
            model.Id = new Guid();
            model.ApplicationId = appId;
            model.CreatedOnDate = DateTime.Now;
            model.CreatedByUserId = actorId;
            model.LastModifiedOnDate = DateTime.Now;
            model.LastModifiedByUserId = actorId;

            await _dataContext.ProductAttribute.AddAsync(model);
        }
        else
        {
            // Ignore-null mapping copies only the non-null properties of the incoming model onto
            // the tracked entity, so fields the caller left null keep their stored values. The
            // modifier and application id are then forced.
            entity = AutoMapperUtils.GetIgnoreNullMapper<ProductAttribute, ProductAttribute>().Map<ProductAttribute, ProductAttribute>(model, entity);

            entity.LastModifiedOnDate = DateTime.Now;
            entity.LastModifiedByUserId = actorId;
            entity.ApplicationId = appId;

            _dataContext.ProductAttribute.Update(entity);

            // All existing value rows of this attribute are marked for removal, and the details
            // list below is the full replacement set. A caller that passes no details therefore
            // leaves the attribute with no values after saving.
            var attributeValues = _dataContext.ProductAttributeValue.Where(w => w.AttributeId == model.Id);
            _dataContext.ProductAttributeValue.RemoveRange(attributeValues);
        }

        if (details != null && details.Count > 0)
        {
            details = details.Select(x =>
            {
                // Rows without an id are new, so they get a fresh id and take their creator audit
                // fields from the actor.
                if (x.Id == Guid.Empty)
                {
                    x.Id = Guid.NewGuid();
                    x.AttributeId = model.Id;
                    x.ApplicationId = appId;
                    x.CreatedByUserId = actorId;
                    x.CreatedOnDate = DateTime.Now;
                    x.LastModifiedByUserId = actorId;
                    x.LastModifiedOnDate = DateTime.Now;

                    return x;
                }
                else
                {
                    // Rows with an id keep their stored creator and creation date when a stored
                    // row is found. An id with no stored row gets the same audit values as a new
                    // row. This runs one query per detail row.
                    var stored = _dataContext.ProductAttributeValue.AsNoTracking().FirstOrDefault(v => v.Id == x.Id);
                    x.AttributeId = model.Id;
                    x.ApplicationId = appId;
                    x.CreatedByUserId = stored?.CreatedByUserId ?? actorId;
                    x.CreatedOnDate = stored?.CreatedOnDate ?? DateTime.Now;
                    x.LastModifiedByUserId = actorId;
                    x.LastModifiedOnDate = DateTime.Now;

                    return x;
                }
            }).ToList();

            await _dataContext.ProductAttributeValue.AddRangeAsync(details);
        }

        // Attribute and value changes commit together, and the cache entries are cleared only
        // after the save completes.
        await _dataContext.SaveChangesAsync();
        InvalidCache(model.Id);
        return model;
    }
    /// <summary>
    /// For attribute id X, this removes the key uom-attributeX and the master key uom-attribute*.
    /// </summary>
    private void InvalidCache(Guid id)
    {
        var cacheKey = BuildCacheKey(id);
        var cacheKeyPrefix = BuildCacheMasterKey();

        _cacheService.Remove(cacheKey);
        _cacheService.Remove(cacheKeyPrefix);
    }

    private string BuildCacheKey(Guid id)
    {
        return $"{CachePrefix}{id}";
    }

    private string BuildCacheMasterKey()
    {
        return $"{CachePrefix}*";
    }

    /// <summary>
    /// Code existence is checked within one type and application, so the same code under another
    /// type is not reported.
    /// </summary>
    public async Task<bool> CheckCodeExist(string code, string type, Guid applicationId)
    {
        var entity = await _dataContext.ProductAttribute.Where(x => x.ApplicationId == applicationId && x.Code == code && x.Type == type).FirstOrDefaultAsync();
        if (entity != null)
        {
            return true;
        }
        return false;
    }
    public virtual async Task<IEnumerable<ProductAttributeV2Model>> GetAllProductAttributeAndValue(Guid applicationId, ProductAttributeQueryModel queryModel)
    {
        // Only active attributes are considered.
        var queryProductAttribute = _dataContext.ProductAttribute.Where(x => x.ApplicationId == applicationId && x.IsActive);

        if (queryModel.ProductAttributeId.HasValue)
            queryProductAttribute = queryProductAttribute.Where(s => s.Id == queryModel.ProductAttributeId);

        if (!String.IsNullOrWhiteSpace(queryModel.Type))
        {
            queryProductAttribute = queryProductAttribute.Where(x => x.Type.Equals(queryModel.Type));
        }


        // The inner join drops attributes that have no active value rows. Joined rows are ordered
        // by attribute Order and loaded into memory before grouping, so groups come out in
        // attribute order and each group's values are re-sorted by their own Order.
        var result = queryProductAttribute.Join(_dataContext.ProductAttributeValue, a => a.Id, b => b.AttributeId, (a, b) => new { a, b })
                                          .Where(h => h.b.Active == true)
                                          .OrderBy(h => h.a.Order)
                                          .Select(s => new { s.a.Id, s.a.Code, s.a.Name, s.a.Type, s.a.Order, ProductAttributeValue = s.b })
                                          .ToList()
                                          .GroupBy(s => s.Id)
                                          .Select(s => new ProductAttributeV2Model()
                                          {
                                              Id = s.Key,
                                              Code = s.Select(x => x.Code).FirstOrDefault(),
                                              Name = s.Select(x => x.Name).FirstOrDefault(),
                                              ProductAttributeValues = s.Select(x => x.ProductAttributeValue).OrderBy(x => x.Order).ToList()
                                          })
                                          .ToList();
        return result;
    }


    public virtual async Task<IEnumerable<ProductAttributeViewModel>> GetProductAttributeByFilterV2(Guid applicationId, ProductAttributeQueryModel queryModel)
    {
        // Type is matched exactly, and neither attributes nor values are filtered by their active
        // flags.
        var query = _dataContext.ProductAttribute.Where(x => x.ApplicationId == applicationId && x.Type == queryModel.Type);

        // The inner join omits attributes that have no value rows. The database query runs at
        // ToList, while the grouping that builds one view model per attribute with all its value
        // rows runs lazily in memory each time the result is enumerated.
        var result = query.Join(_dataContext.ProductAttributeValue, x => x.Id, y => y.AttributeId, (x, y) => new
                    {
                        x.Id,
                        x.Name,
                        x.Code,
                        x.Order,
                        x.Sequence,
                        x.CreateVariant,
                        x.Type,
                        x.IsActive,
                        x.MetadataContent,
                        x.MetadataContentObjs,
                        ListProductAttributeValuesDetails = y
                    })
                    .ToList()
                    .GroupBy(s => s.Id)
                    .Select(s => new ProductAttributeViewModel()
                    {
                        Id = s.Key,
                        Name = s.Select(x => x.Name).FirstOrDefault(),
                        Code = s.Select(x => x.Code).FirstOrDefault(),
                        Order = s.Select(x => x.Order).FirstOrDefault(),
                        Sequence = s.Select(x => x.Sequence).FirstOrDefault(),
                        CreateVariant = s.Select(x => x.CreateVariant).FirstOrDefault(),
                        Type = s.Select(x => x.Type).FirstOrDefault(),
                        IsActive = s.Select(x => x.IsActive).FirstOrDefault(),
                        MetadataContent = s.Select(x => x.MetadataContent).FirstOrDefault(),
                        MetadataContentObjs = s.Select(x => x.MetadataContentObjs).FirstOrDefault(),
                        ListProductAttributeValuesDetails = s.Select(x => x.ListProductAttributeValuesDetails).ToList()
                    });


        return result;
    }


}
