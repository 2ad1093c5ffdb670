/*
 * Reads and writes product variant records (ProductProducts) for one application id, using an EF
 * Core context and a cache service. Single lookups by id go through FindAsync, which caches per
 * application and id, and SaveAsync, DeleteManyAsync and FindByAttributeAsync all load through it
 * before acting. Listing goes through GetAllAsync, which builds a LinqKit predicate and projects
 * rows to ProductProductViewModel, and GetFilterAsync sorts and pages that list. SaveAsync also
 * adds a ProductPriceHistory row when the cost or the applied date range changes, and
 * CopyAndChangeVariant creates a new variant plus its attribute-value link in one save.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using GALREVAN.BaseCategory.Business;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Entities.Metadata.Enums;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using System.Linq.Expressions;
using System.Text.Json.Serialization;

namespace GALREVAN.PIM.Business.Implementations
{
    public class ProductProductService : IProductProductService
    {
        /// <summary>
        /// The cache prefix
        /// </summary>
        private const string CachePrefix = "product-product-";

        /// <summary>
        /// The _data context
        /// </summary>
        private readonly PIMServiceDbContext _dataContext;

        /// <summary>
        /// The _cache service
        /// </summary>
        private readonly ICacheService _cacheService;

        /// <summary>
        /// Initializes a new instance of the service.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="cacheService">The cache service.</param>
        public ProductProductService(PIMServiceDbContext dataContext, ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }
        /// <summary>
        /// Syncs the cost and variant product asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="queryModel">The query model.</param>
        /// <returns></returns>

        public async Task<bool> SyncCostAndVariantProductAsync(Guid applicationId, ProductProductQueryModel queryModel)
        {

            // Raised so that the one page built by GetFilterAsync holds every matching row; the
            // method returns true whatever that call yields.
            queryModel.PageSize = 999999999;
            var applicationIdString = applicationId.ToString();

            var data = await GetFilterAsync(applicationId, queryModel);

            return true;
        }
        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="queryModel">The query model.</param>
        /// <returns></returns>
        public async Task<Pagination<ProductProductViewModel>> GetFilterAsync(Guid applicationId, ProductProductQueryModel queryModel)
        {

            // Loads the whole filtered list from GetAllAsync, already ordered newest-modified
            // first, so the sorting and paging below happen in memory rather than in the database.
            var productProducts = (await GetAllAsync(applicationId, queryModel)).AsEnumerable();

            // SortField is overwritten before the switch, so the caller's field is ignored and the
            // name case is always taken; only SortAscending still changes the order.
            queryModel.SortField = "Name";
            switch (queryModel.SortField.ToLower())
            {
                case "name":
                    {
                        // LINQ to Objects ordering is stable, so rows with equal names keep the
                        // LastModifiedOnDate descending order they arrived in.
                        productProducts = queryModel.SortAscending
                             ? productProducts.OrderBy(p => p.Name)
                             : productProducts.OrderByDescending(p => p.Name);
                        break;
                    }
                default:
                    break;
            }

            // Pagination receives the whole sorted sequence, with PageSize and PageNo taken
            // straight from the query model.
            var paging = new Pagination<ProductProductViewModel>(productProducts)
            {
                PageSize = queryModel.PageSize,
                PageNo = queryModel.PageNo
            };

            return paging;
        }
        /// <summary>
        /// Gets the list product price history.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="productId">The product identifier.</param>
        /// <returns></returns>
        public async Task<IEnumerable<ProductPriceHistory>> GetListProductPriceHistory(Guid applicationId, Guid productId)
        {
            // Filters on both application and product and returns entries newest first by
            // Datetime; an unknown product gives an empty list.
            return await _dataContext.ProductPriceHistory.Where(x => x.ApplicationId == applicationId && x.ProductId == productId).OrderByDescending(x => x.Datetime).ToListAsync();
        }

        /// <summary>
        /// Finds the asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public virtual async Task<ProductProduct> FindAsync(Guid applicationId, Guid id)
        {
            var cacheKey = BuildCacheKey(applicationId, id);

            // On a cache miss the delegate runs the query synchronously and hands its result to
            // the cache service; whether a null result is stored is up to ICacheService.
            var data = await _cacheService.GetOrCreate(
                            cacheKey,
                            async () =>
                            {
                                return _dataContext.ProductProducts.FirstOrDefault(x => x.ApplicationId == applicationId && x.Id == id);
                            });

            return data;

        }

        /// <summary>
        /// Invalids the cache.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="id">The identifier.</param>
        private void InvalidCache(Guid applicationId, Guid id)
        {
            var cacheKey = BuildCacheKey(applicationId, id);
            var cacheMasterKey = BuildCacheMasterKey();

            // Removes both the per-item key and the key from BuildCacheMasterKey; DeleteManyAsync
            // calls this only after its save has gone through.
            _cacheService.Remove(cacheKey);
            _cacheService.Remove(cacheMasterKey);
        }

        /// <summary>
        /// Copies the and change variant.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="productTmplId">The product template identifier.</param>
        /// <param name="productAttributeValueId">The product attribute value identifier.</param>
        /// <returns>
        /// ProductProduct
        /// </returns>
        public virtual async Task<ProductProduct> CopyAndChangeVariant(Guid applicationId, Guid productTmplId, Guid productAttributeValueId)
        {
            // The source is the first variant of the template, with no ordering, so the database
            // decides which one is copied; AsNoTracking keeps that source out of the change
            // tracker. If the template has no variant, productProductCopy is null and the property
            // reads below throw NullReferenceException.
            var productProductCopy = _dataContext.ProductProducts.AsNoTracking().FirstOrDefault(x => x.ApplicationId == applicationId && x.ProductTmplId == productTmplId);

            // A missing attribute value is tolerated, and VariantFullName is then null.
            var productAttributeValue = _dataContext.ProductAttributeValue.AsNoTracking().FirstOrDefault(x => x.ApplicationId == applicationId && x.Id == productAttributeValueId);

            // The copy gets a fresh Id and is forced active and not deleted; the audit fields,
            // Type, attachment path and Cost come from the source, while DefaultCode and
            // MetadataContentObjs are not copied.
            var newProductProduct = new ProductProduct
            {
                Id = Guid.NewGuid(),
                ApplicationId = productProductCopy.ApplicationId,
                Active = true,
                ProductTmplId = productTmplId,
                Type = productProductCopy.Type,
                CreatedByUserId = productProductCopy.CreatedByUserId,
                CreatedOnDate = productProductCopy.CreatedOnDate,
                LastModifiedByUserId = productProductCopy.LastModifiedByUserId,
                LastModifiedOnDate = productProductCopy.LastModifiedOnDate,
                IsDeleted = false,
                MessageMainAttachmentPath = productProductCopy.MessageMainAttachmentPath,
                Cost = productProductCopy.Cost,
                VariantFullName = productAttributeValue?.Name
            };

            _dataContext.ProductProducts.Add(newProductProduct);

            // The link row can point at the new variant because its Id was set with Guid.NewGuid
            // and is known before any save.
            _dataContext.ProductAttributeValueProductProductRel.Add(new ProductAttributeValueProductProductRel
            {
                Id = Guid.NewGuid(),
                ProductProductId = newProductProduct.Id,
                ProductAttributeValueId = productAttributeValueId,
                ProductTmpId = productTmplId
            });

            // One SaveChangesAsync writes the variant and its link row together.
            await _dataContext.SaveChangesAsync();

            return newProductProduct;
        }
        /// <summary>
        /// Saves the asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="actorId">The actor identifier.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public virtual async Task<ProductProduct> SaveAsync(Guid applicationId, Guid actorId, Guid id, ProductProductUpdateModel request)
        {
            // These two flags decide whether a new price history row is written: either the cost
            // changed or a new date range for the price was given.
            bool isChangePrice = false;
            bool isChangeDateApplyPrice = false;
            // Loads through the cache-backed FindAsync; an unknown id throws ArgumentException
            // carrying Message_ProductProductNotFound.
            var info = await FindAsync(applicationId, id);

            var productProduct = info;
            if (productProduct == null)
            {
                throw new ArgumentException(IProductProductService.Message_ProductProductNotFound);
            }
            // Compared before the assignment below overwrites Cost.
            if (productProduct.Cost != request.Cost)
            {
                isChangePrice = true;
            }
            productProduct.MessageMainAttachmentPath = request.MessageMainAttachmentPath;
            productProduct.DefaultCode = request.DefaultCode;
            productProduct.Cost = request.Cost;
            productProduct.Active = request.Active;
            productProduct.MetadataContentObjs = request.MetadataContentObjs;

            // Update marks the entity as modified in the context; nothing is written until
            // SaveChangesAsync at the end.
            _dataContext.ProductProducts.Update(productProduct);
            // Loads all history rows for the product and orders them in memory by DateTime.Now
            // minus Datetime, so the smallest span, the most recent past entry, comes first.
            // Example: with now at 13:00, entries at 10:00 and 12:00 give spans of 3h and 1h, so
            // 12:00 is picked; an entry dated after now gives a negative span and sorts ahead of
            // every past one. This query does not filter by application.
            var productPriceHistory = _dataContext.ProductPriceHistory.Where(p => p.ProductId == productProduct.Id).ToList().OrderBy(p => (DateTime.Now - p.Datetime)).FirstOrDefault();
            if (productPriceHistory != null)
            {
                // The date range is checked only when a previous history row exists and both
                // FromDate and ToDate are supplied; otherwise only a cost change can add a row.
                if (request.FromDate != null)
                {
                    if (request.ToDate != null)
                    {
                        var fromDateValue = productPriceHistory.MetadataContentObjs?.Find(m => m.FieldName == "FromDate");
                        var toDateValue = productPriceHistory.MetadataContentObjs?.Find(m => m.FieldName == "ToDate");
                        // A missing stored date counts as a change. Stored values are read back
                        // with DateTime.Parse from the yyyy-MM-ddTHH:mm:ss strings written below,
                        // which carry no fractional seconds, so a request date with nonzero
                        // milliseconds never compares equal to its stored value.
                        if (fromDateValue == null || toDateValue == null
                            || DateTime.Compare((DateTime)request.FromDate, DateTime.Parse(fromDateValue.FieldValues!)) != 0
                            || DateTime.Compare((DateTime)request.ToDate, DateTime.Parse(toDateValue.FieldValues!)) != 0)
                        {
                            isChangeDateApplyPrice = true;
                        }
                    }
                }
            }
            if (isChangePrice || isChangeDateApplyPrice)
            {

                // The new row stores request.Cost, takes the actor as creator, and stamps
                // Datetime, CreatedOnDate and LastModifiedOnDate from local DateTime.Now.
                ProductPriceHistory productPriceHistoryNew = new();
                productPriceHistoryNew.ProductId = id;
                productPriceHistoryNew.Cost = request.Cost;
                productPriceHistoryNew.Datetime = DateTime.Now;
                productPriceHistoryNew.ApplicationId = applicationId;
                productPriceHistoryNew.CreatedByUserId = actorId;
                productPriceHistoryNew.CreatedOnDate = DateTime.Now;
                productPriceHistoryNew.LastModifiedOnDate = DateTime.Now;

                // Date metadata is attached only when both dates are present; with one or neither,
                // no MetadataContentObjs are set on the row here.
                if (request.FromDate != null)
                {
                    if (request.ToDate != null)
                    {
                        productPriceHistoryNew.MetadataContentObjs = new List<MetadataValue>
                    {
                        new MetadataValue
                        {
                            // These FieldName strings must match the FromDate and ToDate lookups
                            // above, because the next save reads the range back by those names.
                            FieldName = "FromDate",
                            FieldType = MetafieldTypeEnum.DateTime,
                            FieldValues = request.FromDate.Value.ToString("yyyy-MM-ddTHH:mm:ss")
                        },
                        new MetadataValue
                        {
                            FieldName = "ToDate",
                            FieldType = MetafieldTypeEnum.DateTime,
                            FieldValues = request.ToDate.Value.ToString("yyyy-MM-ddTHH:mm:ss")
                        }
                    };
                    }
                }
                _dataContext.ProductPriceHistory.Add(productPriceHistoryNew);
            }

            // Saves the product update and any new history row in a single call.
            await _dataContext.SaveChangesAsync();
            return productProduct;

        }

        /// <summary>
        /// Deletes the manyasynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="deleteIds">The delete ids.</param>
        /// <returns></returns>
        /// <exception cref="Exception">ProductProductNotFound</exception>
        public virtual async Task<List<ProductProduct>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds)
        {
            // This is a soft delete: each row is flagged IsDeleted and made inactive instead of
            // being removed, and the !IsDeleted filters in the finders and list queries depend on
            // that flag.
            List<ProductProduct> listProductProductDeleted = new List<ProductProduct>();
            foreach (var id in deleteIds)
            {
                var info = await FindAsync(applicationId, id);

                // A missing id throws before SaveChangesAsync, so this call saves none of the
                // batch, including rows already flagged earlier in the loop.
                if (info == null)
                {
                    throw new ArgumentException(IProductProductService.Message_ProductProductNotFound);
                }

                info.IsDeleted = true;
                info.Active = false;
                // A duplicate id is added to the returned list once for each time it appears.
                listProductProductDeleted.Add(info);
                _dataContext.ProductProducts.Update(info);
            }

            await _dataContext.SaveChangesAsync();

            // Cache entries are cleared only after the save succeeds, so a failed save leaves them
            // in place.
            foreach (var id in deleteIds)
            {
                InvalidCache(applicationId, id);
            }
            return listProductProductDeleted;
        }
        /// <summary>
        /// Finds the by hs code asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="hsCode">The hs code.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public virtual async Task<ProductProduct?> FindByHSCodeAsync(Guid applicationId, string hsCode, string type)
        {
            // Matches the variant through its template's HsCode together with the variant's Type,
            // skipping soft-deleted variants; it returns the first match, or null if there is
            // none.
            return await (from pt in _dataContext.ProductTemplates
                          join pp in _dataContext.ProductProducts on pt.Id equals pp.ProductTmplId
                          where pp.ApplicationId == applicationId && pt.HsCode == hsCode && pp.Type == type && !pp.IsDeleted
                          select pp).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Finds the by code asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="code">The code.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public virtual async Task<ProductProduct?> FindByCodeAsync(Guid applicationId, string code, string type)
        {
            // DefaultCode and Type must both match exactly; soft-deleted rows are skipped, and the
            // method returns null when nothing matches.
            return await _dataContext.ProductProducts.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.DefaultCode == code && x.Type==type && !x.IsDeleted);
        }
        /// <summary>
        /// Gets all asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <returns></returns>
        public virtual async Task<List<ProductProductViewModel>>? GetAllAsync(Guid applicationId)
        {

            // The projection runs in the database: a null Cost becomes 0, an empty attachment path
            // becomes an empty string, a null template Type becomes Good, and LaborCost and
            // MaterialCost are always 0. Results come newest-modified first.
            var data = await _dataContext.ProductProducts.Where(x => x.ApplicationId == applicationId && x.IsDeleted == false).Select(p => new ProductProductViewModel
            {
                Id = p.Id,
                Name = p.ProductTemplate!.Name,
                Code = p.DefaultCode,
                Description = p.ProductTemplate!.Name,
                CategoryId = p.ProductTemplate!.ProductCategoryId,
                Price = p.Cost.HasValue ? p.Cost.Value : 0,
                AttachmentPath = string.IsNullOrEmpty(p.MessageMainAttachmentPath) ? "" : p.MessageMainAttachmentPath,
                HSCode = p.ProductTemplate!.HsCode!,
                LaborCost = 0,
                MaterialCost = 0,
                Active = p.Active,
                UomId = p.ProductTemplate.UomId,
                ProductType = p.ProductTemplate.Type ?? "Good",
                ProductProductCode = p.DefaultCode!,
                ProductTemplateId = p.ProductTemplate.Id,
                ProductProductId = p.Id,
                TaxTypeId = p.ProductTemplate.TaxTypeId,
                LastModifiedOnDate = p.LastModifiedOnDate
            }).OrderByDescending(c => c.LastModifiedOnDate).ToListAsync();
            return data.ToList();
        }
        /// <summary>
        /// Gets all asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="queryModel">The query model.</param>
        /// <returns></returns>
        public virtual async Task<List<ProductProductViewModel>>? GetAllAsync(Guid applicationId, ProductProductQueryModel queryModel)
        {

            // The starting expression keeps only this application's rows that are not
            // soft-deleted; the type and keyword conditions are ANDed onto it.
            var predicate = PredicateBuilder.New<ProductProduct>
            (
               x => x.ApplicationId == applicationId && !x.IsDeleted
            );

            // LinqKit's ExpressionStarter.And updates the predicate in place, so its return value
            // can be dropped. Asset, Consumable and Service map to LogicConstant values, while
            // combo and subscription compare against the constant itself; any other Type,
            // including null, adds no type filter.
            if (queryModel.Type == "Asset")
            {

                predicate.And(x => x.Type == LogicConstant.PRODUCT_TYPE);
            }
            else if (queryModel.Type == "Consumable")
            {
                predicate.And(x => x.Type == LogicConstant.CONSUMABLE_TYPE);
            }
            else if (queryModel.Type == "Service")
            {
                predicate.And(x => x.Type == LogicConstant.SERVICE_TYPE);
            }
            else if (queryModel.Type == LogicConstant.COMBO_TYPE)
            {
                predicate.And(x => x.Type == LogicConstant.COMBO_TYPE);
            }
            else if (queryModel.Type == LogicConstant.SUBSCRIPTION_TYPE)
            {
                predicate.And(x => x.Type == LogicConstant.SUBSCRIPTION_TYPE);
            }

            if (!string.IsNullOrEmpty(queryModel.Keyword))
            {
                // The trimmed keyword is matched as a substring of the template name, the default
                // code or the template HsCode, and a match on any one keeps the row.
                string keyword = queryModel.Keyword.Trim();
                predicate.And(x => (x.ProductTemplate!.Name.Contains(keyword) == true
                || x.DefaultCode.Contains(keyword) == true
                || x.ProductTemplate.HsCode.Contains(keyword) == true));
            }

            // AsExpandable lets LinqKit expand the composed predicate so that EF Core can
            // translate it. Unlike the overload without a query model, this projection also fills
            // TaxType, Uom, VariantFullName and ProductCategory.
            var data = await _dataContext.ProductProducts.AsExpandable().Where(predicate).Select(p => new ProductProductViewModel
            {
                Id = p.Id,
                Name = p.ProductTemplate!.Name,
                Code = p.DefaultCode,
                Description = p.ProductTemplate!.Name,
                CategoryId = p.ProductTemplate!.ProductCategoryId,
                Price = p.Cost.HasValue ? p.Cost.Value : 0,
                AttachmentPath = string.IsNullOrEmpty(p.MessageMainAttachmentPath) ? "" : p.MessageMainAttachmentPath,
                HSCode = p.ProductTemplate!.HsCode!,
                LaborCost = 0,
                MaterialCost = 0,
                Active = p.Active,
                UomId = p.ProductTemplate.UomId,
                ProductType = p.ProductTemplate.Type ?? "Good",
                ProductProductCode = p.DefaultCode!,
                ProductTemplateId = p.ProductTemplate.Id,
                ProductProductId = p.Id,
                TaxTypeId = p.ProductTemplate.TaxTypeId,
                TaxType = p.ProductTemplate.TaxType,
                Uom = p.ProductTemplate.Uom,
                VariantFullName = p.VariantFullName,
                ProductCategory = p.ProductTemplate.ProductCategory!,
                LastModifiedOnDate = p.LastModifiedOnDate
            }).OrderByDescending(c => c.LastModifiedOnDate).ToListAsync();
            return data.ToList();

        }

        /// <summary>
        /// Builds the cache key.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        private string BuildCacheKey(Guid applicationId, Guid id)
        {
            // Example: the key is product-product- followed by the application Guid, a hyphen and
            // the item Guid, so the same id under two applications gets separate entries.
            return $"{CachePrefix}{applicationId}-{id}";
        }

        /// <summary>
        /// Builds the cache master key.
        /// </summary>
        /// <returns></returns>
        private string BuildCacheMasterKey()
        {
            // Yields product-product-* for InvalidCache, and the asterisk is passed to Remove as
            // part of the key.
            return $"{CachePrefix}*";
        }

        /// <summary>
        /// Finds the by attribute asynchronous.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="productAttributeValue">The product attribute value.</param>
        /// <param name="productTmpId">The product temporary identifier.</param>
        /// <returns></returns>
        public virtual async Task<ProductProduct> FindByAttributeAsync(Guid applicationId, Guid productAttributeValue, Guid productTmpId)
        {
            // The link lookup filters only on attribute value and template, not on application;
            // the application check happens later in FindAsync.
            var productProductId = _dataContext.ProductAttributeValueProductProductRel.Where(s => (s.ProductAttributeValueId == productAttributeValue && s.ProductTmpId == productTmpId)).FirstOrDefault();

            if (productProductId != null)
            {
                var id = productProductId.ProductProductId;
                // ProductProductId is nullable, so .Value throws InvalidOperationException when a
                // link row has no product id.
                return await this.FindAsync(applicationId, id.Value);
            }

            // Returns null when no link exists for this attribute value and template.
            return null;
        }
    }
}
