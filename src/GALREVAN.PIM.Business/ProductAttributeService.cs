/*
 * Reads product attributes through the attribute repository and returns them as view models.
 * GetProductAttributeByFilterV2 also fills in each attribute's values from the value repository.
 * The methods do not depend on each other or share any state beyond the two repositories injected
 * at construction.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
	public class ProductAttributeService : IProductAttributeService
	{
		private const string CachePrefix = "product-attribute";
		private readonly IProductAttributeRepository _productAttributeRepository;
		private readonly IProductAttributeValueRepository _productAttributeValueRepository;

		public ProductAttributeService(IProductAttributeRepository productAttributeRepository, IProductAttributeValueRepository productAttributeValueRepository)
		{
			_productAttributeRepository = productAttributeRepository;
			_productAttributeValueRepository = productAttributeValueRepository;
		}

		/// <summary>
		/// The repository lookup is scoped by application, and AutoMap turns the stored entity into
		/// the view model.
		/// </summary>
		public async Task<ProductAttributeViewModel> FindAsync(Guid applicationId, Guid id)
		{
			var result = await _productAttributeRepository.FindAsync(applicationId, id);

			return result.AutoMap<ProductAttribute, ProductAttributeViewModel>();
		}

		/// <summary>
		/// The result goes straight through from the repository with no mapping here, because that
		/// call already yields the V2 model.
		/// </summary>
		public async Task<IEnumerable<ProductAttributeV2Model>> GetAllProductAttributeAndValue(Guid applicationId, ProductAttributeQueryModel queryModel)
		{
			return await _productAttributeRepository.GetAllProductAttributeAndValue(applicationId, queryModel);
		}

		public async Task<Pagination<ProductAttributeViewModel>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel)
		{
			var result = await _productAttributeRepository.GetAllAsync(applicationId, queryModel);

			return result.AutoMap<ProductAttribute, ProductAttributeViewModel>();
		}

		/// <summary>
		/// The same paged query as GetAllAsync, plus the values of every attribute on the page.
		/// This costs one value lookup per attribute, run one after another, so a page of 20
		/// attributes makes 21 repository calls.
		/// </summary>
		public async Task<Pagination<ProductAttributeViewModel>> GetProductAttributeByFilterV2(Guid applicationId, ProductAttributeQueryModel queryModel)
		{
			var result = await _productAttributeRepository.GetAllAsync(applicationId, queryModel);

			var response = result.AutoMap<ProductAttribute, ProductAttributeViewModel>();
			// The loop runs over a list taken from Content. Each item's
			// ListProductAttributeValuesDetails is set from a lookup by that attribute's Id.
			foreach (var i in response.Content.ToList())
			{
				var attributeValueLst = await _productAttributeValueRepository.GetByParentIdAsync(applicationId, i.Id);
				i.ListProductAttributeValuesDetails = attributeValueLst.ToList();
			}

			return response;
		}
	}
}
