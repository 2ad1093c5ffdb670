/*
 * Tests the unit-of-measure category and unit services within one application id, each test on its
 * own host. The tests create, list, find, update and delete categories and their units. The helper
 * names each category after its code plus " units" and gives every unit the reference type and
 * factor 1. The tests pin down sort order, paging arithmetic, scoping by application, the
 * name-uniqueness rules across categories, and the exact exception messages callers see.
 */
using GALREVAN.PIM.Business;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using Xunit;

namespace GALREVAN.PIM.Tests
{
    public class UomTests : IDisposable
    {
        private readonly PimHost _host = new();

        public void Dispose() => _host.Dispose();

        /// <summary>
        /// Unit names must be unique within the application, so each test gives each category
        /// distinct unit names.
        /// </summary>
        private Task<UomCategoryResponseModel> CreateCategory(string code, params string[] unitNames) =>
            _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.SaveAsync(_host.ApplicationId, new UomCategoryRequestModel
            {
                Name = code + " units",
                Code = code,
                UomUoms = unitNames.Select(n => new UomUomRequestModel { Name = n, UomType = "reference", Factor = 1, Active = true }).ToList()
            }, _host.ActorId));

        [Fact]
        public async Task CategoriesAreCreatedListedFoundAndChecked()
        {
            var weight = await CreateCategory("W", "kg", "g");
            await CreateCategory("L", "m", "cm", "mm");

            // With the third argument true, each category carries its units. "+code" sorts
            // ascending, so L comes before W.
            var withUnits = await _host.Run<IUomCategoryService, GALREVAN.Framework.Common.Pagination<UomCategoryResponseModel>>(
                s => s.GetAllAsync(_host.ApplicationId, new UomCategoryQueryModel { Sort = "+code" }, true));
            Assert.Equal(new[] { "L", "W" }, withUnits.Content.Select(c => c.Code));
            Assert.Equal(new[] { 3, 2 }, withUnits.Content.Select(c => c.UomUoms.Count));

            var withoutUnits = await _host.Run<IUomCategoryService, GALREVAN.Framework.Common.Pagination<UomCategoryResponseModel>>(
                s => s.GetAllAsync(_host.ApplicationId, new UomCategoryQueryModel()));
            // Without the flag, each category comes with an empty unit list rather than a null
            // one.
            Assert.All(withoutUnits.Content, c => Assert.Empty(c.UomUoms));

            var byId = await _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.FindAsync(_host.ApplicationId, weight.Id, true));
            // Units come back sorted by name, so g comes before kg even though kg was created
            // first.
            Assert.Equal(new[] { "g", "kg" }, byId.UomUoms.Select(u => u.Name));
            var byCode = await _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.FindByCodeAsync(_host.ApplicationId, "L"));
            Assert.Equal("L units", byCode.Name);

            Assert.True(await _host.Run<IUomCategoryService, bool>(s => s.CheckCodeExistAsync(_host.ApplicationId, "W")));
            Assert.False(await _host.Run<IUomCategoryService, bool>(s => s.CheckCodeExistAsync(_host.ApplicationId, "X")));
        }

        [Fact]
        public async Task UnknownCategoryIsNotFound()
        {
            var weight = await CreateCategory("W", "kg");
            // The lookup succeeds under the owning application, so the failure below comes from
            // the other application id alone.
            await _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.FindAsync(_host.ApplicationId, weight.Id));
            var ofOtherApplication = await Assert.ThrowsAsync<ArgumentException>(() =>
                _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.FindAsync(Guid.NewGuid(), weight.Id)));
            // An existing id under another application reports the same message as an id that does
            // not exist.
            Assert.Equal("UomCategory Not Found", ofOtherApplication.Message);
            var byId = await Assert.ThrowsAsync<ArgumentException>(() =>
                _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.FindAsync(_host.ApplicationId, Guid.NewGuid())));
            var byCode = await Assert.ThrowsAsync<ArgumentException>(() =>
                _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.FindByCodeAsync(_host.ApplicationId, "NONE")));
            Assert.Equal("UomCategory Not Found", byId.Message);
            Assert.Equal("UomCategory Not Found", byCode.Message);
        }

        [Fact]
        public async Task CreateRefusesTakenCodeRepeatedAndExistingUnitNames()
        {
            await CreateCategory("W", "kg");

            // Reusing the code W is refused with this key-style message rather than a sentence.
            var code = await Assert.ThrowsAsync<ArgumentException>(() => CreateCategory("W"));
            Assert.Equal("UomCategoryCodeExist", code.Message);
            // A unit name repeated within one request is refused, and the message names the
            // repeated unit.
            var repeated = await Assert.ThrowsAsync<ArgumentException>(() => CreateCategory("A", "box", "box"));
            Assert.Equal("Tên đơn vị tính bị trùng: box", repeated.Message);
            // kg already belongs to category W, so B is refused, and the message names kg.
            var existing = await Assert.ThrowsAsync<ArgumentException>(() => CreateCategory("B", "kg", "t"));
            Assert.Equal("Tên đơn vị tính đã tồn tại: kg", existing.Message);
        }

        [Fact]
        public async Task UpdateReplacesUnitsAndKeepsTheCategorysOwnNames()
        {
            var weight = await CreateCategory("W", "kg", "g");
            await CreateCategory("L", "m");

            // Only the Id of the passed entity is given; the name, code and units come from the
            // request. The old units kg and g are replaced by kg and t, and kg passes because it
            // already belongs to this category.
            var updated = await _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.UpdateAsync(_host.ApplicationId, new UomCategory { Id = weight.Id },
                new UomCategoryRequestModel { Name = "Mass", Code = "M", UomUoms = new() { new() { Name = "kg", Factor = 1 }, new() { Name = "t", Factor = 0.001m } } },
                _host.ActorId));
            Assert.Equal(new[] { "kg", "t" }, updated.UomUoms.Select(u => u.Name));

            var found = await _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.FindAsync(_host.ApplicationId, weight.Id, true));
            // Both the category's name and its code are changed by the update, not only its units.
            Assert.Equal(("Mass", "M"), (found.Name, found.Code));
            Assert.Equal(new[] { "kg", "t" }, found.UomUoms.Select(u => u.Name));

            // m belongs to category L, so claiming it here is refused during an update as well.
            var taken = await Assert.ThrowsAsync<ArgumentException>(() => _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.UpdateAsync(_host.ApplicationId,
                new UomCategory { Id = weight.Id }, new UomCategoryRequestModel { Name = "Mass", Code = "M", UomUoms = new() { new() { Name = "m" } } }, _host.ActorId)));
            Assert.Equal("Tên đơn vị tính đã tồn tại: m", taken.Message);
        }

        [Fact]
        public async Task DeleteWithAndWithoutUnits()
        {
            var weight = await CreateCategory("W", "kg", "g");
            var length = await CreateCategory("L", "m");

            // With true, the deleted category is returned with its two units, and the listing
            // below shows those units removed as well.
            var deleted = await _host.Run<IUomCategoryService, List<UomCategoryResponseModel>>(s => s.DeleteManyAsync(_host.ApplicationId, new[] { weight.Id }, true));
            Assert.Equal(2, deleted.Single().UomUoms.Count);
            // Deleting L without the flag leaves its unit m behind, which is why m is the only
            // unit listed afterwards.
            await _host.Run<IUomCategoryService, List<UomCategoryResponseModel>>(s => s.DeleteManyAsync(_host.ApplicationId, new[] { length.Id }));

            var units = await _host.Run<IUomUomService, GALREVAN.Framework.Common.Pagination<UomUomResponseModel>>(s => s.GetAllAsync(_host.ApplicationId, new UomUomQueryModel()));
            Assert.Equal(new[] { "m" }, units.Content.Select(u => u.Name));
            await Assert.ThrowsAsync<ArgumentException>(() =>
                _host.Run<IUomCategoryService, UomCategoryResponseModel>(s => s.FindAsync(_host.ApplicationId, weight.Id)));
        }

        [Fact]
        public async Task UnitsAreListedFoundSavedAndDeleted()
        {
            var weight = await CreateCategory("W", "kg", "g");
            await CreateCategory("L", "m", "cm", "mm");

            var byCategory = await _host.Run<IUomUomService, GALREVAN.Framework.Common.Pagination<UomUomResponseModel>>(s => s.GetAllAsync(_host.ApplicationId, new UomUomQueryModel { CategoryId = weight.Id }));
            Assert.Equal(new[] { "g", "kg" }, byCategory.Content.Select(u => u.Name));
            Assert.All(byCategory.Content, u => Assert.Equal("W units", u.CategoryName));
            // The search matches names containing "M" regardless of case, so cm, m and mm match
            // while g and kg do not.
            var byText = await _host.Run<IUomUomService, GALREVAN.Framework.Common.Pagination<UomUomResponseModel>>(s => s.GetAllAsync(_host.ApplicationId, new UomUomQueryModel { ListTextSearch = new() { "M" } }));
            Assert.Equal(new[] { "cm", "m", "mm" }, byText.Content.Select(u => u.Name));
            // The five units sorted by name descending are mm, m, kg, g, cm. Pages of two give
            // three pages, and page 2 holds kg and g.
            var paged = await _host.Run<IUomUomService, GALREVAN.Framework.Common.Pagination<UomUomResponseModel>>(s => s.GetAllAsync(_host.ApplicationId, new UomUomQueryModel { CurrentPage = 2, PageSize = 2, Sort = "-name" }));
            Assert.Equal((5, 3, 2), (paged.TotalRecords, paged.TotalPages, paged.NumberOfRecords));
            Assert.Equal(new[] { "kg", "g" }, paged.Content.Select(u => u.Name));

            // Saving without an Id creates the unit and returns it with its new Id.
            var ton = await _host.Run<IUomUomService, UomUom>(s => s.SaveAsync(_host.ApplicationId, new UomUom { Name = "t", CategoryId = weight.Id, UomType = "bigger", Factor = 0.001m, Active = true }, _host.ActorId));
            // Saving with an Id updates that unit. The category id and type left out here keep
            // their stored values, as the read-back below shows.
            await _host.Run<IUomUomService, UomUom>(s => s.SaveAsync(_host.ApplicationId, new UomUom { Id = ton.Id, Name = "tonne", Factor = 0.001m }, _host.ActorId));
            var found = await _host.Run<IUomUomService, UomUom>(s => s.FindAsync(_host.ApplicationId, ton.Id));
            Assert.Equal(("tonne", weight.Id, "bigger"), (found.Name, found.CategoryId, found.UomType));

            await _host.Run<IUomUomService, List<UomUom>>(s => s.DeleteManyAsync(_host.ApplicationId, new[] { ton.Id }));
            // Unlike category lookups, a missing unit comes back as null rather than as an
            // exception.
            Assert.Null(await _host.Run<IUomUomService, UomUom>(s => s.FindAsync(_host.ApplicationId, ton.Id)));
            // Deleting an id that is already gone throws instead of returning an empty list.
            var unknown = await Assert.ThrowsAsync<ArgumentException>(() => _host.Run<IUomUomService, List<UomUom>>(s => s.DeleteManyAsync(_host.ApplicationId, new[] { ton.Id })));
            Assert.Equal("UomUom Not Found", unknown.Message);
        }
    }
}
