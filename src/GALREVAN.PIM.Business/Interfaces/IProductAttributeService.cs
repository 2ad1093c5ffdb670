/*
 * Declares the product attribute operations: paged listing per application, saving an attribute
 * together with its value rows, reading one by id, and deleting a set of ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.Framework.Common.Responses;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;

namespace GALREVAN.PIM.Business.Interfaces
{
    public interface IProductAttributeService
    {
        Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel);
        Task<ProductAttribute> SaveAsync(ProductAttribute model, List<ProductAttributeValue> details, Guid actorId, Guid appId);
        Task<ProductAttributeViewModel> GetByIdAsync(Guid id);
        Task<bool> DeleteAsync(Guid[] deleteIds);
    }
}
