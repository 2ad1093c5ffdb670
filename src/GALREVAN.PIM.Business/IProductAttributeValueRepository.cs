/*
 * Attribute value repository offering a paged query per application, bulk delete, and lookup of
 * the values under a parent id.
 */
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using GALREVAN.Framework.Common;

namespace GALREVAN.PIM.Business
{
    public interface IProductAttributeValueRepository
    {
        Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel);

        /// <summary>
        /// Reports success as a bool instead of returning the deleted entities.
        /// </summary>
        Task<bool> DeleteAsync(Guid[] deleteIds);

        Task<IEnumerable<ProductAttributeValue>> GetByParentIdAsync(Guid applicationId, Guid parentId);
    }

    
 

}
