/*
 * Reads and writes UomCategory rows for one application through PIMServiceDbContext, and routes
 * lookups by id through a cache. Listing is paged, with an optional case-insensitive name search.
 * SaveAsync assigns an id when it is missing, rejects a code that another category in the same
 * application already uses, and then inserts or updates. DeleteManyAsync loads every requested row
 * before removing them together. After each successful save or delete, the item's cache key and
 * the prefix-wide master key are removed, so later FindAsync calls read fresh data.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Business.Contexts;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Metadata.Models.Extensions;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
	public class UomCategoryRepository : IUomCategoryRepository
	{
		/// <summary>
		/// The prefix is joined straight to the application id, giving keys such as "uom-category"
		/// + applicationId + "-" + id.
		/// </summary>
		private const string CachePrefix = "uom-category";

		private readonly PIMServiceDbContext _dataContext;
		private readonly ICacheService _cacheService;

		public UomCategoryRepository(
			PIMServiceDbContext dataContext,
			ICacheService cacheService)
		{
			_dataContext = dataContext;
			_cacheService = cacheService;
		}

		public virtual async Task<Pagination<UomCategory>> GetAllAsync(Guid applicationId, UomCategoryQueryModel queryModel)
		{
			// Writes the defaults onto the caller's query model itself: page size 20 and page 1
			// when none are given.
			queryModel.PageSize ??= 20;
			queryModel.CurrentPage ??= 1;

			var query =
				 _dataContext.UomCategories
				.Where(x => x.ApplicationId == applicationId);

			// Search Texts
			var predicate = LinqKit.PredicateBuilder.New<UomCategory>();
			// Each search term adds an OR branch, so the terms ["Kg", "len"] match names
			// containing "kg" or "len" in any case; with no terms, only the application filter
			// applies.
			if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
			{
				foreach (var ts in queryModel.ListTextSearch)
					predicate.Or(p => p.Name.ToLower().Contains(ts.ToLower()));

				query = query.Where(predicate);
			}

			return await query.GetPagedAsync(
				queryModel.CurrentPage.Value,
				queryModel.PageSize.Value,
				queryModel.Sort);
		}

		public virtual async Task<UomCategory?> FindAsync(Guid applicationId, Guid id)
		{
			var cacheKey = BuildCacheKey(applicationId, id);
			// On a cache miss it runs an untracked query scoped to the application, so the entity
			// it returns is not tracked by the context.
			return await _cacheService.GetOrCreate(
				cacheKey,
				async () =>
				{
					return await _dataContext.UomCategories
						.AsNoTracking()
						.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
				});
		}

		public virtual async Task<UomCategory?> FindByCodeAsync(Guid applicationId, string code)
		{
			return await _dataContext.UomCategories
						.AsNoTracking()
						.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Code == code);
		}

		public virtual async Task<UomCategory> SaveAsync(Guid applicationId, UomCategory uomCategory, Guid actorId)
		{
			// Generate NEW ID
			if (uomCategory.Id == Guid.Empty)
			{
				uomCategory.Id = Guid.NewGuid();
			}

			// Code Exist
			if (await CheckCodeExist(applicationId,uomCategory.Code, uomCategory.Id))
				throw new ArgumentException("UomCategoryCodeExist");

			// Find Existing
			var entity = await FindAsync(applicationId, uomCategory.Id);
			// FindAsync gives back an untracked object that may come from the cache, so the update
			// branch copies the editable fields onto it and calls Update to attach it; Id,
			// ApplicationId and the creation fields keep their stored values.
			if (entity == null)
			{
				uomCategory.ApplicationId = applicationId;

				uomCategory.CreatedOnDate = DateTime.Now;
				uomCategory.CreatedByUserId = actorId;
				uomCategory.LastModifiedOnDate = DateTime.Now;
				uomCategory.LastModifiedByUserId = actorId;

				_dataContext.UomCategories.Add(uomCategory);
			}
			else
			{
				entity.Name = uomCategory.Name;
				entity.Code = uomCategory.Code;
				entity.MeasureType = uomCategory.MeasureType;

				entity.MetadataContentObjs = uomCategory.MetadataContentObjs;
				entity.MetaContentType = uomCategory.MetaContentType;

				entity.LastModifiedOnDate = DateTime.Now;
				entity.LastModifiedByUserId = actorId;

				_dataContext.UomCategories.Update(entity);
			}

			// The cache is cleared only after this succeeds, so a failed save leaves the cached
			// entries untouched.
			await _dataContext.SaveChangesAsync();

			// clear cache
			InvalidCache(applicationId, uomCategory.Id);

			return uomCategory;
		}

		public virtual async Task<List<UomCategory>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds)
		{
			var uomCategories = new List<UomCategory>();
			// Every id is looked up before anything is removed, so a single unknown id throws and
			// nothing is deleted.
			foreach (var deleteId in deleteIds)
			{
				var uomCategory = await FindAsync(applicationId, deleteId);
				if (uomCategory == null)
				{
					throw new ArgumentException("UomCategory Not Found");
				}

				uomCategories.Add(uomCategory);
			}

			_dataContext.UomCategories.RemoveRange(uomCategories);

			await _dataContext.SaveChangesAsync();

			// clear cache
			foreach (var deleteId in deleteIds)
			{
				InvalidCache(applicationId, deleteId);
			}

			return uomCategories;
		}

		public virtual async Task<bool> CheckCodeExist(Guid applicationId,string code, Guid? categoryId)
		{
			var existCode = await FindByCodeAsync(applicationId, code);
			if (existCode == null)
			{
				return false;
			}
			// Example: code "W" belongs to category A; checking with A returns false and with B
			// returns true, while a null or empty id counts any existing holder as a conflict.
			if (categoryId == null || categoryId == Guid.Empty)
			{
				return true;
			}
			return existCode.Id != categoryId;
		}

		#region Invalid Cache

		private void InvalidCache(Guid applicationId, Guid id)
		{
			var cacheKey = BuildCacheKey(applicationId, id);
			var cacheMasterKey = BuildCacheMasterKey();

			_cacheService.Remove(cacheKey);
			_cacheService.Remove(cacheMasterKey);
		}

		private string BuildCacheKey(Guid applicationId, Guid id)
		{
			return $"{CachePrefix}{applicationId}-{id}";
		}

		private string BuildCacheMasterKey()
		{
			return $"{CachePrefix}*";
		}

		#endregion
	}
}
