using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LinqKit;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.PIM.Business.Constants;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GALREVAN.PIM.Business {
    /// <summary>
    /// Units of measure of one application: every read filters by applicationId and every write
    /// stamps it, so a unit of another application is never found, changed or removed here.
    /// </summary>
    public class UomUomRepository : IUomUomRepository {
        // Columns of the unit workbook: name, category, type, factor, rounding, active; the validation writes the errors beside them
        private static readonly string[] Headers = { "Name", "Category", "Type", "Factor", "Rounding", "Active" };
        private const int ErrorColumn = 6;

        private readonly PIMServiceDbContext _dataContext;

        public UomUomRepository(PIMServiceDbContext dataContext) {
            _dataContext = dataContext;
        }

        /// <summary>
        /// All filters are combined with AND; the search terms among themselves with OR, each
        /// matched case-insensitively as a substring of the name.
        /// </summary>
        public async Task<Pagination<UomUomResponseModel>> GetAllAsync(Guid applicationId, UomUomQueryModel queryModel) {
            var query = _dataContext.UomUoms.AsNoTracking().Where(x => x.ApplicationId == applicationId);

            if (queryModel.CategoryId.HasValue)
                query = query.Where(x => x.CategoryId == queryModel.CategoryId);

            if (queryModel.Active.HasValue)
                query = query.Where(x => x.Active == queryModel.Active);

            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any()) {
                var predicate = PredicateBuilder.New<UomUom>();
                foreach (var ts in queryModel.ListTextSearch)
                    predicate = predicate.Or(x => x.Name.ToLower().Contains(ts.ToLower()));
                query = query.Where(predicate);
            }

            // A left join, so a unit whose category is missing is still listed, with a null
            // CategoryName.
            var result = from uom in query
                         join category in _dataContext.UomCategories on uom.CategoryId equals category.Id into categories
                         from category in categories.DefaultIfEmpty()
                         select new UomUomResponseModel {
                             Id = uom.Id,
                             CategoryId = uom.CategoryId,
                             CategoryName = category.Name,
                             Type = uom.Type,
                             Name = uom.Name,
                             UomType = uom.UomType,
                             UomTypeKey = uom.UomType,
                             MeasureType = uom.MeasureType,
                             Factor = uom.Factor,
                             Rounding = uom.Rounding,
                             Active = uom.Active,
                             Order = uom.Order,
                             IsAutoGenerateLine = uom.IsAutoGenerateLine,
                             MetadataContentObjs = uom.MetadataContentObjs
                         };

            // Defaults: page 1, 20 per page, sorted by Name ascending.
            return await result.GetPagedAsync(
                queryModel.CurrentPage ?? 1,
                queryModel.PageSize ?? 20,
                string.IsNullOrWhiteSpace(queryModel.Sort) ? "+Name" : Helper.FormatSortInput(queryModel.Sort));
        }

        /// <summary>
        /// Tracked on purpose, so SaveAsync can change the returned entity in place; a unit of
        /// another application gives null.
        /// </summary>
        public async Task<UomUom> FindAsync(Guid applicationId, Guid id) {
            return await _dataContext.UomUoms.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        /// <summary>
        /// Inserts when the application has no unit with this id, else updates it; an empty id
        /// always inserts under a new id.
        /// </summary>
        public async Task<UomUom> SaveAsync(Guid applicationId, UomUom uomUom, Guid actorId) {
            var entity = await FindAsync(applicationId, uomUom.Id);
            if (entity == null) {
                if (uomUom.Id == Guid.Empty)
                    uomUom.Id = Guid.NewGuid();
                uomUom.ApplicationId = applicationId;
                uomUom.CreateTracking(actorId);
                uomUom.UpdateTracking(actorId);
                _dataContext.UomUoms.Add(uomUom);
                entity = uomUom;
            }
            else {
                AutoMapperUtils.GetIgnoreNullMapper<UomUom, UomUom>().Map(uomUom, entity);
                // The mapping may copy the incoming ApplicationId; setting it back keeps the unit
                // in this application.
                entity.ApplicationId = applicationId;
                entity.UpdateTracking(actorId);
            }

            await _dataContext.SaveChangesAsync();
            return entity;
        }

        /// <summary>
        /// Every unit is put in this application and category, whatever it carried, and all are
        /// saved in one SaveChanges; an empty list saves nothing.
        /// </summary>
        public async Task<List<UomUom>> CreateManyAsync(Guid applicationId, Guid categoryId, List<UomUom> uomUoms, Guid actorId) {
            foreach (var uomUom in uomUoms) {
                if (uomUom.Id == Guid.Empty)
                    uomUom.Id = Guid.NewGuid();
                uomUom.ApplicationId = applicationId;
                uomUom.CategoryId = categoryId;
                uomUom.CreateTracking(actorId);
                uomUom.UpdateTracking(actorId);
            }

            _dataContext.UomUoms.AddRange(uomUoms);
            await _dataContext.SaveChangesAsync();
            return uomUoms;
        }

        /// <summary>
        /// All or nothing: the first unknown id throws before anything is removed.
        /// </summary>
        public async Task<List<UomUom>> DeleteManyAsync(Guid applicationId, Guid[] deleteIds) {
            var uomUoms = new List<UomUom>();
            foreach (var id in deleteIds) {
                var uomUom = await FindAsync(applicationId, id);
                if (uomUom == null)
                    throw new ArgumentException("UomUom Not Found");
                uomUoms.Add(uomUom);
            }

            _dataContext.UomUoms.RemoveRange(uomUoms);
            await _dataContext.SaveChangesAsync();
            return uomUoms;
        }

        /// <summary>
        /// The id excludes the unit being edited; a null id checks against every unit. A unit with
        /// the same name but another Type does not count.
        /// </summary>
        public async Task<bool> CheckNameExistAsync(Guid applicationId, string name, string type, Guid? id) {
            return await _dataContext.UomUoms.AnyAsync(x => x.ApplicationId == applicationId && x.Name == name && x.Type == type && x.Id != id);
        }

        /// <summary>
        /// Writes the application's units to a workbook: the one at filePath when it is there (its first row the header), else a new one
        /// </summary>
        public async Task<MemoryStream> ExportUomsAsync(Guid applicationId, UomExportFileRequestModel uomExportFileRequestModel, string filePath) {
            // Page 1 makes the skip (1 - 1) * int.MaxValue = 0, so every unit, active or not,
            // comes in one page.
            var uomUoms = await GetAllAsync(applicationId, new UomUomQueryModel {
                CurrentPage = 1,
                PageSize = int.MaxValue,
                CategoryId = uomExportFileRequestModel.CategoryId,
                ListTextSearch = uomExportFileRequestModel.ListTextSearch
            });

            IWorkbook workbook;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath)) {
                using var template = File.OpenRead(filePath);
                workbook = WorkbookFactory.Create(template);
            }
            else {
                workbook = new XSSFWorkbook();
                var header = workbook.CreateSheet("UomUom").CreateRow(0);
                for (var i = 0; i < Headers.Length; i++)
                    header.CreateCell(i).SetCellValue(Headers[i]);
            }

            // Data is written from row 1, below the header.
            var sheet = workbook.GetSheetAt(0);
            var uomType = new UomType();
            var rowIndex = 1;
            foreach (var uomUom in uomUoms.Content) {
                var row = sheet.CreateRow(rowIndex++);
                row.CreateCell(0).SetCellValue(uomUom.Name);
                row.CreateCell(1).SetCellValue(uomUom.CategoryName);
                // The import accepts a type's Text as well as its Value.
                row.CreateCell(2).SetCellValue(uomType.ToString(uomUom.UomType));
                // A missing value leaves the cell empty, which the import reads back as no value
                // rather than an error.
                if (uomUom.Factor.HasValue)
                    row.CreateCell(3).SetCellValue((double)uomUom.Factor.Value);
                if (uomUom.Rounding.HasValue)
                    row.CreateCell(4).SetCellValue((double)uomUom.Rounding.Value);
                row.CreateCell(5).SetCellValue(uomUom.Active.ToString());
            }

            return WriteToStream(workbook);
        }

        public async Task<Models.UomUomTemplateResponseImportExcel> GetResultValidateAsync(Guid applicationId, IFormFile file, string webRoot) {
            var (_, result, _) = await ValidateAsync(applicationId, file);
            return result;
        }

        /// <summary>
        /// The uploaded workbook with each row's errors written beside it
        /// </summary>
        public async Task<MemoryStream> DownloadValidateExcelAsync(Guid applicationId, IFormFile file, string webRoot) {
            var (workbook, result, _) = await ValidateAsync(applicationId, file);
            var sheet = workbook.GetSheetAt(0);
            (sheet.GetRow(0) ?? sheet.CreateRow(0)).CreateCell(ErrorColumn).SetCellValue("Errors");
            // RowIndex is the sheet row, and only existing rows are reported. A valid row gets an
            // empty cell, since joining no errors gives "".
            foreach (var row in result.Rows)
                sheet.GetRow(row.RowIndex).CreateCell(ErrorColumn).SetCellValue(string.Join("; ", row.Errors));
            return WriteToStream(workbook);
        }

        /// <summary>
        /// Saves the valid rows as units of their categories and reports every row
        /// </summary>
        public async Task<Models.UomUomTemplateResponseImportExcel> ImportUomsAsync(Guid applicationId, Guid actorId, IFormFile file, string webRoot) {
            var (_, result, validUoms) = await ValidateAsync(applicationId, file);
            // CategoryId is always set on a valid row. Each category is saved by its own
            // SaveChanges, so a failure in a later group leaves earlier groups saved.
            foreach (var category in validUoms.GroupBy(x => x.CategoryId.Value))
                await CreateManyAsync(applicationId, category.Key, category.ToList(), actorId);
            return result;
        }

        /// <summary>
        /// Reads the first sheet and skips its header row. Returns the workbook, a report of every
        /// row and the units built from error-free rows; nothing is saved.
        /// </summary>
        private async Task<(IWorkbook, Models.UomUomTemplateResponseImportExcel, List<UomUom>)> ValidateAsync(Guid applicationId, IFormFile file) {
            IWorkbook workbook;
            using (var stream = file.OpenReadStream())
                workbook = WorkbookFactory.Create(stream);

            // only a category's code is unique: a name that several categories share goes to the first of them by code
            var categories = (await _dataContext.UomCategories.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId)
                .OrderBy(x => x.Code)
                .Select(x => new { x.Name, x.Id })
                .ToListAsync())
                .DistinctBy(x => x.Name)
                .ToDictionary(x => x.Name, x => x.Id);
            // Names are compared exactly, case included, across all types and categories.
            var existingNames = (await _dataContext.UomUoms.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId)
                .Select(x => x.Name)
                .ToListAsync()).ToHashSet();
            var uomTypes = new UomType().Selects;

            var result = new Models.UomUomTemplateResponseImportExcel();
            var validUoms = new List<UomUom>();
            var sheet = workbook.GetSheetAt(0);
            // LastRowNum is the index of the last row, hence <=; rows never created are skipped
            // and not counted.
            for (var i = 1; i <= sheet.LastRowNum; i++) {
                var cells = sheet.GetRow(i);
                if (cells == null)
                    continue;

                var row = new UomUomImportExcelRow {
                    RowIndex = i,
                    Name = Helper.ConvertCellValueToString(cells.GetCell(0)).Trim(),
                    CategoryName = Helper.ConvertCellValueToString(cells.GetCell(1)).Trim(),
                    UomType = Helper.ConvertCellValueToString(cells.GetCell(2)).Trim()
                };
                var factor = Helper.ConvertCellValueToString(cells.GetCell(3));
                var rounding = Helper.ConvertCellValueToString(cells.GetCell(4));
                var active = Helper.ConvertCellValueToString(cells.GetCell(5));

                if (string.IsNullOrEmpty(row.Name))
                    row.Errors.Add("Name is required");
                else if (existingNames.Contains(row.Name))
                    row.Errors.Add($"Name already exists: {row.Name}");
                if (!categories.TryGetValue(row.CategoryName, out var categoryId))
                    row.Errors.Add($"Category not found: {row.CategoryName}");
                var uomType = uomTypes.FirstOrDefault(x => x.Text == row.UomType || x.Value == row.UomType);
                if (uomType == null)
                    row.Errors.Add($"Type not known: {row.UomType}");
                // Parsed in the current culture, with thousands separators and exponents allowed:
                // "1E-3" gives 0.001. An empty cell leaves no value, but a cell of only spaces is
                // an error.
                if (decimal.TryParse(factor, NumberStyles.Number | NumberStyles.AllowExponent, null, out var factorValue))
                    row.Factor = factorValue;
                else if (factor != string.Empty)
                    row.Errors.Add($"Factor is not a number: {factor}");
                if (decimal.TryParse(rounding, NumberStyles.Number | NumberStyles.AllowExponent, null, out var roundingValue))
                    row.Rounding = roundingValue;
                else if (rounding != string.Empty)
                    row.Errors.Add($"Rounding is not a number: {rounding}");
                // Empty or "true" in any case is active; anything else, "1" or "yes" included, is
                // inactive without an error.
                row.Active = active == string.Empty || bool.TryParse(active, out var isActive) && isActive;

                result.Rows.Add(row);
                if (row.Errors.Count > 0)
                    continue;

                // A later row of the same name in this file is then rejected: with two rows "kg",
                // the second gets "Name already exists: kg".
                existingNames.Add(row.Name);
                // Id and ApplicationId are left for CreateManyAsync to set.
                validUoms.Add(new UomUom {
                    Name = row.Name,
                    CategoryId = categoryId,
                    UomType = uomType.Value,
                    Factor = row.Factor,
                    Rounding = row.Rounding,
                    Active = row.Active
                });
            }

            result.TotalRows = result.Rows.Count;
            result.TotalValidRows = validUoms.Count;
            result.TotalInvalidRows = result.TotalRows - result.TotalValidRows;
            return (workbook, result, validUoms);
        }

        private static MemoryStream WriteToStream(IWorkbook workbook) {
            var stream = new MemoryStream();
            // Written with leaveOpen true so the stream can be rewound and handed back.
            workbook.Write(stream, true);
            stream.Position = 0;
            return stream;
        }
    }
}
