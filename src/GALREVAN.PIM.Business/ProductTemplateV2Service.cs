/*
 * Reads and writes product templates together with their variants (ProductProduct rows) and the
 * links between those variants and attribute values, delegating all storage to the injected
 * repositories. Read paths fetch a template or a page of templates, then enrich them with units of
 * measure, grouped attribute selections and variant view models built from the same link rows.
 * Write paths save the template first, optionally delete its existing links and variants, then
 * save each submitted variant and finally write every collected attribute link in one batch. The
 * application-scoped save also assigns a sequence code when requested and runs ordered before-save
 * and after-save interceptor chains around the template write.
 */
using GALREVAN.BaseService.Business.Sequence;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.ProductTemplates.Interceptors;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public class ProductTemplateV2Service : IProductTemplateV2Service
    {
        private const string CachePrefix = "product-template-";

        private readonly PIMServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;
        private readonly ISequenceService _sequenceService;
        private readonly IProductProductV2Repository _productProductV2Repository;
        private readonly IProductTemplateV2Repository _productTemplateV2Repository;
        private readonly IProductAttributeValueV2Repository _productAttributeValueV2Repository;
        private readonly IProductAttributeV2Repository _productAttributeV2Repository;
        private readonly IProductAttributeValueProductProductRelV2Repository _productAttributeValueProductProductRelV2Repository;
        private readonly IUomUomV2Repository _uomUomV2Repository;

        /// <summary>
        /// Interceptor chains run by the application-scoped SaveAsync; each chain runs sorted by
        /// its Order value, so registration order does not decide execution order.
        /// </summary>
        private readonly IEnumerable<IProductTemplateBeforeSavedInterceptor> _productTemplateBeforeSavedInterceptors;
        private readonly IEnumerable<IProductTemplateAfterSavedInterceptor> _productTemplateAfterSavedInterceptors;

        /// <summary>
        /// All collaborators come from the container; the interceptor sequences may be empty, in
        /// which case SaveAsync simply skips them.
        /// </summary>
        public ProductTemplateV2Service(PIMServiceDbContext dataContext, ICacheService cacheService, ISequenceService sequenceService,
                                        IProductProductV2Repository productProductV2Repository,
                                        IProductTemplateV2Repository productTemplateV2Repository,
                                        IProductAttributeValueProductProductRelV2Repository productAttributeValueProductProductRelV2Repository,
                                        IProductAttributeValueV2Repository productAttributeValueV2Repository,
                                        IProductAttributeV2Repository productAttributeV2Repository,
                                        IUomUomV2Repository uomUomV2Repository,
                                        IEnumerable<IProductTemplateBeforeSavedInterceptor> productTemplateBeforeSavedInterceptors,
                                        IEnumerable<IProductTemplateAfterSavedInterceptor> productTemplateAfterSavedInterceptors)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
            _sequenceService = sequenceService;
            _productTemplateV2Repository = productTemplateV2Repository;
            _productAttributeValueProductProductRelV2Repository = productAttributeValueProductProductRelV2Repository;
            _productAttributeValueV2Repository = productAttributeValueV2Repository;
            _productAttributeV2Repository = productAttributeV2Repository;
            _productProductV2Repository = productProductV2Repository;
            _uomUomV2Repository = uomUomV2Repository;
            _productTemplateBeforeSavedInterceptors = productTemplateBeforeSavedInterceptors;
            _productTemplateAfterSavedInterceptors = productTemplateAfterSavedInterceptors;
        }

        public async Task<Pagination<ProductTemplateV2ResponseModel>> GetAllAsync(Guid applicationId, string type, ProductTemplateV2QueryModel queryModel)
        {
            // The repository filters by a list of applications, so the single id is wrapped in a
            // one-element list to reuse the multi-application query.
            var queryAppIds = new List<Guid>() { applicationId };

            var productTemplates = await _productTemplateV2Repository.GetAllAsync(queryAppIds, type, queryModel);

            // Only templates with a unit id contribute to the lookup, so a page with no units
            // sends an empty id list to the unit repository.
            var uomIds = productTemplates.Content.Where(pt => pt.UomId.HasValue).Select(pt => pt.UomId.Value).ToList();
            var uomList = await _uomUomV2Repository.FindAsync(applicationId, uomIds);

            // GroupJoin followed by SelectMany over DefaultIfEmpty is a left outer join: a
            // template with no UomId, or whose unit was not found in this application, still
            // yields one response with UomUom null. Example: templates T1 (unit U1) and T2 (no
            // unit) with U1 found give [T1+U1, T2+null].
            var responseList = productTemplates.Content
             .GroupJoin(uomList, pt => pt.UomId, uu => uu.Id, (pt, uuGroup) => new { pt, uuGroup })
             .SelectMany(a => a.uuGroup.DefaultIfEmpty(), (a, uu) => new ProductTemplateV2ResponseModel
             {
                 ProductTemplate = a.pt,
                 UomUom = uu,
             }).ToList();

            // Paging figures are copied from the repository result rather than recomputed from
            // responseList, so they describe the template query itself.
            var dataResult = new Pagination<ProductTemplateV2ResponseModel>
            {
                CurrentPage = productTemplates.CurrentPage,
                TotalPages = productTemplates.TotalPages,
                PageSize = productTemplates.PageSize,
                NumberOfRecords = productTemplates.NumberOfRecords,
                TotalRecords = productTemplates.TotalRecords,
                Content = responseList
            };

            return dataResult;
        }

        /// <summary>
        /// Same enrichment as the single-application overload, but for several applications at
        /// once.
        /// </summary>
        public async Task<Pagination<ProductTemplateV2ResponseModel>> GetAllAsync(List<Guid> applicationIds, string type, ProductTemplateV2QueryModel queryModel)
        {
            var productTemplates = await _productTemplateV2Repository.GetAllAsync(applicationIds, type, queryModel);

            var uomIds = productTemplates.Content.Where(pt => pt.UomId.HasValue).Select(pt => pt.UomId.Value).ToList();
            // Units are looked up by id alone, without an application filter, because the
            // templates on the page can belong to any of the requested applications.
            var uomList = await _uomUomV2Repository.FindAsync(uomIds);
            var responseList = productTemplates.Content
             .GroupJoin(uomList, pt => pt.UomId, uu => uu.Id, (pt, uuGroup) => new { pt, uuGroup })
             .SelectMany(a => a.uuGroup.DefaultIfEmpty(), (a, uu) => new ProductTemplateV2ResponseModel
             {
                 ProductTemplate = a.pt,
                 UomUom = uu,
             }).ToList();

            var dataResult = new Pagination<ProductTemplateV2ResponseModel>
            {
                CurrentPage = productTemplates.CurrentPage,
                TotalPages = productTemplates.TotalPages,
                PageSize = productTemplates.PageSize,
                NumberOfRecords = productTemplates.NumberOfRecords,
                TotalRecords = productTemplates.TotalRecords,
                Content = responseList
            };

            return dataResult;
        }

        /// <summary>
        /// Lightweight lookup that returns only the template; ProductAttributes and ProductProducts
        /// are not filled, and a missing template gives a response whose ProductTemplate is null
        /// instead of an exception.
        /// </summary>
        public async Task<ProductTemplateV2ResponseModel> FindAsync(Guid applicationId, string type, Guid id)
        {
            var response = new ProductTemplateV2ResponseModel();

            var productTemplate = await _productTemplateV2Repository.FindAsync(applicationId, type, id);

            response.ProductTemplate = productTemplate;

            return response;
        }

        /// <summary>
        /// Looks up by id alone, with no application or type check, and does not fill attributes or
        /// variants.
        /// </summary>
        public async Task<ProductTemplateV2ResponseModel> FindAsync(Guid id)
        {
            var response = new ProductTemplateV2ResponseModel();

            var productTemplate = await _productTemplateV2Repository.FindAsync(id);

            response.ProductTemplate = productTemplate;

            return response;
        }

        /// <summary>
        /// Unlike the lightweight overloads, a missing template is rejected here with an
        /// ArgumentException carrying the message key "ProductTemplateNotFound".
        /// </summary>
        public async Task<ProductTemplateV2ResponseModel> FindAsync(Guid applicationId, string type, Guid id, bool isGetAttribute, bool isGetProductProduct)
        {
            var productTemplate = await _productTemplateV2Repository.FindAsync(applicationId, type, id);

            if (productTemplate == null)
            {
                throw new ArgumentException("ProductTemplateNotFound");
            }

            // Both collections start empty, so callers get empty lists rather than null when a
            // flag is off or nothing is linked.
            var response = new ProductTemplateV2ResponseModel
            {
                ProductAttributes = new List<ProductAttributeV2SelectedModel>(),
                ProductProducts = new List<ProductProductViewModel>(),
                ProductTemplate = productTemplate
            };

            // The link rows are loaded once and shared by both branches: the attribute branch
            // groups them, and the variant branch uses them to fill each variant's
            // ProductAttributeRefs. That is why they are loaded when only isGetProductProduct is
            // set.
            if (isGetAttribute || isGetProductProduct)
            {
                var productAttributeValueRelProductProductQueryModel = new ProductAttributeValueProductProductRelQueryModel
                {
                    ProductTemplateIds = new List<Guid> { productTemplate.Id }
                };
                var productAttributeValueRelProductProduct = await _productAttributeValueProductProductRelV2Repository.GetAllAsync(applicationId, productAttributeValueRelProductProductQueryModel);

                // When the template has no link rows, the attribute query is skipped entirely and
                // ProductAttributes stays empty.
                if (isGetAttribute && productAttributeValueRelProductProduct.Any())
                {
                    // Each link row is expected to carry a ProductAttributeValueId; reading .Value
                    // on a row where it is null throws InvalidOperationException.
                    var productAttributeValueIds = productAttributeValueRelProductProduct.Select(x => x.ProductAttributeValueId.Value).AsEnumerable<Guid>();
                    // Only page 1 with a page size of 999 is requested, so at most 999 linked
                    // attribute values are grouped.
                    var productAttributeValueQueryModel = new ProductAttributeValueQueryModel
                    {
                        CurrentPage = 1,
                        PageSize = 999,
                        ListId = productAttributeValueIds
                    };

                    // Values are grouped by their owning attribute. Example: values A1 and A2 of
                    // attribute X plus B1 of attribute Y give X:[A1,A2] and Y:[B1].
                    var productAttributeValueGroupByAttribute = (await _productAttributeValueV2Repository.GetAllAsync(applicationId, productAttributeValueQueryModel)).Content.GroupBy(x => x.AttributeId);

                    foreach (var attribute in productAttributeValueGroupByAttribute)
                    {
                        var productAttributeValueIdsInAttribute = attribute.Select(x => x.Id).ToList();

                        // Each group becomes one selected attribute whose value list holds only
                        // the value ids, in the order the repository returned them.
                        response.ProductAttributes.Add(new ProductAttributeV2SelectedModel { Id = attribute.Key, ProductAttributeValues = productAttributeValueIdsInAttribute });
                    }
                }

                if (isGetProductProduct)
                {
                    var productProductQueryModel = new ProductProductQueryModel { ProductTmplId = productTemplate.Id };
                    // Variants are listed by template id and by the template's own Type, not by
                    // any type argument.
                    var productProducts = await _productProductV2Repository.ListAllAsync(applicationId, productTemplate.Type, productProductQueryModel);
                    if (productProducts.Any())
                    {
                        // List<T>.ForEach runs synchronously here; the body does no I/O and works
                        // only on data already loaded.
                        productProducts.ForEach(p =>
                        {
                            var productProductViewModel = p.AutoMap<ProductProduct, ProductProductViewModel>();
                            // The template's name and category are copied onto every variant view
                            // so callers need no second lookup.
                            productProductViewModel.ProductTmplName = productTemplate.Name;
                            productProductViewModel.CategoryId = productTemplate.CategoryId;
                            productProductViewModel.CategoryName = productTemplate.CategoryName;
                            productProductViewModel.ProductAttributeRefs = new List<Guid>();
                            // A variant's attribute refs are the link rows whose ProductProductId
                            // matches it; a variant with no links keeps an empty list.
                            var existingProductAttributeValueRelProductProduct = productAttributeValueRelProductProduct.Where(x => x.ProductProductId == productProductViewModel.Id).ToList();
                            productProductViewModel.ProductAttributeRefs.AddRange(existingProductAttributeValueRelProductProduct.Select(x => x.ProductAttributeValueId.Value));

                            response.ProductProducts.Add(productProductViewModel);
                        });
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Variant of the enriched lookup that needs no application id: the template is loaded by
        /// id and its own ApplicationId then scopes every follow-up query.
        /// </summary>
        public async Task<ProductTemplateV2ResponseModel> FindAsync(string type, Guid id, bool isGetAttribute, bool isGetProductProduct)
        {
            var productTemplate = await _productTemplateV2Repository.FindAsync(id);

            // The type is compared in memory after loading, so a template of another type is
            // reported exactly like a missing one.
            if (productTemplate == null || productTemplate.Type != type)
            {
                throw new ArgumentException("ProductTemplateNotFound");
            }

            var response = new ProductTemplateV2ResponseModel
            {
                ProductAttributes = new List<ProductAttributeV2SelectedModel>(),
                ProductProducts = new List<ProductProductViewModel>(),
                ProductTemplate = productTemplate
            };

            if (isGetAttribute || isGetProductProduct)
            {
                var productAttributeValueRelProductProductQueryModel = new ProductAttributeValueProductProductRelQueryModel
                {
                    ProductTemplateIds = new List<Guid> { productTemplate.Id }
                };
                // The application id comes from the loaded template, so link rows, attribute
                // values and variants are all read within the template's own application.
                var productAttributeValueRelProductProduct = await _productAttributeValueProductProductRelV2Repository.GetAllAsync(productTemplate.ApplicationId, productAttributeValueRelProductProductQueryModel);

                if (isGetAttribute && productAttributeValueRelProductProduct.Any())
                {
                    // As in the application-scoped overload, every link row must have a
                    // ProductAttributeValueId or .Value throws.
                    var productAttributeValueIds = productAttributeValueRelProductProduct.Select(x => x.ProductAttributeValueId.Value).AsEnumerable<Guid>();
                    var productAttributeValueQueryModel = new ProductAttributeValueQueryModel
                    {
                        CurrentPage = 1,
                        PageSize = 999,
                        ListId = productAttributeValueIds
                    };

                    // The same limit applies here: only the first 999 linked values are grouped by
                    // attribute.
                    var productAttributeValueGroupByAttribute = (await _productAttributeValueV2Repository.GetAllAsync(productTemplate.ApplicationId, productAttributeValueQueryModel)).Content.GroupBy(x => x.AttributeId);

                    foreach (var attribute in productAttributeValueGroupByAttribute)
                    {
                        var productAttributeValueIdsInAttribute = attribute.Select(x => x.Id).ToList();

                        response.ProductAttributes.Add(new ProductAttributeV2SelectedModel { Id = attribute.Key, ProductAttributeValues = productAttributeValueIdsInAttribute });
                    }
                }

                if (isGetProductProduct)
                {
                    var productProductQueryModel = new ProductProductQueryModel { ProductTmplId = productTemplate.Id };
                    // Variants are filtered by the stored template's Type, which the check above
                    // has already matched to the type argument.
                    var productProducts = await _productProductV2Repository.ListAllAsync(productTemplate.ApplicationId, productTemplate.Type, productProductQueryModel);
                    if (productProducts.Any())
                    {
                        productProducts.ForEach(p =>
                        {
                            var productProductViewModel = p.AutoMap<ProductProduct, ProductProductViewModel>();
                            productProductViewModel.ProductTmplName = productTemplate.Name;
                            productProductViewModel.CategoryId = productTemplate.CategoryId;
                            productProductViewModel.CategoryName = productTemplate.CategoryName;
                            productProductViewModel.ProductAttributeRefs = new List<Guid>();
                            // Refs are matched by variant id against the link rows loaded once
                            // above.
                            var existingProductAttributeValueRelProductProduct = productAttributeValueRelProductProduct.Where(x => x.ProductProductId == productProductViewModel.Id).ToList();
                            productProductViewModel.ProductAttributeRefs.AddRange(existingProductAttributeValueRelProductProduct.Select(x => x.ProductAttributeValueId.Value));

                            response.ProductProducts.Add(productProductViewModel);
                        });
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Straight delegation; the repository decides how code uniqueness is scoped by application
        /// and type.
        /// </summary>
        public async Task<bool> CheckCodeExistAsync(Guid applicationId, string type, string code)
        {
            return await _productTemplateV2Repository.CheckCodeExistAsync(applicationId, type, code);
        }

        public async Task<ProductTemplateV2ResponseModel> SaveAsync(Guid applicationId, string type, ProductTemplateRequestModel model, Guid actorId)
        {
            var response = new ProductTemplateV2ResponseModel();

            // The sequence code is built from the type on the submitted template, not from the
            // type parameter. If no sequence is returned, DefaultCode keeps whatever the caller
            // sent.
            if (model.IsAutoGenarateCode)
            {
                string code = $"pim.type.{model.ProductTemplate.Type}";
                var cloudSequence = await _sequenceService.GetNextSequenceByCode(applicationId, code, true);
                if (cloudSequence != null)
                {
                    model.ProductTemplate.DefaultCode = cloudSequence.Value;
                }
            }

            // The stored template is read before any interceptor runs, so both chains see the
            // state as it was before this save.
            var oldProductTemplate = await _productTemplateV2Repository.FindAsync(model.ProductTemplate.Id);

            if (_productTemplateBeforeSavedInterceptors.Any())
            {
                // Before-save interceptors receive the submitted template itself, so any changes
                // they make to it are what the repository then saves.
                foreach (var interceptor in _productTemplateBeforeSavedInterceptors.OrderBy(x => x.Order))
                {
                    await interceptor.Intercept(applicationId, oldProductTemplate, model.ProductTemplate, new RequestUser()
                    {
                        UserId = actorId
                    });
                }
            }

            // The repository result, not the request model, is used from here on, so ids and
            // values the repository assigns reach the after-save interceptors, the link rows and
            // the response.
            var productTemplate = await _productTemplateV2Repository.SaveAsync(applicationId, type, model.ProductTemplate, actorId);

            if (_productTemplateAfterSavedInterceptors.Any())
            {
                // After-save interceptors get the old state and the saved result, and they finish
                // before any variant or link is touched.
                foreach (var interceptor in _productTemplateAfterSavedInterceptors.OrderBy(x => x.Order))
                {
                    await interceptor.Intercept(applicationId, oldProductTemplate, productTemplate, new RequestUser()
                    {
                        UserId = actorId
                    });
                }
            }

            response.ProductTemplate = productTemplate;
            response.ProductProducts = new List<ProductProductViewModel>();

            // Existing links are deleted before variants so that no link row is left pointing at a
            // variant that is about to be removed.
            if (model.IsDeleteProductAttributeValueProductProductRel)
            {
                var productAttributeValueRelProductProductQueryModel = new ProductAttributeValueProductProductRelQueryModel
                {
                    ProductTemplateIds = new List<Guid> { productTemplate.Id }
                };
                // Only link rows in this application that belong to this template are selected for
                // deletion.
                var deleteProductAttributeValueRelProductProduct = await _productAttributeValueProductProductRelV2Repository.GetAllAsync(applicationId, productAttributeValueRelProductProductQueryModel);
                await _productAttributeValueProductProductRelV2Repository.DeleteAsync(deleteProductAttributeValueRelProductProduct.Select(x => x.Id).ToArray());
            }

            // When this flag is off, existing variants are kept and the submitted variants are
            // saved next to them.
            if (model.IsDeleteProductProduct)
            {
                var productProducts = await _productProductV2Repository.ListAllAsync(applicationId, productTemplate.Type, new ProductProductQueryModel { ProductTmplId = productTemplate.Id });
                var deleteProductProductIds = productProducts.Select(x => x.Id).ToList();
                await _productProductV2Repository.DeleteManyAsync(applicationId, productTemplate.Type, deleteProductProductIds);
            }

            var listAdd = new List<ProductAttributeValueProductProductRel>();
            // Each submitted variant is stamped with the saved template's type and id before
            // mapping, so it is always attached to this template whatever the request carried.
            foreach (var item in model.ProductProducts)
            {
                item.Type = productTemplate.Type;
                item.ProductTmplId = productTemplate.Id;
                var productProduct = item.AutoMap<ProductProductRequestModel, ProductProduct>();
                // Variants are saved one at a time because each saved id is needed for its link
                // rows below.
                var productProductResult = await _productProductV2Repository.SaveAsync(productProduct, applicationId, actorId);

                response.ProductProducts.Add(productProductResult.AutoMap<ProductProduct, ProductProductViewModel>());

                // Each referenced attribute value becomes a pending link row; nothing is written
                // until the loop ends.
                item.ProductAttributeRefs.ForEach(add =>
                {
                    // ProductTmpId falls back to Guid.Empty when the saved variant reports no
                    // template id.
                    listAdd.Add(new ProductAttributeValueProductProductRel
                    {
                        ProductAttributeValueId = add,
                        ProductProductId = productProductResult.Id,
                        ProductTmpId = productProductResult.ProductTmplId ?? Guid.Empty

                    });
                });
            }
            // All links are written in one repository call, after every variant exists; when no
            // variant references any value, an empty list is passed.
            await _productAttributeValueProductProductRelV2Repository.SaveAsync(applicationId, listAdd, actorId);

            return response;
        }

        /// <summary>
        /// Variant of the save without an application id: it does no automatic code generation and
        /// runs no interceptors, and the saved template's ApplicationId scopes every later step.
        /// </summary>
        public async Task<ProductTemplateV2ResponseModel> SaveAsync(string type, ProductTemplateRequestModel model, Guid actorId)
        {
            var response = new ProductTemplateV2ResponseModel();

            // The template is saved first, and its result supplies the id and application for the
            // deletions and variant saves that follow.
            var productTemplate = await _productTemplateV2Repository.SaveAsync(type, model.ProductTemplate, actorId);

            response.ProductTemplate = productTemplate;
            response.ProductProducts = new List<ProductProductViewModel>();

            // Links are again deleted before variants, within the saved template's application.
            if (model.IsDeleteProductAttributeValueProductProductRel)
            {
                var productAttributeValueRelProductProductQueryModel = new ProductAttributeValueProductProductRelQueryModel
                {
                    ProductTemplateIds = new List<Guid> { productTemplate.Id }
                };
                var deleteProductAttributeValueRelProductProduct = await _productAttributeValueProductProductRelV2Repository.GetAllAsync(productTemplate.ApplicationId, productAttributeValueRelProductProductQueryModel);
                await _productAttributeValueProductProductRelV2Repository.DeleteAsync(deleteProductAttributeValueRelProductProduct.Select(x => x.Id).ToArray());
            }

            // Deletion of existing variants is optional; without it, the submitted variants are
            // added alongside the ones already stored.
            if (model.IsDeleteProductProduct)
            {
                var productProducts = await _productProductV2Repository.ListAllAsync(productTemplate.ApplicationId, productTemplate.Type, new ProductProductQueryModel { ProductTmplId = productTemplate.Id });
                var deleteProductProductIds = productProducts.Select(x => x.Id).ToList();
                await _productProductV2Repository.DeleteManyAsync(productTemplate.ApplicationId, productTemplate.Type, deleteProductProductIds);
            }

            var listAdd = new List<ProductAttributeValueProductProductRel>();
            // Each submitted variant is attached to the saved template's id and type before it is
            // mapped and saved.
            foreach (var item in model.ProductProducts)
            {
                item.Type = productTemplate.Type;
                item.ProductTmplId = productTemplate.Id;
                var productProduct = item.AutoMap<ProductProductRequestModel, ProductProduct>();
                var productProductResult = await _productProductV2Repository.SaveAsync(productProduct, productTemplate.ApplicationId, actorId);

                response.ProductProducts.Add(productProductResult.AutoMap<ProductProduct, ProductProductViewModel>());

                // Links are collected per saved variant id and written together after the loop.
                item.ProductAttributeRefs.ForEach(add =>
                {
                    listAdd.Add(new ProductAttributeValueProductProductRel
                    {
                        ProductAttributeValueId = add,
                        ProductProductId = productProductResult.Id,
                        ProductTmpId = productProductResult.ProductTmplId ?? Guid.Empty

                    });
                });
            }
            // The batch write uses the template's application, matching the application used for
            // the variant saves above.
            await _productAttributeValueProductProductRelV2Repository.SaveAsync(productTemplate.ApplicationId, listAdd, actorId);

            return response;
        }
    }
}
