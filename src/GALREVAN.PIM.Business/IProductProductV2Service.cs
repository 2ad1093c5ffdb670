/*
 * Service contract for product products. It adds a shared not-found message, paged results mapped
 * to response models, and lookups that can include the parent template's information and, when the
 * flag is set, attribute values.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Entities;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IProductProductV2Service
    {
        public const string MESSAGE_NOT_FOUND = "ProductProduct not found";

        Task<ProductProduct> SaveAsync(ProductProduct productProduct, Guid appId, Guid actorId);

        Task<Pagination<ProductProductResponseModelV2>> GetAllAsync(Guid applicationId, string type, ProductProductQueryModel queryModel);

        Task<ProductProduct> FindAsync(Guid applicationId, string type, Guid id);

        Task<ProductProduct> FindAsync(Guid id);

        /// <summary>
        /// isGetAttributeValues defaults to false, so attribute values are requested only when a
        /// caller passes true.
        /// </summary>
        Task<ProductProductWithTemplateInfoViewModelV2> FindWithProductTemplateAsync(Guid applicationId, string type, Guid id, bool isGetAttributeValues = false);

        /// <summary>
        /// Same lookup as the previous member but without an application id.
        /// </summary>
        Task<ProductProductWithTemplateInfoViewModelV2> FindWithProductTemplateAsync(string type, Guid id, bool isGetAttributeValues = false);

        Task<bool> FindByCodeAsync(string code, string type, Guid appId);
    }
}
