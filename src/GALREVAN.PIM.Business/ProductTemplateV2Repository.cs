/*
 * Reads and writes product templates through the PIM database context, skipping soft-deleted rows
 * on every read. Reads filter by application and type, except the id-only lookup. GetAllAsync and
 * ListAllAsync share one composable query builder. The first adds a default order and paging,
 * while the second loads every match for a single application. Both saves look up the stored row
 * first, keep its creator fields on update, stamp the actor and UTC time, and commit before
 * returning.
 */
using AutoMapper;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Metadata.Common.Extensions;
using GALREVAN.Metadata.Models.Query;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Cache.Integrations;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using GALREVAN.QRService.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public class ProductTemplateV2Repository : IProductTemplateV2Repository
    {
        private readonly PIMServiceDbContext _dbContext;
        public ProductTemplateV2Repository(PIMServiceDbContext dataContext)
        {
            _dbContext = dataContext;
        }

        //Find

        public async Task<Pagination<ProductTemplate>> GetAllAsync(List<Guid> applicationIds, string type, ProductTemplateV2QueryModel queryModel)
        {
            // The filtered query comes from the shared builder, and ordering and paging are
            // layered on afterwards.
            var items = BuildProductTemplateQuery(applicationIds, type, queryModel);
            // Ordering and Pagination parameters
            queryModel.PageSize ??= 20;
            queryModel.CurrentPage ??= 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            // With no sort, or the default descending date sort, rows are ordered newest-modified
            // first. Any other normalized sort string is passed to the paging call as is.
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate")) items = items.AsNoTracking().OrderByDescending(x => x.LastModifiedOnDate);

            return await items.GetPagedOrderAsync(queryModel.CurrentPage!.Value, queryModel.PageSize!.Value, queryModel.Sort);
        }

        public async Task<IEnumerable<ProductTemplate>> ListAllAsync(Guid applicationId, string type, ProductTemplateV2QueryModel queryModel)
        {
            // The single application is wrapped in a list so the shared builder can be reused, and
            // no order or paging is applied.
            var applicationIds = new List<Guid> { applicationId };
            return await BuildProductTemplateQuery(applicationIds, type, queryModel).ToListAsync();
        }

        /// <summary>
        /// Returns an unexecuted query, so every filter below is translated into one database call
        /// when the caller enumerates it.
        /// </summary>
        private IQueryable<ProductTemplate> BuildProductTemplateQuery(List<Guid> applicationIds, string type, ProductTemplateV2QueryModel queryModel)
        {
            IQueryable<ProductTemplate> items;
            if (queryModel.MetaDataQueries != null && queryModel.MetaDataQueries.Count > 0)
            {
                var parameters = new Dictionary<string, object>();
                // With metadata filters, the query starts from raw SQL because the metadata
                // conditions are built as a SQL fragment. Their values travel in the parameters
                // dictionary rather than in the SQL text.
                string whereClause = queryModel.BuildMetadataQuery<ProductTemplate>(parameters);
                string sql = $"SELECT * FROM dbo.ProductTemplates WHERE [Type] = @Type AND [IsDeleted] = 0";
                // TryAdd keeps any @Type entry the metadata builder already added.
                parameters.TryAdd("@Type", type);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    sql += $" AND {whereClause}";
                }
                items = _dbContext.ProductTemplates.FromSqlRaw(sql, parameters.ConvertToSqlParameters());
                // The application filter is composed on top of the raw SQL, so it is also applied
                // in the database.
                items = items.Where(x => applicationIds.Contains(x.ApplicationId));
            }
            else
            {
                items = _dbContext.ProductTemplates
                .AsNoTracking()
                .Where(t => applicationIds.Contains(t.ApplicationId) && t.Type == type && !t.IsDeleted);
            }

            // Filter with ProductTemplateIds
            if (queryModel.ProductTemplateIds != null && queryModel.ProductTemplateIds.Any())
            {
                items = items.Where(p => queryModel.ProductTemplateIds.Contains(p.Id));
            }

            // filter theo IsActive
            if (queryModel.IsActive.HasValue)
            {
                items = items.Where(t => t.Active == queryModel.IsActive);
            }

            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                // The predicate starts false and each term is OR-ed in, so a row matches if its
                // name or default code contains any term, ignoring case. For the terms "ab" and
                // "CD", a code of "xcdy" matches.
                var predicate = PredicateBuilder.New<ProductTemplate>();
                foreach (var lts in queryModel.ListTextSearch)
                {
                    predicate = predicate.Or(t => t.Name.ToLower().Contains(lts.ToLower()) || t.DefaultCode.ToLower().Contains(lts.ToLower()));
                }
                items = items.Where(predicate);
            }

            return items;
        }

        /// <summary>
        /// Returns null when no live template with this id exists in the given application and
        /// type.
        /// </summary>
        public async Task<ProductTemplate> FindAsync(Guid applicationId, string type, Guid id)
        {
            return await _dbContext.ProductTemplates
                .AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.Type == type && x.Id == id && !x.IsDeleted)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Looks up by id alone, across all applications and types.
        /// </summary>
        public async Task<ProductTemplate> FindAsync(Guid id)
        {
            return await _dbContext.ProductTemplates
                .AsNoTracking()
                .Where(x => x.Id == id && !x.IsDeleted)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns true when a live template in the same application and type already has this
        /// default code.
        /// </summary>
        public async Task<bool> CheckCodeExistAsync(Guid applicationId, string type, string code)
        {
            return await _dbContext.ProductTemplates
                .AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.Type == type && !x.IsDeleted && x.DefaultCode == code)
                .FirstOrDefaultAsync() != null;
        }

        public async Task<ProductTemplate> SaveAsync(Guid applicationId, string type, ProductTemplate item, Guid actorId)
        {
            // The lookup is scoped to application and type, so an id that exists only elsewhere
            // falls through to the insert branch.
            var exist = await FindAsync(applicationId, type, item.Id);
            if (exist == null)
            {
                // An empty id is replaced with a new one, and a non-empty id from the caller is
                // kept.
                if (item.Id == Guid.Empty) item.Id = Guid.NewGuid();
                item.ApplicationId = applicationId;
                item.CreatedByUserId = actorId;
                item.LastModifiedByUserId = actorId;
                item.CreatedOnDate = DateTime.UtcNow;
                item.LastModifiedOnDate = DateTime.UtcNow;

                _dbContext.ProductTemplates.Add(item);
            }
            else
            {
                // The stored creator and creation date are copied onto the input so they survive
                // the mapping that follows.
                item.CreatedByUserId = exist.CreatedByUserId;
                item.CreatedOnDate = exist.CreatedOnDate;
                exist = AutoMapperUtils.AutoMap<ProductTemplate, ProductTemplate>(item);
                exist.ApplicationId = applicationId;
                exist.LastModifiedByUserId = actorId;
                exist.LastModifiedOnDate = DateTime.UtcNow;

                // The row came from a no-tracking query, so Update attaches the mapped entity and
                // marks it as modified.
                _dbContext.ProductTemplates.Update(exist);
            }

            await _dbContext.SaveChangesAsync();
            // The caller's instance is returned, not the mapped entity that was saved.
            return item;
        }

        public async Task<ProductTemplate> SaveAsync(string type, ProductTemplate item, Guid actorId)
        {
            // Looks up by id alone, with no application or type scope.
            var exist = await this.FindAsync(item.Id);
            if (exist != null)
            {
                item.CreatedByUserId = exist.CreatedByUserId;
                item.CreatedOnDate = exist.CreatedOnDate;
                exist = AutoMapperUtils.AutoMap<ProductTemplate, ProductTemplate>(item);
                exist.LastModifiedByUserId = actorId;
                exist.LastModifiedOnDate = DateTime.UtcNow;

                _dbContext.ProductTemplates.Update(exist);
            }

            await _dbContext.SaveChangesAsync();
            // When no stored row matches, nothing is added and null is returned.
            return exist;
        }
    }
}
