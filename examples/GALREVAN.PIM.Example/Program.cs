// The host's part: configuration, RegisterPIMServiceComponents, the SQLite stand-in for SQL Server, then a few service calls.
using GALREVAN.PIM.Business;
using GALREVAN.PIM.Business.Models;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using GALREVAN.Stubs;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

// The same connection string is passed to the configuration below and to
// UseSqliteInsteadOfSqlServer, so both registrations point at this one database file.
var connectionString = "Data Source=pim-example.db";
// The key joins the section name PIMDBSettings with its ConnectionString property, which matches
// the PIMDBSettings class in the DB project.
var configuration = new ConfigurationBuilder()
    .AddInMemoryCollection(new Dictionary<string, string> { ["PIMDBSettings:ConnectionString"] = connectionString })
    .Build();

var services = new ServiceCollection();
services.RegisterPIMServiceComponents(configuration);
// This runs after RegisterPIMServiceComponents, so whatever it registers for PIMServiceDbContext
// comes later in the collection than that call's registrations.
services.UseSqliteInsteadOfSqlServer<PIMServiceDbContext>(connectionString);
using var provider = services.BuildServiceProvider();
// Services resolved below come from this one scope and are disposed with it when the program ends.
using var scope = provider.CreateScope();

var dbContext = scope.ServiceProvider.GetRequiredService<PIMServiceDbContext>();
// EnsureDeleted followed by EnsureCreated drops any database left by an earlier run and builds the
// schema from the current model, so each run starts empty; no migrations are applied.
dbContext.Database.EnsureDeleted();
dbContext.Database.EnsureCreated();

// A new applicationId is made on each run and passed to every save and read, and actorId is passed
// to each save.
var applicationId = Guid.NewGuid();
var actorId = Guid.NewGuid();

var uomCategoryService = scope.ServiceProvider.GetRequiredService<IUomCategoryService>();
// The units are nested in the category request with no Id or CategoryId, so the category they
// belong to comes only from this nesting.
await uomCategoryService.SaveAsync(applicationId, new UomCategoryRequestModel
{
    Name = "Weight",
    Code = "WEIGHT",
    UomUoms = new List<UomUomRequestModel>
    {
        new() { Name = "kg", UomType = "reference", Factor = 1, Rounding = 0.01m, Active = true },
        new() { Name = "g", UomType = "smaller", Factor = 1000, Rounding = 1, Active = true }
    }
}, actorId);

// The example prints UomUoms.Count for each category, so it relies on the result carrying the
// saved units.
var categories = await uomCategoryService.GetAllAsync(applicationId, new UomCategoryQueryModel(), true);
foreach (var category in categories.Content)
{
    Console.WriteLine($"UoM category {category.Code} '{category.Name}': {category.UomUoms.Count} units");
    foreach (var uom in category.UomUoms)
        Console.WriteLine($"  unit {uom.Name} ({uom.UomType}), factor {uom.Factor}, rounding {uom.Rounding}");
}

var productTemplateService = scope.ServiceProvider.GetRequiredService<IProductTemplateV2Service>();
// The template's DefaultCode is not set here while IsAutoGenarateCode is true, and the print below
// reads DefaultCode from the template that is read back.
var saved = await productTemplateService.SaveAsync(applicationId, "product", new ProductTemplateRequestModel
{
    IsAutoGenarateCode = true,
    ProductTemplate = new ProductTemplate { Type = "product", Name = "Coffee beans", ListPrice = 12.5m, Active = true },
    ProductProducts = new List<ProductProductRequestModel>
    {
        new() { DefaultCode = "COFFEE-1KG", VariantFullName = "1 kg bag", Cost = 7.25, Active = true }
    }
}, actorId);

// The read uses the Id from the model that SaveAsync returned, and the same type string "product"
// that the save used.
var found = await productTemplateService.FindAsync(applicationId, "product", saved.ProductTemplate.Id, true, true);
Console.WriteLine($"Product template {found.ProductTemplate.DefaultCode} '{found.ProductTemplate.Name}', list price {found.ProductTemplate.ListPrice}: {found.ProductProducts.Count} variant(s)");
// ProductTmplName was never set in the request, so this column shows what the read side filled in.
foreach (var variant in found.ProductProducts)
    Console.WriteLine($"  variant {variant.DefaultCode} '{variant.VariantFullName}' of '{variant.ProductTmplName}', cost {variant.Cost}");
