/*
 * Service contract for product templates that returns response models. It has paged listing for
 * one or many applications and lookups with or without application scope, some taking flags for
 * attributes and product products. It also offers a code check and saves from a request model,
 * with an overload that has no application id.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Entities;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IProductTemplateV2Service
    {
        /// <summary>
        /// A shared constant that implementers and callers can use for the not-found case.
        /// </summary>
        public const string Message_ProductTemplateNotFound = "ProductTemplateNotFound";
        Task<Pagination<ProductTemplateV2ResponseModel>> GetAllAsync(Guid applicationId, string type, ProductTemplateV2QueryModel queryModel);
        Task<Pagination<ProductTemplateV2ResponseModel>> GetAllAsync(List<Guid> applicationIds, string type, ProductTemplateV2QueryModel queryModel);

        /// <summary>
        /// The two flags choose whether attributes and product products are requested along with
        /// the template.
        /// </summary>
        Task<ProductTemplateV2ResponseModel> FindAsync(Guid applicationId, string type, Guid id, bool isGetAttribute, bool isGetProductProduct);
        Task<ProductTemplateV2ResponseModel> FindAsync(string type, Guid id, bool isGetAttribute, bool isGetProductProduct);

        Task<ProductTemplateV2ResponseModel> FindAsync(Guid applicationId, string type, Guid id);
        Task<ProductTemplateV2ResponseModel> FindAsync(Guid id);

        Task<bool> CheckCodeExistAsync(Guid applicationId, string type, string code);

        /// <summary>
        /// Takes a request model rather than the entity, and returns the response model.
        /// </summary>
        Task<ProductTemplateV2ResponseModel> SaveAsync(Guid applicationId, string type, ProductTemplateRequestModel model, Guid actorId);

        Task<ProductTemplateV2ResponseModel> SaveAsync(string type, ProductTemplateRequestModel model, Guid actorId);
    }
}
