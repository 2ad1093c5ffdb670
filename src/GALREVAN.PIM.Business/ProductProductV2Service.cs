/*
 * Answers product-variant queries by combining several repositories and shaping the results into
 * response and view models. GetAllAsync pages the variants, loads the active templates referenced
 * on that page and the templates' units of measure, then joins all three in memory so each row
 * carries template, price, category and unit details. The FindWithProductTemplateAsync overloads
 * load a single variant, copy its template's fields onto the mapped view model and, on request,
 * collect the variant's attribute values through the variant-to-attribute-value link repository.
 * Both overloads throw ArgumentException when the variant does not exist. Lookup by code, plain
 * finds and saving are handed directly to the variant repository.
 */
using AutoMapper;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Common.Extensions;
using GALREVAN.Framework.Common.Helpers;
using GALREVAN.Framework.Entities;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System.Data;
using System.Linq;

namespace GALREVAN.PIM.Business
{
    /// <summary>
    /// Holds no state beyond the injected repositories, so each call works only from what those
    /// repositories return.
    /// </summary>
    public class ProductProductV2Service : IProductProductV2Service
    {
        private readonly IProductProductV2Repository _productProductV2Repository;
        private readonly IProductTemplateV2Repository _productTemplateV2Repository;
        private readonly IProductAttributeValueProductProductRelV2Repository _productAttributeValueProductProductRelV2Repository;
        private readonly IProductAttributeValueV2Repository _productAttributeValueV2Repository;
        private readonly IUomUomV2Repository _uomUomV2Repository;
        public ProductProductV2Service(IProductProductV2Repository productProductV2Repository
                                       , IProductTemplateV2Repository productTemplateV2Repository
                                       , IProductAttributeValueProductProductRelV2Repository productAttributeValueProductProductRelV2Repository
                                       , IProductAttributeValueV2Repository productAttributeValueV2Repository
                                       , IUomUomV2Repository uomUomV2Repository)
        {
            _productProductV2Repository = productProductV2Repository;
            _productTemplateV2Repository = productTemplateV2Repository;
            _productAttributeValueProductProductRelV2Repository = productAttributeValueProductProductRelV2Repository;
            _productAttributeValueV2Repository = productAttributeValueV2Repository;
            _uomUomV2Repository = uomUomV2Repository;
        }

        /// <summary>
        /// Builds one page of variant rows with template and unit data attached; the paging figures
        /// always come from the variant query, not from the joined result.
        /// </summary>
        public async Task<Pagination<ProductProductResponseModelV2>> GetAllAsync(Guid applicationId, string type, ProductProductQueryModel queryModel)
        {
            var productProducts = await _productProductV2Repository.GetAllAsync(applicationId, type, queryModel);

            // Only templates referenced by variants on the current page are requested, and
            // IsActive limits them to active ones, so a variant pointing at an inactive template
            // gets no template data.
            ProductTemplateV2QueryModel productTemplateQueryModel = new()
            {
                Type = type,
                IsActive = true,
                ProductTemplateIds = productProducts.Content.Where(p => p.ProductTmplId.HasValue).Select(p => p.ProductTmplId.Value).ToList()
            };

            var productTemplates = await _productTemplateV2Repository.ListAllAsync(applicationId, type, productTemplateQueryModel);

            // Unit ids come from the fetched templates, so units are loaded only for templates
            // that survived the active filter.
            var uomIds = productTemplates.Where(t => t.UomId.HasValue).Select(t => t.UomId.Value).ToList();
            var uoms = await _uomUomV2Repository.FindAsync(applicationId, uomIds);

            // The inner SelectMany pairs each template with every unit whose Id equals its UomId,
            // and DefaultIfEmpty keeps a template with a null Uom when none matches. GroupJoin
            // followed by SelectMany over DefaultIfEmpty is a left join: a variant whose
            // ProductTmplId is null or matches no fetched template still yields one row with pt
            // null. For example, that row gets ListPrice 0 and null ProductTmplName, UomName and
            // category fields, while Cost and the other variant fields are still filled.
            var result = productProducts.Content
           .GroupJoin(
               productTemplates.SelectMany(
                   pt => uoms
                       .Where(uom => uom.Id == pt.UomId)
                       .DefaultIfEmpty(),
                   (pt, uom) => new { ProductTemplate = pt, Uom = uom }),

               pp => pp.ProductTmplId,
               pt => pt.ProductTemplate.Id,

               (pp, ptGroup) => new { ProductProduct = pp, ProductTemplates = ptGroup }
           )
           .SelectMany(
               x => x.ProductTemplates.DefaultIfEmpty(),
               (x, pt) => new ProductProductResponseModelV2
               {
                   Id = x.ProductProduct.Id,
                   Type = x.ProductProduct.Type,
                   DefaultCode = x.ProductProduct.DefaultCode,
                   VariantFullName = x.ProductProduct.VariantFullName,
                   ProductTmplId = x.ProductProduct.ProductTmplId,
                   ProductTmplName = pt?.ProductTemplate.Name,
                   Cost = x.ProductProduct.Cost,
                   ListPrice = pt?.ProductTemplate.ListPrice ?? 0,
                   UomId = pt?.ProductTemplate.UomId,
                   UomName = pt?.Uom?.Name,
                   ImageUrl = x.ProductProduct.ImageUrl,
                   Description = x.ProductProduct.Description,
                   Active = x.ProductProduct.Active,
                   MetadataContentObjs = x.ProductProduct.MetadataContentObjs,
                   CategoryId = pt?.ProductTemplate.CategoryId,
                   CategoryName = pt?.ProductTemplate.CategoryName,
                   ApplicationId = x.ProductProduct.ApplicationId
               }
           ).ToList();

            // Content is the joined list, while CurrentPage, TotalPages, PageSize, NumberOfRecords
            // and TotalRecords are copied unchanged from the variant page.
            return new Pagination<ProductProductResponseModelV2>()
            {
                CurrentPage = productProducts.CurrentPage,
                TotalPages = productProducts.TotalPages,
                PageSize = productProducts.PageSize,
                NumberOfRecords = productProducts.NumberOfRecords,
                TotalRecords = productProducts.TotalRecords,
                Content = result
            };
        }


