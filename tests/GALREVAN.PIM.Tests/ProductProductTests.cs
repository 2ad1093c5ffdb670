/*
 * Exercises the variant service for ProductProduct. The tests cover listing by page, application,
 * user, branch and sort, and finding by id, code, HS code and attribute value. They also cover
 * copying, updates with price history, soft deletion and cost sync. Each test builds its data with
 * CreateTemplate, which saves a template and three variants through the template service, so
 * variant counts in the assertions come in threes per template. A few steps use
 * PIMServiceDbContext directly, either to add a branch link or to read stored flags.
 */
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using Xunit;

namespace GALREVAN.PIM.Tests
{
    public class ProductProductTests : IDisposable
    {
        private readonly PimHost _host = new();
        /// <summary>
        /// Category given to template A, which the branch test links to a company branch.
        /// </summary>
        private readonly Guid _categoryA = Guid.NewGuid();
        /// <summary>
        /// Attribute value id referenced by the red variant of each template that CreateTemplate
        /// saves; FindByAttributeAsync looks variants up by it.
        /// </summary>
        private readonly Guid _red = Guid.NewGuid();

        public void Dispose() => _host.Dispose();

        private Guid App => _host.ApplicationId;

        // A template with a default variant (cost 5) and two variants of attribute values (cost 1)
        private Task<ProductTemplateV2ResponseModel> CreateTemplate(string code, Guid? categoryId = null, Guid? applicationId = null, Guid? actorId = null) =>
            _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.SaveAsync(applicationId ?? App, "product", new ProductTemplateRequestModel
            {
                ProductTemplate = new ProductTemplate { Type = "product", Name = code + " template", DefaultCode = code, HsCode = "HS-" + code, CategoryId = categoryId, Active = true },
                ProductProducts = new()
                {
                    new() { Type = "product", DefaultCode = code, IsDefault = true, Cost = 5, SalesCouterPrice = 7, Active = true },
                    new() { Type = "product", DefaultCode = code + "-red", Variants = "red", VariantFullName = "Red", Cost = 1, Active = true, ProductAttributeRefs = new() { _red } },
                    new() { Type = "product", DefaultCode = code + "-blue", Variants = "blue", VariantFullName = "Blue", Cost = 1, Active = true, ProductAttributeRefs = new() { Guid.NewGuid() } }
                }
            }, actorId ?? _host.ActorId));

        /// <summary>
        /// Lists variants of the test application only.
        /// </summary>
        private Task<Pagination<ProductProductViewModel>> List(ProductProductQueryModel query) =>
            _host.Run<IProductProductService, Pagination<ProductProductViewModel>>(s => s.GetAllAsync(App, query));

        [Fact]
        public async Task VariantsAreListedByPageApplicationBranchAndUser()
        {
            // A is saved in this application by the test actor with category A, B in this
            // application by a different actor, and C in another application. Each template adds
            // three variants.
            await CreateTemplate("A", _categoryA);
            await CreateTemplate("B", null, null, Guid.NewGuid());
            var otherApplicationId = Guid.NewGuid();
            await CreateTemplate("C", null, otherApplicationId);

            // A and B give six variants in this application. Page 2 of size 4 holds the last two,
            // and C's variants never appear.
            var page = await List(new ProductProductQueryModel { CurrentPage = 2, PageSize = 4 });
            Assert.Equal((6, 2, 2), (page.TotalRecords, page.TotalPages, page.NumberOfRecords));
            Assert.All(page.Content, v => Assert.True(v.DefaultCode == "A" || v.DefaultCode == "B"));
            // The search a-r matches the A-red code regardless of case, and the returned variant
            // carries its template's name.
            var searched = await List(new ProductProductQueryModel { ListTextSearch = new() { "a-r" } });
            Assert.Equal("A template", searched.Content.Single().Name);

            // Passing both application ids counts the nine variants of all three templates.
            var both = await _host.Run<IProductProductService, Pagination<ProductProductViewModel>>(s => s.GetAllAsync(new List<Guid> { App, otherApplicationId }, new ProductProductQueryModel()));
            Assert.Equal(9, both.TotalRecords);
            var all = await _host.Run<IProductProductService, List<ProductProductViewModel>>(s => s.GetAllAsync(App));
            Assert.Equal(6, all.Count);

            // Only variants created by the given user come back, which excludes B's variants saved
            // by another actor.
            var mine = await _host.Run<IProductProductService, Pagination<ProductProductViewModel>>(s => s.GetAllByUserAsync(App, new ProductProductQueryModel(), new RequestUser { UserId = _host.ActorId }));
            Assert.Equal(new[] { "A", "A-blue", "A-red" }, mine.Content.Select(v => v.DefaultCode).OrderBy(c => c));

            var branch = Guid.NewGuid();
            // Links category A to a new branch directly in the database, so the branch filter
            // below can reach A's variants through it.
            await _host.Run<PIMServiceDbContext, int>(db =>
            {
                db.ProductCategoryCompanyBranchRel.Add(new ProductCategoryCompanyBranchRel { Id = Guid.NewGuid(), CompanyBranchId = branch, ProductCategoryId = _categoryA });
                return db.SaveChangesAsync();
            });
            var ofBranch = await List(new ProductProductQueryModel { CompanyBranchId = branch });
            Assert.Equal(3, ofBranch.TotalRecords);
            var ofOtherBranch = await List(new ProductProductQueryModel { CompanyBranchId = Guid.NewGuid() });
            // A branch with no linked category yields zero pages and a null Content rather than an
            // empty list.
            Assert.Equal((0, null), (ofOtherBranch.TotalPages, ofOtherBranch.Content));
        }

