/*
 * Returns pages of product attribute values for one application. Name search and paging defaults
 * work as in ProductAttributeService.GetAllAsync.
 */
using AutoMapper;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Common.Responses;
using GALREVAN.Framework.DB;
using GALREVAN.Framework.Services;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business.Implementations
{
    public class ProductAttributeValueService : IProductAttributeValueService
    {
        /// <summary>
        /// This prefix is identical to the one in ProductAttributeService.
        /// </summary>
        private const string CachePrefix = "uom-attribute";
        private readonly PIMServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;
        public ProductAttributeValueService(PIMServiceDbContext dataContext
            , ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        
        public virtual async Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            var query = _dataContext.ProductAttributeValue.Where(x => x.ApplicationId == applicationId);
            ExpressionStarter<ProductAttributeValue> predicate = PredicateBuilder.New<ProductAttributeValue>();
            // Each term adds an OR condition, a case-insensitive substring match on Name. An empty
            // or null list leaves the query unfiltered.
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Count > 0)
            {
                foreach (string ts in queryModel.ListTextSearch)
                {
                    predicate.Or(p => p.Name.ToLower().Contains(ts.ToLower()));
                }
                query = query.Where(predicate);
            }
            // The formatted sort string is passed straight through, and no fallback order is
            // applied when it is empty.
            return await query.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }
    }
}
