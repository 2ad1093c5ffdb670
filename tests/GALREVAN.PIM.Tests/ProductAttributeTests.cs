/*
 * Exercises the product attribute and attribute value services and repositories through a PimHost.
 * xUnit builds a new instance of this class for each test, and Dispose releases its host
 * afterwards. Most tests start from CreateAttributes, which stores two attributes with three
 * values each. They then read the data back through list, find, save and delete calls. The checks
 * cover filtering by type, text and attribute, sorting and paging, and how a save matches existing
 * rows. Link stores a value-to-variant link, which the repository test uses to show that a linked
 * value is refused on delete.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using Xunit;

namespace GALREVAN.PIM.Tests
{
    public class ProductAttributeTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own host, and xUnit calls Dispose below on it after the
        /// test.
        /// </summary>
        private readonly PimHost _host = new();

        public void Dispose() => _host.Dispose();

        private Guid App => _host.ApplicationId;

        // Colour (red, green, blue; green inactive) and Size (s, m, l), values in the reverse of their order
        private async Task<(ProductAttributeViewModel Colour, ProductAttributeViewModel Size)> CreateAttributes()
        {
            // Value order counts down from the list length, so red, green, blue get 3, 2, 1 and s,
            // m, l get 3, 2, 1. Only a value coded green is saved inactive, which the listing
            // tests rely on when green is dropped or counted.
            Task<ProductAttributeViewModel> Create(string code, int order, params string[] values) =>
                _host.Run<IProductAttributeV2Service, ProductAttributeViewModel>(s => s.SaveAsync(App,
                    new ProductAttribute { Code = code, Name = code + " name", Type = "product", Order = order, IsActive = true },
                    values.Select((v, i) => new ProductAttributeValue { Code = v, Name = v, Order = values.Length - i, Active = v != "green" }).ToList(),
                    _host.ActorId));
            var colour = await Create("colour", 1, "red", "green", "blue");
            var size = await Create("size", 2, "s", "m", "l");
            return (colour, size);
        }

        /// <summary>
        /// Stores one link from the given value to a new random variant id and template id, and
        /// returns the saved links. ValueRepositoryListsAndDeletesOnlyUnlinkedValues relies on this
        /// link to make the value repository refuse to delete that value.
        /// </summary>
        private Task<List<ProductAttributeValueProductProductRel>> Link(Guid valueId) =>
            _host.Run<IProductAttributeValueProductProductRelService, List<ProductAttributeValueProductProductRel>>(s => s.SaveManyAsync(new()
            {
                new ProductAttributeValueProductProductRel { ProductAttributeValueId = valueId, ProductProductId = Guid.NewGuid(), ProductTmpId = Guid.NewGuid() }
            }));

        [Fact]
        public async Task AttributesAreListedFoundAndListedWithValues()
        {
            var (colour, _) = await CreateAttributes();

            // The upper-case search SIZ still finds the lower-case size code, with the product
            // type filter applied alongside it.
            var bySearch = await _host.Run<IProductAttributeService, Pagination<ProductAttributeViewModel>>(s => s.GetAllAsync(App, new ProductAttributeQueryModel { ListTextSearch = new() { "SIZ" }, Type = "product" }));
            Assert.Equal(new[] { "size" }, bySearch.Content.Select(a => a.Code));
            // With one row per page and ascending code sort, two attributes give two records over
            // two pages, and the first page holds colour.
            var paged = await _host.Run<IProductAttributeService, Pagination<ProductAttributeViewModel>>(s => s.GetAllAsync(App, new ProductAttributeQueryModel { PageSize = 1, Sort = "+code" }));
            Assert.Equal((2, 2, "colour"), (paged.TotalRecords, paged.TotalPages, paged.Content.Single().Code));
            var otherType = await _host.Run<IProductAttributeService, Pagination<ProductAttributeViewModel>>(s => s.GetAllAsync(App, new ProductAttributeQueryModel { Type = "service" }));
            Assert.Empty(otherType.Content);

            var found = await _host.Run<IProductAttributeService, ProductAttributeViewModel>(s => s.FindAsync(App, colour.Id));
            Assert.Equal("colour name", found.Name);

            // Values come back in ascending Order with inactive ones left out. Colour's red 3,
            // green 2 (inactive), blue 1 becomes blue red, and size's s 3, m 2, l 1 becomes l m s.
            var withValues = await _host.Run<IProductAttributeService, IEnumerable<ProductAttributeV2Model>>(s => s.GetAllProductAttributeAndValue(App, new ProductAttributeQueryModel()));
            Assert.Equal(new[] { "colour: blue red", "size: l m s" }, withValues.Select(a => $"{a.Code}: {string.Join(" ", a.ProductAttributeValues.Select(v => v.Code))}"));

            // Unlike the call above, this one keeps inactive values, so colour still counts three,
            // green included.
            var withDetails = await _host.Run<IProductAttributeService, Pagination<ProductAttributeViewModel>>(s => s.GetProductAttributeByFilterV2(App, new ProductAttributeQueryModel { Sort = "+code" }));
            Assert.Equal(new[] { 3, 3 }, withDetails.Content.Select(a => a.ListProductAttributeValuesDetails.Count));
        }

        [Fact]
        public async Task AttributesV2AreSavedFoundCheckedAndDeletedWithTheirValues()
        {
            var (colour, size) = await CreateAttributes();

            // Sorting by -code reverses the code order, which puts size before colour.
            var list = await _host.Run<IProductAttributeV2Service, Pagination<ProductAttribute>>(s => s.GetAllAsync(App, new ProductAttributeQueryModel { Sort = "-code" }));
            Assert.Equal(new[] { "size", "colour" }, list.Content.Select(a => a.Code));

            // Reads the stored row straight from the database context rather than through a
            // service, so the check sees exactly what was persisted.
            Task<ProductAttribute> Stored(Guid id) => _host.Run<PIMServiceDbContext, ProductAttribute>(db => Task.FromResult(db.ProductAttribute.Single(a => a.Id == id)));
            var createdOnDate = (await Stored(colour.Id)).CreatedOnDate;
            // Saving with an existing Id updates the attribute in place. Values are matched by
            // code, so red is renamed, black is added, and blue and green, which are not sent,
            // stay; the creation date read above must survive.
            var renamed = await _host.Run<IProductAttributeV2Service, ProductAttributeViewModel>(s => s.SaveAsync(App,
                new ProductAttribute { Id = colour.Id, Code = "colour", Name = "Colour", Type = "product", IsActive = true },
                new() { new ProductAttributeValue { Code = "red", Name = "Red" }, new ProductAttributeValue { Code = "black", Name = "Black" } }, _host.ActorId));
            Assert.Equal(colour.Id, renamed.Id);
            Assert.Equal(createdOnDate, (await Stored(colour.Id)).CreatedOnDate);

            var found = await _host.Run<IProductAttributeV2Service, ProductAttributeViewModel>(s => s.FindAsync(App, "product", colour.Id));
            Assert.Equal("Colour", found.Name);
            // Ordinal sorting puts upper-case names first, giving Black, Red, blue, green.
            Assert.Equal(new[] { "Black", "Red", "blue", "green" }, found.ListProductAttributeValuesDetails.Select(v => v.Name).OrderBy(n => n, StringComparer.Ordinal));

            // Code checks are scoped by type: size exists as a product attribute but not as a
            // service attribute.
            Assert.True(await _host.Run<IProductAttributeV2Service, bool>(s => s.CheckCodeExist(App, "size", "product")));
            Assert.False(await _host.Run<IProductAttributeV2Service, bool>(s => s.CheckCodeExist(App, "size", "service")));

            // Deleting with the wrong type removes nothing and returns an empty list, so size
            // survives for the value check below.
            Assert.Empty(await _host.Run<IProductAttributeV2Service, List<ProductAttribute>>(s => s.DeleteAsync(App, "service", new[] { size.Id })));
            var deleted = await _host.Run<IProductAttributeV2Service, List<ProductAttribute>>(s => s.DeleteAsync(App, "product", new[] { colour.Id }));
            Assert.Equal(colour.Id, deleted.Single().Id);
            // Only size's three values remain, showing that deleting colour also removed its
            // values.
            var values = await _host.Run<IProductAttributeValueV2Service, Pagination<ProductAttributeValue>>(s => s.GetAllAsync(App, new ProductAttributeValueQueryModel { AttributeIds = new() { colour.Id, size.Id } }));
            Assert.Equal(new[] { size.Id, size.Id, size.Id }, values.Content.Select(v => v.AttributeId));
        }

        [Fact]
        public async Task AttributeValuesAreListedFoundSavedAndDeleted()
        {
            var (colour, size) = await CreateAttributes();
            var red = colour.ListProductAttributeValuesDetails.Single(v => v.Code == "red");

            // Sorting by +order lists size's values by their Order 1, 2, 3, which is l, m, s.
            var byAttribute = await _host.Run<IProductAttributeValueV2Service, Pagination<ProductAttributeValue>>(s => s.GetAllAsync(App, new ProductAttributeValueQueryModel { AttributeIds = new() { size.Id }, Sort = "+order" }));
            Assert.Equal(new[] { "l", "m", "s" }, byAttribute.Content.Select(v => v.Code));
            var byId = await _host.Run<IProductAttributeValueV2Service, Pagination<ProductAttributeValue>>(s => s.GetAllAsync(App, new ProductAttributeValueQueryModel { ListId = new[] { red.Id } }));
            Assert.Equal(new[] { "red" }, byId.Content.Select(v => v.Code));
            // The text search ignores case and includes inactive values: red, green and blue
            // contain e, while s, m and l do not.
            var byText = await _host.Run<IProductAttributeValueV2Service, Pagination<ProductAttributeValue>>(s => s.GetAllAsync(App, new ProductAttributeValueQueryModel { ListTextSearch = new() { "E" } }));
            Assert.Equal(new[] { "blue", "green", "red" }, byText.Content.Select(v => v.Code).OrderBy(c => c));
            // Attribute and text filters combine: among colour's values, only blue contains l.
            var byAttributeAndText = await _host.Run<IProductAttributeValueV2Service, Pagination<ProductAttributeValue>>(s => s.GetAllAsync(App, new ProductAttributeValueQueryModel { AttributeIds = new() { colour.Id }, ListTextSearch = new() { "L" } }));
            Assert.Equal(new[] { "blue" }, byAttributeAndText.Content.Select(v => v.Code));
            // With no filter, all six values of both attributes are counted.
            Assert.Equal(6, (await _host.Run<IProductAttributeValueV2Service, Pagination<ProductAttributeValue>>(s => s.GetAllAsync(App, new ProductAttributeValueQueryModel()))).TotalRecords);

            // No Id is given, yet the save matches the existing value by attribute and code. Red
            // therefore keeps its Id and gets a modification date instead of being inserted again.
            var saved = await _host.Run<IProductAttributeValueV2Service, ProductAttributeValue>(s => s.SaveAsync(App, new ProductAttributeValue { AttributeId = colour.Id, Code = "red", Name = "Crimson", Active = true }, _host.ActorId));
            Assert.Equal(red.Id, saved.Id);
            Assert.NotNull(saved.LastModifiedOnDate);
            var found = await _host.Run<IProductAttributeValueV2Service, ProductAttributeValue>(s => s.FindAsync(App, red.Id));
            // The rename keeps the value's original creation date.
            Assert.Equal(("Crimson", red.CreatedOnDate), (found.Name, found.CreatedOnDate));
            var colours = await _host.Run<IProductAttributeValueV2Service, Pagination<ProductAttributeValue>>(s => s.GetAllAsync(App, new ProductAttributeValueQueryModel { AttributeIds = new() { colour.Id } }));
            // Colour still has three values, confirming that no duplicate red was inserted.
            Assert.Equal(3, colours.TotalRecords);

            var deleted = await _host.Run<IProductAttributeValueV2Service, List<ProductAttributeValue>>(s => s.DeleteAsync(new[] { red.Id }));
            Assert.Equal(red.Id, deleted.Single().Id);
            // Once the value is deleted, finding it returns null rather than throwing.
            Assert.Null(await _host.Run<IProductAttributeValueV2Service, ProductAttributeValue>(s => s.FindAsync(App, red.Id)));
        }

        [Fact]
        public async Task ValueRepositoryListsAndDeletesOnlyUnlinkedValues()
        {
            var (colour, _) = await CreateAttributes();
            var red = colour.ListProductAttributeValuesDetails.Single(v => v.Code == "red");
            var blue = colour.ListProductAttributeValuesDetails.Single(v => v.Code == "blue");
            await Link(red.Id);

            // The IsActive filter drops the inactive green, leaving five of the six values.
            var active = await _host.Run<IProductAttributeValueRepository, Pagination<ProductAttributeValue>>(s => s.GetAllAsync(App, new ProductAttributeValueQueryModel { IsActive = true }));
            Assert.Equal(5, active.TotalRecords);
            // Red is linked to a variant, so the repository refuses to delete it and returns
            // false; unlinked blue is deleted.
            Assert.False(await _host.Run<IProductAttributeValueRepository, bool>(s => s.DeleteAsync(new[] { red.Id })));
            Assert.True(await _host.Run<IProductAttributeValueRepository, bool>(s => s.DeleteAsync(new[] { blue.Id })));

            // Listing by parent includes inactive green and the still-linked red, but not the
            // deleted blue.
            var left = await _host.Run<IProductAttributeValueRepository, IEnumerable<ProductAttributeValue>>(s => s.GetByParentIdAsync(App, colour.Id));
            Assert.Equal(new[] { "green", "red" }, left.Select(v => v.Code).OrderBy(c => c));
        }

        [Fact]
        public async Task ValueVariantLinksAreSavedAndDeleted()
        {
            var (colour, _) = await CreateAttributes();
            var links = await Link(colour.ListProductAttributeValuesDetails[0].Id);
            // The saved link comes back with a generated Id.
            Assert.NotEqual(Guid.Empty, links.Single().Id);

            // Only ids that existed are returned, so the random second id is missing from the
            // result.
            var deleted = await _host.Run<IProductAttributeValueProductProductRelService, List<Guid>>(s => s.DeleteManyAsync(new() { links[0].Id, Guid.NewGuid() }));
            Assert.Equal(new[] { links[0].Id }, deleted);
            var left = await _host.Run<IProductAttributeValueProductProductRelRepository, List<ProductAttributeValueProductProductRel>>(s => s.GetAll(new ProductAttributeValueProductProductRelQueryModel()));
            // A repository listing with an empty query finds no links left.
            Assert.Empty(left);
        }
    }
}
