/*
 * Manages product attributes together with their values, so that one call creates, reads or
 * deletes an attribute along with its values. Attribute rows go through the attribute repository
 * and value rows through the value repository. Saves write the attribute before its values, so
 * each value can take the attribute's final Id, and deletes remove the attributes before looking
 * up their values.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
	public class ProductAttributeV2Service : IProductAttributeV2Service
	{
		private readonly IProductAttributeV2Repository _productAttributeRepositoryV2;
		private readonly IProductAttributeValueV2Repository _productAttributeValueRepositoryV2;
		public ProductAttributeV2Service(IProductAttributeV2Repository productAttributeRepositoryV2, IProductAttributeValueV2Repository productAttributeValueRepositoryV2)
		{
			_productAttributeRepositoryV2 = productAttributeRepositoryV2;
			_productAttributeValueRepositoryV2 = productAttributeValueRepositoryV2;
		}
		public async Task<bool> CheckCodeExist(Guid applicationId, string code, string type)
		{
			return await _productAttributeRepositoryV2.CheckCodeExist(applicationId, code, type);
		}

		/// <summary>
		/// The value cleanup uses only the attributes that were actually deleted, not the requested
		/// ids. An id that matched nothing leaves its values alone.
		/// </summary>
		public async Task<List<ProductAttribute>> DeleteAsync(Guid applicationId, string type, Guid[] deleteIds)
		{
			var productAttribute = await _productAttributeRepositoryV2.DeleteAsync(applicationId, type, deleteIds);

			var queryModel = new ProductAttributeValueQueryModel
			{
				AttributeIds = productAttribute.Select(x => x.Id).ToList()
			};
			var productAttributeValues = await _productAttributeValueRepositoryV2.ListAllAsync(applicationId, queryModel);
			// The value delete is skipped when no values match.
			if (productAttributeValues.Any())
			{
				await _productAttributeValueRepositoryV2.DeleteAsync(productAttributeValues.Select(x => x.Id).ToArray());
			}

			return productAttribute;
		}

		/// <summary>
		/// Values are read as one page of up to 999 rows. If there are more, only the first 999 are
		/// attached.
		/// </summary>
		public async Task<ProductAttributeViewModel> FindAsync(Guid applicationId, string type, Guid id)
		{
			var attribute = await _productAttributeRepositoryV2.FindAsync(applicationId, type, id);
			var response = attribute.AutoMap<ProductAttribute, ProductAttributeViewModel>();

			var queryModel = new ProductAttributeValueQueryModel
			{
				CurrentPage = 1,
				PageSize = 999,
				AttributeIds = new List<Guid> { id }
			};
			var attributeDetails = await _productAttributeValueRepositoryV2.GetAllAsync(applicationId, queryModel);
			// When there are no values, ListProductAttributeValuesDetails keeps whatever AutoMap
			// set.
			if (attributeDetails.Content.Any())
			{
				response.ListProductAttributeValuesDetails = attributeDetails.Content.ToList();
			}

			return response;
		}

		public async Task<Pagination<ProductAttribute>> GetAllAsync(Guid applicationId, ProductAttributeQueryModel queryModel)
		{
			return await _productAttributeRepositoryV2.GetAllAsync(applicationId, queryModel);
		}

		/// <summary>
		/// The attribute is saved first because its Id may only be assigned then, when the incoming
		/// Id is empty. Each detail is then given that Id and saved one at a time, and the response
		/// lists the saved values in input order. The loop needs details to be non-null.
		/// </summary>
		public async Task<ProductAttributeViewModel> SaveAsync(Guid applicationId, ProductAttribute model, List<ProductAttributeValue> details, Guid actorId)
		{
			var productAttribute = await _productAttributeRepositoryV2.SaveAsync(applicationId, model, actorId);
			var response = productAttribute.AutoMap<ProductAttribute, ProductAttributeViewModel>();

			response.ListProductAttributeValuesDetails = new List<ProductAttributeValue>();
			foreach (var i in details)
			{
				i.AttributeId = productAttribute.Id;
				var attributeValue = await _productAttributeValueRepositoryV2.SaveAsync(applicationId, i, actorId);
				response.ListProductAttributeValuesDetails.Add(attributeValue);
			}

			return response;
		}
	}
}
