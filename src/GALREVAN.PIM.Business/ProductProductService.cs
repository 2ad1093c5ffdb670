/*
 * Exposes product variant operations as a service layer in which each method forwards its
 * arguments to the injected repository and returns that repository's task without awaiting it,
 * adding no caching or error handling. The per-user listing is the one exception: it writes the
 * actor's user id into the query model, then hands the model to the same listing call used by the
 * application-scoped overload. Most operations come in pairs, one taking an application id and one
 * without it. The overload a caller picks decides which repository overload runs.
 */
using GALREVAN.PIM.Models;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using GALREVAN.PIM.Entities;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Business;

namespace GALREVAN.PIM.Business
{
    public class ProductProductService : IProductProductService
    {
        private const string CachePrefix = "product-product-";
        /// <summary>
        /// Sole collaborator: every public method goes through it, so results and failures come
        /// from the repository implementation supplied at construction.
        /// </summary>
        readonly IProductProductRepository _productProductRepository;
        public ProductProductService(IProductProductRepository productProductRepository)
        {
            _productProductRepository = productProductRepository;
        }

        public virtual Task<bool> SyncCostAndVariantProductAsync(Guid applicationId, ProductProductQueryModel queryModel)
        {
            return _productProductRepository.SyncCostAndVariantProductAsync(applicationId, queryModel);
        }
        /// <summary>
        /// Passes the repository task straight through without awaiting, so the caller observes its
        /// result and any fault when it awaits.
        /// </summary>
        public virtual Task<Pagination<ProductProductViewModel>> GetAllAsync(Guid applicationId, ProductProductQueryModel queryModel)
        {
            return _productProductRepository.GetAllAsync(applicationId, queryModel);
        }

        public virtual Task<Pagination<ProductProductViewModel>> GetAllAsync(List<Guid> applicationIds, ProductProductQueryModel queryModel)
        {
            return _productProductRepository.GetAllAsync(applicationIds, queryModel);
        }

        /// <summary>
        /// Mutates the caller's query model by overwriting UserId with the actor's id as a string,
        /// so reusing that model for a later query carries the user filter along. A null actor or
        /// null query model throws before the repository is reached.
        /// </summary>
        public virtual Task<Pagination<ProductProductViewModel>> GetAllByUserAsync(Guid applicationId, ProductProductQueryModel queryModel, RequestUser actor)
        {
            queryModel.UserId = actor.UserId.ToString();
            return _productProductRepository.GetAllAsync(applicationId, queryModel);
        }

        public virtual Task<IEnumerable<ProductPriceHistory>> GetListProductPriceHistory(Guid applicationId, Guid productId)
        {
            return _productProductRepository.GetListProductPriceHistory(applicationId, productId);
        }

        public virtual Task<ProductProduct> FindAsync(Guid applicationId, Guid id)
        {
            return _productProductRepository.FindAsync(applicationId, id);
        }
        /// <summary>
        /// Takes only the record id, with no application id, and calls the repository overload of
        /// the same shape.
        /// </summary>
        public virtual Task<ProductProduct> FindAsync(Guid id)
        {
            return _productProductRepository.FindAsync(id);
        }
        public virtual Task<ProductProduct> CopyAndChangeVariant(Guid applicationId, Guid productTmplId, Guid productAttributeValueId)
        {
            return _productProductRepository.CopyAndChangeVariant(applicationId, productTmplId, productAttributeValueId);
        }
        public virtual Task<ProductProduct> SaveAsync(Guid applicationId, Guid id, ProductProductUpdateModel request, Guid actorId)
        {
            return _productProductRepository.SaveAsync(applicationId, id, request, actorId);
        }
        /// <summary>
        /// Like the FindAsync pair, this overload omits the application id and forwards to the
        /// matching repository overload.
        /// </summary>
        public virtual Task<ProductProduct> SaveAsync(Guid id, ProductProductUpdateModel request, Guid actorId)
        {
            return _productProductRepository.SaveAsync(id, request, actorId);
        }
        public virtual Task<List<ProductProduct>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds)
        {
            return _productProductRepository.DeleteManyAsync(applicationId, deleteIds);
        }
        public virtual Task<List<ProductProduct>> DeleteManyAsync(Guid[] deleteIds)
        {
            return _productProductRepository.DeleteManyAsync(deleteIds);
        }
        public virtual Task<ProductProduct> FindByHSCodeAsync(Guid applicationId, string hsCode, string type)
        {
            return _productProductRepository.FindByHSCodeAsync(applicationId, hsCode, type);
        }
        public virtual Task<ProductProduct> FindByCodeAsync(Guid applicationId, string code, string type)
        {
            return _productProductRepository.FindByCodeAsync(applicationId, code, type);
        }

        /// <summary>
        /// Returns a plain list for the whole application, unlike the query-model overloads above,
        /// which return a Pagination.
        /// </summary>
        public virtual Task<List<ProductProductViewModel>> GetAllAsync(Guid applicationId)
        {
            return _productProductRepository.GetAllAsync(applicationId);
        }
        public virtual Task<ProductProduct> FindByAttributeAsync(Guid applicationId, Guid productAttributeValue, Guid productTmpId)
        {
            return _productProductRepository.FindByAttributeAsync(applicationId, productAttributeValue, productTmpId);
        }
    }
}
