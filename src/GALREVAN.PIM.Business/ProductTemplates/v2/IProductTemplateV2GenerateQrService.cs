/*
 * Declares QR generation for product templates: for all of them, for one by id (both with a
 * nullable application id), or for a given entity, whose isSave flag defaults to true.
 */
using GALREVAN.Framework.Business;
using GALREVAN.PIM.Entities;
using System;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business.ProductTemplates.v2
{
    public interface IProductTemplateV2GenerateQrService
    {
        Task GenerateAndSaveAllQrInfoAsync(Guid? applicationId, RequestUser actor);
        Task<ProductTemplate> GenerateAndSaveByIdQrInfoAsync(Guid? applicationId, RequestUser actor, Guid entityId);
        Task<ProductTemplate> GenerateAndSaveQrInfo(Guid applicationId, ProductTemplate updatedNodeEntity, RequestUser actor, bool isSave = true);
    }
}

namespace GALREVAN.PIM.Business.ProductTemplates.v2.ProductTemplateInterceptors { }
