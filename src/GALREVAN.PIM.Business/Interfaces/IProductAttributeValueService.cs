/*
 * Declares the single read operation for product attribute values: a paged list scoped by
 * application id and shaped by the query model.
 */
using System;
using System.Threading.Tasks;
using GALREVAN.Framework.Common.Responses;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;

namespace GALREVAN.PIM.Business.Interfaces
{
    public interface IProductAttributeValueService
    {
        Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel);
    }
}
