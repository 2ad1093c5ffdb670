using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.PIM.Business;
using GALREVAN.PIM.Business.ProductTemplates.v2;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using Xunit;

namespace GALREVAN.PIM.Tests
{
    public class ProductTemplateTests : IDisposable
    {
        private readonly PimHost _host = new();
        /// <summary>
        /// Used as the red variant's attribute ref. In CreateAttributeValues it is also the id of
        /// the red value and of the attribute that owns both values.
        /// </summary>
        private readonly Guid _red = Guid.NewGuid();
        /// <summary>
        /// Id of the blue value, referenced by each blue variant.
        /// </summary>
        private readonly Guid _blue = Guid.NewGuid();
        /// <summary>
        /// Unit saved on first use by SaveTemplate and reused by later saves in the same test.
        /// </summary>
        private UomUom _unit;

        public void Dispose() => _host.Dispose();

        private Guid App => _host.ApplicationId;

        private async Task<ProductTemplateV2ResponseModel> SaveTemplate(string name, ProductTemplate template = null, bool withMetadata = true, Guid? applicationId = null)
        {
            // The ??= makes the unit service run once per test instance; the unit's id and the
            // name piece appear in later assertions.
            _unit ??= await _host.Run<IUomUomService, UomUom>(s => s.SaveAsync(App, new UomUom { Name = "piece", Active = true }, _host.ActorId));
            // A caller-supplied template is sent as is. Otherwise the code builds a product
            // template with list price 9.5 and the shared unit, plus an Origin field unless
            // withMetadata is false.
            template ??= new ProductTemplate
            {
                Type = "product", Name = name, ListPrice = 9.5m, UomId = _unit.Id, Active = true,
                MetadataContentObjs = withMetadata ? new() { new MetadataValue { FieldName = "Origin", FieldValues = "VN" } } : null
            };
            return await _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.SaveAsync(applicationId ?? App, "product", new ProductTemplateRequestModel
            {
                IsAutoGenarateCode = true,
                ProductTemplate = template,
                ProductProducts = new()
                {
                    new() { DefaultCode = name + "-red", VariantFullName = name + " red", Cost = 2, Active = true, ProductAttributeRefs = new() { _red } },
                    new() { DefaultCode = name + "-blue", VariantFullName = name + " blue", Cost = 3, Active = true, ProductAttributeRefs = new() { _blue } }
                }
            }, _host.ActorId));
        }

        private async Task CreateAttributeValues()
        {
            // Both values get fixed ids equal to the refs SaveTemplate puts on its variants, and
            // both sit under attribute id _red.
            await _host.Run<IProductAttributeValueV2Service, ProductAttributeValue>(s => s.SaveAsync(App, new ProductAttributeValue { Id = _red, AttributeId = _red, Code = "red", Name = "Red" }, _host.ActorId));
            await _host.Run<IProductAttributeValueV2Service, ProductAttributeValue>(s => s.SaveAsync(App, new ProductAttributeValue { Id = _blue, AttributeId = _red, Code = "blue", Name = "Blue" }, _host.ActorId));
        }

        /// <summary>
        /// Returns null when the template has no metadata or lacks the field. A field name that
        /// occurs twice makes SingleOrDefault throw.
        /// </summary>
        private static string Metadata(ProductTemplate template, string fieldName) => template.MetadataContentObjs?.SingleOrDefault(m => m.FieldName == fieldName)?.FieldValues;

