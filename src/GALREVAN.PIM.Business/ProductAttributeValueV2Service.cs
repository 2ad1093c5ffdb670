/*
 * Passes product attribute value requests straight to the value repository, adding no logic or
 * state of its own.
 */
using GALREVAN.Framework.Common;
using GALREVAN.PIM.Business.Interfaces;
using GALREVAN.PIM.DB;
using GALREVAN.PIM.Entities;
using GALREVAN.PIM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PIM.Business
{
	public class ProductAttributeValueV2Service : IProductAttributeValueV2Service
	{
		private readonly IProductAttributeValueV2Repository _productAttributeValueRepository;
		public ProductAttributeValueV2Service(IProductAttributeValueV2Repository productAttributeValueRepository)
		{
			_productAttributeValueRepository = productAttributeValueRepository;
		}
		/// <summary>
		/// Takes no application id, so the rows to delete are chosen from deleteIds alone.
		/// </summary>
		public async Task<List<ProductAttributeValue>> DeleteAsync(Guid[] deleteIds)
		{
			return await _productAttributeValueRepository.DeleteAsync(deleteIds);
		}

		/// <summary>
		/// The lookup is scoped by application as well as id.
		/// </summary>
		public async Task<ProductAttributeValue> FindAsync(Guid applicationId, Guid id)
		{
			return await _productAttributeValueRepository.FindAsync(applicationId, id);
		}

		public async Task<Pagination<ProductAttributeValue>> GetAllAsync(Guid applicationId, ProductAttributeValueQueryModel queryModel)
		{
			return await _productAttributeValueRepository.GetAllAsync(applicationId, queryModel);
		}

		/// <summary>
		/// The application id and actor are handed to the repository, which does the save and
		/// returns the stored value.
		/// </summary>
		public async Task<ProductAttributeValue> SaveAsync(Guid applicationId, ProductAttributeValue model, Guid actorId)
		{
			return await _productAttributeValueRepository.SaveAsync(applicationId, model, actorId);
		}
	}
}
