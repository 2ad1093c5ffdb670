/*
 * Reads and writes product variants (ProductProduct rows) through an EF Core context, and sends
 * single-row lookups through a cache service keyed by id. Paged listing fills in defaults on the
 * query model, narrows it by branch categories, then builds, filters, orders, projects and
 * paginates one query. The SaveAsync overloads merge the non-null update fields onto the looked-up
 * entity and add a price-history row when cost or the apply-date window changes. Saves and soft
 * deletes then remove the id cache key and the prefix master key. SyncCostAndVariantProductAsync
 * copies each template's default-variant prices onto its attribute-linked variants and commits
 * them in one save.
 */
using LinqKit;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;
using GALREVAN.QRService.Entities;
using Microsoft.Extensions.Configuration;

namespace GALREVAN.PIM.Business
{
    public class ProductProductRepository : IProductProductRepository
    {
        /// <summary>
        /// Shared prefix of every cache key built here, so the master key below matches all of
        /// them. For example, an id-only key reads "product-product-" followed by the id.
        /// </summary>
        private const string CachePrefix = "product-product-";

        /// <summary>
        /// Context used for every query and change in this class. Tracked changes from one method
        /// are committed by that method's single SaveChangesAsync.
        /// </summary>
        private readonly PIMServiceDbContext _dataContext;
        /// <summary>
        /// Holds the FindAsync results. Write paths remove entries through InvalidCache after
        /// saving.
        /// </summary>
        private readonly ICacheService _cacheService;

