/*
 * Second product attribute value repository that reads without tracking, builds one shared
 * filtered query for paged and unpaged listing, and saves values as upserts keyed on application,
 * attribute and code. SaveAsync relies on FindAsync by code to choose between insert and update,
 * and on AutoMapperUtils to copy entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.DB.Extensions;
namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueV2Repository : IProductAttributeValueV2Repository
    {
        private readonly PIMServiceDbContext _dataContext;
        public ProductAttributeValueV2Repository(PIMServiceDbContext dataContext)
        {
            _dataContext = dataContext;
        }

        /// <summary>
        /// Loaded with AsNoTracking, then handed to RemoveRange, which attaches them in the deleted
        /// state; the same detached objects are returned.
        /// </summary>
        public async Task<List<ProductAttributeValue>> DeleteAsync(Guid[] deleteIds)
        {
            var deleted = await _dataContext.ProductAttributeValue.Where(x => deleteIds.Contains(x.Id)).AsNoTracking().ToListAsync();
           _dataContext.ProductAttributeValue.RemoveRange(deleted);
            await _dataContext.SaveChangesAsync();
            return deleted;
        }

        public async Task<ProductAttributeValue> FindAsync(Guid applicationId, Guid id)
        {
            return await _dataContext.ProductAttributeValue.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        /// <summary>
        /// Looks a value up by the key SaveAsync uses to decide insert or update.
        /// </summary>
        public async Task<ProductAttributeValue> FindAsync(Guid applicationId, Guid attributeId, string code)
        {
            return await _dataContext.ProductAttributeValue.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId&& x.AttributeId == attributeId && x.Code == code);
        }

        public async Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            var q = BuildQuery(applicationId, queryModel);
            // A null sort becomes an empty string before paging.
            return await q.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort ?? string.Empty);
        }

        /// <summary>
        /// Shared filter for GetAllAsync and ListAllAsync; every condition is ANDed onto the
        /// application scope.
        /// </summary>
        public IQueryable<ProductAttributeValue> BuildQuery(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            var q = _dataContext.ProductAttributeValue.AsNoTracking().Where(x => x.ApplicationId == applicationId);
            if (queryModel.IsActive.HasValue)
            {
                q = q.Where(x => x.Active == queryModel.IsActive);
            }
            var predicate = PredicateBuilder.New<ProductAttributeValue>();
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                foreach (var ts in queryModel.ListTextSearch)
                {
                    predicate.Or(p => p.Name.ToLower().Contains(ts.ToLower()));
                }
            }
            // These two filters apply whenever the list is non-null, so an empty list matches no
            // rows at all.
            if (queryModel.AttributeIds != null)
            {
                q = q.Where(p => queryModel.AttributeIds.Contains(p.AttributeId));
            }
            if (queryModel.ListId != null)
            {
                q = q.Where(p => queryModel.ListId.Contains(p.Id));
            }
            // The OR predicate is applied only when at least one search term was added, so no
            // search terms means no name filter.
            if (predicate.IsStarted)
            {
                q = q.Where(predicate);
            }
            return q;
        }

        /// <summary>
        /// Same filters as GetAllAsync, but with no paging or sorting.
        /// </summary>
        public async Task<List<ProductAttributeValue>> ListAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            var q = BuildQuery(applicationId, queryModel);
           return await q.ToListAsync();
        }

        /// <summary>
        /// Upsert keyed on application, AttributeId and Code: a value with code "XL" under an
        /// attribute that already has "XL" updates that row instead of adding one.
        /// </summary>
        public async Task<ProductAttributeValue> SaveAsync(Guid applicationId, ProductAttributeValue model, Guid actorId)
        {
            var existRecord = await FindAsync(applicationId, model.AttributeId, model.Code);
            model.ApplicationId = applicationId;
            if (existRecord == null)
            {
                // A caller-supplied Id is kept for a new record; only an empty Id is generated.
                if (model.Id == Guid.Empty)
                {
                    model.Id = Guid.NewGuid();
                }
                model.CreateTracking(actorId);
                model.UpdateTracking(actorId);

                _dataContext.ProductAttributeValue.Add(model);
            }
            else
            {
                // The existing Id and creation fields win over whatever the caller sent, so an
                // update can't reassign identity or creator.
                model.Id = existRecord.Id;
                model.CreatedByUserId = existRecord.CreatedByUserId;
                model.CreatedOnDate = existRecord.CreatedOnDate;
                model.UpdateTracking(actorId);
                existRecord = AutoMapperUtils.AutoMap<ProductAttributeValue, ProductAttributeValue>(model);

                // Update marks every property modified, so all columns are overwritten from the
                // model, including ones the caller left empty.
                _dataContext.ProductAttributeValue.Update(existRecord);
            }
            await _dataContext.SaveChangesAsync();
            // A mapped copy is returned, not the entity instance the context is tracking.
            return AutoMapperUtils.AutoMap<ProductAttributeValue, ProductAttributeValue>(model);

        }
    }
}
