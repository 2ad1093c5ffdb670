/*
 * Reads and writes product variant rows through the Entity Framework Core context. One private
 * builder layers optional query-model filters onto the live rows of one application. Paged listing
 * fills in page defaults before calling a paging extension, while the plain list returns every
 * match. Saves are upserts: the stored row is read without tracking, then the incoming entity is
 * either added or replaced by a mapped copy. Deletes load the matching rows and remove them in one
 * SaveChanges.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Metadata.Common.Extensions;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Entities.Settings;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public class ProductProductV2Repository : IProductProductV2Repository
    {
        private readonly PIMServiceDbContext _dbContext;
        public ProductProductV2Repository(PIMServiceDbContext dataContext)
        {
            _dbContext = dataContext;
        }

        /// <summary>
        /// Writes back into the caller's model: PageSize becomes 20 and CurrentPage becomes 1 when
        /// unset, and Type is always replaced by the argument. For example, a model with neither
        /// paging value set returns page 1 holding up to 20 rows.
        /// </summary>
        public async Task<Pagination<ProductProduct>> GetAllAsync(Guid applicationId, string type,
            ProductProductQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            queryModel.Type = type;
            var source = BuildProductProductQuery(applicationId, queryModel);

            var sortOrder = string.Empty;
            if (!string.IsNullOrWhiteSpace(queryModel.Sort))
            {
                sortOrder = queryModel.Sort;
            }

            return await source.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sortOrder);
        }

        /// <summary>
        /// Applies no page defaults or sort and materialises every matching row at once.
        /// </summary>
        public async Task<List<ProductProduct>> ListAllAsync(Guid applicationId, string type, ProductProductQueryModel queryModel)
        {
            queryModel.Type = type;
            var source = BuildProductProductQuery(applicationId, queryModel);

            return await source.ToListAsync();
        }

        /// <summary>
        /// Each supplied filter adds another Where and so narrows the result, while an unset filter
        /// leaves it untouched. Nothing runs until the caller enumerates the query.
        /// </summary>
        private IQueryable<ProductProduct> BuildProductProductQuery(Guid applicationId, ProductProductQueryModel queryModel)
        {
            IQueryable<ProductProduct> source;
            // With metadata conditions, the base rows come from raw SQL built from the model's
            // fragment and parameters, plus a named application id. The SQL repeats the
            // ApplicationId and IsDeleted checks of the LINQ branch, so the filters below compose
            // identically on either branch.
            if (queryModel.MetaDataQueries != null && queryModel.MetaDataQueries.Count > 0)
            {
                Dictionary<string, object> sqlParameters = new();
                string sqlMetadataQuery = queryModel.BuildMetadataQuery<ProductProduct>(sqlParameters);
                string sqlQuery = $"SELECT * FROM dbo.ProductProducts WHERE [ApplicationId] = @ApplicationId AND [IsDeleted] = 0";
                // Set sql parameters
                sqlParameters.TryAdd("@ApplicationId", applicationId.ToString());
                // Build sql query
                if (!string.IsNullOrEmpty(sqlMetadataQuery))
                {
                    sqlQuery += $" AND {sqlMetadataQuery}";
                }

                source = _dbContext.ProductProducts.FromSqlRaw(sqlQuery, sqlParameters.ConvertToSqlParameters());
            }
            else
            {
                source = _dbContext.ProductProducts.AsNoTracking().Where(x =>
                    x.ApplicationId == applicationId && !x.IsDeleted);
            }

            // The term and both columns are lowered, which makes the match case-insensitive, and a
            // hit in either VariantFullName or DefaultCode keeps the row.
            string fullTextSearch = (!string.IsNullOrEmpty(queryModel.FullTextSearch))
                ? queryModel.FullTextSearch.ToLower()
                : "";
            if (!string.IsNullOrEmpty(queryModel.FullTextSearch))
            {
                source = source.Where(p => p.VariantFullName.ToLower().Contains(fullTextSearch)
                    || p.DefaultCode.ToLower().Contains(fullTextSearch));
            }

            // Terms are joined with Or, so a row stays when any single term appears in either
            // column.
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                var predicateTextSearch = PredicateBuilder.New<ProductProduct>();
                foreach (var textSearch in queryModel.ListTextSearch)
                {
                    predicateTextSearch = predicateTextSearch.Or(o => o.VariantFullName.ToLower().Contains(textSearch.ToLower())
                    || o.DefaultCode.ToLower().Contains(textSearch.ToLower()));
                }
                source = source.Where(predicateTextSearch);
            }

            // Values are joined with And, so every value must appear in VariantFullName: values
            // "red" and "xl" keep a row only if its name contains both.
            if (queryModel.ListAttributeValue != null && queryModel.ListAttributeValue.Count > 0)
            {
                var predicateAttributeValue = PredicateBuilder.New<ProductProduct>();
                foreach (var attributeValue in queryModel.ListAttributeValue)
                {
                    predicateAttributeValue = predicateAttributeValue.And(o => o.VariantFullName.ToLower().Contains(attributeValue.ToLower()));
                }
                source = source.Where(predicateAttributeValue);
            }
            if (!string.IsNullOrWhiteSpace(queryModel.Type))
            {
                source = source.Where(x => x.Type.Equals(queryModel.Type));
            }
            if (queryModel.Active.HasValue)
            {
                source = source.Where(x => x.Active == queryModel.Active);
            }
            if (queryModel.ProductTmplId.HasValue)
            {
                source = source.Where(x => x.ProductTmplId == queryModel.ProductTmplId);
            }
            if (queryModel.ListId != null && queryModel.ListId.Any())
            {
                source = source.Where(x => queryModel.ListId.Contains(x.Id));
            }
            return source;
        }

        /// <summary>
        /// Loads the matching rows with tracking so RemoveRange can mark them, then writes once.
        /// There is no IsDeleted check here, a blank type skips the type filter, and true is
        /// returned even when no id matched.
        /// </summary>
        public async Task<bool> DeleteManyAsync(Guid applicationId, string type, List<Guid> ids)
        {
            var query = _dbContext.ProductProducts.Where(x => x.ApplicationId == applicationId && ids.Contains(x.Id));
            if (!string.IsNullOrWhiteSpace(type))
            {
                query = query.Where(x => x.Type == type);
            }
            var items = await query.ToListAsync();

            _dbContext.ProductProducts.RemoveRange(items);

            await _dbContext.SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Application, type and id must all match, with no IsDeleted check, and the method returns
        /// null when nothing matches. The untracked read lets SaveAsync attach a different instance
        /// with the same key.
        /// </summary>
        public async Task<ProductProduct> FindAsync(Guid applicationId, string type, Guid id)
        {
            return await _dbContext.ProductProducts.AsNoTracking().Where(p => p.ApplicationId == applicationId && p.Type == type && p.Id == id).FirstOrDefaultAsync();
        }
        public async Task<ProductProduct> FindAsync(Guid id)
        {
            return await _dbContext.ProductProducts.AsNoTracking().Where(p =>p.Id == id).FirstOrDefaultAsync();
        }

        public async Task<bool> FindByCodeAsync(string code, string type, Guid appId)
        {
            var item = await _dbContext.ProductProducts.AsNoTracking()
                .FirstOrDefaultAsync(x => x.DefaultCode == code && x.ApplicationId == appId && x.Type == type);
            return item != null;
        }

        /// <summary>
        /// The upsert is keyed on application, item.Type and item.Id. With no match, an empty id
        /// gets a new Guid and creation and modification stamps are set before Add. Otherwise the
        /// stored creation fields are copied onto item, and a mapped copy gets the modification
        /// stamps and is marked for Update.
        /// </summary>
        public async Task<ProductProduct> SaveAsync(ProductProduct item, Guid appId, Guid actorId)
        {
            var current = await FindAsync(appId, item.Type, item.Id);
            if (current == null)
            {
                if (item.Id == Guid.Empty)
                {
                    item.Id = Guid.NewGuid();
                }
                item.ApplicationId = appId;
                item.CreatedByUserId = actorId;
                item.LastModifiedByUserId = actorId;
                item.CreatedOnDate = DateTime.UtcNow;
                item.LastModifiedOnDate = DateTime.UtcNow;
                _dbContext.ProductProducts.Add(item);
            }
            else
            {
                item.CreatedByUserId = current.CreatedByUserId;
                item.CreatedOnDate = current.CreatedOnDate;
                current = item.AutoMap<ProductProduct, ProductProduct>();
                current.ApplicationId = appId;
                current.LastModifiedByUserId = actorId;
                current.LastModifiedOnDate = DateTime.UtcNow;
                _dbContext.ProductProducts.Update(current);
            }

            await _dbContext.SaveChangesAsync();
            // After an update, the returned item lacks the new LastModified values, because those
            // were set on the mapped copy.
            return item;
        }

        /// <summary>
        /// This update-only variant looks up by id alone and keeps the stored ApplicationId. When
        /// no row exists, nothing is queued, SaveChanges still runs and the item is returned
        /// unchanged.
        /// </summary>
        public async Task<ProductProduct> SaveAsync(ProductProduct item, Guid actorId)
        {
            var current = await FindAsync(item.Id);
            if (current != null)
            {
                item.ApplicationId = current.ApplicationId;
                item.CreatedByUserId = current.CreatedByUserId;
                item.CreatedOnDate = current.CreatedOnDate;
                current = item.AutoMap<ProductProduct, ProductProduct>();
                current.LastModifiedByUserId = actorId;
                current.LastModifiedOnDate = DateTime.UtcNow;
                _dbContext.ProductProducts.Update(current);
            }
            await _dbContext.SaveChangesAsync();
            return item;
        }
    }
}