        /// <summary>
        /// Looks up a variant within one application and type.
        /// </summary>
        public async Task<ProductProduct> FindAsync(Guid applicationId, string type, Guid id)
        {
            return await _productProductV2Repository.FindAsync(applicationId, type, id);
        }

        /// <summary>
        /// Looks up a variant by id alone, without application or type scoping; used by the
        /// unscoped FindWithProductTemplateAsync overload.
        /// </summary>
        public async Task<ProductProduct> FindAsync(Guid id)
        {
            return await _productProductV2Repository.FindAsync(id);
        }

        /// <summary>
        /// Returns a variant together with its template's unit, category, name, code and
        /// product-type fields, plus its attribute values when isGetAttributeValues is true.
        /// </summary>
        public async Task<ProductProductWithTemplateInfoViewModelV2> FindWithProductTemplateAsync(Guid applicationId, string type, Guid id, bool isGetAttributeValues)
        {
            var response = new ProductProductWithTemplateInfoViewModelV2();
            // The scoped lookup is used, so a variant from another application or type is treated
            // the same as a missing one and ends in the ArgumentException below.
            var productProduct = await FindAsync(applicationId, type, id);

            if (productProduct != null)
            {
                // AutoMap copies the variant's own fields; the template-derived fields are filled
                // in afterwards.
                response = productProduct.AutoMap<ProductProduct, ProductProductWithTemplateInfoViewModelV2>();

                // A variant with no template is returned with only its own mapped fields, and no
                // attribute values are fetched for it.
                if (response.ProductTmplId.HasValue)
                {
                    var productTemplate = await _productTemplateV2Repository.FindAsync(applicationId, type, response.ProductTmplId.Value);

                    response.UomId = productTemplate.UomId;
                    response.UomPoId = productTemplate.UomPoId;
                    response.CategoryId = productTemplate.CategoryId;
                    response.CategoryName = productTemplate.CategoryName;
                    response.ProductTmplName = productTemplate.Name;
                    response.ProductTmplDefaultCode = productTemplate.DefaultCode;
                    response.ProductTmplProductTypeId = productTemplate.ProductTypeId;
                    response.ProductTmplProductTypeName = productTemplate.ProductTypeName;

                    if (isGetAttributeValues)
                    {
                        // The link table is queried for this one variant's id so that only its
                        // attribute-value links come back.
                        ProductAttributeValueProductProductRelQueryModel productAttributeValueProductProductQueryModel = new()
                        {
                            ProductProductIds = new List<Guid>() { response.Id }
                        };

                        // Each link row is reduced to the attribute value id it points to; these
                        // ids then select the attribute value records themselves.
                        var productAttributeValueIds = (await _productAttributeValueProductProductRelV2Repository.GetAllAsync(applicationId, productAttributeValueProductProductQueryModel))
                                  .Select(x => (Guid)x.ProductAttributeValueId).AsEnumerable();

                        var productAttributeValues = await _productAttributeValueV2Repository.ListAllAsync(applicationId, new ProductAttributeValueQueryModel()
                        {
                            ListId = productAttributeValueIds
                        });

                        // When no attribute values are found, ProductAttributeValues is left as
                        // AutoMap set it; otherwise it is replaced by a new list holding only Id
                        // and Name of each value.
                        if (productAttributeValues != null && productAttributeValues.Any())
                        {
                            response.ProductAttributeValues = new List<ProductAttributeValuesViewModel>();
                            productAttributeValues.ForEach(item =>
                            {
                                response.ProductAttributeValues.Add(new ProductAttributeValuesViewModel
                                {
                                    Id = item.Id,
                                    Name = item.Name
                                });
                            });
                        }
                    }
                }

                return response;
            }
            else
            {
                throw new ArgumentException("ProductProduct not found");
            }
        }

