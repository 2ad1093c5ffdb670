/*
 * Declares two hook contracts around saving a product template, one named for before and one for
 * after. Each exposes an integer Order and receives the application id, the template before and
 * after the change, and the acting user.
 */
using GALREVAN.Framework.Business;
using GALREVAN.PIM.Entities;
using System;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business.ProductTemplates.Interceptors
{
    public interface IProductTemplateBeforeSavedInterceptor
    {
        int Order { get; }
        Task Intercept(Guid applicationId, ProductTemplate oldNodeEntity, ProductTemplate updatedNodeEntity, RequestUser actor);
    }

    public interface IProductTemplateAfterSavedInterceptor
    {
        int Order { get; }
        Task Intercept(Guid applicationId, ProductTemplate oldNodeEntity, ProductTemplate updatedNodeEntity, RequestUser actor);
    }
}

namespace GALREVAN.PIM.Business.ProductTemplates { }
