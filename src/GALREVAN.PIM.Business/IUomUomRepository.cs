/*
 * Declares data access for units of measure: paged listing that returns response models, lookup,
 * save, bulk create, bulk delete, a name check, and file import and export. Import, validation and
 * validation download take the uploaded IFormFile with a web root path. Export takes a file path
 * and returns the content as a MemoryStream.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
    public interface IUomUomRepository
    {
        Task<Pagination<UomUomResponseModel>> GetAllAsync(Guid applicationId, UomUomQueryModel queryModel);
        Task<UomUom> FindAsync(Guid applicationId, Guid id);
        Task<UomUom> SaveAsync(Guid applicationId, UomUom uomUom, Guid actorId);
        /// <summary>
        /// Takes the category id once for the whole list of units.
        /// </summary>
        Task<List<UomUom>> CreateManyAsync(Guid applicationId, Guid categoryId, List<UomUom> uomUoms, Guid actorId);
        Task<List<UomUom>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds);
        Task<bool> CheckNameExistAsync(Guid applicationId, string name, string type, Guid? id);
        Task<MemoryStream> ExportUomsAsync(Guid applicationId, UomExportFileRequestModel uomExportFileRequestModel, string filePath);
        Task<Models.UomUomTemplateResponseImportExcel> ImportUomsAsync(Guid applicationId, Guid actorId, IFormFile file, string webRoot);
        Task<Models.UomUomTemplateResponseImportExcel> GetResultValidateAsync(Guid applicationId, IFormFile file, string webRoot);
        Task<MemoryStream> DownloadValidateExcelAsync(Guid applicationId, IFormFile file, string webRoot);
    }
}
