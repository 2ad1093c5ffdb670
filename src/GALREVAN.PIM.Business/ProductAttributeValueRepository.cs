/*
 * Repository for product attribute values that refuses deletion while any value is still linked to
 * a product, lists values one page at a time with an active flag and name search, and fetches the
 * values of one attribute. Listing and fetching are scoped by applicationId; deletion works by id
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueRepository : IProductAttributeValueRepository
    {
        private const string CachePrefix = "product-attribute-value";
        private readonly PIMServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;
        public ProductAttributeValueRepository(PIMServiceDbContext dataContext, ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        /// <summary>
        /// Returns false at the first existing value that has link rows, before SaveChangesAsync,
        /// so this call saves none of the deletions; ids with no record are skipped.
        /// </summary>
        public virtual async Task<bool> DeleteAsync(Guid[] deleteIds)
        {
            foreach (var id in deleteIds)
            {
                var existRecord = await _dataContext.ProductAttributeValue.FirstOrDefaultAsync(x => x.Id == id);
                if (existRecord != null)
                {
                    var productAttributeValueProductProductRel = await _dataContext.ProductAttributeValueProductProductRel.Where(x => x.ProductAttributeValueId == id).ToListAsync();
                    if (productAttributeValueProductProductRel.Count > 0)
                    {
                        return false;
                    }
                    _dataContext.ProductAttributeValue.Remove(existRecord);
                }
            }
            await _dataContext.SaveChangesAsync();
            return true;
        }

        public virtual async Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            // Defaults: page size 20, page 1 when not given.
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            var q = _dataContext.ProductAttributeValue.Where(x => x.ApplicationId == applicationId);
            if (queryModel.IsActive.HasValue)
            {
                q = q.Where(x => x.Active == queryModel.IsActive);
            }
            var predicate = PredicateBuilder.New<ProductAttributeValue>();
            // Search terms are ORed, compared in lower case: ["red", "blue"] matches any name
            // containing "red" or "blue" in any case.
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                foreach (var ts in queryModel.ListTextSearch)
                {
                    predicate.Or(p => p.Name.ToLower().Contains(ts.ToLower()));
                }
                q = q.Where(predicate);
            }

            return await q.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }
        /// <summary>
        /// parentId is compared with AttributeId, so this returns all values of one attribute
        /// within the application.
        /// </summary>
        public async Task<IEnumerable<ProductAttributeValue>> GetByParentIdAsync(Guid applicationId, Guid parentId)
        {
            return await _dataContext.ProductAttributeValue.Where(x => x.AttributeId == parentId && x.ApplicationId == applicationId).ToListAsync();
        }
    }
}
