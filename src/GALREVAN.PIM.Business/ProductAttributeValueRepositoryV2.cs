/*
 * Reads and writes ProductAttributeValue rows through the EF Core context. BuildQuery assembles
 * optional filters on activity, attribute ids, row ids and name text into an untracked IQueryable,
 * which GetAllAsync pages and ListAllAsync materializes. SaveAsync looks up the stored row by
 * application and id, then either inserts it with fresh tracking or updates it while keeping the
 * stored creation audit fields. DeleteAsync selects rows by id alone and removes them in a single
 * save.
 */
#region Usings

using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.Framework.DB.Extensions;
using LinqKit;

#endregion


namespace GALREVAN.PIM.Business
{
    public class ProductAttributeValueRepositoryV2 : IProductAttributeValueV2Repository
    {
        private readonly PIMServiceDbContext _dataContext;


        public ProductAttributeValueRepositoryV2(PIMServiceDbContext dataContext)
        {
            _dataContext = dataContext;
        }

        /// <summary>
        /// Rows are loaded untracked and then attached for removal by RemoveRange. Ids with no row
        /// are skipped, an empty array gives an empty list, and the returned list holds the deleted
        /// rows.
        /// </summary>
        public async Task<List<ProductAttributeValue>> DeleteAsync(Guid[] deleteIds)
        {
            var deleted = await _dataContext.ProductAttributeValue.AsNoTracking().Where(x => deleteIds.Contains(x.Id)).ToListAsync();

            _dataContext.ProductAttributeValue.RemoveRange(deleted);
            await _dataContext.SaveChangesAsync();

            return deleted;
        }

        public async Task<ProductAttributeValue> FindAsync(Guid applicationId, Guid id)
        {
            return await _dataContext.ProductAttributeValue.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        /// <summary>
        /// Finds a value by its code within one attribute of the application, returning null when
        /// none matches.
        /// </summary>
        public async Task<ProductAttributeValue> FindAsync(Guid applicationId, Guid attributeId, string code)
        {
            return await _dataContext.ProductAttributeValue.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.AttributeId == attributeId && x.Code == code);
        }

        /// <summary>
        /// Defaults are written back into queryModel: a null PageSize becomes 20 and a null
        /// CurrentPage becomes 1, so a query with both null returns the first 20 rows. BuildQuery
        /// here adds no order of its own, so any ordering is left to GetPagedOrderAsync with the
        /// normalized Sort.
        /// </summary>
        public async Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            var data = BuildQuery(applicationId, queryModel);
            return await data.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort ?? string.Empty);
        }

        public IQueryable<ProductAttributeValue> BuildQuery(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            var data = _dataContext.ProductAttributeValue.AsNoTracking()
            .Where(x => x.ApplicationId == applicationId);

            if (queryModel.IsActive.HasValue)
            {
                // The IsActive query flag is compared against the entity's Active column.
                data = data.Where(x => x.Active == queryModel.IsActive);
            }

            // The predicate is created up front but applied only once a term has been OR-ed into
            // it. Each term is a lowercase contains on Name, so terms "red" and "blue" match names
            // containing either one.
            var predicate = PredicateBuilder.New<ProductAttributeValue>();
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                foreach (var ts in queryModel.ListTextSearch)
                {
                    predicate = predicate.Or(p => p.Name.ToLower().Contains(ts.ToLower()));
                }
            }

            // The attribute-id and row-id filters are AND-ed with each other and with the text
            // predicate.
            if (queryModel.AttributeIds != null && queryModel.AttributeIds.Any())
            {
                data = data.Where(p => queryModel.AttributeIds.Contains(p.AttributeId));
            }

            if (queryModel.ListId != null && queryModel.ListId.Any())
            {
                data = data.Where(p => queryModel.ListId.Contains(p.Id));
            }
            if (predicate.IsStarted)
            {
                data = data.Where(predicate);
            }

            return data;
        }

        public async Task<List<ProductAttributeValue>> ListAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel)
        {
            var data = BuildQuery(applicationId, queryModel);
            return await data.ToListAsync();
        }

        public async Task<ProductAttributeValue> SaveAsync(Guid applicationId, ProductAttributeValue model, Guid actorId)
        {
            // The lookup uses application and id only, so a row with this id in the same
            // application is updated whatever its attribute.
            var storedModel = await FindAsync(applicationId, model.Id);
            model.ApplicationId = applicationId;
            if (storedModel == null)
            {
                // A caller-supplied id is kept, and only an empty id gets a fresh Guid. Both
                // create and update tracking are stamped with actorId.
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
                // Stored creation audit values override whatever model carries, so an update
                // cannot change them.
                model.CreatedByUserId = storedModel.CreatedByUserId;
                model.CreatedOnDate = storedModel.CreatedOnDate;
                model.UpdateTracking(actorId);
                // The lookup was untracked, so Update attaches this mapped instance and marks it
                // modified.
                storedModel = AutoMapperUtils.AutoMap<ProductAttributeValue, ProductAttributeValue>(model);
                _dataContext.ProductAttributeValue.Update(storedModel);
            }
            await _dataContext.SaveChangesAsync();
            // Returns a mapping of model carrying the id, application id and tracking values set
            // above.
            return AutoMapperUtils.AutoMap<ProductAttributeValue, ProductAttributeValue>(model);
        }
    }
}
