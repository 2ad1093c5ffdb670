/*
 * Registers the PIM service's dependencies on an IServiceCollection. The cache and QR code
 * components go in first, then a pooled SQL Server DbContext. After that come scoped services,
 * repositories and save hooks for product templates, variants, attributes, attribute values and
 * units of measure, including the V2 set. The connection string is read from the PIMDBSettings
 * section, with DbSettings as the fallback, before the context is registered.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.BaseService.Business.Sequence;
using GALREVAN.Framework.Cache.Integrations;
using GALREVAN.PIM.Business.Implementations;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.Business.ProductTemplates.Interceptors;
using GALREVAN.PIM.Business.ProductTemplates.v2;
using GALREVAN.PIM.DB;
using GALREVAN.QRService.Business;

namespace GALREVAN.PIM.Business
{
	public static class ServiceCollectionExtensions
	{
		/// <summary>
		/// Only adds registrations and resolves nothing, then returns the same collection so
		/// further registration calls can be chained onto it.
		/// </summary>
		public static IServiceCollection RegisterPIMServiceComponents(this IServiceCollection services, IConfiguration configuration)
		{
			services.RegisterCacheComponents(configuration);
			services.RegisterQrCodesServiceComponents(configuration);

			// Falls back to the DbSettings section when PIMDBSettings is absent or its
			// ConnectionString is null, empty or whitespace; the value from that second read is
			// used as-is, with no further check.
			var dbSettings = configuration.GetSection("PIMDBSettings").Get<PIMDBSettings>();
			if (dbSettings == null || string.IsNullOrWhiteSpace(dbSettings.ConnectionString))
			{
				dbSettings = configuration.GetSection("DbSettings").Get<PIMDBSettings>();
			}

			//DB Context Setup
			services.AddDbContextPool<PIMServiceDbContext>(x =>
				{
					// The lambda runs when the pool builds context options rather than at
					// registration time, so it uses whatever dbSettings holds after the fallback
					// above; the trailing 1024 sets the pool size.
					x.UseSqlServer(dbSettings.ConnectionString);
				}
				, 1024);

			// Sequence
			services.AddScoped<ISequenceService, SequenceService>();

			//Product Template
			services.AddScoped<IProductTemplateService, ProductTemplateService>();
			//Product Variant
			services.AddScoped<IProductProductService, ProductProductService>();
			//Product Attribute
			services.AddScoped<IProductAttributeService, ProductAttributeService>();
			//Product Attribute Value
			services.AddScoped<IProductAttributeValueRepository, ProductAttributeValueRepository>();
			//Product Variant
			services.AddScoped<IProductProductRepository, ProductProductRepository>();
			//Product Attribute	
			services.AddScoped<Interfaces.IProductAttributeRepository, Implementations.ProductAttributeRepository>();
			//Uom Uom
			services.AddScoped<IUomUomService, UomUomService>();
			// Each unit-of-measure area pairs a service with its own repository, all scoped, so
			// within one scope they share the same pooled PIMServiceDbContext.
			services.AddScoped<IUomUomRepository, UomUomRepository>();
			//Uom Category
			services.AddScoped<IUomCategoryService, UomCategoryService>();
			services.AddScoped<IUomCategoryRepository, UomCategoryRepository>();

			//V2 Migration
			services.AddScoped<IProductTemplateV2Repository, ProductTemplateV2Repository>();
			// The V2 types sit alongside the original registrations under separate interfaces, so
			// both sets can be resolved side by side.
			services.AddScoped<IProductTemplateV2Service, ProductTemplateV2Service>();
			services.AddScoped<IProductProductV2Repository, ProductProductV2Repository>();
			services.AddScoped<IProductProductV2Service, ProductProductV2Service>();

			services.AddScoped<IProductAttributeValueProductProductRelRepository, ProductAttributeValueProductProductRelRepository>();
			services.AddScoped<IProductAttributeValueProductProductRelService, ProductAttributeValueProductProductRelService>();

			services.AddScoped<IProductAttributeV2Repository, ProductAttributeV2Repository>();
			services.AddScoped<IProductAttributeV2Service, ProductAttributeV2Service>();
			services.AddScoped<IProductAttributeValueV2Repository, ProductAttributeValueV2Repository>();
			services.AddScoped<IProductAttributeValueV2Service, ProductAttributeValueV2Service>();

			services.AddScoped<IProductAttributeValueProductProductRelV2Repository, ProductAttributeValueProductProductRelV2Repository>();
			services.AddScoped<IProductAttributeValueProductProductRelV2Service, ProductAttributeValueProductProductRelV2Service>();

			services.AddScoped<IUomUomV2Repository, UomUomV2Repository>();

			// Product Template Before Save Interceptors
			services.AddScoped<IProductTemplateBeforeSavedInterceptor, GenerateQrBeforeSaveInterceptor>();

			// Product Template Before Save Interceptors V2
			services.AddScoped<IProductTemplateV2GenerateQrService, ProductTemplateV2GenerateQrService>();

			return services;
		}
	}
}