        [Fact]
        public async Task VariantsAreListedInTheSortAskedFor()
        {
            await CreateTemplate("A");
            await CreateTemplate("B");

            // Descending code order over both templates is B-red, B-blue, B, A-red, A-blue, A. The
            // second page of two is therefore B and A-red, and six records make three pages.
            var page = await List(new ProductProductQueryModel { Sort = "-defaultCode", CurrentPage = 2, PageSize = 2 });

            Assert.Equal((6, 3), (page.TotalRecords, page.TotalPages));
            Assert.Equal(new[] { "B", "A-red" }, page.Content.Select(v => v.DefaultCode));
        }

        [Fact]
        public async Task VariantsAreFoundByIdCodeHsCodeAndAttributeValue()
        {
            var template = await CreateTemplate("A");
            var red = template.ProductProducts.Single(v => v.DefaultCode == "A-red");

            // The variant is found with and without an application id, but not under another
            // application.
            Assert.Equal("A-red", (await _host.Run<IProductProductService, ProductProduct>(s => s.FindAsync(App, red.Id))).DefaultCode);
            Assert.Equal("A-red", (await _host.Run<IProductProductService, ProductProduct>(s => s.FindAsync(red.Id))).DefaultCode);
            var otherApplicationId = Guid.NewGuid();
            Assert.Null(await _host.Run<IProductProductService, ProductProduct>(s => s.FindAsync(otherApplicationId, red.Id)));
            // The same codes are saved again under another application, so the code lookups below
            // must tell the two apart by application id.
            await CreateTemplate("A", null, otherApplicationId);
            Assert.Equal(red.Id, (await _host.Run<IProductProductService, ProductProduct>(s => s.FindByCodeAsync(App, "A-red", "product"))).Id);
            Assert.Equal(otherApplicationId, (await _host.Run<IProductProductService, ProductProduct>(s => s.FindByCodeAsync(otherApplicationId, "A-red", "product"))).ApplicationId);
            // Code lookup is also scoped by type, so the service type finds nothing.
            Assert.Null(await _host.Run<IProductProductService, ProductProduct>(s => s.FindByCodeAsync(App, "A-red", "service")));
            // The HS code is set on the template, and the lookup returns a variant whose template
            // id matches it.
            Assert.Equal(template.ProductTemplate.Id, (await _host.Run<IProductProductService, ProductProduct>(s => s.FindByHSCodeAsync(App, "HS-A", "product"))).ProductTmplId);
            // The red variant refers to _red, so it is found by that value within the template; an
            // unknown value gives null.
            Assert.Equal(red.Id, (await _host.Run<IProductProductService, ProductProduct>(s => s.FindByAttributeAsync(App, _red, template.ProductTemplate.Id))).Id);
            Assert.Null(await _host.Run<IProductProductService, ProductProduct>(s => s.FindByAttributeAsync(App, Guid.NewGuid(), template.ProductTemplate.Id)));
        }

        [Fact]
        public async Task CopyMakesANewVariantOfAnotherAttributeValue()
        {
            var template = await CreateTemplate("A");
            // Green is saved under a random attribute id, and no variant refers to it yet.
            var green = await _host.Run<IProductAttributeValueV2Service, ProductAttributeValue>(s => s.SaveAsync(App, new ProductAttributeValue { AttributeId = Guid.NewGuid(), Code = "green", Name = "Green" }, _host.ActorId));

            // The copy takes its full name from the green value's name and stays in the same
            // template, after which the lookup by green finds it.
            var copy = await _host.Run<IProductProductService, ProductProduct>(s => s.CopyAndChangeVariant(App, template.ProductTemplate.Id, green.Id));

            Assert.Equal(("Green", template.ProductTemplate.Id), (copy.VariantFullName, copy.ProductTmplId));
            Assert.Equal(copy.Id, (await _host.Run<IProductProductService, ProductProduct>(s => s.FindByAttributeAsync(App, green.Id, template.ProductTemplate.Id))).Id);
        }

