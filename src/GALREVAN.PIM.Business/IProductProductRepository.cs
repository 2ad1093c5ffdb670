/*
 * Declares the data-access contract for product variants (ProductProduct). It covers paged and
 * full listing into view models, lookup by id, code, HS code or attribute value, and saving and
 * deleting. It also covers copying into another variant, price history and a cost and variant
 * sync. Several operations come twice, once scoped by an application id and once by id alone.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IProductProductRepository
    {
        Task<bool> SyncCostAndVariantProductAsync(Guid applicationId, ProductProductQueryModel queryModel);
        Task<Pagination<ProductProductViewModel>> GetAllAsync(Guid applicationId, ProductProductQueryModel queryModel);
        /// <summary>
        /// Takes a list of application ids, so one page can span several applications.
        /// </summary>
        Task<Pagination<ProductProductViewModel>> GetAllAsync(List<Guid> applicationIds, ProductProductQueryModel queryModel);
        Task<List<ProductProductViewModel>> GetAllAsync(Guid applicationId);
        Task<IEnumerable<ProductPriceHistory>> GetListProductPriceHistory(Guid applicationId, Guid productId);
        Task<ProductProduct> FindAsync(Guid applicationId, Guid id);
        Task<ProductProduct> FindAsync(Guid id);
        /// <summary>
        /// Takes a template id and an attribute value id and gives back a single variant entity.
        /// </summary>
        Task<ProductProduct> CopyAndChangeVariant(Guid applicationId, Guid productTmplId, Guid productAttributeValueId);
        Task<ProductProduct> SaveAsync(Guid applicationId, Guid id, ProductProductUpdateModel request, Guid actorId);
        Task<ProductProduct> SaveAsync(Guid id, ProductProductUpdateModel request, Guid actorId);
        Task<List<ProductProduct>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds);
        Task<List<ProductProduct>> DeleteManyAsync(Guid[] deleteIds);
        Task<ProductProduct> FindByHSCodeAsync(Guid applicationId, string hsCode, string type);
        Task<ProductProduct> FindByCodeAsync(Guid applicationId, string code, string type);
        Task<ProductProduct> FindByAttributeAsync(Guid applicationId, Guid productAttributeValue, Guid productTmpId);
    }
}