        [Fact]
        public async Task SaveGivesCodesQrAndVariantsWithTheirLinks()
        {
            var shirt = await SaveTemplate("shirt");
            var cap = await SaveTemplate("cap", withMetadata: false);

            Assert.NotEqual(shirt.ProductTemplate.DefaultCode, cap.ProductTemplate.DefaultCode);
            // The save fills QR metadata: a PNG data URI image, the default code as QrCode and a
            // GUID string as QrId. Cap, saved with no metadata, still gets a QrCode.
            Assert.StartsWith("data:image/png;base64,", Metadata(shirt.ProductTemplate, "QrImageUrl"));
            Assert.Equal(shirt.ProductTemplate.DefaultCode, Metadata(shirt.ProductTemplate, "QrCode"));
            Assert.True(Guid.TryParse(Metadata(shirt.ProductTemplate, "QrId"), out _));
            Assert.Equal(cap.ProductTemplate.DefaultCode, Metadata(cap.ProductTemplate, "QrCode"));
            // Variants come back in the order they were sent.
            Assert.Equal(new[] { "shirt-red", "shirt-blue" }, shirt.ProductProducts.Select(v => v.DefaultCode));

            // With both flags true, the found template keeps the Origin field and the stored QR
            // image, and each variant carries its single attribute ref.
            var found = await _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.FindAsync(App, "product", shirt.ProductTemplate.Id, true, true));
            Assert.Equal("VN", Metadata(found.ProductTemplate, "Origin"));
            Assert.Equal(Metadata(shirt.ProductTemplate, "QrImageUrl"), Metadata(found.ProductTemplate, "QrImageUrl"));
            Assert.Equal(new[] { "shirt-blue " + _blue, "shirt-red " + _red }, found.ProductProducts.Select(v => $"{v.DefaultCode} {v.ProductAttributeRefs.Single()}").OrderBy(x => x));
        }

        [Fact]
        public async Task SaveAgainReplacesTheOldVariantsAndLinksOnRequest()
        {
            var shirt = await SaveTemplate("shirt");
            var createdOnDate = shirt.ProductTemplate.CreatedOnDate;
            shirt.ProductTemplate.Name = "T-shirt";
            // Clearing the creation date before saving again checks that the stored date is kept
            // rather than overwritten by the request.
            shirt.ProductTemplate.CreatedOnDate = null;

            // The two delete flags drop the old variants and their value links, so only the single
            // variant sent here remains, with _blue as its only ref.
            var saved = await _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.SaveAsync(App, "product", new ProductTemplateRequestModel
            {
                ProductTemplate = shirt.ProductTemplate,
                IsDeleteProductProduct = true,
                IsDeleteProductAttributeValueProductProductRel = true,
                ProductProducts = new() { new() { DefaultCode = "shirt-blue", Active = true, ProductAttributeRefs = new() { _blue } } }
            }, _host.ActorId));

            var found = await _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.FindAsync("product", shirt.ProductTemplate.Id, false, true));
            // Resaving keeps the template's DefaultCode.
            Assert.Equal(shirt.ProductTemplate.DefaultCode, saved.ProductTemplate.DefaultCode);
            Assert.Equal(("T-shirt", createdOnDate), (found.ProductTemplate.Name, found.ProductTemplate.CreatedOnDate));
            Assert.Equal(new[] { "shirt-blue " + _blue }, found.ProductProducts.Select(v => $"{v.DefaultCode} {string.Join(",", v.ProductAttributeRefs)}"));

            shirt.ProductTemplate.Name = "Polo";
            // The overloads without an application id save and find the same template by its id
            // alone.
            await _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.SaveAsync("product", new ProductTemplateRequestModel { ProductTemplate = shirt.ProductTemplate }, _host.ActorId));
            Assert.Equal("Polo", (await _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.FindAsync(shirt.ProductTemplate.Id))).ProductTemplate.Name);
        }

        [Fact]
        public async Task TemplatesAreListedFoundAndTheirCodesChecked()
        {
            await CreateAttributeValues();
            var shirt = await SaveTemplate("shirt");
            var otherApplicationId = Guid.NewGuid();
            // Cap is saved under another application.
            await SaveTemplate("cap", applicationId: otherApplicationId);

            // The list for this application holds only shirt, together with its unit's name.
            var list = await _host.Run<IProductTemplateV2Service, Pagination<ProductTemplateV2ResponseModel>>(s => s.GetAllAsync(App, "product", new ProductTemplateV2QueryModel()));
            Assert.Equal(("shirt", "piece"), (list.Content.Single().ProductTemplate.Name, list.Content.Single().UomUom.Name));
            // Across both applications, only cap matches the text A.
            var both = await _host.Run<IProductTemplateV2Service, Pagination<ProductTemplateV2ResponseModel>>(s => s.GetAllAsync(new List<Guid> { App, otherApplicationId }, "product", new ProductTemplateV2QueryModel { ListTextSearch = new() { "A" } }));
            Assert.Equal("cap", both.Content.Single().ProductTemplate.Name);

            // This call returns the attributes behind the variants' refs: the single attribute
            // _red, holding both value ids.
            var found = await _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.FindAsync(App, "product", shirt.ProductTemplate.Id, true, false));
            Assert.Equal(_red, found.ProductAttributes.Single().Id);
            Assert.Equal(new[] { _blue, _red }.OrderBy(x => x), found.ProductAttributes.Single().ProductAttributeValues.OrderBy(x => x));
            Assert.Equal("shirt", (await _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.FindAsync(App, "product", shirt.ProductTemplate.Id))).ProductTemplate.Name);
            // An unknown id throws ArgumentException carrying the service's not-found message.
            var unknown = await Assert.ThrowsAsync<ArgumentException>(() => _host.Run<IProductTemplateV2Service, ProductTemplateV2ResponseModel>(s => s.FindAsync(App, "product", Guid.NewGuid(), true, true)));
            Assert.Equal(IProductTemplateV2Service.Message_ProductTemplateNotFound, unknown.Message);

            Assert.True(await _host.Run<IProductTemplateV2Service, bool>(s => s.CheckCodeExistAsync(App, "product", shirt.ProductTemplate.DefaultCode)));
            Assert.False(await _host.Run<IProductTemplateV2Service, bool>(s => s.CheckCodeExistAsync(App, "product", "none")));
        }

        [Fact]
        public async Task VariantsV2AreListedFoundCheckedAndSaved()
        {
            await CreateAttributeValues();
            var shirt = await SaveTemplate("shirt");
            var red = shirt.ProductProducts.Single(v => v.DefaultCode == "shirt-red");

            // Each v2 variant row carries its template's name, list price and unit name; sorting
            // by +defaultCode puts blue before red.
            var list = await _host.Run<IProductProductV2Service, Pagination<ProductProductResponseModelV2>>(s => s.GetAllAsync(App, "product", new ProductProductQueryModel { Sort = "+defaultCode" }));
            Assert.Equal(new[] { "shirt-blue shirt 9.5 piece", "shirt-red shirt 9.5 piece" }, list.Content.Select(v => $"{v.DefaultCode} {v.ProductTmplName} {v.ListPrice} {v.UomName}"));

            Assert.Equal("shirt red", (await _host.Run<IProductProductV2Service, ProductProduct>(s => s.FindAsync(App, "product", red.Id))).VariantFullName);
            // With template info, the red variant resolves its template name, unit id and its one
            // attribute value, which CreateAttributeValues named Red.
            var withTemplate = await _host.Run<IProductProductV2Service, ProductProductWithTemplateInfoViewModelV2>(s => s.FindWithProductTemplateAsync(App, "product", red.Id, true));
            Assert.Equal(("shirt", _unit.Id, "Red"), (withTemplate.ProductTmplName, withTemplate.UomId, withTemplate.ProductAttributeValues.Single().Name));
            var withoutApplication = await _host.Run<IProductProductV2Service, ProductProductWithTemplateInfoViewModelV2>(s => s.FindWithProductTemplateAsync("product", red.Id, true));
            Assert.Equal(shirt.ProductTemplate.DefaultCode, withoutApplication.ProductTmplDefaultCode);
            var unknown = await Assert.ThrowsAsync<ArgumentException>(() => _host.Run<IProductProductV2Service, ProductProductWithTemplateInfoViewModelV2>(s => s.FindWithProductTemplateAsync(App, "product", Guid.NewGuid())));
            Assert.Equal(IProductProductV2Service.MESSAGE_NOT_FOUND, unknown.Message);

            // This FindByCodeAsync returns whether the code exists rather than the variant.
            Assert.True(await _host.Run<IProductProductV2Service, bool>(s => s.FindByCodeAsync("shirt-red", "product", App)));
            var fromService = await _host.Run<IProductProductV2Service, ProductProduct>(s => s.FindAsync(red.Id));
            var createdOnDate = fromService.CreatedOnDate;
            fromService.Cost = 4;
            // Clearing the creation date before the service save checks that the stored date is
            // kept while the cost changes.
            fromService.CreatedOnDate = null;
            await _host.Run<IProductProductV2Service, ProductProduct>(s => s.SaveAsync(fromService, App, _host.ActorId));
            var saved = await _host.Run<IProductProductV2Service, ProductProduct>(s => s.FindAsync(red.Id));
            Assert.Equal((4.0, createdOnDate), (saved.Cost, saved.CreatedOnDate));
            fromService.Cost = 6;
            // The repository save also persists the cost, and it takes no application id.
            await _host.Run<IProductProductV2Repository, ProductProduct>(s => s.SaveAsync(fromService, _host.ActorId));
            Assert.Equal(6, (await _host.Run<IProductProductV2Service, ProductProduct>(s => s.FindAsync(red.Id))).Cost);
        }

        [Fact]
        public async Task QrCodesAreMadeForTemplatesLackingOne()
        {
            // Shirt already has QR metadata from its save.
            var shirt = await SaveTemplate("shirt");
            var plain = new ProductTemplate { Type = "product", Name = "plain", DefaultCode = "PLAIN", Active = true, ApplicationId = App };
            // Plain is stored straight through the repository, then saved again with only an
            // Origin field.
            await _host.Run<IProductTemplateV2Repository, ProductTemplate>(s => s.SaveAsync(App, "product", plain, _host.ActorId));
            plain.MetadataContentObjs = new() { new MetadataValue { FieldName = "Origin", FieldValues = "VN" } };
            await _host.Run<IProductTemplateV2Repository, ProductTemplate>(s => s.SaveAsync("product", plain, _host.ActorId));

            // The call returns no value, so the lambda returns true only to give Run a result
            // type; the application comes from the request user.
            await _host.Run<IProductTemplateV2GenerateQrService, bool>(async s => { await s.GenerateAndSaveAllQrInfoAsync(null, new RequestUser { ApplicationId = App, UserId = _host.ActorId }); return true; });

            var shirtNow = await _host.Run<IProductTemplateV2Repository, ProductTemplate>(s => s.FindAsync(shirt.ProductTemplate.Id));
            var plainNow = await _host.Run<IProductTemplateV2Repository, ProductTemplate>(s => s.FindAsync(plain.Id));
            // Shirt keeps its QrId, so a template that already has one is left alone. Plain gets
            // its code as QrCode and a PNG image.
            Assert.Equal(Metadata(shirt.ProductTemplate, "QrId"), Metadata(shirtNow, "QrId"));
            Assert.Equal("PLAIN", Metadata(plainNow, "QrCode"));
            Assert.StartsWith("data:image/png;base64,", Metadata(plainNow, "QrImageUrl"));

            // Generating for one id replaces the QrId even though plain already had one, and the
            // new id is stored.
            var again = await _host.Run<IProductTemplateV2GenerateQrService, ProductTemplate>(s => s.GenerateAndSaveByIdQrInfoAsync(App, new RequestUser { UserId = _host.ActorId }, plain.Id));
            Assert.NotEqual(Metadata(plainNow, "QrId"), Metadata(again, "QrId"));
            Assert.Equal(Metadata(again, "QrId"), Metadata(await _host.Run<IProductTemplateV2Repository, ProductTemplate>(s => s.FindAsync(plain.Id)), "QrId"));
            // An unknown template id gives null rather than an error.
            Assert.Null(await _host.Run<IProductTemplateV2GenerateQrService, ProductTemplate>(s => s.GenerateAndSaveByIdQrInfoAsync(App, new RequestUser(), Guid.NewGuid())));
        }
    }
}
