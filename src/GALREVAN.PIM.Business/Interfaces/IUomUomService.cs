/*
 * Declares the unit-of-measure contract: listing returns view models with category names, GetAsync
 * may return null, and save and delete work on entities within one application.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.Framework.Common.Responses;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;

namespace GALREVAN.PIM.Business.Interfaces
{
    public interface IUomUomService
    {
        /// <summary>
        /// Same text as the message thrown when an id is not found.
        /// </summary>
        public const string Message_UomUomNotFound = "UomUom Not Found";
        Task<Pagination<UomUomViewModel>> GetAllAsync(Guid applicationId, UomUomQueryModel queryModel);
        Task<UomUom?> GetAsync(Guid applicationId, Guid id);
        Task<UomUom> SaveAsync(Guid applicationId, UomUom uomUom, Guid actorId);
        Task<List<UomUom>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds);
    }
}
