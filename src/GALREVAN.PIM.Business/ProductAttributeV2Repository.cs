/*
 * Stores product attributes with Entity Framework Core, keyed by application and by attribute
 * type. BuildQuery is the shared filter for GetAllAsync and ListAllAsync; GetAllAsync adds paging
 * and sort defaults. SaveAsync calls FindAsync to decide between insert and update. Reads use
 * AsNoTracking, so the context is not already holding the looked-up row when a write attaches its
 * own object.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
	public class ProductAttributeV2Repository : IProductAttributeV2Repository
	{
		private readonly PIMServiceDbContext _dataContext;
		public ProductAttributeV2Repository(PIMServiceDbContext dataContext)
		{
			_dataContext = dataContext;
		}

		/// <summary>
		/// A code counts as taken only within the same application and type. The same code under
		/// another type returns false.
		/// </summary>
		public async Task<bool> CheckCodeExist(Guid applicationId, string code, string type)
		{
			var attribute = await _dataContext.ProductAttribute
								.AsNoTracking()
								.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Code == code && x.Type == type);
			return attribute != null;
		}

		/// <summary>
		/// Rows are matched on application, type and id together. Ids that fail any of these are
		/// skipped, not reported. The returned list holds only the rows actually removed; an empty
		/// deleteIds gives an empty list.
		/// </summary>
		public async Task<List<ProductAttribute>> DeleteAsync(Guid applicationId, string type, Guid[] deleteIds)
		{
			var deleted = await _dataContext.ProductAttribute.AsNoTracking()
									.Where(x => x.ApplicationId == applicationId && x.Type == type && deleteIds.Contains(x.Id))
									.ToListAsync();

			_dataContext.ProductAttribute.RemoveRange(deleted);

			await _dataContext.SaveChangesAsync();

			return deleted;
		}

		/// <summary>
		/// Returns null when no row matches all three keys.
		/// </summary>
		public async Task<ProductAttribute> FindAsync(Guid applicationId, string type, Guid id)
		{
			return await _dataContext.ProductAttribute
				.AsNoTracking()
				.Where(x => x.ApplicationId == applicationId && x.Type == type && x.Id == id)
				.FirstOrDefaultAsync();
		}

		public async Task<ProductAttribute> FindAsync(Guid applicationId, string type, string code)
		{
			return await _dataContext.ProductAttribute
				.AsNoTracking()
				.Where(x => x.ApplicationId == applicationId && x.Type == type && x.Code == code)
				.FirstOrDefaultAsync();
		}

		/// <summary>
		/// The page defaults (20 rows, page 1) and the formatted sort are written back into the
		/// caller's queryModel, so the caller sees them after the call.
		/// </summary>
		public async Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel)
		{
			queryModel.PageSize ??= 20;
			queryModel.CurrentPage ??= 1;
			queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);

			var query = BuildQuery(applicationId, queryModel);

			return await query.GetPagedOrderAsync((int)queryModel.CurrentPage, (int)queryModel.PageSize, queryModel.Sort ?? string.Empty);
		}

		/// <summary>
		/// Returns the whole filtered set without paging. Sort is not formatted here, so a blank
		/// Sort falls back to the newest-first order from BuildQuery.
		/// </summary>
		public async Task<List<ProductAttribute>> ListAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel)
		{
			return await BuildQuery(applicationId, queryModel).ToListAsync();
		}

		public IQueryable<ProductAttribute> BuildQuery(Guid applicationId, ProductAttributeQueryModel queryModel)
		{
			var query = _dataContext.ProductAttribute
				.Where(x => x.ApplicationId == applicationId);

			if (queryModel.IsActive.HasValue)
			{
				query = query.Where(x => x.IsActive == queryModel.IsActive);
			}

			// Every search term is tested against both Name and Code, lowercased, and all the
			// tests are ORed. Terms "red" and "xl" keep a row whose Name contains "red" or whose
			// Code contains "xl".
			if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
			{
				var paramSearch = PredicateBuilder.New<ProductAttribute>();
				foreach (var ts in queryModel.ListTextSearch)
				{
					paramSearch = paramSearch.Or(p => p.Name.ToLower().Contains(ts.ToLower()));
					paramSearch = paramSearch.Or(p => p.Code.ToLower().Contains(ts.ToLower()));
				}

				query = query.Where(paramSearch);
			}

			if (queryModel.ListId != null && queryModel.ListId.Any())
			{
				query = query.Where(x => queryModel.ListId.Contains(x.Id));
			}

			// A default newest-first order applies only when no sort was given; otherwise
			// GetPagedOrderAsync applies the requested sort.
			if (string.IsNullOrWhiteSpace(queryModel.Sort))
			{
				query = query.OrderByDescending(x => x.CreatedOnDate);
			}

			if (!string.IsNullOrWhiteSpace(queryModel.Type))
			{
				query = query.Where(x => x.Type.Equals(queryModel.Type));
			}

			return query;
		}

		/// <summary>
		/// Inserts when no row exists for this application, type and Id, and updates otherwise. The
		/// lookup uses model.Type, so the type is part of the match.
		/// </summary>
		public async Task<ProductAttribute> SaveAsync(Guid applicationId, ProductAttribute model, Guid actorId)
		{
			// Get existed item
			var entity = await FindAsync(applicationId, model.Type, model.Id);
			model.ApplicationId = applicationId;

			if (entity is null)
			{
				// An empty Id means the caller left key generation to the server.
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
				// On update, the creator and creation date come from the stored row, so those
				// fields in the incoming model are ignored.
				model.CreatedByUserId = entity.CreatedByUserId;
				model.CreatedOnDate = entity.CreatedOnDate;
				model.UpdateTracking(actorId);
				// The object AutoMap returns is the one attached and marked modified for the save.
				entity = model.AutoMap<ProductAttribute, ProductAttribute>();
				_dataContext.ProductAttribute.Update(entity);
			}

			await _dataContext.SaveChangesAsync();

			return model.AutoMap<ProductAttribute, ProductAttribute>();
		}
	}
}
