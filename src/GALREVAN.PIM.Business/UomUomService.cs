/*
 * Exposes operations on UomUom records (save, find, bulk delete, paged listing, file import,
 * validation and export) by passing every call, with its arguments unchanged, to the injected
 * repository and returning its awaited result. No state is kept beyond the repository reference,
 * so handling of null input, empty id arrays or failures depends entirely on the repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;

namespace GALREVAN.PIM.Business {
    public class UomUomService : IUomUomService {
        private readonly IUomUomRepository _uomUomRepository;
        
        /// <summary>
        /// The repository is stored as given without a null check, so a null argument would only
        /// fail once a method is called.
        /// </summary>
        public UomUomService(IUomUomRepository uomUomRepository) {
            _uomUomRepository = uomUomRepository;
        }

        public async Task<UomUom> SaveAsync(Guid applicationId, UomUom uomUom, Guid actorId) {
            return await _uomUomRepository.SaveAsync(applicationId, uomUom, actorId);
        }

        public async Task<UomUom> FindAsync(Guid applicationId, Guid uomUomId) {
            return await _uomUomRepository.FindAsync(applicationId, uomUomId);
        }

        /// <summary>
        /// The ids go through as one array, and the returned list comes straight from the
        /// repository.
        /// </summary>
        public async Task<List<UomUom>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds) {
            return await _uomUomRepository.DeleteManyAsync(applicationId, deleteIds);
        }

        public async Task<Pagination<UomUomResponseModel>> GetAllAsync(Guid applicationId, UomUomQueryModel uomUomQueryModel) {
            return await _uomUomRepository.GetAllAsync(applicationId, uomUomQueryModel);
        }

        public async Task<MemoryStream> ExportUomsAsync(Guid applicationId, UomExportFileRequestModel uomExportFileRequestModel, string filePath) {
            return await _uomUomRepository.ExportUomsAsync(applicationId, uomExportFileRequestModel, filePath);
        }

        /// <summary>
        /// Unlike the validation and download methods below, import also passes actorId; all three
        /// hand the uploaded file and webRoot through untouched.
        /// </summary>
        public async Task<Models.UomUomTemplateResponseImportExcel> ImportUomsAsync(Guid applicationId, Guid actorId, IFormFile file, string webRoot) {
            return await _uomUomRepository.ImportUomsAsync(applicationId, actorId, file, webRoot);
        }

        public async Task<Models.UomUomTemplateResponseImportExcel> GetResultValidateAsync(Guid applicationId, IFormFile file, string webRoot) {
            return await _uomUomRepository.GetResultValidateAsync(applicationId, file, webRoot);
        }

        public async Task<MemoryStream> DownloadValidateExcelAsync(Guid applicationId, IFormFile file, string webRoot) {
            return await _uomUomRepository.DownloadValidateExcelAsync(applicationId, file, webRoot);
        }
    }
}