        public ProductProductRepository(PIMServiceDbContext dataContext, ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        /// <summary>
        /// For every template, the variant with null Variants is the default. Its Cost,
        /// SalesCouterPrice and ResaleCouterPrice are copied onto each active variant of this
        /// application that has at least one attribute-value relation row. The default gets the
        /// copy too if it has such a row. All updates are committed by one SaveChangesAsync after
        /// the loop, and the method returns true once that save finishes.
        /// </summary>
        public virtual async Task<bool> SyncCostAndVariantProductAsync(Guid applicationId, ProductProductQueryModel queryModel)
        {           
            // Templates are loaded without an application filter. Only variants from the next
            // query, which are limited to this application and not deleted, can be matched to
            // them.
            var productTemplates = await _dataContext.ProductTemplates.ToListAsync();
            var variants = await _dataContext.ProductProducts
                .Where(x => x.ApplicationId == applicationId && x.IsDeleted == false)
                .ToListAsync(); 

            // Templates with no default variant, or whose variants have no relation rows, are
            // skipped and leave nothing to update.
            foreach (var productTemplate in productTemplates)
            {
                try
                {
                    if(productTemplate != null)
                    {
                        // Ids of this template's variants, used to fetch their relation rows in
                        // one query.
                        var variantIds = variants.Where(x => x.ProductTmplId == productTemplate.Id).Select(v => v.Id).ToList();
                        var defaultVariant = variants.Where(x => x.ProductTmplId == productTemplate.Id && x.Variants == null).FirstOrDefault();
                        if (defaultVariant != null)
                        {
                            // Lấy all records theo id
                            var productAttributeValues = await _dataContext.ProductAttributeValueProductProductRel
                             .Where(x => variantIds.Contains(x.ProductProductId.Value)).ToListAsync();

                            // A variant with several relation rows appears here more than once.
                            // The Contains filter on the next line still yields each variant only
                            // once.
                            var variantAttributeIds = productAttributeValues.Select(a => a.ProductProductId).ToList();
                            var variantAttribute = variants.Where(x => variantAttributeIds.Contains(x.Id)).ToList();

                            // Each variant was loaded tracked by the query above, so its new
                            // values are saved with the rest at the end of the method.
                            foreach(var variant in variantAttribute)
                            {
                                variant.Cost = defaultVariant.Cost;
                                variant.SalesCouterPrice = defaultVariant.SalesCouterPrice;
                                variant.ResaleCouterPrice = defaultVariant.ResaleCouterPrice;
                                _dataContext.ProductProducts.Update(variant);
                            }
                        }                       
                    }
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            await _dataContext.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Writes defaults into the caller's query model before listing: page size 20 and page 1
        /// when unset, and the sort string formatted by Helper. For example, a null PageSize
        /// becomes 20 and stays 20 on the passed object.
        /// </summary>
        public virtual async Task<Pagination<ProductProductViewModel>> GetAllAsync(
            List<Guid> applicationIds, 
            ProductProductQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            return await GetListByApplicationIds(applicationIds, queryModel);
        }

        /// <summary>
        /// Same defaults as the list overload, with the single application wrapped in a one-element
        /// list.
        /// </summary>
        public virtual async Task<Pagination<ProductProductViewModel>> GetAllAsync(Guid applicationId, ProductProductQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;
            queryModel.Sort = Helper.FormatSortInput(queryModel.Sort);
            var applicationIds = new List<Guid> { applicationId };
            return await GetListByApplicationIds(applicationIds, queryModel);
        }

        /// <summary>
        /// When CompanyBranchId is set, the categories linked to that branch replace any
        /// ProductCategoryIds already on the model. A branch with no linked categories returns a
        /// page with TotalPages 0 and a null Collection without querying products. Each relation's
        /// ProductCategoryId must have a value, or .Value throws.
        /// </summary>
        public virtual async Task<Pagination<ProductProductViewModel>> GetListByApplicationIds(
            List<Guid> applicationIds, 
            ProductProductQueryModel queryModel)
        {
            if (queryModel.CompanyBranchId != null)
            {
                List<ProductCategoryCompanyBranchRel> productCategoryCompanyBranchRels = _dataContext.ProductCategoryCompanyBranchRel
                    .Where(x => x.CompanyBranchId.HasValue && x.CompanyBranchId == queryModel.CompanyBranchId)
                    .ToList();

                if (productCategoryCompanyBranchRels == null)
                    return new Pagination<ProductProductViewModel>()
                    {
                        TotalPages = 0,
                        Collection = null
                    };

                if (productCategoryCompanyBranchRels.Count > 0)
                {
                    queryModel.ProductCategoryIds = productCategoryCompanyBranchRels.Select(x => x.ProductCategoryId.Value).ToList();
                }
                else
                    return new Pagination<ProductProductViewModel>()
                    {
                        TotalPages = 0,
                        Collection = null
                    };
            }

            // Application ids are written onto the model so AppendWhere can filter on them
            // together with the other model fields.
            queryModel.ApplicationIds = applicationIds;
            var querySql = QueryExtentions.BuildQueryGetProductProductInformation(_dataContext);
            // Ordering by IsDefault ascending puts non-default variants (false) first, with the
            // newest CreatedOnDate first inside each group. The projection to the view model
            // happens before client expressions and paging are applied.
            var queryable = querySql.AppendWhere(queryModel)
                .OrderBy(x => x.ProductVariant.IsDefault).ThenByDescending(x => x.ProductVariant.CreatedOnDate)
                .Select(entity =>
                    DtoModel.MapProductProductViewModel(entity));

            var resultBeforePagination = queryable.ApplyClientExpressions(queryModel.ClientInputs);
            var result = await resultBeforePagination.PaginateAsync(queryModel);
            return result;
        }

        /// <summary>
        /// Returns every history row for the product, newest Datetime first. Only productId is used
        /// in the filter.
        /// </summary>
        public virtual async Task<IEnumerable<ProductPriceHistory>> GetListProductPriceHistory(Guid applicationId, Guid productId)
        {
            var query =  _dataContext.ProductPriceHistory.Where(x => x.ProductId == productId)
                .OrderByDescending(x => x.Datetime);


            return await query.ToListAsync();
        }

        /// <summary>
        /// Returns every price-history row of the application, newest Datetime first.
        /// </summary>
        public async Task<IEnumerable<ProductPriceHistory>> GetListProductPriceHistory(Guid applicationId)
        {
            var query = _dataContext.ProductPriceHistory.Where(x => x.ApplicationId == applicationId)
                .OrderByDescending(x => x.Datetime);

            return await query.ToListAsync();
        }

        /// <summary>
        /// The key includes both ids, so a variant cached under this key is only found again with
        /// the same application id. On a cache miss the factory runs a tracked, synchronous
        /// FirstOrDefault, which yields null when no row matches.
        /// </summary>
        public virtual async Task<ProductProduct> FindAsync(Guid applicationId, Guid id)
        {
            var cacheKey = BuildCacheKey(applicationId, id);

            var cacheValue = await _cacheService.GetOrCreate(
                cacheKey,
                async () =>
                {
                    return _dataContext.ProductProducts
                        .FirstOrDefault(x => x.ApplicationId == applicationId
                                                  && x.Id == id);
                });

            return cacheValue;
        }

        /// <summary>
        /// Uses the id-only key, which is the one InvalidCache removes after saves and deletes.
        /// </summary>
        public virtual async Task<ProductProduct> FindAsync(Guid id)
        {
            var cacheKey = BuildCacheKey(id);

            var cacheValue = await _cacheService.GetOrCreate(
                cacheKey,
                async () =>
                {
                    return _dataContext.ProductProducts
                        .FirstOrDefault(x => x.Id == id);
                });

            return cacheValue;
        }

        /// <summary>
        /// Joins variants to their templates on the template id and matches the HS code on the
        /// template, with type, application and deleted status checked on the variant. The first
        /// matching variant comes back untracked, so changes to it are not saved by this context.
        /// </summary>
        public virtual async Task<ProductProduct> FindByHSCodeAsync(Guid applicationId, string hsCode, string type)
        {
            return await (from pt in _dataContext.ProductTemplates
                          join pp in _dataContext.ProductProducts on pt.Id equals pp.ProductTmplId
                          where pp.ApplicationId == applicationId && pt.HsCode == hsCode && pp.Type == type && !pp.IsDeleted
                          select pp).AsNoTracking().FirstOrDefaultAsync();
        }

        /// <summary>
        /// Matches on DefaultCode, Type and application among non-deleted variants. The result is
        /// tracked, unlike the HS-code lookup.
        /// </summary>
        public virtual async Task<ProductProduct> FindByCodeAsync(Guid applicationId, string code, string type)
        {
            return await _dataContext.ProductProducts
                .FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.DefaultCode == code && x.Type == type && !x.IsDeleted);
        }

        /// <summary>
        /// get list product product is not delete
        /// </summary>
        /// <returns></returns>
        public virtual async Task<List<ProductProductViewModel>> GetAllAsync(Guid applicationId)
        {
            // Unpaged list: keeps rows where both the variant and its template are not deleted,
            // then projects them to view models without tracking.
            var querySql = QueryExtentions.BuildQueryGetProductProductInformation(_dataContext);

            var listResult = await querySql.Where(x => x.ProductVariant.ApplicationId == applicationId && x.ProductVariant.IsDeleted == false &&
                            x.ProductTemplate.IsDeleted == false).Select(entity =>
                    DtoModel.MapProductProductViewModel(entity)).AsNoTracking().ToListAsync();

            return listResult;
        }

        //Find bộ thuộc tính
        public virtual async Task<ProductProduct> FindByAttributeAsync(Guid applicationId, Guid productAttributeValue, Guid productTmpId)
        {
            // The relation row is looked up by attribute value and template only. The application
            // check happens in FindAsync, which returns null when the variant belongs to another
            // application.
            var attributeProRel = _dataContext.ProductAttributeValueProductProductRel
                .Where(s => s.ProductAttributeValueId == productAttributeValue && s.ProductTmpId == productTmpId)
                .FirstOrDefault();

            if (attributeProRel != null)
            {
                // Requires ProductProductId on the matched relation row to have a value, or .Value
                // throws.
                return await FindAsync(applicationId, attributeProRel.ProductProductId.Value);
            }

            return null;
        }

        /// <summary>
        /// The first variant of the template in this application serves as the source, so the
        /// template must already have one. The copy gets a new id, is active, and takes
        /// VariantFullName from the attribute value's Name, which is null when that value is not
        /// found. A relation row links the copy to the attribute value. Both inserts are committed
        /// by the single SaveChangesAsync.
        /// </summary>
        public virtual async Task<ProductProduct> CopyAndChangeVariant(Guid applicationId, Guid productTmplId, Guid productAttributeValueId)
        {
            #region Get from sources
            //get product product
            var productProduct = _dataContext.ProductProducts.AsNoTracking()
                .FirstOrDefault(x => x.ApplicationId == applicationId && x.ProductTmplId == productTmplId);

            var productAttributeValue = _dataContext.ProductAttributeValue.AsNoTracking()
                .FirstOrDefault(x => x.ApplicationId == applicationId && x.Id == productAttributeValueId);
            #endregion

            #region Copy to new productProduct

            // Audit fields are copied from the source variant, not set to the current time or
            // user. Prices other than Cost are left at their defaults.
            var newProductProduct = new ProductProduct
            {
                Id = Guid.NewGuid(),
                Active = true,
                ProductTmplId = productTmplId,
                MessageMainAttachmentPath = productProduct.MessageMainAttachmentPath,
                ImageUrl = productProduct.ImageUrl,
                ApplicationId = productProduct.ApplicationId,
                Type = productProduct.Type,
                CreatedByUserId = productProduct.CreatedByUserId,
                CreatedOnDate = productProduct.CreatedOnDate,
                LastModifiedByUserId = productProduct.LastModifiedByUserId,
                LastModifiedOnDate = productProduct.LastModifiedOnDate,
                IsDeleted = false,
                Cost = productProduct.Cost,
                VariantFullName = productAttributeValue?.Name,
            };
            _dataContext.ProductProducts.Add(newProductProduct);

            _dataContext.ProductAttributeValueProductProductRel.Add(new ProductAttributeValueProductProductRel
            {
                Id = Guid.NewGuid(),
                ProductProductId = newProductProduct.Id,
                ProductAttributeValueId = productAttributeValueId,
                ProductTmpId = productTmplId
            });
            await _dataContext.SaveChangesAsync();
            #endregion
            return newProductProduct;
        }

        public virtual async Task<ProductProduct> SaveAsync(Guid applicationId, Guid id, ProductProductUpdateModel request, Guid actorId)
        {
            // Either flag set causes a new ProductPriceHistory row to be added before saving.
            bool isChangePrice   = false;
            bool isChangeDateApplyPrice = false;

            // Goes through the cache with the application-scoped key, so the entity may come from
            // the cache instead of a fresh query.
            var productProductBefore = await FindAsync(applicationId, id);
            if (productProductBefore == null)
            {
                throw new ArgumentException("ProductProductNotFound");
            }

            // The cost is compared before mapping because the mapper writes the request into
            // productProductBefore itself, and afterwards both would hold the same values.
            if (productProductBefore.Cost != request.Cost)
            {
                isChangePrice = true;
            }

            //update product product
            var productProduct = AutoMapperUtils.GetIgnoreNullMapper<ProductProductUpdateModel, ProductProduct>().Map(request, productProductBefore);
            // The mapper skips null request fields, so those keep their stored values. Update
            // marks the entity as modified even if it came from the cache.
            _dataContext.ProductProducts.Update(productProduct);

            //change when datetime change
            var productPriceHistoryHandle = _dataContext.ProductPriceHistory.Where(p => p.ProductId == productProduct.Id).ToList()
                .OrderBy(p => p.Datetime != null ? (DateTime.Now - p.Datetime.Value) : (TimeSpan?)null)
                .FirstOrDefault();

            if(productPriceHistoryHandle != null)
            {
                // Dates are only compared when both are given and a history row exists. With no
                // history, only a cost change adds a row.
                if (request.FromDate != null && request.ToDate != null)
                {
                    var fromDateValue = productPriceHistoryHandle.MetadataContentObjs?.Find(m => m.FieldName == "FromDate");
                    var toDateValue = productPriceHistoryHandle.MetadataContentObjs?.Find(m => m.FieldName == "ToDate");
                    // A missing stored date, or any difference between the request date and the
                    // parsed stored string, marks a change. The stored value holds whole seconds
                    // in the format written below.
                    if (fromDateValue == null || toDateValue == null
                        || DateTime.Compare((DateTime)request.FromDate, DateTime.Parse(fromDateValue.FieldValues)) != 0
                        || DateTime.Compare((DateTime)request.ToDate, DateTime.Parse(toDateValue.FieldValues)) != 0
                        ){
                        isChangeDateApplyPrice = true;
                    }
                }    
            }    

            // The new row records the requested cost and the current local time. Dates are
            // attached only when both FromDate and ToDate are present.
            if (isChangePrice || isChangeDateApplyPrice)
            {
                var productPriceHistory = new ProductPriceHistory();

                productPriceHistory.ProductId = id;
                productPriceHistory.Cost = request.Cost;
                productPriceHistory.Datetime = DateTime.Now;
                productPriceHistory.ApplicationId = applicationId;
                productPriceHistory.CreatedByUserId = actorId;
                productPriceHistory.CreatedOnDate = DateTime.Now;
                productPriceHistory.LastModifiedOnDate = DateTime.Now;

                if(request.FromDate != null)
                {
                    if(request.ToDate != null)
                    {
                        productPriceHistory.MetadataContentObjs = new List<MetadataValue>()
                        {
                            new MetadataValue()
                            {
                                // Written in a form that DateTime.Parse reads back in the
                                // comparison above on a later save.
                                FieldName = "FromDate",
                                FieldValues = ((DateTime)request.FromDate).ToString("yyyy-MM-ddTHH:mm:ss"),
                                FieldType = GALREVAN.Framework.Entities.Metadata.Enums.MetafieldTypeEnum.LocalDateTime
                            },
                            new MetadataValue()
                            {
                                FieldName = "ToDate",
                                FieldValues = ((DateTime)request.ToDate).ToString("yyyy-MM-ddTHH:mm:ss"),
                                FieldType = GALREVAN.Framework.Entities.Metadata.Enums.MetafieldTypeEnum.LocalDateTime
                            }
                        };
                    }    
                }    
                _dataContext.ProductPriceHistory.Add(productPriceHistory);
            }    

            // Commits the variant update and any new history row together, then clears the id
            // cache key.
            await _dataContext.SaveChangesAsync();
            InvalidCache(id);

            return productProduct;
        }

        /// <summary>
        /// Same flow as the application-scoped overload, but looks up by id alone. The history
        /// row's ApplicationId is taken from the stored variant.
        /// </summary>
        public virtual async Task<ProductProduct> SaveAsync(Guid id, ProductProductUpdateModel request, Guid actorId)
        {
            bool isChangePrice = false;
            bool isChangeDateApplyPrice = false;

            // Uses the id-only cache key, which matches the key InvalidCache removes.
            var productProductBefore = await FindAsync(id);
            if (productProductBefore == null)
            {
                throw new ArgumentException("ProductProductNotFound");
            }

            // Compared before mapping, because the mapper changes productProductBefore in place.
            if(productProductBefore.Cost != request.Cost)
            {
                isChangePrice = true;      
            }

            //update product product
            var productProduct = AutoMapperUtils.GetIgnoreNullMapper<ProductProductUpdateModel, ProductProduct>().Map(request, productProductBefore);
            _dataContext.ProductProducts.Update(productProduct);

            //change when datetime change
            var productPriceHistoryHandle = _dataContext.ProductPriceHistory.Where(p => p.ProductId == productProduct.Id).ToList()
                .OrderBy(p => p.Datetime != null ? (DateTime.Now - p.Datetime.Value) : (TimeSpan?)null)
                .FirstOrDefault();

            if (productPriceHistoryHandle != null)
            {
                if (request.FromDate != null && request.ToDate != null)
                {
                    var fromDateValue = productPriceHistoryHandle.MetadataContentObjs?.Find(m => m.FieldName == "FromDate");
                    var toDateValue = productPriceHistoryHandle.MetadataContentObjs?.Find(m => m.FieldName == "ToDate");
                    // Any missing stored date or any difference from the request dates counts as a
                    // change in the apply window.
                    if (fromDateValue == null || toDateValue == null
                        || DateTime.Compare((DateTime)request.FromDate, DateTime.Parse(fromDateValue.FieldValues)) != 0
                        || DateTime.Compare((DateTime)request.ToDate, DateTime.Parse(toDateValue.FieldValues)) != 0)
                    {
                        isChangeDateApplyPrice = true;
                    }
                }
            }

            if (isChangePrice || isChangeDateApplyPrice)
            {
                var productPriceHistory = new ProductPriceHistory();

                productPriceHistory.ProductId = id;
                productPriceHistory.Cost = request.Cost;
                productPriceHistory.Datetime = DateTime.Now;
                // The application id comes from the stored variant, since this overload takes no
                // application id.
                productPriceHistory.ApplicationId = productProduct.ApplicationId;
                productPriceHistory.CreatedByUserId = actorId;
                productPriceHistory.CreatedOnDate = DateTime.Now;
                productPriceHistory.LastModifiedOnDate = DateTime.Now;

                if (request.FromDate != null)
                {
                    if (request.ToDate != null)
                    {
                        productPriceHistory.MetadataContentObjs = new List<MetadataValue>()
                        {
                            new MetadataValue()
                            {
                                FieldName = "FromDate",
                                FieldValues = ((DateTime)request.FromDate).ToString("yyyy-MM-ddTHH:mm:ss"),
                                FieldType = GALREVAN.Framework.Entities.Metadata.Enums.MetafieldTypeEnum.LocalDateTime
                            },
                            new MetadataValue()
                            {
                                FieldName = "ToDate",
                                FieldValues = ((DateTime)request.ToDate).ToString("yyyy-MM-ddTHH:mm:ss"),
                                FieldType = GALREVAN.Framework.Entities.Metadata.Enums.MetafieldTypeEnum.LocalDateTime
                            }
                        };
                    }
                }
                _dataContext.ProductPriceHistory.Add(productPriceHistory);
            }

            await _dataContext.SaveChangesAsync();
            InvalidCache(id);

            return productProduct;
        }

        /// <summary>
        /// Soft delete: sets IsDeleted and clears Active on each id. The first id not found throws
        /// before SaveChangesAsync, so none of the updates are saved. Cache keys are removed only
        /// after a successful save. The returned list holds the updated entities.
        /// </summary>
        public virtual async Task<List<ProductProduct>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds)
        {
            var listProductProductDeleted = new List<ProductProduct>();
            foreach (var id in deleteIds)
            {
                // The lookup goes through the application-scoped cache key, so only variants of
                // this application are found.
                var productProduct = await FindAsync(applicationId, id);
                if (productProduct == null)
                {
                    throw new ArgumentException("ProductProductNotFound");
                }
                productProduct.IsDeleted = true;
                productProduct.Active = false;

                listProductProductDeleted.Add(productProduct);
                _dataContext.ProductProducts.Update(productProduct);
            }

            // One save commits every soft delete in the batch.
            await _dataContext.SaveChangesAsync();

            foreach (var id in deleteIds)
            {
                InvalidCache(id);
            }

            return listProductProductDeleted;
        }
        /// <summary>
        /// Same as the overload above, but each variant is looked up by id alone.
        /// </summary>
        public virtual async Task<List<ProductProduct>> DeleteManyAsync(Guid[] deleteIds)
        {
            var listProductProductDeleted = new List<ProductProduct>();
            foreach (var id in deleteIds)
            {
                var productProduct = await FindAsync(id);
                if (productProduct == null)
                {
                    throw new ArgumentException("ProductProductNotFound");
                }
                productProduct.IsDeleted = true;
                productProduct.Active = false;

                listProductProductDeleted.Add(productProduct);
                _dataContext.ProductProducts.Update(productProduct);
            }

            // All soft deletes are committed together, and the cache is cleared only after they
            // succeed.
            await _dataContext.SaveChangesAsync();

            foreach (var id in deleteIds)
            {
                InvalidCache(id);
            }

            return listProductProductDeleted;
        }


        /// <summary>
        /// Id-only key, for example "product-product-" followed by the id. InvalidCache removes
        /// this form.
        /// </summary>
        private string BuildCacheKey(Guid id)
        {
            return $"{CachePrefix}{id}";
        }

        /// <summary>
        /// Application-scoped form: the prefix, then the application id, a hyphen and the id.
        /// </summary>
        private string BuildCacheKey(Guid applicationId, Guid id)
        {
            return $"{CachePrefix}{applicationId}-{id}";
        }

        /// <summary>
        /// The prefix followed by "*". It is passed to Remove as a literal key.
        /// </summary>
        private string BuildCacheMasterKey()
        {
            return $"{CachePrefix}*";
        }
        /// <summary>
        /// Removes the id-only key and the master key. It is called after every save or delete
        /// commits, so cached reads by id are rebuilt from the database.
        /// </summary>
        private void InvalidCache(Guid id)
        {
            var cacheKey = BuildCacheKey(id);
            var cacheMasterKey = BuildCacheMasterKey();

            _cacheService.Remove(cacheKey);
            _cacheService.Remove(cacheMasterKey);
        }
    }
}
