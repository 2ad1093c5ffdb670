/*
 * Defines the EF Core context for the product and unit-of-measure tables, plus a settings class
 * that holds its connection string. OnModelCreating runs after EF has found the entity types
 * through the DbSet properties. It then goes over those types and, for each one that derives from
 * BaseEntity, maps MetadataContentObjs to a JSON text column with a value comparer attached.
 */
using System.Text.Json;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.PIM.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace GALREVAN.PIM.DB
{
    public class PIMDBSettings
    {
        public string ConnectionString { get; set; }
    }

    public class PIMServiceDbContext : DbContext
    {
        public PIMServiceDbContext(DbContextOptions<PIMServiceDbContext> options) : base(options)
        {
        }

        public DbSet<ProductTemplate> ProductTemplates { get; set; }
        public DbSet<ProductProduct> ProductProducts { get; set; }
        public DbSet<ProductPriceHistory> ProductPriceHistory { get; set; }
        public DbSet<ProductCategoryCompanyBranchRel> ProductCategoryCompanyBranchRel { get; set; }
        public DbSet<ProductAttribute> ProductAttribute { get; set; }
        public DbSet<ProductAttributeValue> ProductAttributeValue { get; set; }
        public DbSet<ProductAttributeValueProductProductRel> ProductAttributeValueProductProductRel { get; set; }
        public DbSet<UomCategory> UomCategories { get; set; }
        public DbSet<UomUom> UomUoms { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // MetadataContentObjs is kept as JSON in its own column
            var comparer = new ValueComparer<List<MetadataValue>>(
                (a, b) => JsonSerializer.Serialize(a, (JsonSerializerOptions)null) == JsonSerializer.Serialize(b, (JsonSerializerOptions)null),
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null).GetHashCode(),
                v => JsonSerializer.Deserialize<List<MetadataValue>>(JsonSerializer.Serialize(v, (JsonSerializerOptions)null), (JsonSerializerOptions)null));
            // The filter only matches types that are already in the model.
            // ProductCategoryCompanyBranchRel and ProductAttributeValueProductProductRel do not
            // derive from BaseEntity, so they get no such column.
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().Where(t => typeof(BaseEntity).IsAssignableFrom(t.ClrType)))
            {
                // The property is looked up by its BaseEntity name, so renaming it in BaseEntity
                // changes what this mapping resolves.
                modelBuilder.Entity(entityType.ClrType)
                    .Property<List<MetadataValue>>(nameof(BaseEntity.MetadataContentObjs))
                    .HasConversion(
                        v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null),
                        v => JsonSerializer.Deserialize<List<MetadataValue>>(v, (JsonSerializerOptions)null),
                        comparer);
            }
        }
    }
}

namespace GALREVAN.PIM.DB.Repositories { }