        /// <summary>
        /// Behaves like the scoped overload but finds the variant and its template by id alone,
        /// then uses the variant's own ApplicationId for the attribute-value queries.
        /// </summary>
        public async Task<ProductProductWithTemplateInfoViewModelV2> FindWithProductTemplateAsync(string type, Guid id, bool isGetAttributeValues)
        {
            var response = new ProductProductWithTemplateInfoViewModelV2();
            // Unscoped lookup, so any variant with this id is found whatever application it
            // belongs to.
            var productProduct = await FindAsync(id);
            if (productProduct != null)
            {
                response = productProduct.AutoMap<ProductProduct, ProductProductWithTemplateInfoViewModelV2>();

                if (response.ProductTmplId.HasValue)
                {
                    // The template is also looked up by id only, matching the unscoped variant
                    // lookup above.
                    var productTemplate = await _productTemplateV2Repository.FindAsync(response.ProductTmplId.Value);

                    response.UomId = productTemplate.UomId;
                    response.UomPoId = productTemplate.UomPoId;
                    response.CategoryId = productTemplate.CategoryId;
                    response.CategoryName = productTemplate.CategoryName;
                    response.ProductTmplName = productTemplate.Name;
                    response.ProductTmplDefaultCode = productTemplate.DefaultCode;
                    response.ProductTmplProductTypeId = productTemplate.ProductTypeId;
                    response.ProductTmplProductTypeName = productTemplate.ProductTypeName;

                    if (isGetAttributeValues)
                    {
                        ProductAttributeValueProductProductRelQueryModel productAttributeValueProductProductQueryModel = new()
                        {
                            ProductProductIds = new List<Guid>() { response.Id }
                        };

                        // The link rows are read under the application stored on the variant
                        // itself, since this overload receives no application id.
                        var productAttributeValueIds = (await _productAttributeValueProductProductRelV2Repository.GetAllAsync(productProduct.ApplicationId, productAttributeValueProductProductQueryModel))
                                  .Select(x => (Guid)x.ProductAttributeValueId).AsEnumerable();

                        var productAttributeValues = await _productAttributeValueV2Repository.ListAllAsync(productProduct.ApplicationId, new ProductAttributeValueQueryModel()
                        {
                            ListId = productAttributeValueIds
                        });

                        // As in the scoped overload, the list is rebuilt only when at least one
                        // attribute value was found.
                        if (productAttributeValues != null && productAttributeValues.Any())
                        {
                            response.ProductAttributeValues = new List<ProductAttributeValuesViewModel>();
                            productAttributeValues.ForEach(item =>
                            {
                                response.ProductAttributeValues.Add(new ProductAttributeValuesViewModel
                                {
                                    Id = item.Id,
                                    Name = item.Name
                                });
                            });
                        }
                    }
                }

                return response;
            }
            else
            {
                // A missing variant is reported by throwing rather than by returning null.
                throw new ArgumentException("ProductProduct not found");
            }
        }

        /// <summary>
        /// Returns only whether the repository reports a variant with this code in the given type
        /// and application, not the variant itself.
        /// </summary>
        public async Task<bool> FindByCodeAsync(string code, string type, Guid appId)
        {
            return await _productProductV2Repository.FindByCodeAsync(code, type, appId);
        }

        /// <summary>
        /// The application id and actor id are passed to the repository together with the variant,
        /// and the repository's returned variant is handed back to the caller.
        /// </summary>
        public async Task<ProductProduct> SaveAsync(ProductProduct productProduct, Guid appId, Guid actorId)
        {
            return await _productProductV2Repository.SaveAsync(productProduct, appId, actorId);
        }
    }
}