        [Fact]
        public async Task UpdateChangesTheVariantAndKeepsThePriceHistory()
        {
            var template = await CreateTemplate("A");
            var red = template.ProductProducts.Single(v => v.DefaultCode == "A-red");
            // Each update sets a cost and a validity range, and the calls below differ only in
            // cost and start day.
            Task<ProductProduct> Update(double cost, int fromDay) => _host.Run<IProductProductService, ProductProduct>(s => s.SaveAsync(App, red.Id,
                new ProductProductUpdateModel { Cost = cost, FromDate = new DateTime(2026, 1, fromDay), ToDate = new DateTime(2026, 12, 31) }, _host.ActorId));

            var updated = await Update(10, 1);
            Assert.Equal((red.Id, 10.0, "A-red"), (updated.Id, updated.Cost, updated.DefaultCode));
            // Repeating the same cost and start day adds no history entry, while changing only the
            // start day does, as the three entries asserted below show.
            await Update(10, 1);
            await Update(10, 2);
            // This overload takes no application id and no dates, so its history entry has no
            // metadata.
            await _host.Run<IProductProductService, ProductProduct>(s => s.SaveAsync(red.Id, new ProductProductUpdateModel { Cost = 12 }, _host.ActorId));

            var found = await _host.Run<IProductProductService, ProductProduct>(s => s.FindAsync(App, red.Id));
            Assert.Equal((12.0, "A-red"), (found.Cost, found.DefaultCode));
            // Updates change the variant in place, so the template still has three variants.
            Assert.Equal(3, (await _host.Run<IProductProductService, List<ProductProductViewModel>>(s => s.GetAllAsync(App))).Count);

            var history = (await _host.Run<IProductProductService, IEnumerable<ProductPriceHistory>>(s => s.GetListProductPriceHistory(App, red.Id))).ToList();
            // History is returned newest first. Each dated update stores its start date as a
            // FromDate metadata string.
            Assert.Equal(new double?[] { 12, 10, 10 }, history.Select(h => h.Cost));
            Assert.Equal(new[] { null, "2026-01-02T00:00:00", "2026-01-01T00:00:00" }, history.Select(h => h.MetadataContentObjs?.Single(m => m.FieldName == "FromDate").FieldValues));
        }

        [Fact]
        public async Task DeleteMarksVariantsDeletedAndRefusesUnknownOnes()
        {
            var template = await CreateTemplate("A");
            var red = template.ProductProducts.Single(v => v.DefaultCode == "A-red");
            await _host.Run<IProductProductService, ProductProduct>(s => s.FindAsync(App, red.Id));

            // Deletion is soft: the returned row and the stored row are both flagged deleted and
            // inactive, and the row stays in the table.
            var deleted = await _host.Run<IProductProductService, List<ProductProduct>>(s => s.DeleteManyAsync(App, new[] { red.Id }));
            Assert.Equal((true, false), (deleted.Single().IsDeleted, deleted.Single().Active));
            var found = await _host.Run<PIMServiceDbContext, ProductProduct>(db => Task.FromResult(db.ProductProducts.Single(x => x.Id == red.Id)));
            Assert.Equal((true, false), (found.IsDeleted, found.Active));
            // Listing leaves the deleted variant out, so two of the three remain.
            Assert.Equal(2, (await List(new ProductProductQueryModel())).TotalRecords);

            // For an id that does not exist, the overload without an application id throws
            // ArgumentException with the ProductProductNotFound message.
            var unknown = await Assert.ThrowsAsync<ArgumentException>(() => _host.Run<IProductProductService, List<ProductProduct>>(s => s.DeleteManyAsync(new[] { Guid.NewGuid() })));
            Assert.Equal("ProductProductNotFound", unknown.Message);
        }

        [Fact]
        public async Task SyncGivesTheDefaultVariantsCostToTheAttributedOnes()
        {
            var template = await CreateTemplate("A");
            await CreateTemplate("B");

            // With an empty query both templates are synced, and the call reports true.
            Assert.True(await _host.Run<IProductProductService, bool>(s => s.SyncCostAndVariantProductAsync(App, new ProductProductQueryModel())));

            var variants = await _host.Run<PIMServiceDbContext, List<ProductProduct>>(db => Task.FromResult(db.ProductProducts.ToList()));
            // Every variant, default ones included, ends up with the default variant's cost 5 and
            // sales counter price 7. This replaces the cost 1 the attributed variants were saved
            // with.
            Assert.All(variants, v => Assert.Equal((5.0, 7m), (v.Cost, v.SalesCouterPrice)));
        }
    }
}
