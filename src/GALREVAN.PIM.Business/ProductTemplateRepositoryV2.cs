/*
 * Reads and saves product templates for one application at a time, skipping soft-deleted rows.
 * ListAllAsync runs the query that BuildProductTemplateQuery composes from fixed filters plus
 * optional active and text filters. SaveAsync calls FindAsync to choose between insert and update,
 * then commits at once.
 */
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.DB;
using GALREVAN.Framework.Common;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.PIM.Business.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public class ProductTemplateRepositoryV2 : IProductTemplateRepositoryV2
    {
       
        private readonly PIMServiceDbContext _dataContext;
        public ProductTemplateRepositoryV2(PIMServiceDbContext dataContext)
        {
            _dataContext = dataContext;
        }

        public async Task<IEnumerable<ProductTemplate>> ListAllAsync(Guid applicationId, string type,
            ProductTemplateQueryModel queryModel)
        {
            var model = await BuildProductTemplateQuery(applicationId, type, queryModel).ToListAsync();
            return model;
        }

        /// <summary>
        /// Returns an unexecuted query so every filter ends up in one SQL statement; only
        /// ListAllAsync runs it.
        /// </summary>
        private IQueryable<ProductTemplate> BuildProductTemplateQuery(Guid applicationId, string type, ProductTemplateQueryModel queryModel)
        {
            var query =_dataContext.ProductTemplates
                .AsNoTracking()
                .Where(t => t.ApplicationId == applicationId && t.Type == type && t.IsDeleted == false);

            // A null IsActive keeps both active and inactive templates.
            if (queryModel.IsActive.HasValue)
                query = query.Where(t  => t.Active == queryModel.IsActive);

            //Text search
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                // Each term adds an OR branch, so a template matches when its Name or DefaultCode
                // contains any term, ignoring case; terms "bolt" and "nut" both match the name
                // "Hex Nut".
                var predicate = PredicateBuilder.New<ProductTemplate>();
                foreach (var lts in queryModel.ListTextSearch)
                {
                    // Each foreach iteration captures its own lts, so each branch keeps its own
                    // term.
                    predicate = predicate.Or(t => t.Name.ToLower().Contains(lts.ToLower()) || t.DefaultCode.ToLower().Contains(lts.ToLower()));
                }
                query = query.Where(predicate);
            }
            return query;
        }



        public async Task<ProductTemplate> FindAsync(Guid id)
        {
            var model = await _dataContext.ProductTemplates
               .AsNoTracking()
               .FirstOrDefaultAsync(x => x.Id == id && x.IsDeleted == false);
            return model;
        }

        /// <summary>
        /// Only live templates with this code and type in this application count.
        /// </summary>
        public async Task<bool> FindByCodeAsync(string code, string type, Guid appId)
        {
            var model = await _dataContext.ProductTemplates
               .AsNoTracking()
               .FirstOrDefaultAsync(x => x.DefaultCode == code && x.Type == type && !x.IsDeleted && x.ApplicationId == appId);
            return model != null;
        }

        public async Task<ProductTemplate> SaveAsync(ProductTemplate item, Guid applicationId, Guid actorId)
        {
            var model = await FindAsync(item.Id);
            // A template owned by another application is rejected as if it were absent.
            if (model != null && model.ApplicationId != applicationId)
            {
                throw new ArgumentException("ProductTemplateNotFound");
            }

            if (model == null)
            {
                // An empty Id gets a new Guid, while a non-empty unknown Id is inserted as given.
                if (item.Id == Guid.Empty)
                {
                    item.Id = Guid.NewGuid();
                }
                item.ApplicationId = applicationId;
                item.CreatedByUserId = actorId;
                item.LastModifiedByUserId = actorId;
                item.CreatedOnDate = DateTime.UtcNow;
                item.LastModifiedOnDate = DateTime.UtcNow;
                _dataContext.ProductTemplates.Add(item);
            }
            else
            {
                // Creation fields are copied from the stored row so the caller's values can't
                // replace them.
                item.CreatedByUserId = model.CreatedByUserId;
                item.CreatedOnDate = model.CreatedOnDate;
                // FindAsync did not track the row, so Update can attach this copy without a key
                // clash.
                model = item.AutoMap<ProductTemplate, ProductTemplate>();
                model.ApplicationId = applicationId;
                model.LastModifiedByUserId = actorId;
                model.LastModifiedOnDate = DateTime.UtcNow;
                _dataContext.ProductTemplates.Update(model);
            }

            await _dataContext.SaveChangesAsync();

            return item;
        }
        
    }

}
