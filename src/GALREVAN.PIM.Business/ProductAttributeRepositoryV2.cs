/*
 * Reads and writes ProductAttribute rows through the EF Core context, always scoped to one
 * application id and, in most lookups, to an attribute type as well. BuildQuery composes the
 * optional filters into an IQueryable that GetAllAsync pages and ListAllAsync materializes.
 * SaveAsync first looks up the stored row by application, type and id, then either inserts it or
 * updates it while keeping the original creation audit fields. Lookups use AsNoTracking, which
 * lets DeleteAsync and SaveAsync attach their own instances for removal or update before a single
 * SaveChangesAsync call.
 */
#region Usings

using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.PIM.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;

#endregion
namespace GALREVAN.PIM.Business
{
    public class ProductAttributeRepositoryV2 : IProductAttributeV2Repository
    {
        private readonly PIMServiceDbContext _dataContext;

        public ProductAttributeRepositoryV2(PIMServiceDbContext dataContext)
        {
            _dataContext = dataContext;
        }

        /// <summary>
        /// Only presence is checked: true when at least one row in the application has this exact
        /// code and type. The row itself is loaded untracked and discarded.
        /// </summary>
        public async Task<bool> CheckCodeExist(Guid applicationId, string code, string type)
        {
            var data = await _dataContext.ProductAttribute.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Code == code && x.Type == type);
            if (data == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matching rows are loaded untracked, then attached as deleted by RemoveRange and saved in
        /// one call. Ids with no row in this application and type are skipped, an empty id array
        /// yields an empty list, and the removed rows are returned.
        /// </summary>
        public async Task<List<ProductAttribute>> DeleteAsync(Guid applicationId, string type, Guid[] deleteIds)
        {
            var deleted = await _dataContext.ProductAttribute.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.Type == type && deleteIds.Contains(x.Id)).ToListAsync();

            _dataContext.ProductAttribute.RemoveRange(deleted);
            await _dataContext.SaveChangesAsync();

            return deleted;
        }

        public async Task<ProductAttribute> FindAsync(Guid applicationId, string type, Guid id)
        {
            return await _dataContext.ProductAttribute.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.Type == type && x.Id == id).FirstOrDefaultAsync();
        }

        public async Task<ProductAttribute> FindAsync(Guid applicationId, string type, string code)
        {
            return await _dataContext.ProductAttribute.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.Type == type && x.Code == code).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Defaults are written back into queryModel itself, so the caller sees them. A null
        /// PageSize becomes 20 and a null CurrentPage becomes 1, so a query with both null returns
        /// the first 20 rows. Sort is normalized before BuildQuery runs, and BuildQuery adds its
        /// newest-first order only when the normalized Sort is blank.
        /// </summary>
        public async Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            var data = BuildQuery(applicationId, queryModel);
            return await data.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort ?? string.Empty);
        }

        public async Task<List<ProductAttribute>> ListAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel)
        {
            return await BuildQuery(applicationId, queryModel).ToListAsync();
        }

        /// <summary>
        /// Starts from the application's rows and adds each filter only when its query field is
        /// set. An empty query model therefore returns every row of the application, newest first.
        /// </summary>
        public IQueryable<ProductAttribute> BuildQuery(Guid applicationId, ProductAttributeQueryModel queryModel)
        {
            var data = _dataContext.ProductAttribute.Where(x => x.ApplicationId == applicationId);

            if (queryModel.IsActive.HasValue)
            {
                data = data.Where(x => x.IsActive == queryModel.IsActive);
            }

            // Each search term adds two OR clauses, a lowercase contains on Name and another on
            // Code, and all terms are OR-ed together. For terms "ab" and "cd", a row matches if
            // its name or its code contains either one.
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                var predicate = PredicateBuilder.New<ProductAttribute>();
                foreach (var ts in queryModel.ListTextSearch)
                {
                    predicate = predicate.Or(p => p.Name.ToLower().Contains(ts.ToLower()));
                    predicate = predicate.Or(p => p.Code.ToLower().Contains(ts.ToLower()));
                }
                data = data.Where(predicate);
            }

            if (queryModel.ListId != null && queryModel.ListId.Any())
            {
                data = data.Where(x => queryModel.ListId.Contains(x.Id));
            }

            // The default CreatedOnDate descending order applies only when no sort is given;
            // otherwise ordering is left to the paging call. The Type filter added afterwards
            // keeps this order.
            if (string.IsNullOrWhiteSpace(queryModel.Sort))
            {
                data = data.OrderByDescending(x => x.CreatedOnDate);
            }
            if (!string.IsNullOrWhiteSpace(queryModel.Type))
            {
                data = data.Where(x => x.Type.Equals(queryModel.Type));
            }

            return data;
        }

        public async Task<ProductAttribute> SaveAsync(Guid applicationId, ProductAttribute model, Guid actorId)
        {
            // The lookup matches application, type and id together, so a row counts as existing
            // only when all three agree with model.
            var storedModel = await FindAsync(applicationId, model.Type, model.Id);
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
                _dataContext.ProductAttribute.Add(model);
            }
            else
            {
                // Creation audit values come from the stored row, so an update cannot change who
                // created the record or when.
                model.CreatedByUserId = storedModel.CreatedByUserId;
                model.CreatedOnDate = storedModel.CreatedOnDate;
                model.UpdateTracking(actorId);
                // FindAsync used AsNoTracking, so that lookup left no tracked copy of this row in
                // the context, and Update can attach the mapped instance as modified.
                storedModel = AutoMapperUtils.AutoMap<ProductAttribute, ProductAttribute>(model);
                _dataContext.ProductAttribute.Update(storedModel);
            }
            await _dataContext.SaveChangesAsync();
            // Returns a mapping of model, which carries the id, application id and tracking values
            // set above.
            return AutoMapperUtils.AutoMap<ProductAttribute, ProductAttribute>(model);
        }
    }
}
