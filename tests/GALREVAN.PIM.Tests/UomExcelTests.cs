/*
 * Exercises the Excel export, import and validation of units of measure through services the host
 * resolves. Helpers create a category with units through the category service, build an in-memory
 * workbook laid out in the export's column order, and wrap a stream as an uploaded form file.
 * Tests round-trip an export into a second application id, check how validation reports and marks
 * bad rows, and confirm that import saves the valid rows and skips the rest. Rows name their
 * category, so the category must already exist in the target application before the import runs.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Models;
using Microsoft.AspNetCore.Http;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace GALREVAN.PIM.Tests
{
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own host, and Dispose releases
    /// it afterwards.
    /// </summary>
    public class UomExcelTests : IDisposable
    {
        private readonly PimHost _host = new();

        public void Dispose() => _host.Dispose();

        /// <summary>
        /// The category name doubles as its code and as each unit's Type. The first unit is the
        /// reference, the later ones are smaller, and each factor is its index plus one: "kg","g"
        /// gives kg 1 and g 2. Every unit gets rounding 0.5.
        /// </summary>
        private Task CreateCategory(Guid applicationId, string name, params string[] unitNames) =>
            _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.SaveAsync(applicationId, new UomCategoryRequestModel
            {
                Name = name,
                Code = name,
                UomUoms = unitNames.Select((n, i) => new UomUomRequestModel { Name = n, Type = name, UomType = i == 0 ? "reference" : "smaller", Factor = i + 1, Rounding = 0.5m, Active = true }).ToList()
            }, _host.ActorId));

        /// <summary>
        /// Wraps the whole stream, from offset 0 to its length, as an uploaded file named uoms.xlsx
        /// under the form field "file".
        /// </summary>
        private static IFormFile Upload(Stream workbook) => new FormFile(workbook, 0, workbook.Length, "file", "uoms.xlsx");

        /// <summary>
        /// Writes a sheet named UomUom with only the Name header cell, then one row per string
        /// array below it. Each string becomes a text cell in the column order Name, Category,
        /// Type, Factor, Rounding, Active, so numbers reach the import as text.
        /// </summary>
        private static MemoryStream Workbook(params string[][] rows)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("UomUom");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Name");
            for (var i = 0; i < rows.Length; i++)
            {
                var row = sheet.CreateRow(i + 1);
                for (var j = 0; j < rows[i].Length; j++)
                    row.CreateCell(j).SetCellValue(rows[i][j]);
            }
            var stream = new MemoryStream();
            // The true argument keeps the stream open after writing, and rewinding it lets readers
            // start at the first byte.
            workbook.Write(stream, true);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Four rows for a Weight category. The first and last rows give their type as a label
        /// rather than a code, the third has no name, and the last leaves Rounding empty. The
        /// import test below shows the labels saved as reference and bigger.
        /// </summary>
        private static readonly string[][] ThreeGoodRowsAndANameless =
        {
            new[] { "kg", "Weight", "Đơn vị gốc của nhóm này", "1", "0.01", "True" },
            new[] { "g", "Weight", "smaller", "1000", "1", "True" },
            new[] { "", "Weight", "bigger", "2", "1", "True" },
            new[] { "t", "Weight", "Lớn hơn đơn vị đo lường gốc", "0.001", "", "False" },
        };

        [Fact]
        public async Task ExportedUnitsImportIntoAnotherApplication()
        {
            await CreateCategory(_host.ApplicationId, "Weight", "kg", "g");
            await CreateCategory(_host.ApplicationId, "Length", "m");
            var otherApplicationId = Guid.NewGuid();
            await CreateCategory(otherApplicationId, "Weight");
            await CreateCategory(otherApplicationId, "Length");

            // ToArray copies the exported bytes, so one copy can be inspected and another
            // uploaded, each through its own stream.
            var exported = (await _host.Run<IUomUomService, MemoryStream>(s => s.ExportUomsAsync(_host.ApplicationId, new UomExportFileRequestModel(), null))).ToArray();
            var sheet = new XSSFWorkbook(new MemoryStream(exported)).GetSheetAt(0);
            // In the header and first data row, g sorts before kg and m, and its type is written
            // as a label rather than "smaller". Factor 2 and rounding 0.5 come back as numeric
            // cells, while Active stays text.
            Assert.Equal(new[] { "Name", "Category", "Type", "Factor", "Rounding", "Active" }, sheet.GetRow(0).Cells.Select(c => c.StringCellValue));
            Assert.Equal(new object[] { "g", "Weight", "Nhỏ hơn đơn vị gốc của nhóm này", 2.0, 0.5, "True" },
                sheet.GetRow(1).Cells.Select(c => c.CellType == CellType.Numeric ? c.NumericCellValue : (object)c.StringCellValue));
            // LastRowNum 3 means the header plus the three units g, kg and m.
            Assert.Equal(3, sheet.LastRowNum);

            // The target application already holds the empty Weight and Length categories, and the
            // rows resolve to them by name.
            var imported = await _host.Run<IUomUomService, UomUomTemplateResponseImportExcel>(s => s.ImportUomsAsync(otherApplicationId, _host.ActorId, Upload(new MemoryStream(exported)), null));
            Assert.Equal((3, 3), (imported.TotalRows, imported.TotalValidRows));

            // Units are compared by value only, because their ids and category ids differ between
            // the two applications.
            string Describe(UomUomResponseModel u) => $"{u.Name} {u.CategoryName} {u.UomType} {u.Factor:0.##} {u.Rounding:0.##} {u.Active}";
            var source = await _host.Run<IUomUomService, Pagination<UomUomResponseModel>>(s => s.GetAllAsync(_host.ApplicationId, new UomUomQueryModel()));
            var target = await _host.Run<IUomUomService, Pagination<UomUomResponseModel>>(s => s.GetAllAsync(otherApplicationId, new UomUomQueryModel()));
            Assert.Equal(source.Content.Select(Describe), target.Content.Select(Describe));
        }

        [Fact]
        public async Task ImportReadsBackTheExponentTheExportWrites()
        {
            Task Create(Guid applicationId, params UomUomRequestModel[] units) =>
                _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.SaveAsync(applicationId, new UomCategoryRequestModel { Name = "Weight", Code = "W", UomUoms = units.ToList() }, _host.ActorId));
            // A rounding this small is the case where a number's text form carries an exponent;
            // the import must still read it back as exactly 0.000001.
            await Create(_host.ApplicationId, new UomUomRequestModel { Name = "mg", UomType = "reference", Factor = 1, Rounding = 0.000001m, Active = true });
            var otherApplicationId = Guid.NewGuid();
            await Create(otherApplicationId);

            using var exported = await _host.Run<IUomUomService, MemoryStream>(s => s.ExportUomsAsync(_host.ApplicationId, new UomExportFileRequestModel(), null));
            var imported = await _host.Run<IUomUomService, UomUomTemplateResponseImportExcel>(s => s.ImportUomsAsync(otherApplicationId, _host.ActorId, Upload(exported), null));

            Assert.Equal((1, 1), (imported.TotalRows, imported.TotalValidRows));
            var units = await _host.Run<IUomUomService, Pagination<UomUomResponseModel>>(s => s.GetAllAsync(otherApplicationId, new UomUomQueryModel()));
            Assert.Equal(0.000001m, units.Content.Single().Rounding);
        }

        [Fact]
        public async Task ImportTakesACategoryNameThatTwoCategoriesShare()
        {
            // Two categories share the name Packaging under different codes, and both start empty.
            foreach (var code in new[] { "PKG1", "PKG2" })
                await _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.SaveAsync(_host.ApplicationId, new UomCategoryRequestModel { Name = "Packaging", Code = code, UomUoms = new() }, _host.ActorId));

            using var upload = Workbook(new[] { "box", "Packaging", "reference", "1", "1", "True" }, new[] { "pallet", "Packaging", "bigger", "40", "1", "True" });
            var result = await _host.Run<IUomUomService, UomUomTemplateResponseImportExcel>(s => s.ImportUomsAsync(_host.ApplicationId, _host.ActorId, Upload(upload), null));

            Assert.Equal((2, 2), (result.TotalRows, result.TotalValidRows));
            var units = await _host.Run<IUomUomService, Pagination<UomUomResponseModel>>(s => s.GetAllAsync(_host.ApplicationId, new UomUomQueryModel()));
            Assert.Equal(new[] { "box Packaging", "pallet Packaging" }, units.Content.Select(u => $"{u.Name} {u.CategoryName}"));
            // Both rows land in one category, so a shared name resolves to a single category
            // rather than failing or splitting the rows.
            Assert.Single(units.Content.Select(u => u.CategoryId).Distinct());
        }

        [Fact]
        public async Task ValidationReportsEachRowsErrors()
        {
            await CreateCategory(_host.ApplicationId, "Weight", "kg");

            using var upload = Workbook(
                new[] { "kg", "Weight", "reference", "1", "", "" },
                new[] { "", "Volume", "huge", "many", "x", "" });
            // The first row is only a duplicate of the existing kg; its empty Rounding and Active
            // cells raise no error.
            var result = await _host.Run<IUomUomService, UomUomTemplateResponseImportExcel>(s => s.GetResultValidateAsync(_host.ApplicationId, Upload(upload), null));

            Assert.Equal((2, 0, 2), (result.TotalRows, result.TotalValidRows, result.TotalInvalidRows));
            Assert.Equal(new[] { "Name already exists: kg" }, result.Rows[0].Errors);
            // Errors accumulate per row in the column order Name, Category, Type, Factor, Rounding
            // rather than stopping at the first one; the empty Active cell adds none.
            Assert.Equal(new[] { "Name is required", "Category not found: Volume", "Type not known: huge", "Factor is not a number: many", "Rounding is not a number: x" }, result.Rows[1].Errors);
        }

        [Fact]
        public async Task DownloadedValidationMarksTheBadRow()
        {
            await CreateCategory(_host.ApplicationId, "Weight");

            using var upload = Workbook(ThreeGoodRowsAndANameless);
            // The returned workbook is the upload with an Errors column added at index 6, right
            // after Active.
            using var marked = await _host.Run<IUomUomService, MemoryStream>(s => s.DownloadValidateExcelAsync(_host.ApplicationId, Upload(upload), null));

            var sheet = new XSSFWorkbook(marked).GetSheetAt(0);
            Assert.Equal("Errors", sheet.GetRow(0).GetCell(6).StringCellValue);
            // Rows 1 to 4 hold the data. Only the nameless third row gets error text; the others
            // get an empty cell.
            Assert.Equal(new[] { "", "", "Name is required", "" }, Enumerable.Range(1, 4).Select(i => sheet.GetRow(i).GetCell(6).StringCellValue));
            // The uploaded cells stay where they were, as the g row in sheet row 2 shows.
            Assert.Equal("g", sheet.GetRow(2).GetCell(0).StringCellValue);
        }

        [Fact]
        public async Task ImportSavesTheGoodRowsOnly()
        {
            await CreateCategory(_host.ApplicationId, "Weight");

            using var upload = Workbook(ThreeGoodRowsAndANameless);
            var result = await _host.Run<IUomUomService, UomUomTemplateResponseImportExcel>(s => s.ImportUomsAsync(_host.ApplicationId, _host.ActorId, Upload(upload), null));

            // All four rows are read and three are valid; the nameless row is counted as invalid,
            // and the other three are saved.
            Assert.Equal((4, 3, 1), (result.TotalRows, result.TotalValidRows, result.TotalInvalidRows));
            // RowIndex 3 is the nameless row's sheet row number, because the header sits at row 0.
            Assert.Equal(3, result.Rows.Single(r => r.Errors.Any()).RowIndex);
            var units = await _host.Run<IUomUomService, Pagination<UomUomResponseModel>>(s => s.GetAllAsync(_host.ApplicationId, new UomUomQueryModel()));
            // Units are listed by name. kg keeps rounding 0.01 from its label-typed row, and t's
            // empty rounding prints as nothing, which leaves two spaces.
            Assert.Equal(new[] { "g smaller 1 True", "kg reference 0.01 True", "t bigger  False" },
                units.Content.Select(u => $"{u.Name} {u.UomType} {u.Rounding:0.##} {u.Active}"));
        }
    }
}
